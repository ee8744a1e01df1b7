/*
 * Creates PriorityNotificationContentDialog on the UI thread through the dispatcher and enqueues
 * it in the generic dialog queue. The caller awaits the view model's ContentDailogTask to get the
 * bool result. ShowAsync builds the dialog from a full notification model; ShowUserInputOnlyAsync
 * builds it from only a notification id and a button action.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using WinUIPriorityNotificationModel = EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class PriorityNotificationDialogService : IPriorityNotificationDialogService
    {
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;

        public PriorityNotificationDialogService(IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService)
        {
            uiDispatcher = dispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        public async Task<bool> ShowAsync(PriorityNotificationModel priorityNotificationModel, bool isHistoryNotification = false)
        {
            // The source holds the dialog task so it can be returned from outside the UI lambda.
            var taskCompletionSource = new TaskCompletionSource<Task<bool>>();
            // With no ConfigureAwait(false), this continuation resumes on the captured context,
            // unlike the EULA dialog service.
            await uiDispatcher.SafeActionAsync(
                () =>
                {
                    WinUIPriorityNotificationModel.PriorityNotificationContentDialog contentDialog = new(priorityNotificationModel, isHistoryNotification);
                    genericDialogQueueService.EnqueueDialog(contentDialog);
                    taskCompletionSource.SetResult(contentDialog.ViewModel.ContentDailogTask);
                }
            );
            // The outer await yields the dialog's task once the lambda has set it, and the inner
            // await waits until the dialog completes with its bool.
            return await await taskCompletionSource.Task;
        }

        public async Task<bool> ShowUserInputOnlyAsync(string notificationId, ButtonActions buttonAction)
        {
            var taskCompletionSource = new TaskCompletionSource<Task<bool>>();
            await uiDispatcher.SafeActionAsync(
                () =>
                {
                    // This constructor takes only the id and the button action, so no model is
                    // passed in.
                    WinUIPriorityNotificationModel.PriorityNotificationContentDialog contentDialog = new(notificationId, buttonAction);
                    genericDialogQueueService.EnqueueDialog(contentDialog);
                    taskCompletionSource.SetResult(contentDialog.ViewModel.ContentDailogTask);
                }
            );
            return await await taskCompletionSource.Task;
        }
    }
}
