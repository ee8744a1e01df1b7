/*
 * Shows the pending-device EULA dialog and returns the user's choice. The dialog is built on the
 * UI thread through the dispatcher and placed in the shared dialog queue. Its task is handed back
 * through a TaskCompletionSource and awaited.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using UWPModel = EvviNo.IntelligentHub.App.WinUI.ContentDialogs;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class PendingDeviceEulaDialogService : IPendingDeviceEulaDialogService
    {
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService dialogQueueService;

        public PendingDeviceEulaDialogService(IUIDispatcher dispatcher, IGenericDialogQueueService dialogQueueService)
        {
            uiDispatcher = dispatcher;
            this.dialogQueueService = dialogQueueService;
        }

        public async Task<Modules.Infra.Contract.Enums.ContentMessageDialogResult> ShowAsync(EnrollmentEulaContent eulaContent, MyDeviceTile affectedDevice)
        {
            // The source carries the dialog's task out of the dispatcher lambda. The first await
            // of the double await yields that task once the lambda has run, and the second waits
            // for the user's answer.
            var taskCompletionSource = new TaskCompletionSource<Task<Modules.Infra.Contract.Enums.ContentMessageDialogResult>>();
            await uiDispatcher.SafeActionAsync(
                () =>
                {
                    var dialog = new UWPModel.PendingDeviceEulaDialog(eulaContent, affectedDevice);
                    dialogQueueService.EnqueueDialog(dialog);
                    taskCompletionSource.SetResult(dialog.Task);
                }
            ).ConfigureAwait(false);
            return await await taskCompletionSource.Task;
        }
    }
}
