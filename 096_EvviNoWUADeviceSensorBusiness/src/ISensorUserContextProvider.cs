namespace EvviNo.WUA.DeviceSensor.Business
{
    /// <summary>
    /// Provides access to the current user context for sensor operations.
    /// </summary>
    public interface ISensorUserContextProvider
    {
        /// <summary>
        /// Retrieves the user context for sensor operations.
        /// </summary>
        /// <returns>A sensor user context containing user SID, execution context, and other relevant information.</returns>
        Task<SensorUserContext> GetSensorUserContextAsync();
    }
}
