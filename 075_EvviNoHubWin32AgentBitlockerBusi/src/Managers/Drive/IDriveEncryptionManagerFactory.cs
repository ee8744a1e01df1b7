using VELVEREN.Win32.Agent.Entity;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive
{
    /// <summary>
    /// To get the required drive encryption manager
    /// </summary>
    public interface IDriveEncryptionManagerFactory
    {
        /// <summary>
        /// Gets a list of encryption managers matching the encryptionType
        /// </summary>
        /// <param name="encryptionType">The encryption type - full/silent/gpo</param>
        /// <returns>A list of encryption manager objects</returns>
        List<IDriveEncryptionManager> GetEncryptionManagers(EncryptionType encryptionType);

        /// <summary>
        /// Gets the single operating system encryption manager
        /// </summary>
        /// <returns> the encryption manager for the operating system</returns>
        public IDriveEncryptionManager GetOsDriveEncryptionManager();

        /// <summary>
        /// Gets the encryption manager for the fixed particular drives
        /// </summary>
        /// <returns> the encryption manager for the drive</returns>
        public IDriveEncryptionManager GetFixedDriveEncryptionManager();
    }
}
