/*
 * Fetches the time windows for a set of resource GUIDs from the device gateway. It reads the
 * device settings for the host name and device id, builds the query URI, gets an access token and
 * posts the GUIDs and token as JSON under a retry policy. A success response is deserialized into
 * the returned collection. A non-success status after the retries raises a TimeWindowException,
 * and every exception is logged with the GUIDs and rethrown to the caller.
 */
using LanvaRen.UEM.TimeWindow.Entities;

using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.CustomException;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Core.Provider;

using Microsoft.Extensions.Logging;

using Polly;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.TimeWindow.Entity;

namespace EvviNo.Hub.Win32Agent.TimeWindow.Providers
{
    /// <summary>
    /// This class is used to fetch entitlements from the endpoint.
    /// </summary>
    public class TimeWindowPayloadProvider : ITimeWindowPayloadProvider
    {
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly IDeviceSettingsProvider deviceSettings;
        private readonly ILogger<TimeWindowPayloadProvider> logger;
        private readonly IUemSecureRestClient restClient;

        /// <summary>
        /// Parameterized constructor to initialize the dependencies.
        /// </summary>
        /// <param name="accessTokenProvider">Access token provider.</param>
        /// <param name="deviceSettings">Device settings provider.</param>
        /// <param name="logger">Logs the required information in log file.</param>
        /// <param name="restClient">The rest client implementation to make Uem secure API calls.</param>
        public TimeWindowPayloadProvider(
            IAccessTokenProvider accessTokenProvider,
            IDeviceSettingsProvider deviceSettings,
            ILogger<TimeWindowPayloadProvider> logger,
            IUemSecureRestClient restClient)
        {
            this.accessTokenProvider = accessTokenProvider;
            this.deviceSettings = deviceSettings;
            this.logger = logger;
            this.restClient = restClient;
        }

        /// <summary>
        /// Gets the time windows.
        /// </summary>
        /// <param name="resourceUuids">The resource uuids.</param>
        /// <returns>List of time windows.</returns>
        public async Task<ICollection<DeviceTimeWindow>> GetTimeWindowsAsync(ICollection<Guid> resourceUuids)
        {
            // Starts as an empty list and is replaced only when the response has a success status;
            // the other paths throw before reaching the return.
            ICollection<DeviceTimeWindow> envelope = new List<DeviceTimeWindow>();

            try
            {
                logger.LogInformation("Starts retrieving the time window resources");

                var deviceSetting = await
                    deviceSettings.ProvideDeviceSettingsAsync().ConfigureAwait(false);

                // Host name and device id come from the device settings read just above, so that
                // read must finish before the URI exists.
                var uri = $"https://{deviceSetting.HostName}" + $"/devicesgateway/devices/{deviceSetting.DeviceId}/time-windows/query";

                // Retries on a 500, 503 or 504 result, or on a TaskCanceledException (top-level or
                // inner) whose token was not cancelled, so a caller's cancellation is not retried.
                // There are up to 3 retries, waiting 2^attempt seconds: 2, 4, then 8, for at most
                // four calls and 14 seconds of waiting.
                var retryPolicy = Policy
                    .HandleResult<HttpResponseMessage>(message =>
                        message.StatusCode == HttpStatusCode.InternalServerError
                        || message.StatusCode == HttpStatusCode.GatewayTimeout
                        || message.StatusCode == HttpStatusCode.ServiceUnavailable)
                    .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                    .WaitAndRetryAsync(
                        retryCount: 3,
                        sleepDurationProvider: retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                        (result, timespan, retryAttempt, context) =>
                        {
                            // Result is null when the retry was caused by an exception, so the
                            // status is logged as null in that case.
                            logger.LogWarning(
                                "Getting time window payload failed with status '{StatusCode}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                                result.Result?.StatusCode,
                                timespan.TotalMilliseconds,
                                retryAttempt);
                            // Disposes each failed response before the next attempt. The last
                            // response is not passed here; it is returned by ExecuteAsync and
                            // disposed by the using block.
                            result.Result?.Dispose();
                        });

                // To get the access token that is required for Payload Api call
                var accessToken = await accessTokenProvider.GetTokenAsync().ConfigureAwait(false);

                // The token travels in the JSON body and is null when the provider returns no
                // token object.
                var request = new TimeWindowsQueryRequest
                {
                    TimeWindowGuids = resourceUuids,
                    AccessToken = accessToken?.Token,
                };

                // Every attempt posts the same request object. When the retries run out, the last
                // 5xx response comes out here and reaches the status check.
                using (var response = await retryPolicy.ExecuteAsync(
                    () => restClient.PostAsJsonAsync(uri, request)).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        envelope = await response.ReadAsJsonAsync<ICollection<DeviceTimeWindow>>().ConfigureAwait(false);
                        logger.LogDebug("Entitled time window resources {@TimeWindowModels}.", envelope);
                    }
                    else
                    {
                        // Thrown inside the try, so the catch below also logs it before it is
                        // rethrown.
                        throw new TimeWindowException($"Failed to fetch the time windows with http status code - {response.StatusCode}");
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(
                    exception,
                    "Time window payload fetch failed for unique identifiers {@ResourceUuids}.",
                    resourceUuids);
                // A bare rethrow keeps the original exception and its stack trace for the caller.
                throw;
            }

            return envelope;
        }
    }
}
