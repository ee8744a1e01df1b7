/*
 * Declares two separate link holders, HubUi and Ui. Each has one href string and is excluded from
 * coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    [ExcludeFromCodeCoverage]
    public class HubUi
    {
        public string href { get; set; }
    }
    
    [ExcludeFromCodeCoverage]
    public class Ui
    {
        public string href { get; set; }
    }
}
