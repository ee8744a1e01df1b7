using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

/// <summary>
/// UAP implementation of <see cref="IWebLinkBookmarkDialogService"/>.
/// </summary>
public class WebLinkBookmarkDialogService : IWebLinkBookmarkDialogService
{
    private readonly IUIDispatcher uiDispatcher;
    private readonly IGenericDialogQueueService genericDialogQueueService;

    public WebLinkBookmarkDialogService(IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService)
    {
        uiDispatcher = dispatcher;
        this.genericDialogQueueService = genericDialogQueueService;
    }

    /// <summary>
    /// Shows the add form for no tile and the update form for a tile; the result is the dialog's
    /// own answer.
    /// </summary>
    public async Task<bool> ShowAsync(WebLinkTile webLinkTile = default)
    {
        // The dialog is created and enqueued on the UI thread; the outer Task finishes on
        // queueing, and the inner Task when the dialog closes.
        var asyncOperation = new TaskCompletionSource<Task<bool>>();
        await uiDispatcher.SafeActionAsync(() =>
        {
            var webLinkBookmarkDialog = new WebLinkBookmarkContentDialog(webLinkTile);

            // Enqueued so it shows after any dialog that is open already.
            genericDialogQueueService.EnqueueDialog(webLinkBookmarkDialog);
            asyncOperation.SetResult(webLinkBookmarkDialog.Task);
        }).ConfigureAwait(false);

        return await await asyncOperation.Task;
    }
}
