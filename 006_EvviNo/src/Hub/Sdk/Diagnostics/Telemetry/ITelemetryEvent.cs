namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry
{
    /// <summary>
    /// This interface represents a telemetry event sent through <see cref="ITelemetry"/>; the writer sends its
    /// Name and its ToString() text.
    /// </summary>
    public interface ITelemetryEvent : ITelemetryType
    {
    }
}
