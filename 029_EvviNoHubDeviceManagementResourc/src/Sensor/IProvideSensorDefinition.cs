using System;
using System.Threading.Tasks;
using Core.Model;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.DeviceManagementResources.Sensor
{
    /// <summary>
    /// Gives a sensor's definition as the custom query to run.
    /// </summary>
    public interface IProvideSensorDefinition
    {
        Task<Result<CustomQueryDetailModel>> GetSensorDefinitionAsync(Guid sensorUuid, Guid versionUuid, string userSid);
    }
}
