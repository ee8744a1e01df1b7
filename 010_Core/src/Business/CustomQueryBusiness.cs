/*
 * Exposes custom-query sensor operations (sensor definitions, latest values, change tracking,
 * last-execution time, and adding or deleting device sensors) as a thin layer over the injected
 * provider. Each method returns the provider's task directly, without async or await, so results
 * and faults pass to the caller unchanged. Most methods take a userSid that is handed straight to
 * the provider, and any use of it is up to the provider; DeleteAllDeviceSensorsAsync takes none.
 */
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using Core.Model;
using Core.Provider;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public class CustomQueryBusiness : ICustomQueryBusiness
    {
        /// <summary>
        /// Injected once and never replaced; every member delegates to it.
        /// </summary>
        private readonly ICustomQueryProvider customQueryProvider;

        public CustomQueryBusiness(ICustomQueryProvider customQueryProvider)
        {
            this.customQueryProvider = customQueryProvider;
        }

        public Task<IList<CustomQuerySampleInfo>> GetCustomQueryDetailsForSpecifiedIdsAsync(IEnumerable<string> customQueryIdentifiers, string userSid)
        {
            return customQueryProvider.GetCustomQueryDetailsForSpecifiedIdsAsync(customQueryIdentifiers, userSid);
        }

        public Task<IList<CustomQueryDetailModel>> GetAllQueriesAsync(string userSid)
        {
            return customQueryProvider.GetAllQueriesAsync(userSid);
        }

        /// <summary>
        /// The default false is forwarded explicitly, so callers that omit the argument get the
        /// same result as passing false; the meaning of the returned bool is defined by the
        /// provider.
        /// </summary>
        public Task<(List<CustomQuerySampleInfo>, bool)> GetAllForFullSampleAsync(string userSid, bool loadDeviceContextSensors = false)
        {
            return customQueryProvider.GetAllForFullSampleAsync(userSid, loadDeviceContextSensors);
        }

        public Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnAsync(CustomQueryEvent customQueryEvent, string userSid)
        {
            return customQueryProvider.GetSensorDefinitionBasedOnAsync(customQueryEvent, userSid);
        }

        public Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnScheduleAsync(string userSid)
        {
            return customQueryProvider.GetSensorDefinitionBasedOnScheduleAsync(userSid);
        }

        public Task<string> GetSensorLogsAsync(string userSid)
        {
            return customQueryProvider.GetSensorLogsAsync(userSid);
        }

        public Task<IEnumerable<SensorLatestValuesModel>> GetAllChangeSensorsAsync(string userSid)
        {
            return customQueryProvider.GetAllChangeSensorsAsync(userSid);
        }

        public Task<SensorLatestValuesModel> GetLatestSensorAsync(string sensorUuid, string userSid)
        {
            return customQueryProvider.GetLatestSensorAsync(sensorUuid, userSid);
        }

        public Task<bool> ResetDeviceSensorChangesAsync(string userSid)
        {
            return customQueryProvider.ResetDeviceSensorChangesAsync(userSid);
        }

        public Task<bool> SeedDeviceActionQueueAsync(string userSid)
        {
            return customQueryProvider.SeedDeviceActionQueueAsync(userSid);
        }

        public Task<DateTime?> GetLastExecutionTimeAsync(string userSid)
        {
            return customQueryProvider.GetLastExecutionTimeAsync(userSid);
        }

        public Task<bool> SaveLastExecutionTimeAsync(DateTime lastExecutedValue, string userSid)
        {
            return customQueryProvider.SaveLastExecutionTimeAsync(lastExecutedValue, userSid);
        }

        /// <summary>
        /// Uses the same loadDeviceContextSensors default as GetAllForFullSampleAsync and forwards
        /// it unchanged.
        /// </summary>
        public Task<IEnumerable<Guid>> GetAllCurrentSensorsAsync(string userSid, bool loadDeviceContextSensors = false)
        {
            return customQueryProvider.GetAllCurrentSensorsAsync(userSid, loadDeviceContextSensors);
        }

        /// <summary>
        /// Takes no userSid, unlike the other delete methods here, so what it removes is whatever
        /// the provider applies.
        /// </summary>
        public Task DeleteAllDeviceSensorsAsync()
        {
            return customQueryProvider.DeleteAllDeviceSensorsAsync();
        }

        public Task<bool> AddDeviceSensorAsync(ICollection<CustomQueryDetailModel> sensorList, string userSid)
        {
            return customQueryProvider.AddDeviceSensorAsync(sensorList, userSid);
        }

        /// <summary>
        /// Returns a plain Task with no success flag, unlike AddDeviceSensorAsync, so a failure can
        /// only surface as an exception or faulted task.
        /// </summary>
        public Task DeleteDeviceSensorsAsync(IEnumerable<Guid> sensorsToDelete, string userSid)
        {
            return customQueryProvider.DeleteDeviceSensorsAsync(sensorsToDelete, userSid);
        }

        public Task<CustomQueryDetailModel> GetSensorDefinitionAsync(Guid sensorUuid, string userSid)
        {
            return customQueryProvider.GetSensorDefinitionAsync(sensorUuid, userSid);
        }

        public Task<CustomQueryDetailModel> GetSensorByNameAsync(string name, string userSid)
        {
            return customQueryProvider.GetSensorByNameAsync(name, userSid);
        }

        /// <summary>
        /// sensorUuid is a string here while GetSensorDefinitionAsync takes a Guid; the value is
        /// forwarded as given with no parsing.
        /// </summary>
        public Task<bool> UpdateScriptUuidInDefinitionAsync(string sensorUuid, string sensorName, string userSid)
        {
            return customQueryProvider.UpdateScriptUuidInDefinitionAsync(sensorUuid, sensorName, userSid);
        }
    }
}
