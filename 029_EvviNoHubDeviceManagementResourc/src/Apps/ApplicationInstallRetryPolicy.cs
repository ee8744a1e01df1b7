/*
 * Builds a Polly retry policy for app results that are blocked only because of SfdNotInstalled. It
 * waits with jittered, growing delays between attempts and hands each retry to the caller's
 * callback for logging or other side effects.
 */
using Polly;
using Polly.Contrib.WaitAndRetry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// Retry Policy for applications install
    /// </summary>
    public static class ApplicationInstallRetryPolicy
    {
        /// <summary>
        /// Gets the retry policy with jittered backoff delay.
        /// </summary>
        /// <returns>Retry policy with jittered backoff delay</returns>
        public static AsyncPolicy<IEnumerable<ApplicationResult>> GetSfdInstallRetryPolicy(
            Func<DelegateResult<IEnumerable<ApplicationResult>>, TimeSpan, int, Context, Task> callbackOnRetry)
        {
            // Yields five delays whose median first wait is thirty seconds, so the wrapped call
            // runs at most six times.
            var delay = Backoff.DecorrelatedJitterBackoffV2(
                medianFirstRetryDelay: TimeSpan.FromSeconds(30),
                retryCount: 5);

            return Policy.HandleResult<IEnumerable<ApplicationResult>>(
                    resultList =>
                    {
                        // Only the first result decides whether to retry, and an empty sequence is
                        // never retried.
                        if (resultList.Any())
                        {
                            var result = resultList.First();
                            // The reason must match the enum name ignoring case, so
                            // "sfdnotinstalled" also counts. A blocked result with any other
                            // reason, or with an empty one, is returned at once.
                            return result.Status == ValidationStatusCode.ApplicationBlocked
                                        && !string.IsNullOrEmpty(result.Reason)
                                        && result.Reason.Equals(AppErrorCode.SfdNotInstalled.ToString(), StringComparison.InvariantCultureIgnoreCase);
                        }

                        return false;
                    }
                )
                .WaitAndRetryAsync(
                    delay,
                    onRetry: (applicationResult, timespan, retryCount, context) => callbackOnRetry(applicationResult, timespan, retryCount, context));
        }
    }
}
