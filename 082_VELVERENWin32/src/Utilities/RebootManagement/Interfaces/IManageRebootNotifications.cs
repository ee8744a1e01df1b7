using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Notification;

namespace VELVEREN.Win32.Utilities.RebootManagement.Interfaces
{
    /// <summary>
    /// To Manage reboot notification
    /// </summary>
    public interface IManageRebootNotifications
    {
        /// <summary>
        /// To Alert Reboot Notification
        /// </summary>
        Task AlertRebootNotificationAsync(RebootNotificationTypeEnum type, DateTime deadline);

        /// <summary>
        /// To Alert Reboot Complete Notification
        /// </summary>
        Task AlertRebootCompleteNotificationAsync();
    }
}
