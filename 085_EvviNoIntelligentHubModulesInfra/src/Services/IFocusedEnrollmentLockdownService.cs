using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// interface for service containing methods for handling lockdown for limited enrolled devices
    /// </summary>
    public interface IFocusedEnrollmentLockdownService
    {
        /// <summary>
        /// true turns lockdown on and false turns it off; the result reports success.
        /// </summary>
        Task<bool> SetLockdownAsync(bool enableLockdown);
    }
}
