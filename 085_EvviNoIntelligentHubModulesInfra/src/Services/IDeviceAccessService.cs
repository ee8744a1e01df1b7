using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// This method awaits DeviceStatus call to configure the device access state to unlock features accordingly.
    /// </summary>
    public interface IDeviceAccessService
    {
        /// <summary>
        /// This method awaits DeviceStatus call to configure the device access state to unlock features accordingly.
        /// </summary>
        Task ConfigureDevice(DeviceStatus deviceStatus);

        /// <summary>
        /// Renews tokens in the context of Device only access
        /// </summary>
        /// <param name="isForceRefresh"></param>
        /// <param name="forceReload"></param>
        /// <returns></returns>
        Task<bool> RenewTokens(bool isForceRefresh, bool forceReload);
    }
}
