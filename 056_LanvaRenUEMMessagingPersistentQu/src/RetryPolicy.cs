/*
 * Builds a Polly policy that reruns a bool-returning operation while it returns false or hits a
 * non-requested cancellation, with three retries at most.
 */
#nullable disable
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    internal static class RetryPolicy
    {
        private const int RetryAttempts = 3;

        public static Polly.Retry.RetryPolicy<bool> GetTransientRetryPolicy(Func<DelegateResult<bool>, TimeSpan, int, Context, Task> callbackOnRetry)
        {
            // Waits follow decorrelated jitter around a 15-second median, and the async retry
            // callback is blocked on synchronously.
            return Policy
                .HandleResult<bool>(message => !message)
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .WaitAndRetry(Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(15), retryCount: RetryAttempts), onRetry: (result, timespan, retryAttempt, context) => callbackOnRetry(result, timespan, retryAttempt, context).GetAwaiter().GetResult());
        }
    }
}
