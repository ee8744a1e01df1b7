using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.AuthProtector
{
    /// <summary>
    /// Provides methods related to Auth Protector
    /// </summary>
    public interface IAuthProtectorManager
    {
        /// <summary>
        /// Find and Add Protector if Passphrase Protector is associated with Encryptable Drive
        /// </summary>
        Task AddAuthProtectorsAsync(EncryptionDetails encryptionDetails);

        /// <summary>
        /// Obtain and add passphrase into encryptable drive.
        /// </summary>
        bool AddStartupPassphrase(IEncryptableVolume encryptableVolume, string key);
    }
}
