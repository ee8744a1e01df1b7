/*
 * Shows queued ContentDialog instances one after another on the UI thread. EnqueueDialog attaches
 * each dialog to the XamlRoot of the helper's element, adds it to a concurrent queue and starts a
 * drain run unless backgroundHandler already tracks one. A run is guarded by a single-slot
 * semaphore and dequeues dialogs until the queue is empty, awaiting each dialog's close before
 * showing the next. When a run completes, the handle is cleared and a new run starts if dialogs
 * arrived meanwhile; a failed run is logged and cleared without a restart.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Controls;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// GenericDialogQueueService
    /// </summary>
    public class GenericDialogQueueService : IGenericDialogQueueService
    {
        /// <summary>
        /// BackgroundHandler
        /// </summary>
        private IDisposable backgroundHandler;

        /// <summary>
        /// DialogQueue
        /// </summary>
        private ConcurrentQueue<ContentDialog> DialogQueue { get; } = new ConcurrentQueue<ContentDialog>();

        /// <summary>
        /// QueueSemaphore
        /// </summary>
        private SemaphoreSlim QueueSemaphore { get; } = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger<GenericDialogQueueService> Logger { get; }

        /// <summary>
        /// UIDispatcher
        /// </summary>
        private IUIDispatcher UIDispatcher { get; }

        /// <summary>
        /// DialogHelper
        /// </summary>
        private IDialogHelper DialogHelper { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericDialogQueueService" /> class.
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="dispatcher">dispatcher</param>
        /// <param name="dialogHelper">dialogHelper</param>
        public GenericDialogQueueService(ILogger<GenericDialogQueueService> logger, IUIDispatcher dispatcher, IDialogHelper dialogHelper)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
            Validator.ValidateObject(dispatcher, nameof(dispatcher));
            UIDispatcher = dispatcher;
            Validator.ValidateObject(dialogHelper, nameof(dialogHelper));
            DialogHelper = dialogHelper;
        }

        /// <summary>
        /// EnqueueDialog
        /// </summary>
        /// <param name="dialog">dialog</param>
        public void EnqueueDialog(ContentDialog dialog)
        {
            // The XamlRoot is read from the helper element at enqueue time, not at show time; if
            // it is missing then, the later ShowAsync call fails into the catch that logs this
            // value.
            dialog.XamlRoot = this.DialogHelper.Element.XamlRoot;

            DialogQueue.Enqueue(dialog);

            StartQueueProcessing();
        }

        /// <summary>
        /// ProcessQueueAsync
        /// </summary>
        /// <returns>
        /// Returns <see cref="Task"/>
        /// </returns>
        private async Task ProcessQueueAsync()
        {
            // Waits at most 10 ms for the semaphore; if the slot stays taken, this run returns
            // without touching the queue, and the completion handler in StartQueueProcessing
            // starts a new run when items remain.
            if (await QueueSemaphore.WaitAsync(10))
            {
                try
                {
                    while (DialogQueue.TryDequeue(out var dialog))
                    {
                        // The loop awaits this source, which is set only after ShowAsync returns
                        // or throws, so the next dialog is dequeued only once the current one has
                        // closed or failed.
                        var taskCompletionSource = new TaskCompletionSource<bool>();
                        await UIDispatcher.SafeActionAsync(async () =>
                        {
                            try
                            {
                                await dialog.ShowAsync();
                                taskCompletionSource.SetResult(true);
                            }
                            catch (Exception e)
                            {
                                this.Logger.LogError("xaml root value for {Element} was {XamlRoot}", this.DialogHelper.Element, this.DialogHelper.Element.XamlRoot);
                                Logger.LogError(e, nameof(ProcessQueueAsync));
                                // Setting a result here keeps the await below from hanging on a
                                // dialog that failed to show, so the loop moves on to the next
                                // one.
                                taskCompletionSource.TrySetResult(false);
                            }
                        }, DispatcherPriority.Normal);

                        await taskCompletionSource.Task;
                    }
                }
                finally
                {
                    // Released in finally, so an exception escaping the loop does not leave every
                    // later run unable to take the slot.
                    QueueSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// StartQueueProcessing
        /// </summary>
        private void StartQueueProcessing()
        {
            // A non-null handle marks a run in progress, so further enqueues only add to the
            // queue.
            if (backgroundHandler == null)
            {
                backgroundHandler = ProcessQueueAsync()
                    .ToObservable()
                    .Subscribe(x => Logger?.LogInformation("Completed showing Dialogs."), ex =>
                    {
                        Logger?.LogError(ex, nameof(StartQueueProcessing));
                        backgroundHandler?.Dispose();
                        backgroundHandler = null;
                    }, () =>
                        {
                            backgroundHandler?.Dispose();
                            backgroundHandler = null;
                            // Picks up dialogs enqueued after the last TryDequeue found the queue
                            // empty, or left behind when the semaphore wait timed out.
                            if (!DialogQueue.IsEmpty)
                            {
                                StartQueueProcessing();
                            }
                        });
            }
        }
    }
}
