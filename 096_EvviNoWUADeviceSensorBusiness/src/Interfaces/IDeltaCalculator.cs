using Core.Model;

namespace EvviNo.WUA.DeviceSensor.Business.Interfaces
{
    /// <summary>
    /// Defines a contract for determining whether a sensor's data has changed since the last update.
    /// </summary>
    /// <remarks>Implementations of this interface are typically used to detect changes in sensor readings,
    /// enabling efficient data processing and notification mechanisms. The asynchronous design allows for
    /// non-blocking operations, which is important in scenarios where sensor data retrieval or comparison may involve
    /// I/O or other delays.</remarks>
    public interface IDeltaCalculator
    {
        /// <summary>
        /// Determines asynchronously whether the specified sensor's values have changed based on the provided latest
        /// values.
        /// </summary>
        /// <param name="latestValues">The sensor's latest values model used to compare against the current state to detect changes. Cannot be null.</param>
        /// <param name="userSid">The user SID of the user for whom the sensor values will be checked.</param>
        Task<bool> IsSensorChangedAsync(SensorLatestValuesModel latestValues, string userSid);
    }
}
