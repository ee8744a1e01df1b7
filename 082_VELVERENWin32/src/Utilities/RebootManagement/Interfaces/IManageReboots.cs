using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Notification;

namespace VELVEREN.Win32.Utilities.RebootManagement.Interfaces
{
    /// <summary>
    /// To Manage Reboot
    /// </summary>
    public interface IManageReboots
    {
        /// <summary>
        /// this will update the snooze time received through agent tray applicaion
        /// </summary>
        Task UpdateSnoozeTimeAsync(RebootResponseType responseSnoozeTime);

        /// <summary>
        /// To Initiate Reboot
        /// </summary>
        Task InitiateRebootAsync(int timeout);

        /// <summary>
        /// To Delete Reboot Settings
        /// </summary>
        Task DeleteRebootSettingsAsync();
    }
}
