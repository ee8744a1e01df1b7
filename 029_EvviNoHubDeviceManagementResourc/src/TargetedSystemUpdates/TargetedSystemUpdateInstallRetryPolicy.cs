/*
 * Builds a Polly policy that re-runs the install call while the deploy agent is reported missing,
 * plus a retry callback that logs each attempt. A result is retried only when it is non-empty and
 * its first item is Blocked with Reason SfdNotInstalled, which the installer sets only when the
 * deploy command is absent. Blocked results from exit code 2 carry no Reason and are returned at
 * once.
 */
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities;

namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    /// <summary>
    /// TargetedSystemUpdateInstallRetryPolicy is used to retry target system update installaion chack.
    /// </summary>
    public static class TargetedSystemUpdateInstallRetryPolicy
    {
        /// <summary>
        /// Key under which the policy stores the logger in the Polly context for OnRetryAsync to
        /// read.
        /// </summary>
        private static readonly string LoggerKey = "Logger";
        /// <summary>
        /// Allows up to five retries with decorrelated jitter around a 30-second median first
        /// delay, so at most six attempts. After the last one the final result is returned as is.
        /// </summary>
        public static AsyncPolicy<IEnumerable<TargetedSystemUpdateResult>> GetWaitForSfdInstallRetryPolicy(
            Func<DelegateResult<IEnumerable<TargetedSystemUpdateResult>>, TimeSpan, int, Context, Task> callbackOnRetry,
            ILogger logger) =>
            Policy<IEnumerable<TargetedSystemUpdateResult>>
                .HandleResult(resultList => resultList.Any() && resultList.First() is
                {
                    // Only the first result is inspected, because the missing-agent path marks
                    // every request the same way.
                    Status: TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateBlocked,
                    Reason: not null
                } &&

                resultList.First().Reason!.Equals(TargetedSystemUpdateErrorCode.SfdNotInstalled.ToString(), StringComparison.InvariantCultureIgnoreCase) )
                .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(30), retryCount: 5), onRetryAsync: (installResult, timespan, retryCount, context) =>
                {
                    // Putting the logger into the context before the callback runs lets the static
                    // OnRetryAsync log without holding a logger of its own.
                    context[LoggerKey] = logger;
                    return callbackOnRetry(installResult, timespan, retryCount, context);
                });

        public static Task OnRetryAsync(DelegateResult<IEnumerable<TargetedSystemUpdateResult>> installResult, TimeSpan timespan, int retryCount, Context context)
        {
            // Without a context entry holding an ILogger, the callback logs nothing and still
            // completes.
            if (context is not null
                && context.TryGetValue(LoggerKey, out var loggerObject)
                && loggerObject is ILogger logger)
            {
                logger.LogWarning("Retrying to check if SFD is installed, retry attempt: {RetryCount}, waiting for {TimeSpan} seconds.",
                    retryCount, timespan);
            }

            return Task.CompletedTask;
        }
    }
}
