using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Polly;
using Polly.Retry;
using Polly.Wrap;

namespace EvviNo.Hub.Win32Agent.Common.Polly
{
    /// <summary>
    /// The retry policies the agent's REST calls share. The transient policy retries network
    /// failures, timeouts and server errors; the too-many-requests policy retries 429 answers,
    /// waiting as long as the server's Retry-After asks.
    /// </summary>
    public static class HubRetryPolicy
    {
        private const int RetryCount = 3;
        private const int DefaultRetryTimeSpan = 2;
        private const int MoreWaitRetryTimeSpan = 4;

        public static AsyncRetryPolicy<HttpResponseMessage> GetTransientRetryPolicy(
            Func<DelegateResult<HttpResponseMessage>, TimeSpan, int, Context, Task> onRetry,
            int retryDelayInMilliseconds)
        {
            return HandleTransient().WaitAndRetryAsync(
                RetryCount,
                retryAttempt => TimeSpan.FromMilliseconds(retryDelayInMilliseconds),
                onRetry);
        }

        /// <summary>
        /// Waits retryTimeSpan to the power of the attempt, in seconds, before each retry.
        /// </summary>
        public static AsyncRetryPolicy<HttpResponseMessage> GetTransientRetryPolicyWithExpWaitTime(
            Func<DelegateResult<HttpResponseMessage>, TimeSpan, int, Context, Task> onRetry,
            int retryTimeSpan)
        {
            return HandleTransient().WaitAndRetryAsync(
                RetryCount,
                retryAttempt => TimeSpan.FromSeconds(Math.Pow(retryTimeSpan, retryAttempt)),
                onRetry);
        }

        /// <summary>
        /// As the exponential transient policy, with a longer base wait for calls that can wait.
        /// </summary>
        public static AsyncRetryPolicy<HttpResponseMessage> GetTransientRetryPolicyWithMoreWaitTime(
            Func<DelegateResult<HttpResponseMessage>, TimeSpan, int, Context, Task> onRetry)
        {
            return GetTransientRetryPolicyWithExpWaitTime(onRetry, MoreWaitRetryTimeSpan);
        }

        public static AsyncRetryPolicy<HttpResponseMessage> GetTooManyRequestsRetryPolicy(
            Func<DelegateResult<HttpResponseMessage>, TimeSpan, int, Context, Task> onRetry)
        {
            return Policy
                .HandleResult<HttpResponseMessage>(response => (int)response.StatusCode == 429)
                .WaitAndRetryAsync(
                    RetryCount,
                    (retryAttempt, result, context) => GetRetryAfter(result.Result)
                        ?? TimeSpan.FromSeconds(Math.Pow(DefaultRetryTimeSpan, retryAttempt)),
                    onRetry);
        }

        /// <summary>
        /// The transient policy outside, so each of its attempts runs the too-many-requests
        /// policy with its own retries.
        /// </summary>
        public static AsyncPolicyWrap<HttpResponseMessage> GetTransientAndTooManyRequestsRetryPolicyWrap(
            Func<DelegateResult<HttpResponseMessage>, TimeSpan, int, Context, Task> onRetry)
        {
            return GetTransientRetryPolicyWithExpWaitTime(onRetry, DefaultRetryTimeSpan)
                .WrapAsync(GetTooManyRequestsRetryPolicy(onRetry));
        }

        private static PolicyBuilder<HttpResponseMessage> HandleTransient()
        {
            return Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(exception => !exception.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response =>
                    (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout);
        }

        private static TimeSpan? GetRetryAfter(HttpResponseMessage response)
        {
            var retryAfter = response?.Headers?.RetryAfter;
            if (retryAfter?.Delta != null)
            {
                return retryAfter.Delta.Value;
            }

            if (retryAfter?.Date != null)
            {
                var wait = retryAfter.Date.Value - DateTimeOffset.UtcNow;
                return wait > TimeSpan.Zero ? wait : TimeSpan.Zero;
            }

            return null;
        }
    }
}
