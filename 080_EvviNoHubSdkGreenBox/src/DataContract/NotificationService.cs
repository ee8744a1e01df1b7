/*
 * Holds one href string and is excluded from coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    [ExcludeFromCodeCoverage]
    public class NotificationService
    {
        public string href { get; set; }
    }
}
