/*
 * Holds one href string and is excluded from coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    [ExcludeFromCodeCoverage]
    public class EntitlementsV2
    {
        public string href { get; set; }
    }
}
