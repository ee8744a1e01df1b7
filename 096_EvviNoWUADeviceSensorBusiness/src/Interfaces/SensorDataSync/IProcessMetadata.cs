namespace EvviNo.WUA.DeviceSensor.Business.Interfaces.SensorDataSync
{
    /// <summary>
    /// Processes metadata retrieved from WUA and prepares it for sensor execution.
    /// </summary>
    public interface IProcessMetadata
    {
        /// <summary>
        /// Processes metadata received from WUA agent and prepares it for sensor execution.
        /// </summary>
        /// <param name="userSid">User SID for registry operations (ignored in device context).</param>
        /// <param name="deviceContextOnly">
        /// Indicates whether sensors should run in device context only.<br/>
        /// <c>true</c> if sensors run under LOCAL_SYSTEM.<br/>
        /// <c>false</c> if sensors may run under a logged-in user context.
        /// </param>
        /// <returns>A task containing the list of sensor metadata ready for execution.</returns>
        Task<IEnumerable<DeviceSensorMetaData>> ProcessMetadataAsync(string userSid, bool deviceContextOnly);

        /// <summary>
        /// Processes metadata received from WUA agent and prepares it for sensor execution
        /// as part of a sensor data sync.
        /// </summary>
        /// <param name="userSid">User SID for registry operations (ignored in device context).</param>
        /// <param name="deviceContextOnly">
        /// Indicates whether sensors should run in device context only.<br/>
        /// <c>true</c> if sensors run under LOCAL_SYSTEM.<br/>
        /// <c>false</c> if sensors may run under a logged-in user context.
        /// </param>
        /// <returns>A task containing the list of sensor metadata ready for execution.</returns>
        Task<IEnumerable<DeviceSensorMetaData>> ProcessMetadataForSensorSyncAsync(string userSid, bool deviceContextOnly);

        /// <summary>
        /// Resolves sensor metadata for the supplied sensor UUIDs.
        /// </summary>
        /// <param name="sensorUuids">Sensor UUIDs to resolve.</param>
        /// <param name="userSid">User SID for registry operations (ignored in device context).</param>
        /// <param name="deviceContextOnly">
        /// <c>true</c> when sensors run under LOCAL_SYSTEM; otherwise <c>false</c>.
        /// </param>
        Task<List<DeviceSensorMetaData>> ProcessMetadataForSensorUuidsAsync(
            IEnumerable<string> sensorUuids,
            string userSid,
            bool deviceContextOnly);
    }
}
