/*
 * Resolves a sensor query definition for a device. The local custom-query store is asked first.
 * Only when it has nothing is the definition payload requested from the device gateway, and that
 * payload is then turned into an executable query by the run-sensor-data handler. The server call
 * builds its URL from the configured server name and the device UUID, attaches an access token and
 * a fixed API-version header, and runs under a Polly policy that retries server errors and
 * timeouts. Every outcome comes back as a Result rather than an exception, and failures always
 * carry an empty, non-null model.
 */
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Polly;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.DeviceManagementResources.Sensor
{
    /// <summary>
    /// Provides sensor definitions by first trying to fetch them locally,
    /// and if unavailable, by calling the REST API.
    /// </summary>
    public class SensorDefinitionProvider : IProvideSensorDefinition
    {
        #region Fields

        private readonly IUemSecureRestClient restClient;
        private readonly IUnifiedHandler handler;
        private readonly IHelper helper;
        private readonly ILogger<SensorDefinitionProvider> logger;
        private readonly IAccessTokenProvider accessTokenProvider;
        private readonly ICustomQueryProvider customQueryProvider;
        private readonly IHandleRunSensorData runSensorData;
        /// <summary>
        /// Counts retries after the first try, so the server sees at most four requests.
        /// </summary>
        private const int RetryAttempts = 3;
        /// <summary>
        /// This is the base of an exponential back-off, not a fixed delay: retry n waits
        /// RetryTimeSpan^n seconds, which gives 2, 4 and 8 seconds.
        /// </summary>
        private const int RetryTimeSpan = 2; // it is in second
        /// <summary>
        /// Header name and value sent with every attempt of the definition request.
        /// </summary>
        private const string HeaderKey = "aw-sensor-api-version";
        private const string HeaderValue = "1";
        
        #endregion

        #region Constructors

        public SensorDefinitionProvider(
            IUemSecureRestClient restClient,
            IUnifiedHandler handler,
            IHelper helper,
            ILogger<SensorDefinitionProvider> logger,
            IAccessTokenProvider accessTokenProvider,
            ICustomQueryProvider customQueryProvider,
            IHandleRunSensorData runSensorData)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(handler, nameof(handler));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(accessTokenProvider, nameof(accessTokenProvider));
            Enforce.NotNull(customQueryProvider, nameof(customQueryProvider));
            Enforce.NotNull(runSensorData, nameof(runSensorData));

            this.restClient = restClient;
            this.handler = handler;
            this.helper = helper;
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
            this.customQueryProvider = customQueryProvider;
            this.runSensorData = runSensorData;
        }

        #endregion

        #region IProvideSensorDefinition Implementation

        /// <summary>
        /// Resolves the sensor definition by sensor ID.
        /// First tries to find a local version, then falls back to a REST API call.
        /// </summary>
        public async Task<Result<CustomQueryDetailModel>> GetSensorDefinitionAsync(Guid sensorUuid, Guid versionUuid, string userSid)
        {
            Result<CustomQueryDetailModel> result;

            try
            {
                var sensorDefinition = await this.customQueryProvider.GetSensorDefinitionAsync(sensorUuid, userSid).ConfigureAwait(false);

                // A null from the local store means there is no stored definition, and only then
                // is the server contacted.
                if (sensorDefinition == null)
                {
                    var definitionResult = await GetSensorDefinitionPayloadAsync(sensorUuid);
                    // The payload's own error is passed on unchanged, so a caller can tell a
                    // device-blocked sensor (Blocked) from other server failures (NotFoundOnServer
                    // or Unknown).
                    if (!definitionResult.IsSuccess)
                    {
                        sensorDefinition = new CustomQueryDetailModel();
                        return Result.Fail<CustomQueryDetailModel>(sensorDefinition, definitionResult.ErrorInfo);
                    }

                    // The raw payload is not returned directly. It is combined with versionUuid
                    // and userSid to produce the query to execute, and a null from this step falls
                    // through to the generic Unknown failure below.
                    sensorDefinition = await this.runSensorData.GetCustomQueryToExecuteAsync(definitionResult.Value, versionUuid, userSid).ConfigureAwait(false);
                }

                if (sensorDefinition != null)
                {
                    result = Result.Ok<CustomQueryDetailModel>(sensorDefinition);
                    return result;
                }

                result = Result.Fail<CustomQueryDetailModel>(new CustomQueryDetailModel(), new ErrorInformation(ResultErrorCode.Unknown, "Unable to get sensor definition"));
                return result;
            }
            catch (Exception ex)
            {
                // Any exception from the local lookup, the payload fetch or the conversion ends
                // here, and the full exception text becomes the error message.
                this.logger.LogError(ex, "Failed to fetch sensor Definition for : {sensorUuid}.", sensorUuid);
                result = Result.Fail<CustomQueryDetailModel>(new CustomQueryDetailModel(), new ErrorInformation(ResultErrorCode.Unknown, ex.ToString()));
            }

            return result;
        }


        /// <summary>
        /// Calls REST API to fetch the sensor definition payload.
        /// </summary>
        private async Task<Result<VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorPartialDefinition>> GetSensorDefinitionPayloadAsync(Guid sensorUuid)
        {
            VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorPartialDefinition sensorDefinition = new VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorPartialDefinition();

            try
            {
                var hostName = this.helper.GetServerName();
                // Checked before the URL is built; an exception raised here lands in the catch
                // below and becomes an Unknown failure.
                Enforce.NotNullOrWhitespace(hostName, nameof(hostName));

                var deviceUuid = await this.handler.FetchDeviceUuidAsync().ConfigureAwait(false);
                Enforce.NotNullOrWhitespace(deviceUuid, nameof(deviceUuid));

                // The device UUID becomes a path segment of the gateway's sensors query endpoint
                // on the configured server, always over HTTPS.
                var sensorDefinitionUrl = "https://" + hostName + string.Format("/devicesgateway/devices/{0}/sensors/query", deviceUuid);

                var header = new Dictionary<string, string>    
                {
                    { HeaderKey, HeaderValue }
                };

                // Retries only 500, 503 and 504 responses and timeouts, meaning a
                // TaskCanceledException whose token was not cancelled, thrown directly or as an
                // inner exception. Any other status, including 403, is returned at once. After the
                // third retry the last 5xx response is handed back as it is and reaches the status
                // checks below, while a last timeout is rethrown into the catch.
                var retryPolicy = Policy
                    .HandleResult<HttpResponseMessage>(message => message.StatusCode == HttpStatusCode.InternalServerError
                                                                  || message.StatusCode == HttpStatusCode.GatewayTimeout
                                                                  || message.StatusCode == HttpStatusCode.ServiceUnavailable)
                    .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                    .WaitAndRetryAsync(
                        retryCount: RetryAttempts,
                        sleepDurationProvider: retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)),
                        onRetry: (result, timespan, retryAttempt, context) =>
                        {
                            this.logger.LogWarning("Getting sensor payload failed with status '{result.Result.StatusCode}'. Delaying for {timespan.TotalMilliseconds}ms, then making retry {retryAttempt}.", result.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt);
                        });

                // The token is fetched once, outside the retry loop, so every attempt reuses the
                // same token.
                var tokenInfo = await this.accessTokenProvider.GetTokenAsync().ConfigureAwait(false);
                var request = new VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorDefinitionRequestPayload()
                {
                    SensorUuid = sensorUuid,
                    AccessToken = tokenInfo.Token
                };

                var sensorExecutionResponse = await retryPolicy
                    .ExecuteAsync(() => this.restClient.PostAsJsonAsync(sensorDefinitionUrl, request, null, header))
                    .ConfigureAwait(false);

                // Only a success status is deserialized; error bodies are read as plain text, just
                // for the log.
                if (sensorExecutionResponse.IsSuccessStatusCode)
                {
                    sensorDefinition = await sensorExecutionResponse.ReadAsJsonAsync<VELVEREN.Win32.Agent.Entity.DeviceSensors.SensorPartialDefinition>();
                    return Result.Ok(sensorDefinition);
                }

                // A 403 is mapped to Blocked, so the caller can tell a sensor refused for this
                // device from a missing or failing one.
                if (sensorExecutionResponse.StatusCode == HttpStatusCode.Forbidden)
                {
                    return Result.Fail(sensorDefinition, new ErrorInformation(ResultErrorCode.Blocked, $"Sensor uuid : {sensorUuid} is blocked for the device"));
                }

                var serverResponse = sensorExecutionResponse.Content != null ? await sensorExecutionResponse.Content.ReadAsStringAsync().ConfigureAwait(false) : null;

                this.logger.LogError("Failed to fetch sensor Definition for : {sensorUuid}.Getting with status '{sensorExecutionResponse.StatusCode}. Response from {serverResponse}", sensorUuid, sensorExecutionResponse.StatusCode, serverResponse);
                // Every other non-success status, including a 5xx left after the retries, is
                // reported as NotFoundOnServer.
                return Result.Fail(sensorDefinition, new ErrorInformation(ResultErrorCode.NotFoundOnServer, $"Getting sensor payload failed with status '{sensorExecutionResponse.StatusCode}' for script uuid : {sensorUuid}"));
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to fetch sensor Definition for : {sensorUuid}.", sensorUuid);

                // Unlike the outer catch, this one only logs the exception, and the returned
                // message names just the sensor UUID.
                return Result.Fail(sensorDefinition, new ErrorInformation(ResultErrorCode.Unknown, $"Failed to fetch sensor Definition for : {sensorUuid}."));
            }
        }

        #endregion
    }
}
