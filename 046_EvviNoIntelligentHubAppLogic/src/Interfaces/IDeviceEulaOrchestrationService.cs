using EvviNo.IntelligentHub.App.Logic.Models.Support;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Service to handle device eula orchestration
    /// </summary>
    public interface IDeviceEulaOrchestrationService
    {
        /// <summary>
        /// Load EULA status for a device
        /// </summary>
        /// <param name="deviceUdid">Udid of the device to represent in eula status</param>
        /// <returns>Device Eula status ViewModel</returns>
        Task<DeviceEulaStatus> LoadEulaStatusAsync(string deviceUdid);

        /// <summary>
        /// Execute complete flow for "View EULA" functionality
        /// Load Eula Status => If any Eula is found to be pending => Display Eula Dialog
        /// </summary>
        /// <param name="device">Current device</param>
        /// <returns>Updated device Eula status</returns>
        Task<DeviceEulaStatus> ExecuteViewEulaFlowAsync(MyDeviceTile device);
    }
}
