/*
 * Declares a priority notification dialog that can also be shown for a history notification. It
 * also declares a dialog that asks only for user input on one button action.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IPriorityNotificationDialogService
    {
        Task<bool> ShowAsync(PriorityNotificationModel priorityNotificationModel, bool isHistoryNotification = false);

        Task<bool> ShowUserInputOnlyAsync(string notificationId, ButtonActions buttonAction);
    }
}
