using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// Awaitable waits on wait handles, and fire-and-forget tasks.
    /// </summary>
    public static class WaitHandleExtensions
    {
        /// <summary>
        /// Let a task run on without awaiting it; a failure is logged instead of going unobserved.
        /// Generic, so that where a plain Forget(this Task) is in scope too (the agent's own), that one is
        /// chosen rather than the call being ambiguous.
        /// </summary>
        public static void Forget<TTask>(this TTask task)
            where TTask : Task
        {
            task?.ContinueWith(
                t => Utils.Logger?.LogWarning(t.Exception?.GetBaseException(), "{currentMethod} | Forgotten task failed.", nameof(Forget)),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Wait for the handle without blocking a thread. True when signaled; throws when cancelled.
        /// </summary>
        public static Task<bool> WaitOneAsync(this WaitHandle handle, CancellationToken cancellationToken) =>
            handle.WaitOneAsync(Timeout.Infinite, cancellationToken);

        /// <summary>
        /// Wait for the handle without blocking a thread. True when signaled, false when the time ran out;
        /// throws when cancelled.
        /// </summary>
        public static Task<bool> WaitOneAsync(this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken) =>
            handle.WaitOneAsync((int)timeout.TotalMilliseconds, cancellationToken);

        /// <summary>
        /// Wait for the handle without blocking a thread. True when signaled, false when the time ran out
        /// (0 only tests the handle); throws when cancelled.
        /// </summary>
        public static async Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (handle.WaitOne(0))
                return true;
            if (millisecondsTimeout == 0)
                return false;

            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var registration = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) => completion.TrySetResult(!timedOut), null, millisecondsTimeout, true);
            try
            {
                using (cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken)))
                    return await completion.Task.ConfigureAwait(false);
            }
            finally
            {
                registration.Unregister(null);
            }
        }
    }
}
