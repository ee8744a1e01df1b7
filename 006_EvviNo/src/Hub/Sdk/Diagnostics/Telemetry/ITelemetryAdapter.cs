namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry
{
    using System.Threading.Tasks;

    /// <summary>
    /// The telemetry adapter
    /// </summary>
    public interface ITelemetryAdapter
    {
        /// <summary>
        /// Tracks the event asynchronously.
        /// </summary>
        /// <param name="trackEvent">The track Event.</param>
        Task TrackEventAsync(ITrackEvent trackEvent);

        /// <summary>
        /// Tracks the event asynchronously.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        Task TrackEventAsync(string eventName);
    }
}
