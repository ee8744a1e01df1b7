/*
 * Shows a dialog listing a device's EULAs and returns the EnrollmentEulaContent that the dialog's
 * task completes with. The dialog is built from the device id, its display name and the collection
 * inside a UI dispatcher callback, then enqueued on the shared dialog queue. A
 * TaskCompletionSource carries its completion Task out of the callback. Nothing is caught here, so
 * exceptions propagate to the caller.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using System;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class DeviceEulasDialogService : IDeviceEulasDialogService
    {
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService dialogQueueService;

        public DeviceEulasDialogService(IUIDispatcher uiDispatcher, IGenericDialogQueueService dialogQueueService)
        {
            this.uiDispatcher = uiDispatcher;
            this.dialogQueueService = dialogQueueService;
        }

        public async Task<EnrollmentEulaContent> ShowAsync(string deviceUdid, string deviceFriendlyName, ObservableCollection<EnrollmentEulaContent> eulas)
        {
            var taskCompletionSource = new TaskCompletionSource<Task<EnrollmentEulaContent>>();

            await uiDispatcher.SafeActionAsync(() =>
            {
                var messageContentDialog = new DeviceEulasDialog(deviceUdid, deviceFriendlyName, eulas);
                dialogQueueService.EnqueueDialog(messageContentDialog);
                taskCompletionSource.SetResult(result: messageContentDialog.Task);
            }).ConfigureAwait(false);
            // The first await returns the dialog's Task and the second waits for its EulaContent
            // result.
            return await await taskCompletionSource.Task;
        }
    }
}
