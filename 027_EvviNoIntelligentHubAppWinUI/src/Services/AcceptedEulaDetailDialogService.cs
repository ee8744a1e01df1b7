/*
 * Shows the accepted EULA detail dialog for a device and completes once that dialog finishes. The
 * dialog is built and queued inside a UI dispatcher call, which hands the dialog's completion task
 * back through a TaskCompletionSource. The dialog's bool result is discarded, and no exception is
 * caught here.
 */
using System;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class AcceptedEulaDetailDialogService : IAcceptedEulaDetailDialogService
    {
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService dialogQueueService;

        public AcceptedEulaDetailDialogService(IUIDispatcher uiDispatcher, IGenericDialogQueueService dialogQueueService)
        {
            this.uiDispatcher = uiDispatcher;
            this.dialogQueueService = dialogQueueService;
        }

        public async Task ShowAsync(EnrollmentEulaContent eulaContent, string deviceFriendlyName)
        {
            // Holds the dialog's task rather than its result, because the dialog exists only after
            // the dispatcher has run the lambda below.
            TaskCompletionSource<Task<bool>> taskCompletionSource = new TaskCompletionSource<Task<bool>>();

            await uiDispatcher.SafeActionAsync(() =>
            {
                AcceptedEulaDetailDialog dialog =  new AcceptedEulaDetailDialog(eulaContent, deviceFriendlyName);
                dialogQueueService.EnqueueDialog(dialog);
                taskCompletionSource.SetResult(dialog.Task);
            }).ConfigureAwait(false);

            // The first await yields the dialog's task once the lambda has called SetResult; the
            // second waits for the dialog itself to complete.
            await await taskCompletionSource.Task;
        }
    }
}
