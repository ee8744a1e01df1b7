/*
 * Gets the device's lookup values from the management server's devices gateway.
 * GetLookUpValuesAsync gathers the server host name, device UUID and user UUID. It then lets
 * GetLookUpValuePayloadAsync call the lookups endpoint under a retry policy and decodes each
 * returned key and value from Base64 into a plain dictionary. Every failure is logged and turned
 * into a returned dictionary rather than an exception.
 */
namespace EvviNo.Hub.DeviceManagementResources.LookUpValue
{
    using VELVEREN.Win32.Unified.Handlers;
    using Newtonsoft.Json;
    using VELVEREN.Win32.Unified.Rest;
    using System;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using System.Net;
    using System.Net.Http;
    using Polly;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using System.Collections.Generic;
    using VELVEREN.Win32.Utilities.Extensions;
    using System.Linq;
    using VELVEREN.Win32.Utilities.UserInfo;
    using EvviNo.Hub.Win32Agent.Common.Rest;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using EvviNo.Hub.DeviceManagementResources.LookUpValue.Entities;

    public class LookUpValueQueryProvider : ILookUpQueryProvider
    {
        #region private variables

        private readonly IUemSecureRestClient restClient;
        private readonly IUnifiedHandler handler;
        private readonly IHelper helper;
        private readonly ILogger<LookUpValueQueryProvider> logger;
        private readonly IUserProvider userProvider;
        /// <summary>
        /// This is the number of retries after the first attempt, so a request is sent at most four
        /// times.
        /// </summary>
        private const int RetryAttempts = 3;
        /// <summary>
        /// This is the base of the backoff: retry n waits RetryTimeSpan to the power n seconds.
        /// </summary>
        private const int RetryTimeSpan = 2; // TimeSpan for the exponetial backoff

        #endregion

        #region .CTOR

        /// <summary>
        /// Constructor for the look-up value query provider, initializes the rest client, handler, helper and user provider.
        /// </summary>
        public LookUpValueQueryProvider(IUemSecureRestClient restClient,
            IUnifiedHandler handler, IHelper helper,
            ILogger<LookUpValueQueryProvider> logger,
            IUserProvider userProvider)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(handler, nameof(handler));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(userProvider, nameof(userProvider));
            this.restClient = restClient;
            this.handler = handler;
            this.helper = helper;
            this.logger = logger;
            this.userProvider = userProvider;
        }

        #endregion

        /// <summary>
        /// The host name, device UUID and user UUID must all be present before the request is
        /// built, since each becomes part of the request address.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> GetLookUpValuesAsync()
        {
            var lookUpDictionary = new Dictionary<string, string>();
            try
            {
                var hostname = this.helper.GetServerName();
                Enforce.NotNullOrWhitespace(hostname, nameof(hostname));

                var deviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);
                Enforce.NotNullOrWhitespace(deviceUuid, nameof(deviceUuid));

                var userUuid = await this.userProvider.GetUserUuidAsync().ConfigureAwait(false);
                Enforce.NotNull(userUuid, nameof(userUuid));

                var lookupValueResponse = await this.GetLookUpValuePayloadAsync(userUuid, hostname, deviceUuid);

                if (lookupValueResponse != null && lookupValueResponse.Any())
                {
                    foreach (var item in lookupValueResponse)
                    {
                        var lookUpKey   = item.Key.ConvertFromBase64String();
                        var lookUpValue = item.Value.ConvertFromBase64String();
                        // Add throws on a decoded key seen twice, and the catch then returns the
                        // entries added before it, so the result can be partial.
                        lookUpDictionary.Add(lookUpKey, lookUpValue);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends here, including an HTTP error status raised by the payload
                // request, and the dictionary is left empty or partly filled.
                logger.LogError(ex, "Unable to get the lookup value ");
            }

            return lookUpDictionary;
        }

        private async Task<IReadOnlyList<LookUpValuePayload>> GetLookUpValuePayloadAsync(string userUuid, string hostName, string deviceUuid)
        {
            // https://host-address/devicesgateway/users/{userUuid}/devices/{deviceUuid}/lookups
            string lookupValueUrl = $"https://{hostName}" + $"/devicesgateway/users/{userUuid}/devices/{deviceUuid}/lookups";

            // Retries happen only on 500, 503 and 504 responses. They also happen on a
            // TaskCanceledException, thrown directly or as an inner exception, whose token was not
            // cancelled, which separates a request timeout from a requested cancellation. Waits
            // are 2, 4 and 8 seconds for retries 1 to 3.
            var retryPolicy = Policy
                .HandleResult<HttpResponseMessage>(message => message.StatusCode == HttpStatusCode.InternalServerError ||
                                                            message.StatusCode == HttpStatusCode.GatewayTimeout ||
                                                            message.StatusCode == HttpStatusCode.ServiceUnavailable)
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .WaitAndRetryAsync(retryCount: RetryAttempts,
               sleepDurationProvider: retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)),
               onRetry: (result, timespan, retryAttempt, context) =>
               {
                   logger.LogWarning("Getting lookup value failed with status '{result.Result.StatusCode}'. Delaying for {timespan.TotalMilliseconds}ms, then making retry {retryAttempt}.",
                       result.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt);
                   result.Result?.Dispose();
               });

            var header = new Dictionary<string, string> { { "Accept", "application/json" } };
            // After the last retry the final response is returned as is, so a persistent 503 falls
            // through to the status check below. Other statuses, such as 404, are never retried.
            var response = await retryPolicy.ExecuteAsync(() => restClient.GetAsync(lookupValueUrl, null, header));

            using (response)
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.ReadAsJsonAsync<List<LookUpValuePayload>>();
                }

                // A non-success status becomes an exception that GetLookUpValuesAsync catches and
                // logs.
                throw new HttpRequestException($"Getting lookup failed with status '{response.StatusCode}' ");
            }
        }
    }
}
