/*
 * Talks to the device server about baselines: it reports install status with an HMAC-signed POST,
 * downloads the baseline payload with a GET, and queries per-device baseline metadata with a
 * retried POST. Every URI is built over https from the server name the helper supplies. Each
 * method catches and logs every exception, so callers get no exception on failure. Instead the
 * status call simply finishes, and the two query methods return null.
 */
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.Unified.API;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;

namespace VELVEREN.Win32.BaselineGPO.Helper
{
    public class BaselineApiService : IBaselineApiService
    {
        private readonly ILogger<BaselineApiService> logger;
        private readonly IApiWrapper apiWrapper;
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;

        private readonly IUemSecureRestClient restClient;

        public BaselineApiService(
            ILogger<BaselineApiService> logger,
            IApiWrapper apiWrapper,
            IHelper helper,
            IUnifiedHandler unifiedHandler,
            IUemSecureRestClient restClient)
        {
            this.logger = logger;
            this.apiWrapper = apiWrapper;
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.restClient = restClient;
        }

        /// <summary>
        /// Fetches the HMAC key and the device UDID before posting, because both go into the signed
        /// request.
        /// </summary>
        public async Task UpdateBaselineStatusAsync(BaselineStatusPayload baselineStatusPayload)
        {
            try
            {
                // The same Baselines endpoint serves more than one operation: RequestType "status"
                // selects reporting here, while the payload download uses "query".
                var baselineStatusUri = $"https://{helper.GetServerName()}" + string.Format("/DeviceServices/Baselines?RequestType={0}", "status");

                var hmacKey = await unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false);

                var deviceId = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
                // The doubled braces in the interpolated string leave a literal {Uri} placeholder,
                // which the logger fills with baselineStatusUri.
                logger.LogDebug($"Sending Baseline installation status with the authorization token to endpoint: {{Uri}} endpoint:", baselineStatusUri);
                // The payload goes as JSON text, together with the bundle id from the unified
                // handler.
                await apiWrapper.HmacPostAsync(baselineStatusUri, deviceId, JsonConvert.SerializeObject(baselineStatusPayload), hmacKey, unifiedHandler.GetBundleId(), string.Empty, false, false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send baseline installation status for device.");
            }
        }

        /// <summary>
        /// Returns the deserialized Baselines only when the response exists, reports success and
        /// has content. Any other outcome, including an exception, gives null.
        /// </summary>
        public async Task<Baselines> GetBaselinePayloadAsync()
        {
            try
            {
                var uri = $"https://{helper.GetServerName()}" + string.Format("/DeviceServices/Baselines?RequestType={0}", "query");
                logger.LogDebug($"Hitting the Baseline payload uri {{uri}}", uri);

                using (var response = await restClient.GetAsync(uri).ConfigureAwait(false))
                {
                    if (response != null && response.IsSuccessStatusCode && response.Content != null)
                    {
                        var baselinesStr = await response.Content.ReadAsStringAsync();
                        logger.LogDebug($"Baseline payload {{payload}}", baselinesStr);
                        // A body that is the JSON literal null also deserializes to null here.
                        return JsonConvert.DeserializeObject<Baselines>(baselinesStr);
                    }

                    // The null-conditional is needed because this line is also reached when the
                    // client returned no response at all.
                    logger.LogError("Failed to download the baseline payload {StatusCode}", response?.StatusCode);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get the baseline payload");
            }

            return null;
        }


        /// <summary>
        /// Identifies the device by its UUID in the URL path, unlike the status report, which sends
        /// the UDID.
        /// </summary>
        public async Task<List<BaselineMetadata>> GetBaselineMetadataAsync(BaselineMetadataRequest metadataRequest)
        {
            try
            {
                var deviceUuid = await unifiedHandler.FetchDeviceUuidAsync()
                                  .ConfigureAwait(false);

                var uri = $"https://{helper.GetServerName()}" + string.Format("/devicesgateway/devices/{0}/baselines/query", deviceUuid);
                // A null request or null BaselineUuids throws here, and the catch below turns that
                // into a null result.
                logger.LogDebug($"Posting to Baseline metadata uri {{Uri}} with body {{Body}}", uri, string.Join(",", metadataRequest.BaselineUuids));

                // The policy retries transient failures and too-many-requests responses. The
                // callback only logs each retry's status code, delay and attempt number, then lets
                // the policy continue.
                var asyncPolicy =
                    HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                    {
                        logger.LogError($"Getting baseline metadata failed with '{{StatusCode}}' for url '{{Url}}'. Delaying for {{Delay}} ms, then making retry {{RetryAttempt}}.", result?.Result?.StatusCode, uri, timespan.TotalMilliseconds, retryAttempt);
                        return Task.CompletedTask;
                    });

                // The whole POST runs inside the policy, so each retry sends a fresh request.
                using (var response = await asyncPolicy.ExecuteAsync(async () =>
                {
                    return await restClient.PostAsJsonAsync(uri, metadataRequest);
                }).ConfigureAwait(false))
                {
                    if (response != null && response.IsSuccessStatusCode && response.Content != null)
                    {
                        var baselineStr = await response.Content.ReadAsStringAsync()
                             .ConfigureAwait(false);

                        logger.LogDebug($"Baseline metadata response {{Payload}}", baselineStr);

                        var baselineMetadataList = JsonConvert.DeserializeObject<List<BaselineMetadata>>(baselineStr);
                        if (baselineMetadataList != null)
                        {
                            // Sorted by CreatedOn ascending, so items created at 09:00 and 10:00
                            // come back in that order, whatever order the server used.
                            return baselineMetadataList.OrderBy(x => x.CreatedOn).ToList();
                        }
                    }
                }
                // Reached when the response is missing, unsuccessful or empty, or when
                // deserialization gives null. Unlike the payload download, this path logs no
                // error.
                return null;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failure while querying baseline metadata.");
            }

            return null;
        }
    }
}
