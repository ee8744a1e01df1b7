/*
 * Sends the targeted system update sample for this device to the devices gateway, either the full
 * set or a selective set of changes. Both public methods ask the injected builder for a JSON
 * payload, encode it as UTF-8 and pass it to one shared private sender. That sender builds the
 * device URL from the server name and device UUID, posts through the hub retry policy and turns
 * every outcome into a bool. Failures are logged rather than thrown, so callers only see true or
 * false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AgentHandler.TargetedSystemUpdateSample.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Samples;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using Microsoft.Extensions.Logging;
using Polly;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace AgentHandler.TargetedSystemUpdateSample
{
    public class TargetedSystemUpdateSampleSender : ISample, ISelectiveTargetedSystemUpdateSampleSender
    {
        #region Members

        private readonly ILogger<TargetedSystemUpdateSampleSender> logger;
        private readonly IHelper helper;
        private readonly VELVEREN.Win32.Unified.Handlers.IUnifiedHandler unifiedHandler;
        private readonly VELVEREN.Win32.Unified.Rest.IUemSecureRestClient restClient;
        private readonly ITargetedSystemUpdateSampleBuilder updateSampleBuilder;

        const string DeviceSamplesUnified = "/devicesgateway/device-samples/v1/devices/{0}";

        #endregion
        #region Constructors

        public TargetedSystemUpdateSampleSender(
            ILogger<TargetedSystemUpdateSampleSender> logger,
            IHelper helper,
            VELVEREN.Win32.Unified.Handlers.IUnifiedHandler unifiedHandler,
            VELVEREN.Win32.Unified.Rest.IUemSecureRestClient restClient,
            ITargetedSystemUpdateSampleBuilder updateSampleBuilder)
        {
            this.logger = logger;
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.restClient = restClient;
            this.updateSampleBuilder = updateSampleBuilder;
        }

        #endregion
        #region Public Methods 

        public async Task<bool> SendSampleAsync()
        {
            // The correlation scope covers payload building and sending, so all log lines from one
            // send share a correlation id.
            using (Log.BeginCorrelationIdScope(logger))
            {
                logger.LogDebug("Sending Targeted System update full sample");
                string sampleJson = await updateSampleBuilder.BuildFullUpdateSamplePayloadAsync().ConfigureAwait(false);
                // A null or empty payload returns false at once and nothing is posted.
                return !string.IsNullOrEmpty(sampleJson) && await SendTargetedUpdateSampleAsync(Encoding.UTF8.GetBytes(sampleJson)).ConfigureAwait(false);
            }
        }

        public async Task<bool> SendSelectiveTargetedUpdateSampleAsync(IEnumerable<TargetedSystemUpdateData> updateDataList)
        {
            using (Log.BeginCorrelationIdScope(logger))
            {
                // No debug line is logged here, unlike the full send; if the builder returns no
                // JSON the && below makes the method return false without posting.
                string sampleJson = await updateSampleBuilder.BuildSelectiveUpdateSamplePayloadAsync(updateDataList).ConfigureAwait(false);
                return !string.IsNullOrEmpty(sampleJson) && await SendTargetedUpdateSampleAsync(Encoding.UTF8.GetBytes(sampleJson)).ConfigureAwait(false);
            }
        }

        #region Private Methods

        private async Task<bool> SendTargetedUpdateSampleAsync(byte[] sampleBytes)
        {
            // Declared outside the try so the retry callback below can use it in its warning
            // message; it is always assigned before the policy runs.
            string sampleUrl;
            try
            {
                string hostname = helper.GetServerName();
                // If this check or the device UUID lookup throws, the catch at the end logs it and
                // returns false before any request is sent.
                Enforce.NotNullOrWhitespace(hostname, nameof(hostname));

                string deviceUuid = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                Enforce.NotNullOrWhitespace(deviceUuid, nameof(deviceUuid));

                sampleUrl = @"https://" + hostname + string.Format(DeviceSamplesUnified, deviceUuid);

                // Each retry posts the same byte array again; the callback only logs and waits for
                // nothing itself. result?.Result is null when an attempt failed with an exception
                // instead of a response, so the status code is logged as empty.
                HttpResponseMessage response = await HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap
                    (
                        onRetry: (result, timespan, retryAttempt, context) =>
                        {
                            logger.LogWarning("Sending Targeted system update sample failed with '{StatusCode}' for url '{Url}'. Delaying for {TotalSeconds}s, then making retry {RetryAttempt}.", result?.Result?.StatusCode, sampleUrl, timespan.TotalSeconds, retryAttempt);
                            return Task.CompletedTask;
                        }
                    )
                    .ExecuteAsync(() => restClient.PostAsByteArrayAsync(sampleUrl, sampleBytes))
                    .ConfigureAwait(false);

                // Guards against a null response, which would otherwise throw at the status check
                // below.
                if (response == null)
                {
                    logger.LogError("Targeted System update sample send failed - received null response");
                    return false;
                }

                if (!response.IsSuccessStatusCode)
                {
                    // The body is read only for logging; if the response has no content a fixed
                    // placeholder is logged instead.
                    string responseContent = response.Content != null
                        ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                        : "No response content";
                    logger.LogError("Targeted System update sample send failed with status {StatusCode} and response {Response}", response.StatusCode, responseContent);
                    return false;
                }

                logger.LogDebug("Targeted System update sample sent");
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while sending the TargetedSystemUpdate Sample");
                return false;
            }
        }
        #endregion
    }

    #endregion
}
