using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Prepare
{
    /// <summary>
    /// Prepare the device for encryption.
    /// </summary>
    public interface IPrepareManager
    {
        /// <summary>
        /// To prepare the device for encryption.
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        /// <returns>The execution result to tell whether the device is prepared or not.</returns>
        public Task<ExecutionStatus> PrepareForEncryptionAsync(EncryptionDetails encryptionDetails);

        /// <summary>
        /// To prepare Bitlocker to go Volume for encryption.
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        /// <returns>Task</returns>
        public Task PrepareForBitlockerToGoEncryptionAsync(EncryptionDetails encryptionDetails);
    }
}
