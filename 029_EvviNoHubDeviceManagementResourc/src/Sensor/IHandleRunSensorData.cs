using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Core.Model;

namespace EvviNo.Hub.DeviceManagementResources.Sensor
{
    /// <summary>
    /// Gives the custom query a sensor runs.
    /// </summary>
    public interface IHandleRunSensorData
    {
        Task<CustomQueryDetailModel> GetCustomQueryToExecuteAsync(SensorPartialDefinition definition, Guid versionGuid, string userSid);
    }
}
