namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry
{
    /// <summary>
    /// This interface defines a telemetry provider.
    /// </summary>
    public interface ITelemetry
    {
        /// <summary>
        /// Send a user action.
        /// </summary>
        /// <param name="action">The action event.</param>
        void Action(ITelemetryAction action);

        /// <summary>
        /// Send a user event.
        /// </summary>
        /// <param name="tEvent">The event.</param>
        void Event(ITelemetryEvent tEvent);

        /// <summary>
        /// Send an exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        void Exception(ITelemetryException exception);

        /// <summary>
        /// Send a user impression.
        /// </summary>
        /// <param name="impression">The impression event.</param>
        void Impression(ITelemetryImpression impression);
    }
}
