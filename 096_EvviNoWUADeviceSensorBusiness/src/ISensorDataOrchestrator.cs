using Core.Model;

namespace EvviNo.WUA.DeviceSensor.Business
{
    /// <summary>
    /// Orchestrates sensor data processing including metadata retrieval,
    /// sensor execution, and sample preparation.
    /// </summary>
    public interface ISensorDataOrchestrator
    {
        /// <summary>
        /// Orchestrates the complete sensor data collection pipeline.
        /// </summary>
        /// <param name="userSid">User SID for per-user sensor execution (ignored in device context).</param>
        /// <param name="deviceContextOnly">True if running in device context (LOCAL_SYSTEM), false for per-user context.</param>
        /// <returns>List of collected sensor data ready for sample preparation.</returns>
        Task<List<CustomQueryDetailModel>> OrchestrateAsync(string userSid, bool deviceContextOnly);

        /// <summary>
        /// Device-initiated full sensor sync for the specified user or device context.
        /// </summary>
        Task OrchestrateFullSensorSyncAsync(string userSid, bool deviceContextOnly);

        /// <summary>
        /// Runs the sensors identified by the supplied UUIDs and returns the collected
        /// <see cref="CustomQueryDetailModel"/> list so the caller can inspect
        /// per-sensor outcomes.
        /// </summary>
        Task<List<CustomQueryDetailModel>> OrchestrateForSensorUuidsAsync(IEnumerable<string> sensorUuids, string userSid, bool deviceContextOnly);
    }
}
