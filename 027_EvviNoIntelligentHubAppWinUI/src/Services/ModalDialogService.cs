/*
 * Turns navigation requests into modal ContentDialogs and shows them one at a time.
 * NavigateToNextPage builds a dialog on the UI thread from the page type and its
 * NavigationParameters, adds it to a concurrent queue and asks for a queue run. ProcessQueueAsync
 * holds a one-slot semaphore and, for each dequeued dialog, shows it through the dispatcher and
 * waits for it to close before taking the next. StartQueueProcessing keeps at most one run
 * subscribed, and when a run completes it starts another if dialogs are still waiting.
 */
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Concurrent;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.WinUI.CustomControls;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class ModalDialogService : IModalDialogService, IHubNavigationService
    {
        /// <summary>
        /// Dialogs that are built but not yet shown, drained first in, first out by the queue run.
        /// </summary>
        private ConcurrentQueue<ContentDialog> DialogQueue { get; } = new ConcurrentQueue<ContentDialog>();

        /// <summary>
        /// The initial and maximum counts of one let only one ProcessQueueAsync loop drain the
        /// queue at a time.
        /// </summary>
        private SemaphoreSlim QueueSemaphore { get; } = new SemaphoreSlim(1, 1);

        public ModalDialogService(
            ILogger<ModalDialogService> logger,
            IUIDispatcher dispatcher,
            IDialogHelper dialogHelper)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(dispatcher, nameof(dispatcher));
            UIDispatcher = dispatcher;

            Validator.ValidateObject(dialogHelper, nameof(dialogHelper));
            this.DialogHelper = dialogHelper;
        }

        private ILogger<ModalDialogService> Logger { get; }

        private IUIDispatcher UIDispatcher { get; }

        private IDialogHelper DialogHelper { get; }

        private ContentDialog Dialog { get; set; }

        /// <summary>
        /// A parameter that is not NavigationParameters is dropped and nothing is shown; as async
        /// void, the method returns to its caller at the first await.
        /// </summary>
        public async void NavigateToNextPage(Experience nextPage, object param = null, bool forceNavigate = false)
        {
            if (param is not NavigationParameters navParam)
            {
                return;
            }

            await this.UIDispatcher.SafeActionAsync(() =>
            {
                // Each call creates its own dialog instance, so a dialog that is showing or
                // queued keeps its content, root and data context.
                var dialog = new GenericContentDialog();
                this.Dialog = dialog;

                // The page type is built through its parameterless constructor and cast to
                // IContentDialog; it becomes the dialog's content and supplies its DataContext, so
                // bindings inside the dialog resolve against the page's data context.
                var contentDialog = (IContentDialog)Activator.CreateInstance(nextPage.PageType);
                if (contentDialog != null)
                {
                    contentDialog.SetNavigationParameters(navParam);

                    dialog.Content = contentDialog;
                    dialog.XamlRoot = this.DialogHelper.Element.XamlRoot;
                    dialog.DataContext = contentDialog.DataContext;
                }

                // Every request is queued and shown after any dialog already showing closes.
                this.DialogQueue.Enqueue(dialog);
                StartQueueProcessing();
            });
        }

        private bool isOpen = false;
        private async Task ProcessQueueAsync()
        {
            // If the semaphore is not free within 10 ms, this call shows nothing; the queued
            // dialogs wait until a completion handler in StartQueueProcessing finds the queue
            // non-empty and starts again.
            if (await this.QueueSemaphore.WaitAsync(10))
            {
                try
                {
                    while (this.DialogQueue.TryDequeue(out ContentDialog? dialog))
                    {
                        // An async lambda wrapped in Action gives the dispatcher nothing to await
                        // for the dialog's lifetime, so this source is what makes the loop wait
                        // until ShowAsync returns.
                        var taskCompletionSource = new TaskCompletionSource<bool>();

                        await this.UIDispatcher.SafeActionAsync(new Action(async () =>
                        {
                            try
                            {
                                this.isOpen = true;
                                await dialog.ShowAsync();
                                taskCompletionSource.SetResult(true);
                                this.isOpen = false;
                            }
                            catch (Exception dialogEx)
                            {
                                Logger.LogError("xaml root value for {Element} was {XamlRoot}", DialogHelper.Element, DialogHelper.Element.XamlRoot);
                                Logger.LogError(dialogEx, nameof(ProcessQueueAsync));
                                this.isOpen = false;
                                // Completing with false lets the loop move on to the next dialog
                                // even when showing this one throws.
                                taskCompletionSource.TrySetResult(false);
                            }
                        }));

                        await taskCompletionSource.Task;
                    }
                }
                finally
                {
                    this.QueueSemaphore.Release();
                }
            }
        }

        private IDisposable backgroundHandler;

        // Creating a separate Task based process to show the queued Dialogs as we are already experiencing
        // dialog being not shown on main Content part when processed as part of UIDispatcher queue.
        private void StartQueueProcessing()
        {
            // A non-null handler means a run is already subscribed, and that run's loop or its
            // restart picks up new dialogs.
            if (backgroundHandler == null)
            {
                backgroundHandler = ProcessQueueAsync().ToObservable().Subscribe(_ =>
                {
                    Logger?.LogInformation("Completed showing Dialogs.");
                }, ex =>
                {
                    Logger?.LogError(ex, nameof(StartQueueProcessing));
                    backgroundHandler?.Dispose();
                    backgroundHandler = null;
                }, () =>
                {
                    // Clearing the handler before the check lets the recursive call subscribe a
                    // fresh run for dialogs enqueued after the loop's last TryDequeue.
                    backgroundHandler?.Dispose();
                    backgroundHandler = null;

                    if (!this.DialogQueue.IsEmpty)
                    {
                        StartQueueProcessing();
                    }
                });
            }
        }
    }
}
