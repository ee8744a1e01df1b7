/*
 * Fetches a device's DEEM dynamic configuration as raw JSON from the devicesgateway endpoint on
 * the server named by the helper. The one public method first checks both IDs and the server name,
 * then builds the URL and sends a GET through a Polly retry wrap. It returns the body only for an
 * HTTP 200 with non-blank content. Bad input, other statuses, empty bodies and exceptions inside
 * the request block are logged and become null, so callers must treat null as "no configuration".
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Polly.Wrap;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.Win32Agent.DSM.Providers
{
    public class DeemConfigApiProvider : IDeemConfigApiProvider
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly ILogger<DeemConfigApiProvider> logger;

        /// <summary>
        /// Dependencies are stored without null checks, so a missing one only shows up when
        /// FetchConfigurationAsync dereferences it.
        /// </summary>
        public DeemConfigApiProvider(
            IUemSecureRestClient restClient,
            IHelper helper,
            ILogger<DeemConfigApiProvider> logger)
        {
            this.restClient = restClient;
            this.helper = helper;
            this.logger = logger;
        }

        public async Task<string> FetchConfigurationAsync(Guid deviceId, Guid policyId)
        {
            // The ID checks run before any network call, so a Guid.Empty argument costs only a log
            // line.
            if (deviceId == Guid.Empty)
            {
                logger.LogError("Device ID is empty. Cannot fetch DEEM dynamic configuration.");
                return null;
            }

            if (policyId == Guid.Empty)
            {
                logger.LogError("Policy ID is empty. Cannot fetch DEEM dynamic configuration.");
                return null;
            }

            // This lookup sits outside the try, so an exception thrown here reaches the caller
            // instead of being logged and turned into null.
            var hostname = this.helper.GetServerName();
            if (string.IsNullOrWhiteSpace(hostname))
            {
                logger.LogError(
                    "Hostname is null or empty. Cannot fetch DEEM dynamic configuration for device {DeviceId}, policy {PolicyId}.",
                    deviceId,
                    policyId);
                return null;
            }

            var url = $"https://{hostname}/devicesgateway/devices/{deviceId}/deem/{policyId}";

            // The policy is built per call because the retry callback captures this call's url.
            // The callback only logs, and the status is null when the failed attempt threw instead
            // of returning a response.
            AsyncPolicyWrap<System.Net.Http.HttpResponseMessage> polly = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap(
                (result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning(
                        "Getting DEEM dynamic config failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        result?.Result?.StatusCode,
                        url,
                        timespan.TotalMilliseconds,
                        retryAttempt);
                    return Task.CompletedTask;
                });

            try
            {
                // The using disposes the response on every exit after it is obtained, including
                // each early return below.
                using var response = await polly.ExecuteAsync(() =>
                {
                    return restClient.GetAsync(url, headers: RequestHeaders);
                }).ConfigureAwait(false);

                // A null response from the wrapped call is treated as a failed fetch, not as an
                // empty configuration.
                if (response == null)
                {
                    logger.LogError(
                        "DEEM dynamic config request failed or retry policy exhausted for device {DeviceId}, policy {PolicyId}.",
                        deviceId,
                        policyId);
                    return null;
                }

                // Only 200 counts as success. Other 2xx codes, such as 204, fall through to the
                // error log below and return null.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    if (response.Content == null)
                    {
                        logger.LogWarning(
                            "DEEM dynamic config fetched but response content is null for device {DeviceId}, policy {PolicyId}.",
                            deviceId,
                            policyId);
                        return null;
                    }

                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // A whitespace-only body counts as empty, just like a missing one.
                    if (string.IsNullOrWhiteSpace(json))
                    {
                        logger.LogWarning(
                            "DEEM dynamic config fetched but response body is empty for device {DeviceId}, policy {PolicyId}.",
                            deviceId,
                            policyId);
                        return null;
                    }

                    logger.LogInformation(
                        "DEEM dynamic config fetched successfully for device {DeviceId}, policy {PolicyId}.",
                        deviceId,
                        policyId);

                    return json;
                }

                logger.LogError(
                    "DEEM dynamic config request failed with status '{StatusCode}' for device {DeviceId}, policy {PolicyId}.",
                    response.StatusCode,
                    deviceId,
                    policyId);
                return null;
            }
            catch (Exception ex)
            {
                // The catch covers the retried request and the body read. The exception is logged
                // with both IDs and then swallowed.
                logger.LogError(
                    ex,
                    "Exception occurred while fetching DEEM dynamic config for device {DeviceId}, policy {PolicyId}.",
                    deviceId,
                    policyId);
                return null;
            }
        }

        /// <summary>
        /// The static headers are shared by every instance and call, and ask the server for JSON.
        /// </summary>
        private static readonly Dictionary<string, string> RequestHeaders = new Dictionary<string, string>
        {
            { "Accept", "application/json" }
        };
    }
}
