using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Orchestrator
{
    /// <summary>
    /// To orchestrate the bitlocker operations
    /// </summary>
    public interface IBitLockerOrchestrator
    {
        /// <summary>
        /// To Decrypt the bitlocker systems
        /// </summary>
        /// <param name="retainBitlockerEncryption">To check if the bitlocker encryption needs to be retained</param>
        /// <returns>The execution result</returns>
        public Task<ExecutionResult> DecryptAsync(string retainBitlockerEncryption);

        /// <summary>
        /// To Encrypt the bitlocker systems
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        /// <param name="isLocalEnforcement">If local enforcement</param>
        /// <returns>The execution status</returns>
        public Task<ExecutionStatus> EncryptAsync(EncryptionDetails encryptionDetails, bool isLocalEnforcement);

        /// <summary>
        /// To Suspend Bitlocker
        /// </summary>
        /// <param name="encryptionType">The encryption type</param>
        /// <param name="rebootCount">Reboot count in case of system</param>
        /// <returns>The execution status</returns>
        public Task<ExecutionResult> SuspendAsync(EncryptionType encryptionType, uint rebootCount);

        /// <summary>
        /// To resume bitlocker
        /// </summary>
        /// <param name="encryptionType">The encryption Type</param>
        /// <returns>The execution status</returns>
        public Task<ExecutionResult> ResumeAsync(EncryptionType encryptionType);
    }
}
