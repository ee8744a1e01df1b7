namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry
{
    using System.Collections.Generic;

    /// <summary>
    /// This class represents a telemetry event.
    /// </summary>
    public class TelemetryEvent : ITrackEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TelemetryEvent"/> class.
        /// </summary>
        /// <param name="eventName">The event name.</param>
        public TelemetryEvent(string eventName)
        {
            // The name is not checked, so null or empty event names are kept as given.
            this.EventName = eventName;
        }
        
        /// <summary>
        /// Gets the dictionary of custom properties.
        /// </summary>
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets the event name.
        /// </summary>
        public string EventName { get; set; }
        }
}
