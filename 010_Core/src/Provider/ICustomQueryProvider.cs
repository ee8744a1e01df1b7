using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Provider to serve custom query operations
    /// </summary>
    public interface ICustomQueryProvider
    {
        /// <summary>
        /// Add sensors
        /// </summary>
        /// <param name="sensorsToAdd">List of sensors</param>
        /// <param name="userSid">User sid</param>
        Task<bool> AddDeviceSensorAsync(ICollection<CustomQueryDetailModel> sensorsToAdd, string userSid);

        /// <summary>
        /// Delete unique sensors
        /// </summary>
        /// <param name="sensorsToDelete">List of sensors</param>
        /// <param name="userSid">User sid</param>
        Task DeleteDeviceSensorsAsync(IEnumerable<Guid> sensorsToDelete, string userSid);

        /// <summary>
        /// Get all change sensors
        /// </summary>
        /// <param name="userSid">User ssid</param>
        /// <returns>List of sensors</returns>
        Task<IEnumerable<SensorLatestValuesModel>> GetAllChangeSensorsAsync(string userSid);

        /// <summary>
        /// Get all device sensors
        /// </summary>
        /// <param name="userSid">User sid</param>
        /// <param name="loadDeviceContextSensors">boolean to decide load device context or user context sensors</param>
        /// <returns>List of sensors</returns>
        Task<IEnumerable<Guid>> GetAllCurrentSensorsAsync(string userSid, bool loadDeviceContextSensors = false);

        /// <summary>
        /// Delete all sensors
        /// </summary>
        Task DeleteAllDeviceSensorsAsync();

        /// <summary>
        /// Get all device sensor values
        /// </summary>
        /// <param name="userSid">User sid</param>
        /// <returns>List of <see cref="DeviceSensorValueModel"/></returns>
        Task<IEnumerable<DeviceSensorValueModel>> GetAllDeviceSensorValuesAsync(string userSid);

        /// <summary>
        /// It will extract the data for return custom queries and supported sampling types (full or delta)
        /// Responsibilities include:
        /// * Fetch custom query definition(s) for submission
        /// * Determine whether partial or full sampling is required
        /// * Extracting latest sensor values to add to sensor list items
        /// </summary>
        /// <param name="userSid">The user sid</param>
        /// <param name="loadDeviceContextSensors"> loadDeviceContextSensors whether to process device context sensor </param>
        /// <returns> sensor list </returns>
        Task<(List<CustomQuerySampleInfo>, bool)> GetAllForFullSampleAsync(string userSid, bool loadDeviceContextSensors = false);


        /// <summary>
        /// get all custom query
        /// </summary>
        /// <param name="userSid">user sid</param>
        /// <returns>list of sensors</returns>
        Task<IList<CustomQueryDetailModel>> GetAllQueriesAsync(string userSid);

        /// <summary>
        /// Get all the sensors changed over time
        /// </summary>
        /// <param name="userSid">The user sid</param>
        /// <returns>List of sensor uuids</returns>
        Task<IEnumerable<string>> GetChangedSensorOverTimeAsync(string userSid);

        /// <summary>
        /// Custom Query info of sensors has been updated on device side, but not sent back to server yet. This method gets that info.
        /// If there are no custom queries updated it returns an empty array.
        /// </summary>
        /// <param name="customQueryIdentifiers">The custom Query definition identifiers for which details are required</param>
        /// <param name="userSid">will be user sid</param>
        /// <returns>List of <see cref="CustomQuerySampleInfo"/></returns>
        Task<IList<CustomQuerySampleInfo>> GetCustomQueryDetailsForSpecifiedIdsAsync(IEnumerable<string> customQueryIdentifiers, string userSid);

        /// <summary>
        /// Get Last Execution time of sensors
        /// </summary>
        /// <param name="userSid">user sid</param>
        /// <returns>Last execution time of the sensors based on user context</returns>
        Task<DateTime?> GetLastExecutionTimeAsync(string userSid);

        /// <summary>
        /// Get latest sensor value
        /// </summary>
        /// <param name="sensorUuid">uuid of the sensor</param>
        /// <param name="userSid">The user sid</param>
        /// <returns>instance of <see cref="SensorLatestValuesModel"/></returns>
        Task<SensorLatestValuesModel> GetLatestSensorAsync(string sensorUuid, string userSid);

        /// <summary>
        /// Return a sensor based on name
        /// </summary>
        /// <param name="name">The name of the sensor</param>
        /// <param name="userSid">The user sid</param>
        /// <returns>The instance of the sensors</returns>
        Task<CustomQueryDetailModel> GetSensorByNameAsync(string name, string userSid);

        /// <summary>
        /// Return a sensor based on version uuid
        /// </summary>
        /// <param name="versionUuid">The version uuid</param>
        /// <param name="userSid">The user sid</param>
        /// <returns>The instance of the sensors</returns>
        Task<CustomQueryDetailModel> GetSensorDefinitionAsync(Guid versionUuid, string userSid);

        /// <summary>
        /// Get the query for the event
        /// </summary>
        /// <param name="customQueryEvent">custom query event type</param>
        /// <param name="userSid">user sid</param>
        /// <returns>List of custom quries</returns>
        Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnAsync(CustomQueryEvent customQueryEvent, string userSid);

        /// <summary>
        /// return sensor Definition which is scheduled to executed
        /// </summary>
        /// <param name="userSid">user sid</param>
        /// <returns>List of sensors</returns>
        Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnScheduleAsync(string userSid);

        /// <summary>
        /// Get sensor logs from provider and adds or removes execution details to return message body.
        /// </summary>
        /// <param name="userSid">The user sid</param>
        /// <returns>Returns set of sensor logs</returns>
        Task<string> GetSensorLogsAsync(string userSid);

        /// <summary>
        /// reset sensor changes
        /// </summary>
        /// <param name="userSid">user sid</param>
        /// <returns>true if reset</returns>
        Task<bool> ResetDeviceSensorChangesAsync(string userSid);

        /// <summary>
        /// Save Custom query result
        /// </summary>
        /// <param name="model">Model to save</param>
        /// <param name="userSid">user sid</param>
        /// <returns>True if saved</returns>
        Task<bool> SaveCustomQueryAsync(CustomQueryDetailModel model, string userSid);

        /// <summary>
        /// Updates the last execution time
        /// </summary>
        /// <param name="lastExecutedValue">Last execution time of the sensor</param>
        /// <param name="userSid">The user sid</param>
        /// <returns> True if save is successful</returns>
        Task<bool> SaveLastExecutionTimeAsync(DateTime lastExecutedValue, string userSid);

        /// <summary>
        /// Save sensor delta changes
        /// </summary>
        /// <param name="changedSensorAttribute">JSON string with schedule details</param>
        /// <param name="userSid">User sid</param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> SaveSensorChangesAsync(string changedSensorAttribute, string userSid);

        /// <summary>
        /// Add sensors
        /// </summary>
        /// <param name="latestValue">List of sensors</param>
        /// <param name="userSid">User sid</param>
        /// <returns>True if the operation is successful</returns>
        Task<bool> SaveSensorValuesAsync(ICollection<DeviceSensorValueModel> latestValue, string userSid);

        /// <summary>
        /// Cache the sensor for device sensor execution
        /// </summary>
        /// <param name="userSid">The user sid</param>
        /// <returns>The true once the seed is complete</returns>
        Task<bool> SeedDeviceActionQueueAsync(string userSid);

        /// <summary>
        /// Updates the script uuid in sensor definition
        /// </summary>
        /// <param name="sensorUuid">uuid of the sensor</param>
        /// <param name="sensorName">name of the sensor</param>
        /// <param name="userSid">User sid</param>
        /// <returns>True if success</returns>
        Task<bool> UpdateScriptUuidInDefinitionAsync(string sensorUuid, string sensorName, string userSid);
    }
}
