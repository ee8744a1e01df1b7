/*
 * Shows a confirmation dialog for a device action through the shared dialog queue and returns
 * whether the user confirmed. The dialog is built and enqueued inside a UI dispatcher callback. A
 * TaskCompletionSource hands the dialog's completion Task back out, and the method then awaits it.
 * Any exception from dispatching, building or awaiting the dialog is logged and turns into false.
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
    public class DeviceActionConfirmationDialogService : IDeviceActionConfirmationDialogService
    {
        private readonly ILogger<DeviceActionConfirmationDialogService> logger;
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;

        public DeviceActionConfirmationDialogService(ILogger<DeviceActionConfirmationDialogService> logger, IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService)
        {
            this.logger = logger;
            uiDispatcher = dispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        /// <summary>
        /// The tile defaults to null and is passed unchanged to the dialog constructor.
        /// </summary>
        public async Task<bool> ShowAsync(DeviceActionTile deviceActionTile = null)
        {
            try
            {
                var taskCompletionSource = new TaskCompletionSource<Task<bool>>();
                await uiDispatcher.SafeActionAsync(() =>
                {
                    var deviceActionConfirmationContentDialog = new DeviceActionConfirmationContentDialog(deviceActionTile);
                    genericDialogQueueService.EnqueueDialog(deviceActionConfirmationContentDialog);
                    taskCompletionSource.SetResult(result: deviceActionConfirmationContentDialog.Task);
                }).ConfigureAwait(false);

                // The outer await gets the dialog's Task, and the inner one waits for the user's
                // answer.
                return await await taskCompletionSource.Task;
            }
            catch (Exception ex)
            {
                logger.LogError("Error showing device action content dialog {ex}", ex);
            }

            // Reached only after an exception, so a false result can mean either a decline or a
            // failure.
            return false;
        }
    }
}
