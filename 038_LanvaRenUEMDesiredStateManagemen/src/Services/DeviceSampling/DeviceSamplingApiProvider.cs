/*
 * Reports one device's activity to a remote sampling service with an HTTP PUT of a JSON body, and
 * turns the outcome into a Result carrying a SamplingFaultResponse. ReportDeviceActivityAsync
 * validates the input, builds the body, times the call and records status metrics. Any non-success
 * status goes to GetErrorResultForStatusCodeAsync, which reads the body and maps the status to an
 * error code. Once the request is being built, any exception is turned into a failed result with
 * an unknown error code instead of being thrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using LanvaRen.UEM.DesiredStateManagement.Client;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.Telemetry;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DeviceSampling
{
    public class DeviceSamplingApiProvider : IDeviceSamplingProvider
    {
        /// <summary>
        /// Relative path whose single placeholder takes the device UUID.
        /// </summary>
        private const string DeviceSamplingUrl = "samples/v3/devices/{0}";
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IMetricsPublisher metricsPublisher;
        private readonly ILogger<DeviceSamplingApiProvider> logger;
        public DeviceSamplingApiProvider(IHttpClientFactory httpClientFactory, ILogger<DeviceSamplingApiProvider> logger, IMetricsPublisher metricsPublisher)
        {
            this.httpClientFactory = httpClientFactory;
            this.logger = logger;
            this.metricsPublisher = metricsPublisher;
        }

        public async Task<Result<SamplingFaultResponse>> ReportDeviceActivityAsync(DeviceActivityParameters deviceActivityParameters, CancellationToken token)
        {
            // These checks sit outside the try block, so bad input escapes to the caller as an
            // exception instead of becoming a failed Result.
            Ensure.That(deviceActivityParameters.DeviceUuid, nameof(deviceActivityParameters.DeviceUuid)).IsNotDefault();
            Ensure.That(deviceActivityParameters.DeviceType, nameof(deviceActivityParameters.DeviceType)).IsNotEmpty();
            Ensure.That(deviceActivityParameters.TenantUuid, nameof(deviceActivityParameters.TenantUuid)).IsNotEmpty();

            var client = this.httpClientFactory.CreateClient("DeviceSamplingApi");
            // The tenant header goes on the named client's default headers rather than on this one
            // request.
            client.DefaultRequestHeaders.TryAddWithoutValidation("uem-tenant-uuid", deviceActivityParameters.TenantUuid.ToString());

            try
            {
                // If any of the offline, simulated or non-device check-in flags is set, LastSeenAt
                // and LastCheckinAt are sent as null. For example, OfflineCheckinCall true nulls
                // both. LastEntitlementEvaluationAt is always copied through.
                StringContent requestContent = new StringContent(
                    JsonConvert.SerializeObject(new DeviceSamplingRequest
                    {
                        CoreAttribute = new CoreAttribute
                        {
                            LastSeenAt = deviceActivityParameters.OfflineCheckinCall || deviceActivityParameters.SimulatedCheckInCall || deviceActivityParameters.NonDeviceCheckInCall ? null
                                : deviceActivityParameters.LastSeenAt
                        },
                        DeviceActivityAttribute = new DeviceActivityAttribute
                        {
                            LastCheckinAt = deviceActivityParameters.OfflineCheckinCall || deviceActivityParameters.SimulatedCheckInCall || deviceActivityParameters.NonDeviceCheckInCall ? null
                                : deviceActivityParameters.LastCheckinAt,
                            LastEntitlementEvaluationAt = deviceActivityParameters.LastEntitlementEvalAt
                        },
                        DeviceType = deviceActivityParameters.DeviceType
                    }),
                    Encoding.UTF8,
                    "application/json");

                HttpResponseMessage responseMessage;
                // The timer is disposed right after PutAsync returns, so it measures only the
                // network call and not reading or parsing the response.
                using (metricsPublisher.StartNewTimer("device-sampling-api-provider.timer", 1.0))
                {
                    responseMessage = await client.PutAsync(string.Format(DeviceSamplingUrl, deviceActivityParameters.DeviceUuid), requestContent, token).ConfigureAwait(false);
                }
                // Disposal is tied to this using, so the response lives until the try block is
                // left, including while the error helper reads its body.
                using var samplingResponse = responseMessage;
                // Every response counts here with its numeric status as a tag, for example
                // "http-status-code:404". Failures are counted separately below.
                metricsPublisher.IncrementCounter("device-sampling-api-provider.count", 1, 1.0, $"http-status-code:{(int)responseMessage.StatusCode}");

                if (!responseMessage.IsSuccessStatusCode)
                {
                    if (responseMessage.StatusCode.Category() != HttpStatusCodeCategory.ClientErrors)
                    {
                        // increment failure counter only for non-client error responses
                        metricsPublisher.IncrementCounter("device-sampling-api-provider.failure-count", 1, 1.0, $"http-status-code:{(int)responseMessage.StatusCode}");
                    }
                    logger.LogError("Device Sampling API call failed. Device: {@DeviceUuid}, Type: {@DeviceType}", deviceActivityParameters.DeviceUuid, deviceActivityParameters.DeviceType);

                    return await GetErrorResultForStatusCodeAsync(responseMessage).ConfigureAwait(false);
                }

                logger.LogDebug("Device Sampling API call successful. Device: {@DeviceUuid}, Type: {@DeviceType}", deviceActivityParameters.DeviceUuid, deviceActivityParameters.DeviceType);
                // A 202 Accepted returns an empty fault response without reading the body. Other
                // success codes, such as 200, have their body deserialized into the result.
                if (responseMessage.StatusCode == HttpStatusCode.Accepted)
                {
                    return Result<SamplingFaultResponse>.Ok(new SamplingFaultResponse());
                }

                var responseContent = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                return Result<SamplingFaultResponse>.Ok(JsonConvert.DeserializeObject<SamplingFaultResponse>(responseContent));
            }
            catch (System.Exception exception)
            {
                // Exceptions land here, including a cancellation from the token, errors from
                // serialization, the network or the error helper. They count as both a general
                // failure and an unhandled exception.
                metricsPublisher.IncrementCounter("device-sampling-api-provider.failure-count", 1, 1.0);
                // this is to identify failures due to unhandled exceptions
                metricsPublisher.IncrementCounter("device-sampling-api-provider.unhandled-exception-count", 1, 1.0);
                logger.LogError(exception, "Device Sampling API call failed. Device: {DeviceUuid}, Type: {DeviceType}", deviceActivityParameters.DeviceUuid, deviceActivityParameters.DeviceType);

                return Result<SamplingFaultResponse>.Fail(new SamplingFaultResponse(), new ErrorInformation(ResultErrorCode.Unknown, ErrorMessage.Unknown));
            }
        }

        /// <summary>
        /// Builds the failed Result for a non-success response. If there is content, the body is
        /// logged and parsed into the fault response. A parse exception is logged and the empty
        /// default instance is kept, so the status mapping still runs.
        /// </summary>
        private async Task<Result<SamplingFaultResponse>> GetErrorResultForStatusCodeAsync(HttpResponseMessage responseMessage)
        {
            var faultResponse = new SamplingFaultResponse();
            if (responseMessage.Content != null)
            {
                var content = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                logger.LogError("Device Sampling API call failed with the status code: {@StatusCode}, and response: {@responseContent}", responseMessage.StatusCode, content);
                try
                {
                    faultResponse = JsonConvert.DeserializeObject<SamplingFaultResponse>(content);
                }
                catch (System.Exception e)
                {
                    logger.LogError("Unable to parse error response {@ExceptionMessage}", e.Message);
                }
            }

            // 400 maps to BadRequest, 502 to BadGateway, and 404 to DeviceOrChannelNotFound with
            // the NotFound message. Any other status, for example 500 or 401, becomes Unknown.
            switch (responseMessage.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    return Result<SamplingFaultResponse>.Fail(faultResponse, new ErrorInformation(ResultErrorCode.BadRequest, ErrorMessage.BadRequest));
                case HttpStatusCode.BadGateway:
                    return Result<SamplingFaultResponse>.Fail(faultResponse, new ErrorInformation(ResultErrorCode.BadGateway, ErrorMessage.BadGateway));
                case HttpStatusCode.NotFound:
                    return Result<SamplingFaultResponse>.Fail(faultResponse, new ErrorInformation(ResultErrorCode.DeviceOrChannelNotFound, ErrorMessage.NotFound));
                default:
                    return Result<SamplingFaultResponse>.Fail(faultResponse, new ErrorInformation(ResultErrorCode.Unknown, ErrorMessage.Unknown));
            }
        }
    }
}
