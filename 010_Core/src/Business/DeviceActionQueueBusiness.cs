using Core.Model;
using Core.Provider;
using System.Threading.Tasks;

namespace Core.Business
{
    /// <summary>
    /// Wraps the command queue provider; commands are removed by ActionId.
    /// </summary>
    public class DeviceActionQueueBusiness : IDeviceActionQueueBusiness
    {
        private readonly IDeviceCommandQueueProvider provider;

        public DeviceActionQueueBusiness(IDeviceCommandQueueProvider provider)
        {
            this.provider = provider;
        }

        /// <param name="command"></param>
        /// <summary>
        /// Add command to queue
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> AddCommandToQueueAsync(DeviceActionQueueModel command)
        {
            return provider.AddCommandToQueueAsync(command);
        }

        /// <summary>
        /// Get next command to run
        /// </summary>
        /// <returns>DeviceActionQueueModel</returns>
        public Task<DeviceActionQueueModel> GetNextCommandAsync()
        {
            // Which command counts as next, and whether it is removed, is decided by the provider.
            return provider.GetNextCommandAsync();
        }

        /// <summary>
        /// Get All commands to run
        /// </summary>
        /// <returns>DeviceActionQueueModel</returns>
        public Task<System.Collections.Generic.List<DeviceActionQueueModel>> GetAllCommandsInQueueAsync()
        {
            return provider.GetAllCommandsInQueueAsync();
        }

        /// <param name="command"></param>
        /// <summary>
        /// Update command attempt count
        /// </summary>
        /// <returns>bool</returns>
        public Task<bool> UpdateAttemptCountOrAddDeviceCommandQueueAsync(DeviceActionQueueModel command)
        {
            // Used on retry: it bumps the attempt count, or adds the command if it is absent.
            return provider.UpdateAttemptCountOrAddDeviceCommandQueueAsync(command);
        }

        /// <param name="command"></param>
        /// <summary>
        /// Remove Command from queue after success
        /// </summary>
        /// <returns>bool</returns>
        public Task RemoveCommandFromQueueAsync(DeviceActionQueueModel command)
        {
            // Only ActionId is used, so a null command throws NullReferenceException here.
            return provider.RemoveCommandFromQueueAsync(command.ActionId);
        }
    }
}
