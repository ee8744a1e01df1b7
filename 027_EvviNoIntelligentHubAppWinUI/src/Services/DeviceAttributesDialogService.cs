/*
 * Shows a dialog with a device's detail attributes through the shared dialog queue and returns the
 * bool that the dialog's task completes with. Construction and enqueueing happen in a UI
 * dispatcher callback. The dialog's completion Task is passed out through a TaskCompletionSource
 * and then awaited. Exceptions are logged with the exception object and mapped to false.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class DeviceAttributesDialogService : IDeviceAttributesDialogService
    {
        private readonly ILogger<DeviceAttributesDialogService> logger;
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;

        public DeviceAttributesDialogService(ILogger<DeviceAttributesDialogService> logger, IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService)
        {
            this.logger = logger;
            uiDispatcher = dispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        public async Task<bool> ShowAsync(DeviceDetailAttributes deviceDetailAttributes)
        {
            try
            {
                var taskCompletionSource = new TaskCompletionSource<Task<bool>>();
                // The dialog must be constructed on the UI thread, so the callback builds it there
                // before the Task can be captured.
                await uiDispatcher.SafeActionAsync(() =>
                {
                    var deviceAttributesContentDialog = new DeviceAttributesContentDialog(deviceDetailAttributes);
                    genericDialogQueueService.EnqueueDialog(deviceAttributesContentDialog);

                    taskCompletionSource.SetResult(result: deviceAttributesContentDialog.Task);
                }).ConfigureAwait(false);
                // The first await waits for the callback to publish the Task, and the second waits
                // for the dialog to finish.
                return await await taskCompletionSource.Task;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error display device detail content dialog");
            }

            // Only the catch path reaches here, so callers cannot tell a failure from a false
            // answer from the dialog.
            return false;
        }
    }
}
