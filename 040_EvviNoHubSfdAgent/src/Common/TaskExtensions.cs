/*
 * Helpers for awaiting without capturing the synchronization context, for treating null tasks as
 * completed, and for turning a cancellation token into a task that finishes on cancel. The
 * WaitAnyAsync overloads build one task per wait handle followed by cancellation tasks, then await
 * whichever finishes first. They check cancellation before scanning for the lowest completed
 * handle index, using the return codes of WaitHandle.WaitAny.
 */
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Suppresses the current synchronization context for the current task
        /// </summary>
        public static ConfiguredTaskAwaitable SuppressContextFlow(this Task task)
        {
            return task.AsCompletedIfNull().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the non-generic overload, this one does not replace a null task.
        /// </summary>
        public static ConfiguredTaskAwaitable<T> SuppressContextFlow<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false);
        }

        public static Task AsCompletedIfNull(this Task task)
        {
            return task ?? Task.CompletedTask;
        }

        public static ValueTask AsCompletedIfNull(this ValueTask? task)
        {
            // A null ValueTask? becomes default(ValueTask), which is already completed
            // successfully.
            return task.GetValueOrDefault();
        }

        public static Task WhenCanceled(this CancellationToken cancellationToken)
        {
            // The registration is discarded, so the callback stays on the token until it fires or
            // its source is disposed.
            return WhenCanceled(cancellationToken, out _);
        }

        private static Task WhenCanceled(CancellationToken cancellationToken, out CancellationTokenRegistration registration)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            // If the token is already canceled, the callback runs at once and the task is complete
            // on return; for a token that can never be canceled, such as CancellationToken.None,
            // the task never completes.
            registration = cancellationToken.Register(
                s =>
                {
                    try
                    {
                        ((TaskCompletionSource<bool>)s).TrySetResult(true);
                    }
                    catch (Exception e)
                    {
                        Logger.TraceSource.Warning($"Exception due to task disposal: {e}");
                    }
                },
                taskCompletionSource);

            return taskCompletionSource.Task;
        }

        public static Task WhenCanceled(this CancellationTokenSource cancellationToken)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            var token = cancellationToken.Token;
            token.Register(
                s =>
                {
                    try
                    {
                        ((TaskCompletionSource<bool>)s).TrySetResult(true);
                    }
                    catch (Exception e)
                    {
                        Logger.TraceSource.Warning($"Exception due to task disposal: {e}");
                    }
                },
                taskCompletionSource);

            return taskCompletionSource.Task;
        }

        public static async Task<int> WaitAnyAsync(
            this WaitHandle[] handles,
            CancellationToken cancellationToken = default)
        {
            var tasks = new List<Task>();
            foreach (var handle in handles)
            {
                // Each handle's wait gets CancellationToken.None, so this method gives those waits
                // no way to stop once it returns.
                tasks.Add(handle.WaitOneAsync(CancellationToken.None));
            }
            CancellationTokenRegistration cancellationRegistration;
            tasks.Add(WhenCanceled(cancellationToken, out cancellationRegistration));
             
            await Task.WhenAny(tasks)
                .ConfigureAwait(false);
            cancellationRegistration.Dispose();

            // Cancellation is checked before the scan, so it wins even when a handle was also
            // signaled; if handles 0 and 2 are both signaled, the scan returns 0.
            if (cancellationToken.IsCancellationRequested)
            {
                return -1;
            }
            else
            {
                int index = 0;
                foreach (Task task in tasks)
                {
                    if (task.IsCompleted)
                    {
                        return index;
                    }
                    index++;
                }
				return -1;
			}
        }


        public static async Task<int> WaitAnyAsync(
            this WaitHandle[] handles,
            int millisecondsTimeout,
            CancellationToken cancellationToken = default)
        {
            var tasks = new List<Task>();

            foreach (var handle in handles)
            {
                tasks.Add(handle.WaitOneAsync(CancellationToken.None));
            }

            CancellationTokenSource timeoutCancellationSource = new CancellationTokenSource(millisecondsTimeout);
            // Timeout.Infinite (-1) maps to CancellationToken.None, whose task never completes; a
            // timeout below -1 makes the constructor above throw.
            var timeoutCancellation = millisecondsTimeout > Timeout.Infinite ? timeoutCancellationSource.Token : CancellationToken.None;
            tasks.Add(WhenCanceled(timeoutCancellation));
            CancellationTokenRegistration cancellationRegistration;
            tasks.Add(WhenCanceled(cancellationToken, out cancellationRegistration));

            try
            {
                await Task.WhenAny(tasks)
                    .ConfigureAwait(false);

                // The timeout is checked first, so when it and the caller's token have both fired
                // the result is WaitHandle.WaitTimeout rather than -1; handle indexes start at 0
                // because the cancellation tasks come after them.
                if (timeoutCancellation.IsCancellationRequested)
                {
                    return WaitHandle.WaitTimeout;
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    return -1;
                }

                int index = 0;
                foreach (Task task in tasks)
                {
                    if (task.IsCompleted)
                    {
                        return index;
                    }
                    index++;
                }
                return -1;
            }
            finally
            {
                timeoutCancellationSource?.Dispose();
                cancellationRegistration.Dispose();
            }
        }
    }
}
