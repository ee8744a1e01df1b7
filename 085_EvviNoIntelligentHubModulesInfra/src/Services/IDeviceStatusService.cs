using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// GetDeviceStatus should run before ConfigureDevice, so the settings reflect the current
    /// status. checkChanged limits the work to changed status.
    /// </summary>
    public interface IDeviceStatusService
    {
        /// <summary>
        /// Configures the device Access settings like IDP
        /// </summary>
        /// <returns></returns>
        Task<bool> ConfigureDevice();

        /// <summary>
        /// Gets device status
        /// </summary>
        /// <returns></returns>
        Task<bool> GetDeviceStatus(bool checkChanged = false);
    }
}
