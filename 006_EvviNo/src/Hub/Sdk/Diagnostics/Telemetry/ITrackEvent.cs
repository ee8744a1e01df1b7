namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry
{
    using System.Collections.Generic;

    /// <summary>
    /// The track event.
    /// </summary>
    public interface ITrackEvent
    {
        /// <summary>
        /// Gets the name of the event.
        /// </summary>
        string EventName { get; set; }

        /// <summary>
        /// Gets the dictionary of custom properties.
        /// </summary>
        IDictionary<string, string> Properties { get; set; }
    }
}
