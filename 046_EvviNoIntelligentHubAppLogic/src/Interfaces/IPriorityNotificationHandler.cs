using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Priority notification UI handling
    /// </summary>
    public interface IPriorityNotificationHandler
    {
        /// <summary>
        /// Take priority notification from notification manager and handles its delivery end to end with the help of Priority notification dialog
        /// </summary>
        /// <param name="priorityNotification">Priority notification model from notification manager (Notification model)</param>
        /// <param name="isHistoryNotification">Boolean flag to differentiate live and history notification type</param>
        /// <returns>Priority notification dialog UI</returns>
        Task HandlePriorityNotificationAsync(Notification priorityNotification, bool isHistoryNotification = false);
    }
}
