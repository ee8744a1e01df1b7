/*
 * Posts a group identifier validation request as JSON and returns the raw HTTP response.
 * ValidateGroupIdentifierAsync first rejects a null request and blank header, device and group
 * fields, before any network work. It then picks either the configured validation URL or one
 * derived from an optional device-service address, and sends through the factory client named
 * "HttpClient". Validation errors are thrown to the caller, while errors during the request are
 * logged as critical and become a null result.
 */
namespace EvviNo.Hub.Sdk.Console.Apis
{
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;
    using EvviNo.Hub.Sdk.Console.Settings;
    using EvviNo.Hub.Sdk.Validation;

    public class GroupIdValidationApi : IGroupIdValidationApi
    {
        private const string CreateDeviceAcceptHeader = "application/json";

        public GroupIdValidationApi(ILogger<GroupIdValidationApi> logger, IHttpClientFactory httpClientFactory, IAwEndpoints endpoints)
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

        private ILogger<GroupIdValidationApi> Logger { get; }

        public async Task<HttpResponseMessage> ValidateGroupIdentifierAsync(GroupIdValidationRequest request, string deviceServiceUri = null)
        {
            // A null request is logged as an error and then raises ArgumentException, outside the
            // try block, so the caller receives it.
            if (request == null)
            {
                this.Logger.LogError("GroupId Validation - request was null.");
                throw new ArgumentException("request");
            }

            // These checks also sit outside the try block, so a failing Validator.ValidateString
            // reaches the caller. Header and Device are dereferenced and must be non-null.
            // ProtocolRevision, Mode and Type are checked through their ToString() text.
            Validator.ValidateString(request.Header.ProtocolRevision.ToString(), nameof(request.Header.ProtocolRevision));
            Validator.ValidateString(request.Header.Language, nameof(request.Header.Language));
            Validator.ValidateString(request.Header.Mode.ToString(), nameof(request.Header.Mode));
            Validator.ValidateString(request.Device.Identifier, nameof(request.Device.Identifier));
            Validator.ValidateString(request.Device.Type.ToString(), nameof(request.Device.Type));
            Validator.ValidateString(request.GroupId, nameof(request.GroupId));

            try
            {
                Uri endpoint = null;
                // Only a null deviceServiceUri selects the configured GroupIdValidationUrl. An
                // empty string still goes through GetValidateGroupIdentifierEndpoint.
                if (deviceServiceUri == null)
                {
                    endpoint = new Uri(this.Endpoints.GroupIdValidationUrl);
                }
                else
                {
                    endpoint = new Uri(this.Endpoints.GetValidateGroupIdentifierEndpoint(deviceServiceUri));
                }

                string json = JsonConvert.SerializeObject(request);
                // The body is sent with a Content-Type of application/json.
                var data = new StringContent(json, Encoding.UTF8, "application/json");
                var client = this.HttpClientFactory.CreateClient("HttpClient");
                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", CreateDeviceAcceptHeader);

                var response = await client.PostAsync(endpoint, data);

                // The response is returned whatever its status, and the caller is responsible for
                // checking and disposing it.
                return response;
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "Exception");
            }

            return null;
        }
    }
}
