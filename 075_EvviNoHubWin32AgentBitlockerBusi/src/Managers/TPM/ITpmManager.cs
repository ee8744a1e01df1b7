using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.TPM
{
    /// <summary>
    /// To manages the tpm states
    /// </summary>
    public interface ITpmManager
    {
        /// <summary>
        /// Check if the TPM is present
        /// </summary>
        /// <returns>return true or false for success</returns>
        bool IsPresent();

        /// <summary>
        /// Check if the TPM is activated in the BIOS
        /// </summary>
        /// <returns>return true or false for success</returns>
        bool IsActivated();

        /// <summary>
        /// To activate the TPM in the BIOS prior to Toggling CLEAR command.
        /// </summary>
        /// <returns>true or false for success.</returns>
        bool Activate();

        /// <summary>
        /// To check if the TPM is Initalized
        /// </summary>
        /// <returns>true or false for success</returns>
        bool IsInitialized();

        /// <summary>
        /// To Validate the TPM, if the status is reported in the last 24 hours
        /// </summary>
        /// <param name="restartRequired">The variable to tell whether the reboot is required or not</param>
        /// <returns>true/false for its success or failure</returns>
        public bool ValidateTPM(out bool restartRequired);

        /// <summary>
        /// To check the TPM status and resume the bitlocker once it is initialized
        /// </summary>
        public Task CheckTpmStatusAndResumeBitlockerAsync(BitlockerAuthenticationModeType authenticationMode, bool? suspendBitlockeUntilTpmIsInitialized);
    }
}
