/*
 * Shows the launch-password dialog for an entitlement and waits for the user's answer. The dialog
 * is built on the UI thread through the dispatcher and added to the shared dialog queue. Its view
 * model's completion task is then handed back to the calling thread, which awaits it.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

public class LaunchPasswordContentDialogService : ILaunchPasswordContentDialogService
{
    private readonly IUIDispatcher uiDispatcher;
    private readonly IGenericDialogQueueService genericDialogQueueService;

    public LaunchPasswordContentDialogService(IUIDispatcher uiDispatcher, IGenericDialogQueueService genericDialogQueueService)
    {
        this.uiDispatcher = uiDispatcher;
        this.genericDialogQueueService = genericDialogQueueService;
    }

    public async Task<bool> ShowAsync(Entitlement entitlement, string launchClient)
    {
        // The source carries the dialog's own completion task rather than a bool, so the caller
        // gets that task as soon as the dialog is queued.
        var tcs = new TaskCompletionSource<Task<bool>>();

        await uiDispatcher.SafeActionAsync(() =>
        {
            var launchPasswordContentDialog = new LaunchPasswordContentDialog(entitlement, launchClient);
            genericDialogQueueService.EnqueueDialog(launchPasswordContentDialog);
            // This runs after the dialog is enqueued. The awaited task therefore belongs to a
            // dialog that is already waiting to be shown.
            tcs.SetResult(launchPasswordContentDialog.ViewModel.ContentDialogTask);
        });

        // The first await waits for the dispatcher action to hand over the inner task. The second
        // await waits for that task, which ends when the user answers the dialog.
        return await await tcs.Task;
    }
}
