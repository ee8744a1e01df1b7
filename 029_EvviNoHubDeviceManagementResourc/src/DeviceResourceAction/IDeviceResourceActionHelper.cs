using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.DeviceManagementResources.DeviceResourceAction
{
    /// <summary>
    /// Records device resource actions on the server.
    /// </summary>
    public interface IDeviceResourceActionHelper
    {
        Task<Result<List<Entities.DeviceResourceAction>>> AddDeviceResourceAction(List<DeviceResourceActionModel> deviceResourceActionList);
    }
}
