/*
 * Business-layer contract for a persisted queue of device commands: add one, fetch the next, list
 * all, remove one, and a combined call that updates a command's attempt count or adds it.
 */
using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface IDeviceActionQueueBusiness
    {
        Task<bool> AddCommandToQueueAsync(DeviceActionQueueModel command);
        Task<DeviceActionQueueModel> GetNextCommandAsync();
        Task<List<DeviceActionQueueModel>> GetAllCommandsInQueueAsync();
        Task RemoveCommandFromQueueAsync(DeviceActionQueueModel command);
        Task<bool> UpdateAttemptCountOrAddDeviceCommandQueueAsync(DeviceActionQueueModel command);
    }
}
