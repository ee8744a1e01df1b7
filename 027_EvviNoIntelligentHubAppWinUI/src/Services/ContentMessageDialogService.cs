/*
 * Shows a MessageContentDialog for a given model through the shared dialog queue and returns the
 * user's result. The dialog has to be created and enqueued on the UI thread, so that work runs
 * inside the dispatcher callback. A TaskCompletionSource carries the dialog's own completion Task
 * out of the callback. Unlike some sibling services, this one does not catch exceptions, so any
 * failure reaches the caller.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using Microsoft.UI.Dispatching;
using System;
using EvviNo.IntelligentHub.App.WinUI.CustomControls;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class ContentMessageDialogService : IContentMessageDialogService
    {
        private readonly IUIDispatcher uiDispatcher;
        private readonly IGenericDialogQueueService genericDialogQueueService;

        public ContentMessageDialogService(IUIDispatcher dispatcher, IGenericDialogQueueService genericDialogQueueService)
        {
            uiDispatcher = dispatcher;
            this.genericDialogQueueService = genericDialogQueueService;
        }

        public async Task<ContentMessageDialogResult> ShowAsync(ContentMessageModel contentMessageModel)
        {
            var taskCompletionSource = new TaskCompletionSource<Task<ContentMessageDialogResult>>();
            await uiDispatcher.SafeActionAsync(() =>
            {
                var messageContentDialog = new MessageContentDialog { Model = contentMessageModel };
                genericDialogQueueService.EnqueueDialog(messageContentDialog);
                taskCompletionSource.SetResult(result: messageContentDialog.Task);
            });

            // The first await yields the dialog's Task once the callback has run, and the second
            // waits until the user closes the dialog.
            return await await taskCompletionSource.Task;
        }
    }
}
