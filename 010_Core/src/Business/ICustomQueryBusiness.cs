/*
 * Business-layer contract for custom queries (sensors): reading their definitions, logs and latest
 * values, adding and deleting them, and tracking execution time and change state. Every member
 * except DeleteAllDeviceSensorsAsync takes a userSid, so each of those operations is scoped to one
 * user.
 */
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using Core.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface ICustomQueryBusiness
    {
        Task<IList<CustomQuerySampleInfo>> GetCustomQueryDetailsForSpecifiedIdsAsync(IEnumerable<string> customQueryIdentifiers, string userSid);

        Task<IList<CustomQueryDetailModel>> GetAllQueriesAsync(string userSid);

        /// <summary>
        /// Returns the records for a full sample together with a flag saying whether they changed
        /// from the previous sample; callers that omit loadDeviceContextSensors pass false.
        /// </summary>
        Task<(List<CustomQuerySampleInfo> records, bool changedFromPreviousSample)> GetAllForFullSampleAsync(string userSid, bool loadDeviceContextSensors = false);

        Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnAsync(CustomQueryEvent customQueryEvent, string userSid);

        Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnScheduleAsync(string userSid);

        Task<string> GetSensorLogsAsync(string userSid);

        Task<IEnumerable<SensorLatestValuesModel>> GetAllChangeSensorsAsync(string userSid);

        Task<SensorLatestValuesModel> GetLatestSensorAsync(string sensorUuid, string userSid);

        Task<bool> ResetDeviceSensorChangesAsync(string userSid);

        Task<bool> SeedDeviceActionQueueAsync(string userSid);

        /// <summary>
        /// The result is nullable, so a missing execution time comes back as null;
        /// SaveLastExecutionTimeAsync writes the value that is read back here.
        /// </summary>
        Task<DateTime?> GetLastExecutionTimeAsync(string userSid);

        Task<bool> SaveLastExecutionTimeAsync(DateTime lastExecutedValue, string userSid);

        /// <summary>
        /// Returns sensor UUIDs only; loadDeviceContextSensors defaults to false, as in
        /// GetAllForFullSampleAsync.
        /// </summary>
        Task<IEnumerable<Guid>> GetAllCurrentSensorsAsync(string userSid, bool loadDeviceContextSensors = false);

        Task DeleteAllDeviceSensorsAsync();

        Task<bool> AddDeviceSensorAsync(ICollection<CustomQueryDetailModel> sensorList, string userSid);

        Task DeleteDeviceSensorsAsync(IEnumerable<Guid> sensorsToDelete, string userSid);

        Task<CustomQueryDetailModel> GetSensorDefinitionAsync(Guid sensorUuid, string userSid);

        Task<CustomQueryDetailModel> GetSensorByNameAsync(string name, string userSid);

        Task<bool> UpdateScriptUuidInDefinitionAsync(string sensorUuid, string sensorName, string userSid);
    }
}
