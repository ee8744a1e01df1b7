using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.SuspendResume
{
    /// <summary>
    /// Contract for suspend resume methods
    /// </summary>
    public interface ISuspendResumeHelper
    {
        /// <summary>
        /// Verifies Bitlocker Pending Reboot Count
        /// </summary>
        /// <returns> should resume, enable encryption </returns>
        Task<(bool shouldResume, bool enableEncryption)> VerifyBitlockerPendingRebootCountAsync();
    }
}
