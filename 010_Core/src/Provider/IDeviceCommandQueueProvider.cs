using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Provider to serve device action Queue
    /// </summary>
    public interface IDeviceCommandQueueProvider
    {
        /// <summary>
        /// Add Model to Queue
        /// </summary>
        /// <param name="model">Object to save</param>
        /// <returns>True if added</returns>
        Task<bool> AddCommandToQueueAsync(DeviceActionQueueModel model);

        /// <summary>
        /// Add All Models to Queue
        /// </summary>
        /// <param name="models">Objects to save</param>
        /// <returns>True if added</returns>
        Task<bool> AddCommandToQueueAsync(IList<DeviceActionQueueModel> models);

        /// <summary>
        /// Get Next Command In Queue
        /// </summary>
        /// <returns>Next DeviceActionQueueModel in Queue or <code>null</code>/></returns>
        Task<DeviceActionQueueModel> GetNextCommandAsync();

        /// <summary>
        /// Get All Commands In Queue
        /// </summary>
        /// <returns>All DeviceActionQueueModel in Queue or <code>null</code>/></returns>
        Task<List<DeviceActionQueueModel>> GetAllCommandsInQueueAsync();

        /// <summary>
        /// Update Attemp count or Add Command To Queue if doesn't Exit
        /// </summary>
        /// <param name="command">DeviceActionQueueModel</param>
        /// <returns>True if success</returns>
        Task<bool> UpdateAttemptCountOrAddDeviceCommandQueueAsync(DeviceActionQueueModel command);

        /// <summary>
        /// Remove Command by command ID
        /// </summary>
        /// <param name="commandId">command Id</param>
        /// <returns>Task</returns>
        Task RemoveCommandFromQueueAsync(string commandId);
    }
}
