/*
 * Shows the ThinApp package dialog for an entitlement and returns the dialog's bool result. The
 * dialog is built and queued on the UI thread through the dispatcher, and its completion task is
 * passed back to the caller through a TaskCompletionSource.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    ///<inheritdoc/>
    public class ThinappPackageContentDialogService : IThinappPackageContentDialogService
    {
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;

        public ThinappPackageContentDialogService(IUIDispatcher uiDispatcher, IGenericDialogQueueService genericDialogQueueService)
        {
            this.uiDispatcher = uiDispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        public async Task<bool> ShowAsync(Entitlement entitlement)
        {
            // Carries the dialog's own task out of the UI callback, where the dialog is created.
            var taskCompletionSource = new TaskCompletionSource<Task<bool>>();
            await uiDispatcher.SafeActionAsync(() =>
            {
                var dialog = new ThinappPackageContentDialog(entitlement);
                genericDialogQueueService.EnqueueDialog(dialog);
                taskCompletionSource.SetResult(dialog.ContentDialogTask);
            });
            // The first await yields the dialog's task; the second waits for the dialog to finish
            // and returns its bool.
            return await await taskCompletionSource.Task;
        }
    }
}
