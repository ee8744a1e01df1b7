/*
 * Validates user credentials against the configured authentication endpoint.
 * ValidateLanvaRenUserCredential packs the credentials and device details into an
 * AuthenticatorValidationRequest and posts it as JSON through the factory client named
 * "HttpClient". A successful body is deserialized into the DataContracts
 * AuthenticatorValidationResponse that the using alias selects. A blank endpoint yields a built-in
 * response with Status "UrlNotFound" and no request is sent, while a non-success status or any
 * exception gives null. DeviceServicesUrl reads and writes straight through to the injected
 * endpoint settings.
 */
namespace EvviNo.Hub.Sdk.Console.Apis
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;
    using EvviNo.Hub.Sdk.Console.Settings;
    using EvviNo.Hub.Sdk.Validation;
    using AuthenticatorValidationResponse = EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService.AuthenticatorValidationResponse;

    public class LanvaRenAuthenticationService : ILanvaRenAuthenticationService
    {
        /// <summary>
        /// This fixed value is sent as AuthenticationType on every request.
        /// </summary>
        private const string AUTH_TYPE = "2";
        private const string CONTENT_TYPE = "application/json";

        public LanvaRenAuthenticationService(IHttpClientFactory httpClientFactory, ILogger<LanvaRenAuthenticationService> logger, IAwEndpoints endpoints)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.Logger = logger;
            Validator.ValidateObject(endpoints, nameof(endpoints));
            this.AwEndpoints = endpoints;
            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            this.HttpClientFactory = httpClientFactory;
        }

        private ILogger<LanvaRenAuthenticationService> Logger { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private IAwEndpoints AwEndpoints { get; }

        /// <summary>
        /// A write changes the injected IAwEndpoints instance itself, so anything else holding that
        /// same instance sees the new URL.
        /// </summary>
        public string DeviceServicesUrl
        {
            get => this.AwEndpoints.DeviceServicesUrl;
            set => this.AwEndpoints.DeviceServicesUrl = value;
        }

        public async Task<AuthenticatorValidationResponse> ValidateLanvaRenUserCredential(string userName, string password, string udid, string groupId, string deviceType, string bundleId)
        {
            // The groupId argument is sent as ActivationCode, and bundleId fills both
            // AuthenticationGroup and BundleId. The request is built before the try block.
            var authenticatorValidationRequest = new AuthenticatorValidationRequest
            {
                Username = userName,
                Password = password,
                Udid = udid,
                ActivationCode = groupId,
                AuthenticationGroup = bundleId,
                DeviceType = deviceType,
                BundleId = bundleId,
                AuthenticationType = AUTH_TYPE,
            };
            try
            {
                var authenticationEndpoint = this.AwEndpoints.AuthenticationEndpoint;

                // The "UrlNotFound" status lets a caller tell a missing endpoint apart from a
                // failed call, which returns null.
                if (string.IsNullOrWhiteSpace(authenticationEndpoint))
                {
                    return await Task.FromResult(new AuthenticatorValidationResponse
                    {
                        Status = "UrlNotFound",
                        Description = "Failed"
                    });
                }

                var uri = new Uri(authenticationEndpoint);
                var httpClient = this.HttpClientFactory.CreateClient("HttpClient");
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(CONTENT_TYPE));
                var contentData = new StringContent(JsonConvert.SerializeObject(authenticatorValidationRequest), Encoding.UTF8, CONTENT_TYPE);
                using var responseMessage = await httpClient.PostAsync(uri, contentData);
                if (responseMessage.IsSuccessStatusCode)
                {
                    var stringContent = await responseMessage.Content.ReadAsStringAsync();
                    // An empty body deserializes to null, giving the same result as a failed
                    // status.
                    var response = JsonConvert.DeserializeObject<AuthenticatorValidationResponse>(stringContent ?? string.Empty);

                    return response;
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "Exception");
            }

            return null;
        }
    }
}
