using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Captures the dispatcher of the constructing thread, so it must be created on the UI thread
    /// or every call will enqueue onto a null queue.
    /// </summary>
    public class UIDispatcherService : IUIDispatcher, IDisposable
    {
        private readonly DispatcherQueue dispatcherQueue;

        public UIDispatcherService(ILogger<UIDispatcherService> logger)
        {
            Logger = logger;
            // GetForCurrentThread returns null on a thread without a dispatcher queue, which would
            // make every later call throw.
            dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        }

        private ILogger<UIDispatcherService> Logger { get; }

        public void Dispose()
        {
            Dispose(true);
        }

        public void SafeAction(Action action)
        {
            SafeAction(action, DispatcherPriority.Normal);
        }

        public void SafeAction(Action action, DispatcherPriority priority)
        {
            var dispatchPriority = ConvertDispatcherPriority(priority);
            // On the UI thread the action runs inline and synchronously instead of being queued
            // behind other work.
            if (dispatcherQueue.HasThreadAccess)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Logger.LogError(e, nameof(SafeAction));
                    // Do not throw. This is consistent with the behavior of the
                    // SynchronizationContext as well since there is no way for us to
                    // differentiate between different exception types.
                }
            }
            else
            {
                // The outer catch covers TryEnqueue itself throwing, for example on a null queue;
                // the action's own failures are caught inside the lambda.
                try
                {
                    if (!dispatcherQueue.TryEnqueue(dispatchPriority, () =>
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            Logger.LogError(e, nameof(SafeAction));

                            // Do not throw. This is consistent with the behavior of the
                            // SynchronizationContext as well since there is no way for us to
                            // differentiate between different exception types.
                        }
                    }))
                    {
                        // When the enqueue is refused, the action silently never runs, and the
                        // caller gets no signal beyond this log.
                        Logger.LogCritical("Was unable to enqueue an action onto the DispatcherQueue.");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e, nameof(SafeAction));

                    // Do not throw. This is consistent with the behavior of the
                    // SynchronizationContext as well since there is no way for us to
                    // differentiate between different exception types.
                }
            }
        }

        public Task SafeActionAsync(Action action)
        {
            return SafeActionAsync(action, DispatcherPriority.Normal);
        }

        public Task SafeActionAsync(Action action, DispatcherPriority priority)
        {
            // The returned task reports action failures through SetException, unlike SafeAction,
            // which only logs them.
            var tcs = new TaskCompletionSource();
            var dispatchPriority = ConvertDispatcherPriority(priority);
            if (dispatcherQueue.HasThreadAccess)
            {
                try
                {
                    action();
                    tcs.SetResult();
                }
                catch (Exception e)
                {
                    Logger.LogError(e, nameof(SafeActionAsync));
                    tcs.SetException(e);

                    // Do not throw. This is consistent with the behavior of the
                    // SynchronizationContext as well since there is no way for us to
                    // differentiate between different exception types.
                }
            }
            else if (!dispatcherQueue.TryEnqueue(dispatchPriority, () =>
            {
                try
                {
                    action();
                    tcs.SetResult();
                }
                catch (Exception e)
                {
                    Logger.LogError(e, nameof(SafeActionAsync));
                    tcs.SetException(e);

                    // Do not throw. This is consistent with the behavior of the
                    // SynchronizationContext as well since there is no way for us to
                    // differentiate between different exception types.
                }
            }))
            {
                Logger.LogCritical("Was unable to enqueue an action onto the DispatcherQueue.");
                tcs.SetException(new InvalidOperationException("Was unable to enqueue an action onto the DispatcherQueue."));
            }

            // When running inline the task is already finished on return; otherwise it completes
            // on the UI thread after the action runs.
            return tcs.Task;
        }

        public Task<T> SafeFuncAsync<T>(Func<T> func)
        {
            return SafeFuncAsync(func, DispatcherPriority.Normal);
        }

        public Task<T> SafeFuncAsync<T>(Func<T> func, DispatcherPriority priority)
        {
            var tcs = new TaskCompletionSource<T>();
            var dispatchPriority = ConvertDispatcherPriority(priority);
            if (dispatcherQueue.HasThreadAccess)
            {
                try
                {
                    T result = func();
                    tcs.SetResult(result);
                }
                catch (Exception e)
                {
                    // Logs under the SafeActionAsync name, so failures from both methods look
                    // alike in the log.
                    Logger.LogError(e, nameof(SafeActionAsync));
                    tcs.SetException(e);

                    // Do not throw. This is consistent with the behavior of the
                    // SynchronizationContext as well since there is no way for us to
                    // differentiate between different exception types.
                }
            }
            else if (!dispatcherQueue.TryEnqueue(dispatchPriority, () =>
            {
                try
                {
                    var result = func();
                    tcs.SetResult(result);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, nameof(SafeActionAsync));
                    tcs.SetException(e);

                    // Do not throw. This is consistent with the behavior of the
                    // SynchronizationContext as well since there is no way for us to
                    // differentiate between different exception types.
                }
            }))
            {
                Logger.LogCritical("Was unable to enqueue an action onto the DispatcherQueue.");
                tcs.SetException(new InvalidOperationException("Was unable to enqueue an action onto the DispatcherQueue."));
            }

            return tcs.Task;
        }

        private DispatcherQueuePriority ConvertDispatcherPriority(DispatcherPriority priority)
        {
            // Idle has no queue equivalent and is mapped to Low; any unlisted value falls back to
            // Normal.
            return priority switch
            {
                DispatcherPriority.Low => DispatcherQueuePriority.Low,
                DispatcherPriority.Idle => DispatcherQueuePriority.Low,
                DispatcherPriority.High => DispatcherQueuePriority.High,
                _ => DispatcherQueuePriority.Normal
            };
        }

        private void Dispose(bool disposing)
        {
        }
    }
}
