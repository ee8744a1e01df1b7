/*
 * Shows the add-new-device dialog and reports its bool outcome. The dialog is created and queued
 * through the UI dispatcher, and its completion task is passed out through a TaskCompletionSource.
 * The caller then awaits that task. Any exception along the way is logged and turned into false.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class AddNewDeviceDialogService : IAddNewDeviceDialogService
    {
        private readonly ILogger<AddNewDeviceDialogService> logger;
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;
        public AddNewDeviceDialogService(ILogger<AddNewDeviceDialogService> logger, IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService)
        {
            this.logger = logger;
            uiDispatcher = dispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        public async Task<bool> ShowAsync()
        {
            try
            {
                // The source carries the dialog's task, not its result, since the dialog is only
                // created inside the dispatcher call and its outcome is known only when the user
                // finishes it.
                TaskCompletionSource<Task<bool>> taskCompletionSource = new TaskCompletionSource<Task<bool>>();
                await uiDispatcher.SafeActionAsync(() => 
                {
                    ContentDialogs.AddNewDeviceContentDialog dialog = new ContentDialogs.AddNewDeviceContentDialog(null);
                    genericDialogQueueService.EnqueueDialog(dialog);
                    taskCompletionSource.SetResult(dialog.Task);
                 }) .ConfigureAwait(false);
                // The outer await waits for the lambda to hand over the task, and the inner await
                // waits for the dialog's own result.
                var isDialogCompletionSucceeded = await await taskCompletionSource.Task;
                return isDialogCompletionSucceeded;
            }
            catch (Exception ex)
            {
                logger.LogError(ex,"Error showing add new device content dialog");
            }
            // Reached only when an exception was caught, so a failure to show the dialog looks the
            // same to the caller as a false result.
            return false;
        }
    }
}
