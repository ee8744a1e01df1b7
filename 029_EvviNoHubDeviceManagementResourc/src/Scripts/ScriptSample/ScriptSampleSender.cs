/*
 * Builds script-state reports for this device and posts them as JSON to the management server,
 * then hands off to the script log handler. A full report covers every script and runs only behind
 * the WORKFLOW feature switch; a partial report covers the given script UUIDs and has no switch
 * check. Both paths assemble a ScriptSampleEntity and share one private sender, which builds the
 * device URL and retries certain server errors. Every public path logs failures and returns false
 * rather than throwing.
 */
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptLog;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample
{
    public class ScriptSampleSender : ISendScriptSample, ISample
    {
        /// <summary>
        /// RetryAttempts counts retries after the first post, so a failing server can see up to
        /// four requests; RetryTimeSpan is the base of the exponential delay, giving waits of
        /// 2^1=2, 2^2=4 and 2^3=8 seconds.
        /// </summary>
        private const int RetryAttempts = 3;
        private const int RetryTimeSpan = 2;
        private readonly IUnifiedHandler handler;
        private readonly IHandleScriptData scriptDataHandler;
        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly ILogger<ScriptSampleSender> logger;
        private readonly IFeatureHelper featureHelper;
        private readonly IHandleScriptLog scriptLogHandler;

        public ScriptSampleSender(
             IUnifiedHandler handler,
             IHandleScriptData scriptDataHandler,
             IUemSecureRestClient restClient,
             IHelper helper,
             ILogger<ScriptSampleSender> logger,
             IFeatureHelper featureHelper,
             IHandleScriptLog scriptLogHandler
        )
        {
            this.handler = handler;
            this.scriptDataHandler = scriptDataHandler;
            this.restClient = restClient;
            this.helper = helper;
            this.logger = logger;
            this.featureHelper = featureHelper;
            this.scriptLogHandler = scriptLogHandler;
        }

        /// <summary>
        /// Returns false for an empty UUID list, for no data, for a failed post, or after logging
        /// an exception.
        /// </summary>
        public async Task<bool> SendPartialScriptSampleAsync(IEnumerable<Guid> scriptUuids)
        {
            var success = false;

            try
            {
                if (!scriptUuids.Any())
                {
                    logger.LogError("Partial sample sending skipped for script : No scriptuuids to report.");
                    return success;
                }

                var sampleData = await GetPartialSampleDataAsync(scriptUuids).ConfigureAwait(false);

                if (sampleData == null || sampleData.ScriptSample == null || sampleData.ScriptSample.Count == 0)
                {
                    logger.LogError("Partial sample sending skipped for script : No sample data to report.");
                    return success;
                }

                success = await SendSampleAsync(sampleData).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while sending partial script sample");
            }
            return success;
        }

        public async Task<bool> SendSampleAsync()
        {
            // Without the WORKFLOW switch nothing goes out, neither the full report nor the script
            // logs.
            if (!featureHelper.GetFeatureKeyValue("WORKFLOW", false))
            {
                logger.LogDebug("Script sample skipped: Workflow feature is disabled.");
                return false;
            }
            // The logs are sent even when the full report failed or was empty, and their outcome
            // never changes the returned value.
            var result = await SendFullScriptSampleAsync().ConfigureAwait(false);

            //Send Scripts Log
            await scriptLogHandler.SendScriptLogsAsync().ConfigureAwait(false);

            logger.LogDebug("Script sample sent : {Result}", result);
            return result;
        }

        private async Task<bool> SendFullScriptSampleAsync()
        {
            var success = false;

            try
            {
                var sampleData = await GetFullSampleDataAsync().ConfigureAwait(false);

                // GetFullSampleDataAsync catches its own errors and always returns an entity, so
                // only its list needs checking here.
                if (sampleData.ScriptSample == null || sampleData.ScriptSample.Count == 0)
                {
                    logger.LogWarning("Full Sample sending skipped for script : sample message is empty");
                    return success;
                }

                success = await SendSampleAsync(sampleData).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while sending full script sample");
            }
            return success;
        }

        private async Task<bool> SendSampleAsync(ScriptSampleEntity sampleData)
        {
            // The doubled braces leave a literal {0} in the interpolated string, which
            // string.Format then fills with the device UDID.
            var sampleUrlFormat = $"https://{helper.GetServerName()}/deviceservices/devices/{{0}}/samples/scripts";
            var deviceUdid = await handler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var sampleUrl = string.Format(sampleUrlFormat, deviceUdid);

            // Only 500, 503 and 504 responses are retried; other statuses come back at once, and
            // exceptions from PostAsJsonAsync are not handled by this policy, so they reach the
            // callers' catch blocks.
            var response = await Policy.HandleResult<System.Net.Http.HttpResponseMessage>((message) =>
                   message.StatusCode == HttpStatusCode.InternalServerError || message.StatusCode == HttpStatusCode.GatewayTimeout || message.StatusCode == HttpStatusCode.ServiceUnavailable)
                .WaitAndRetryAsync(RetryAttempts, retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)), (result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning("Sending sample failed with '{result.Result.StatusCode}'. Delaying for {timespan.TotalMilliseconds}ms, then making retry {retryAttempt}.", result.Result.StatusCode, timespan.TotalMilliseconds, retryAttempt);
                }).ExecuteAsync(() => restClient.PostAsJsonAsync(sampleUrl, sampleData)).ConfigureAwait(false);

            // The null-conditional compare is true only for a non-null 2xx response.
            if (response?.IsSuccessStatusCode == true)
            {
                logger.LogDebug("Script sample sent for {scripts}.", string.Join(",", sampleData.ScriptSample.Select(s => s.Name)));
                return true;
            }
            logger.LogError("Script Sample sending failed with status {StatusCode} and {Response}", response.StatusCode, await response.Content?.ReadAsStringAsync());
            return false;
        }

        private async Task<ScriptSampleEntity> GetFullSampleDataAsync()
        {
            var sample = new ScriptSampleEntity();

            try
            {
                // Returns early on no data, so the device UUID is not fetched and the caller skips
                // sending.
                sample.ScriptSample = await scriptDataHandler.GetAllScriptSampleDataAsync();
                if (sample.ScriptSample == null || sample.ScriptSample.Count == 0)
                {
                    return sample;
                }
                sample.DeviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);
                // Every report gets a fresh transaction id.
                sample.CurrentTransactionId = Guid.NewGuid();
                sample.PreviousTransactionId = Guid.Empty;
                sample.IsPartial = false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get full script sample data.");
                sample.ScriptSample = null;
            }

            return sample;
        }

        private async Task<ScriptSampleEntity> GetPartialSampleDataAsync(IEnumerable<Guid> scriptUuids)
        {
            var sample = new ScriptSampleEntity();
            try
            {
                // Metadata is set before the data fetch, so if that fetch throws, ScriptSample
                // stays null and the partial sender skips the send.
                sample.DeviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);
                sample.CurrentTransactionId = Guid.NewGuid();
                sample.PreviousTransactionId = Guid.Empty;
                sample.IsPartial = true;
                var sampleData = await scriptDataHandler.GetScriptSampleDataAsync(scriptUuids).ConfigureAwait(false);
                sample.ScriptSample = sampleData;
            }

            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get partial script sample data.");
            }
            return sample;
        }
    }
}
