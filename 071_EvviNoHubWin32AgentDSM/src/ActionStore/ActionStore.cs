/*
 * Reports the outcome of resource actions to the device gateway server and decides which results
 * are worth reporting. FilterOutActionsForServerUpdateAsync drops results aimed at one native
 * target or flagged as local overrides. UpdateActionsOnServerAsync turns the remaining results
 * into one status request and posts it under two nested Polly retry policies. Apart from the
 * injected REST client, settings provider and logger, nothing is kept between calls.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using System.Data;
using VELVEREN.Win32.Unified.Rest;
using Polly.Retry;
using Polly;
using System.Linq;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using System.Security;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;

namespace EvviNo.Hub.Win32Agent.DSM.ActionStore
{
    public class ActionStore : IActionStore
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<ActionStore> logger;
        /// <summary>
        /// {0} is the user UUID and {1} the device UUID, matching the argument order passed to
        /// string.Format below.
        /// </summary>
        private const string DSMURL_ACTION_UPDATE = "/devicesgateway/users/{0}/devices/{1}/resources/actions-status";

        private const int RetryTimeSpan = 2;

        /// <summary>
        /// HTTP 207 Multi-Status is treated as a partial result and logged as a warning, not an
        /// error.
        /// </summary>
        private const int MultiStatusCode = 207;

        public ActionStore(IUemSecureRestClient restClient, IDeviceSettingsProvider deviceSettingsProvider, ILogger<ActionStore> logger)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Posts all results in a single request, and an empty sequence returns without contacting
        /// the server. Exceptions inside the try block are logged and swallowed, but an exception
        /// from fetching device settings reaches the caller.
        /// </summary>
        public async Task UpdateActionsOnServerAsync(IEnumerable<ResourceActionResult> actionResults, Guid deviceUuid, Guid userUuid)
        {
            if (!actionResults.Any())
            {
                logger.LogWarning("No action results requests received.");
                return;
            }
            var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            var url = $"https://{ deviceSettings.HostName }{string.Format(DSMURL_ACTION_UPDATE, userUuid, deviceUuid)}";
            try
            {
                // The transient policy wraps the too-many-requests policy, so each outer attempt
                // runs the inner policy, which may retry throttled responses before the outer one
                // sees the result. Both report every retry through LogRetry with the URL.
                AsyncRetryPolicy<HttpResponseMessage> baseUemResponseRetryPolicy = HubRetryPolicy.GetTransientRetryPolicyWithExpWaitTime(
                (result, timespan, retryAttempt, context) => LogRetry(result, timespan, retryAttempt, context, url), RetryTimeSpan);

                AsyncRetryPolicy<HttpResponseMessage> tooManyRequestsRetryPolicy = HubRetryPolicy.GetTooManyRequestsRetryPolicy(
                    (result, timespan, retryAttempt, context) => LogRetry(result, timespan, retryAttempt, context, url));

                // Successful results map to PROCESSED and failed ones to FAILED. Version comes
                // from a "version" property when present and is null otherwise.
                var requestBody = new Entities.ActionsRequest
                {
                    ActionStatuses = actionResults.Select(x => new Entities.ActionStatusEntity
                    {
                        Status = x.IsSuccessful ? ActionStatus.PROCESSED.ToString() : ActionStatus.FAILED.ToString(),
                        Action = x.ResourceAction.Action,
                        ResourceUuid = x.ResourceAction.ResourceUuid.ToString(),
                        Version = x.ResourceAction.Properties != null && x.ResourceAction.Properties.TryGetValue("version", out string version) ? version : null,
                        Target = x.Target
                    }).ToList()

                };
                using HttpResponseMessage response = await baseUemResponseRetryPolicy.WrapAsync(tooManyRequestsRetryPolicy)
                        .ExecuteAsync(async () => await restClient.PostAsJsonAsync(url, requestBody).ConfigureAwait(false))
                        .ConfigureAwait(false);

                // Only 204 No Content counts as full success, 207 is a warning and any other
                // status is logged as an error; no branch throws.
                if ((int)response.StatusCode == MultiStatusCode)
                {
                    logger.LogWarning("Updating Actions on the server returned with status '{StatusCode}' for actions -  '{@ResourceActionResults}. URL - {Url}, body - {@RequestBody}. Response - {@ResponseBody}",
                        response.StatusCode,
                        actionResults,
                        url,
                        requestBody,
                        await response.Content.ReadAsStringAsync());

                }
                else if (response.StatusCode != HttpStatusCode.NoContent)
                {
                    logger.LogError("Updating Actions failed with status '{StatusCode}' for actions -  '{@ResourceActionResults}. URL - {Url}, body - {@RequestBody}. Response - {@ResponseBody}",
                        response.StatusCode,
                        actionResults,
                        url,
                        requestBody,
                        await response.Content.ReadAsStringAsync());
                }
                else
                {
                    logger.LogInformation("Action Update on the server returned with status '{StatusCode}' for actions -  '{@ResourceActionResults}. URL - {Url}, body - {@RequestBody}. Response - {@ResponseBody}",
                        response.StatusCode,
                        actionResults,
                        url,
                        requestBody,
                        await response.Content.ReadAsStringAsync());
                }

            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Override failed failed for url: {DSMURL}. Action Results : {@ActionResults}",
                    url, actionResults);
            }
        }

        /// <summary>
        /// Keeps a result only if its target is not com.lanvaren.winrtdm (ignoring case) and it has
        /// no IsLocalOverride property equal to the exact string "True", so "true" does not exclude
        /// it. Null input returns null, not an empty sequence.
        /// </summary>
        public async Task<IEnumerable<ResourceActionResult>> FilterOutActionsForServerUpdateAsync(IEnumerable<ResourceActionResult> actionResults)
        {
            if (actionResults == null)
            {
                logger.LogWarning("Input actionResults provided is null");
                return await Task.FromResult((IEnumerable<ResourceActionResult>)null).ConfigureAwait(false);
            }

            // Where is lazy, so the predicate runs again for Any below and for every later
            // enumeration by the caller.
            var filteredResults = actionResults.Where(x => (!string.Equals(x.Target, "com.lanvaren.winrtdm", StringComparison.OrdinalIgnoreCase)) && (x.ResourceAction.Properties == null || !x.ResourceAction.Properties.TryGetValue("IsLocalOverride", out string isGpOverride) || isGpOverride != bool.TrueString));
            if (!filteredResults.Any())
            {
                logger.LogWarning("Returning empty since all the resource action results provided in input are native targeted. {@actionResults}", actionResults);
            }
            return await Task.FromResult(filteredResults);
        }

        /// <summary>
        /// Result is null when the retry was caused by an exception rather than a response, hence
        /// the null-conditional StatusCode.
        /// </summary>
        private Task LogRetry(DelegateResult<HttpResponseMessage> result, TimeSpan timespan, int retryAttempt, Context context, string url)
        {
            logger.LogWarning("Updating Actions failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                result.Result?.StatusCode,
                url,
                timespan.TotalMilliseconds,
                retryAttempt);
            return Task.CompletedTask;
        }
    }
}
