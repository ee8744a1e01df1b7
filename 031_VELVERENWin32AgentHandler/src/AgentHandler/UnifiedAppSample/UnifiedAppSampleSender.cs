/*
 * Sends an application sample, given as a protobuf message, to the device gateway with an HTTP PUT
 * and reports success as a boolean. The public method serialises the message to bytes and hands
 * them to a private overload. That overload reads the server name and device UUID, builds the
 * per-device application-samples URL, and runs the PUT under a retry policy that logs each retry.
 * A thrown exception, a null response and a non-success status are each logged and return false
 * rather than propagating.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Polly;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace AgentHandler.UnifiedAppSample
{
    /// <summary>
    /// Class to handle sending unified app sample to the backend
    /// </summary>
    public class UnifiedAppSampleSender : IUnifiedAppSampleSender
    {
        private readonly ILogger<UnifiedAppSampleSender> logger;
        private readonly IHelper helper;
        private readonly IUnifiedHandler handler;
        private readonly IUemSecureRestClient restClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnifiedAppSampleSender"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        /// <param name="helper">Helper instance for OS-specific operations</param>
        /// <param name="handler">Unified handler instance</param>
        /// <param name="restClient">UEM secure rest client instance</param>
        public UnifiedAppSampleSender(ILogger<UnifiedAppSampleSender> logger,
            IHelper helper,
            IUnifiedHandler handler,
            IUemSecureRestClient restClient)
        {
            this.logger = logger;
            this.helper = helper;
            this.handler = handler;
            this.restClient = restClient;
        }

        /// <summary>
        /// Sends unified app sample to the backend
        /// </summary>
        /// <param name="appSample">The unified app sample protobuf message</param>
        /// <returns>True if sample was sent successfully, false otherwise</returns>
        public Task<bool> SendUnifiedAppSampleAsync(ApplicationSampleRequestV1Model appSample)
        {
            // ToByteArray produces the protobuf wire encoding; a null appSample would throw here,
            // outside the private method's try block, so that exception reaches the caller
            // directly instead of becoming false.
            return this.SendUnifiedAppSampleAsync(appSample.ToByteArray());
        }

        private async Task<bool> SendUnifiedAppSampleAsync(byte[] sampleBytes)
        {
            string sampleUrl;
            try
            {
                var hostname = this.helper.GetServerName();
                // Both values are checked with Enforce before they are placed into the URL; an
                // exception from any step in this block is caught below and turns into false.
                Enforce.NotNullOrWhitespace(hostname, "hostname");

                var deviceUuid = await this.handler.FetchDeviceUuidAsync().ConfigureAwait(false);
                Enforce.NotNullOrWhitespace(deviceUuid, "deviceUuid");

                sampleUrl = $"https://{hostname}/devicesgateway/devices/v1/{deviceUuid}/application-samples";

                // The same byte array is sent on every attempt, and the response checked below is
                // the one the policy returns once it stops retrying.
                var response = await this.CreateRetryPolicy(sampleUrl).ExecuteAsync(() =>
                    this.restClient.PutAsByteArrayAsync(sampleUrl, sampleBytes)
                ).ConfigureAwait(false);

                if (response is null)
                {
                    this.logger.LogError($"Unified App sample send failed - received null response");
                    return false;
                }

                if (response.IsSuccessStatusCode)
                {
                    this.logger.LogDebug("Unified App sample sent. Size: {Size}", sampleBytes.Length);
                    return true;
                }

                // The body is read only for failed responses, so that it can appear in the error
                // log.
                var content = response.Content != null
                    ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                    : "No response content";

                this.logger.LogError("Unified App sample send failed with status {StatusCode} and response {Response}", response.StatusCode, content);
                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, $"Error while sending the UnifiedAppSample");
                return false;
            }
        }

        /// <summary>
        /// A new policy is built for each send so that the retry log can name the URL being sent
        /// to.
        /// </summary>
        private IAsyncPolicy<System.Net.Http.HttpResponseMessage> CreateRetryPolicy(string sampleUrl)
        {
            return HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap(
                (result, timespan, retryAttempt, _) =>
                {
                    // result?.Result is null when an attempt ended in an exception rather than a
                    // response, so the status code is logged as empty in that case.
                    this.logger.LogWarning("Sending Unified app sample failed with '{StatusCode}' for url '{Url}'. " +
                                           "Delaying for {TotalSeconds}s, then making retry {RetryAttempt}.",
                        result?.Result?.StatusCode,
                        sampleUrl,
                        timespan.TotalSeconds,
                        retryAttempt
                    );
                    // The callback only logs, so it returns an already completed task.
                    return Task.CompletedTask;
                });
        }
    }
}
