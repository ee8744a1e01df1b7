namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry
{
    /// <summary>
    /// This interface represents an exception report sent through <see cref="ITelemetry"/>; the writer sends its
    /// Name and its ToString() text.
    /// </summary>
    public interface ITelemetryException : ITelemetryType
    {
    }
}
