/*
 * Shows the view-recovery-key dialog for a device identifier and returns its bool result. The
 * dialog is built and queued on the UI thread, and its task is passed back through a
 * TaskCompletionSource. Any failure is logged and turned into false.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class ViewRecoveryKeyDialogService : IViewRecoveryKeyDialogService
    {
        private readonly ILogger<ViewRecoveryKeyDialogService> logger;
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;

        public ViewRecoveryKeyDialogService(
            ILogger<ViewRecoveryKeyDialogService> logger,
            IUIDispatcher dispatcher,
            IGenericDialogQueueService genericDialogQueueService)
        {
            this.logger = logger;
            uiDispatcher = dispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        public async Task<bool> ShowAsync(string deviceUdid)
        {
            // Failures in dispatching, in building the dialog or in the dialog's task all reach
            // the catch below, so the caller gets false instead of an exception.
            try
            {
                var taskCompletionSource = new TaskCompletionSource<Task<bool>>();

                //run it on UI
                await uiDispatcher.SafeActionAsync(() =>
                {
                    var dialog = new ViewRecoveryKeyContentDialog(deviceUdid);
                    genericDialogQueueService.EnqueueDialog(dialog);
                    taskCompletionSource.SetResult(dialog.Task);
                })
                .ConfigureAwait(false);
                // The outer await gets the dialog's task once the callback has run. The inner
                // await waits for the dialog to close. ConfigureAwait(false) above lets this
                // continue off the UI thread.
                return await await taskCompletionSource.Task;
            }
            catch (Exception ex)
            {
                logger.LogError("Error showing View Recovery Key dialog {ex}", ex);
            }
            // Reached only after the catch has logged an error.
            return false;
        }
    }
}
