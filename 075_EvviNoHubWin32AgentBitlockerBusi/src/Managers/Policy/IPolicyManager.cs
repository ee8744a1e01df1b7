using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Policy
{
    /// <summary>
    /// Manages the registry settings changes for MBAM profile with just admx/ GPO settings
    /// </summary>
    public interface IPolicyManager
    {
        /// <summary>
        /// To set up the policy registrys in the local machine GPO registry.
        /// TPM+PIN
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        public void SetUpBitlockerProfileGpoSettings(EncryptionDetails encryptionDetails);

        /// <summary>
        /// To set up the policy registrys for bitlocker to go in the local machine GPO registry.
        /// TPM+PIN
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        public void SetUpBitlockerToGoProfileGpoSettings(EncryptionDetails encryptionDetails);

        /// <summary>
        /// To set up the registry settings required for TPM Protection.
        /// TPM+PIN
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        /// <param name="protectorType">The must match type</param>
        public Task SetUpRegistryKeysForTpmProtectionAsync(EncryptionDetails encryptionDetails, ProtectorType protectorType);

        /// <summary>
        /// To set up the registry settings required for passphrase protection
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        public void SetUpRegistryKeysForPassphraseProtection(EncryptionDetails encryptionDetails);

        /// <summary>
        /// To clean up the registry settings in the GPO Section
        /// </summary>
        public void CleanUpAllRegistrySettings();

        /// <summary>
        /// To Remove the bitlockerToGo Policy Settings
        /// </summary>
        public void RemoveBitlockerToGoPolicySettings();

        /// <summary>
        /// To cleanup the registry setting for different protector type.
        /// </summary>
        /// <param name="protectorType">Protector Type</param>
        public void RemoveGpoRegistrySettings(ProtectorType protectorType);
    }
}
