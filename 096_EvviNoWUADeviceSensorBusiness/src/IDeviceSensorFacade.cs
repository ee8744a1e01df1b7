using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Core.Model;

namespace EvviNo.WUA.DeviceSensor.Business
{
    /// <summary>
    /// Entry points for evaluating sensors and sending their samples. deviceContextOnly limits the
    /// work to the device context.
    /// </summary>
    public interface IDeviceSensorFacade
    {
        /// <summary>
        /// Evaluates Custom Queries Based on Event.
        /// </summary>
        Task EvaluateCustomQueryBasedOnEventAsync(CustomQueryEvent customQueryEvent, string userSid, bool deviceContextOnly);

        /// <summary>
        /// Provides synchronization to all Active and Removed Sensors.
        /// </summary>
        Task SyncSensorMetadataAsync(string userSid, bool deviceContextOnly);

        /// <summary>
        /// Processes Device Sensor Sample to the backend.
        /// </summary>
        Task ProcessDeviceSensorSampleAsync(string userSid, bool deviceContextOnly, IList<CustomQueryDetailModel> customerQueryModel = null);

        /// <summary>
        /// Processes Partial Sensor Sample to the backend containing only changed sensors.
        /// </summary>
        Task ProcessPartialSensorSampleAsync(string userSid, bool deviceContextOnly);

        /// <summary>
        /// Processes Full Sensor Sample to the backend containing all sensors.
        /// </summary>
        Task ProcessFullSensorSampleAsync(string userSid, bool deviceContextOnly);

        /// <summary>
        /// Processes Sensors by their uuids directly.
        /// </summary>
        Task ProcessSensorsByUuidAsync(IEnumerable<string> sensorUuids, string userSid, bool deviceContextOnly);

    }
}
