/*
 * Calls two OTA device-service endpoints through the factory client named "DeviceServices". The
 * overload with arguments posts a JSON EvviNoOtaHandlerRequest built from the UDID, bundle id and
 * device type, and returns the raw response. The parameterless overload sends a GET and
 * deserializes a successful body into DeviceOtaResponse. Both first check their endpoint with
 * Validator.ValidateEndpointIsNotMissing. Unlike the other API classes here, both log exceptions
 * and rethrow them rather than returning null.
 */
namespace EvviNo.Hub.Sdk.Console.Apis
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;
    using EvviNo.Hub.Sdk.Console.Settings;
    using EvviNo.Hub.Sdk.Validation;

    public class DeviceServiceApi : IDeviceService
    {
        private const string CONTENT_TYPE = "application/json";

        /// <summary>
        /// Dependencies are validated before they are stored, so a missing one fails at
        /// construction.
        /// </summary>
        public DeviceServiceApi(ILogger<DeviceServiceApi> logger, IHttpClientFactory httpClientFactory, IAwEndpoints endpoints)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.Logger = logger;
            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            this.HttpClientFactory = httpClientFactory;
            Validator.ValidateObject(endpoints, nameof(endpoints));
            this.Endpoints = endpoints;
        }

        private IAwEndpoints Endpoints { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private ILogger<DeviceServiceApi> Logger { get; }

        public async Task<HttpResponseMessage> GetDeviceOtaAsync(string udid, string bundleId, string deviceType)
        {
            try
            {
                // A missing OTA handler URL fails before any request is built. The catch logs that
                // failure and rethrows it, so the caller sees the exception.
                Validator.ValidateEndpointIsNotMissing(this.Endpoints.EvviNoOtaHandlerUrl, nameof(this.Endpoints.EvviNoOtaHandlerUrl));
                var uri = new Uri(this.Endpoints.EvviNoOtaHandlerUrl);
                var httpClient = this.HttpClientFactory.CreateClient("DeviceServices");
                var httpRequestMessage = new HttpRequestMessage();
                using var cancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = cancellationTokenSource.Token;
                httpRequestMessage.Method = HttpMethod.Post;
                httpRequestMessage.RequestUri = uri;

                var deviceOtaRequest = new EvviNoOtaHandlerRequest
                {
                    ApplicationBundleId = bundleId,
                    MdmUdid = udid,
                    DeviceType = deviceType
                };

                // The body's field names come from EvviNoOtaHandlerRequest. The udid argument is
                // sent as MdmUdid and bundleId as ApplicationBundleId.
                var contentData = new StringContent(JsonConvert.SerializeObject(deviceOtaRequest), Encoding.UTF8, CONTENT_TYPE);
                httpRequestMessage.Content = contentData;

                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(CONTENT_TYPE));

                // The response is returned undisposed and whatever its status, leaving the status
                // check and disposal to the caller.
                var response = await httpClient.SendAsync(httpRequestMessage, cancellationToken);
                return response;
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "Exception");
                // The bare throw rethrows the caught exception with its original stack trace once
                // it has been logged.
                throw;
            }
        }

        public async Task<DeviceOtaResponse> GetDeviceOtaAsync()
        {
            try
            {
                Validator.ValidateEndpointIsNotMissing(this.Endpoints.DeviceOTAUrl, nameof(this.Endpoints.DeviceOTAUrl));
                var uri = new Uri(this.Endpoints.DeviceOTAUrl);
                var httpClient = this.HttpClientFactory.CreateClient("DeviceServices");
                var httpRequestMessage = new HttpRequestMessage();
                using var cancellationTokenSource = new CancellationTokenSource();
                CancellationToken cancellationToken = cancellationTokenSource.Token;
                httpRequestMessage.Method = HttpMethod.Get;
                httpRequestMessage.RequestUri = uri;
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(CONTENT_TYPE));

                // Here the response is disposed when the method ends, so only the deserialized
                // object leaves it. A non-success status returns null rather than throwing.
                using var response = await httpClient.SendAsync(httpRequestMessage, cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // An empty body deserializes to null, matching the null returned for a failed
                    // status.
                    var content = JsonConvert.DeserializeObject<DeviceOtaResponse>(result ?? string.Empty);

                    return content;
                }

                return null;
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "Exception");
                throw;
            }
        }
    }
}
