using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.RebootManagement.Interfaces
{
    /// <summary>
    /// To Manage Reboot
    /// </summary>
    public interface IEvaluateReboot
    {
        /// <summary>
        /// To evaluate Reboot
        /// </summary>
        Task EvaluateAsync();

        /// <summary>
        /// To initiate reboot
        /// </summary>
        Task InitiateRebootAsync(int timeout, bool isForcedReboot = false);

        /// <summary>
        /// To Delete Reboot Settings
        /// </summary>
        Task DeleteRebootSettingsAsync();

        /// <summary>
        /// Evaluate and schedule reboot
        /// </summary>
        Task EvaluateAndScheduleRebootsAsync();
    }
}
