/*
 * Sends device-enrollment requests to GreenBox over HTTP: a POST creates a device record, GETs
 * fetch child groups and a device's registration or management details, and a DELETE unenrolls a
 * device. Each public method asks IGreenBoxEndpoints for its URL, gets a new "GreenBoxAuth" client
 * from IHttpClientFactory, sets a vendor-specific Accept header and returns the pending
 * HttpResponseMessage task without reading it, so status handling is left to the caller. Calls
 * share nothing but the three injected services, so they can be made in any order. Only the create
 * call checks its input, through ValidCreateDeviceRequest, before building the request.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.Models;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>Enrollment API Class to handle all calls needed to perform native enrollment</summary>
    public class EnrollmentApi : IEnrollmentApi
    {
        /// <summary>
        /// Vendor media types sent as Accept or Content-Type; each method picks one, and
        /// UnenrollDeviceAsync reuses the registration-details type rather than having its own.
        /// </summary>
        private const string AcceptManagementRegistrationDetails = "application/vnd.evteto.catalog.devices-management-registration-details-v1-hal+json";
        private const string ChildOgAcceptHeader = "application/vnd.evteto.catalog.child-groups-v1-hal+json";
        private const string CreateDeviceAcceptHeader = "application/vnd.evteto.catalog.devices-register-confirmation-v1-hal+json";
        private const string CreateDeviceContentType = "application/vnd.evteto.catalog.devices-register-v1+json";
        private const string DeviceRegistrationDetailsHeader = "application/vnd.evteto.catalog.devices-registration-details-v1-hal+json";

        /// <summary>Constructor for the EnrollmentApi class</summary>
        /// <param name="logger">logger</param>
        /// <param name="greenBoxEndpoints">greenBoxEndpoints</param>
        /// <param name="httpClientFactory">httpClientFactory</param>
        public EnrollmentApi(ILogger<EnrollmentApi> logger, IGreenBoxEndpoints greenBoxEndpoints, IHttpClientFactory httpClientFactory)
        {
            // Each dependency goes through Validator.ValidateObject with its parameter name before
            // it is stored in its getter-only property.
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
            Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
            GreenBoxEndpoints = greenBoxEndpoints;
            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;
        }

        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private ILogger<EnrollmentApi> Logger { get; }

        /// <inheritdoc />
        public Task<HttpResponseMessage> CreateContainerDeviceRecordAsync(CreateDeviceRequest request)
        {
            try
            {
                // Validation runs first and logs every failing field; on false an
                // ArgumentException whose message is just the parameter name is thrown, which the
                // catch below logs and rethrows.
                if (!ValidCreateDeviceRequest(request))
                {
                    throw new ArgumentException(nameof(request));
                }

                // A missing URL becomes an empty string, which the Uri constructor rejects with
                // UriFormatException, so it is logged and rethrown before any request is built.
                var registrationUrl = GreenBoxEndpoints.ContainedMangedDeviceRegistrationUrl ?? string.Empty;
                var endpoint = new Uri(registrationUrl);
                // The request is serialized with Newtonsoft defaults and sent as UTF-8 under the
                // vendor register content type.
                var json = JsonConvert.SerializeObject(request);
                HttpContent httpContent = new StringContent(json, Encoding.UTF8, CreateDeviceContentType);
                const string headerKey = "Accept";
                // CreateClient returns a new HttpClient on every call, so the Accept header added
                // to DefaultRequestHeaders applies only to this request.
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.TryAddWithoutValidation(headerKey, CreateDeviceAcceptHeader);

                // The task is returned unawaited, so only failures raised before the request
                // starts reach this catch; network errors and error status codes surface where the
                // caller awaits.
                return client.PostAsync(endpoint, httpContent);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception");
                throw;
            }
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> GetChildOrganizationListAsync(string parentGroupId = null)
        {
            try
            {
                // A null parentGroupId is passed through unchanged, and GenerateChildGroupsUrl
                // decides how it shapes the URL.
                var childGroupsUrl = GreenBoxEndpoints.GenerateChildGroupsUrl(parentGroupId);
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", ChildOgAcceptHeader);

                return client.GetAsync(new Uri(childGroupsUrl));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception");
                throw;
            }
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> GetDeviceManagementAndRegistrationDetailsAsync(string udid, string deviceType)
        {
            try
            {
                // Both udid and deviceType go into the URL builder; a null or malformed result
                // makes new Uri throw, which is logged as critical here rather than as an error
                // like the two methods above.
                var completeEndpoint = GreenBoxEndpoints.GenerateManagementAndRegistrationDetailsUrl(udid, deviceType);
                var url = new Uri(completeEndpoint);
                const string headerKey = "Accept";
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.TryAddWithoutValidation(headerKey, AcceptManagementRegistrationDetails);
                return client.GetAsync(url);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> GetDeviceRegistrationDetailsAsync(string udid)
        {
            try
            {
                var completeEndpoint = GreenBoxEndpoints.GenerateDeviceRegistrationDetailsUrl(udid);
                var url = new Uri(completeEndpoint);
                const string headerKey = "Accept";
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.TryAddWithoutValidation(headerKey, DeviceRegistrationDetailsHeader);
                return client.GetAsync(url);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <inheritdoc />
        public Task<HttpResponseMessage> UnenrollDeviceAsync(string udid)
        {
            try
            {
                var completeEndpoint = GreenBoxEndpoints.GenerateDeviceUnregistrationUrl(udid);
                var url = new Uri(completeEndpoint);
                const string headerKey = "Accept";
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.TryAddWithoutValidation(headerKey, DeviceRegistrationDetailsHeader);
                // Deletion sends the same Accept type as the registration-details lookup.
                return client.DeleteAsync(url);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>Validate create device request</summary>
        /// <param name="request">create device request</param>
        /// <returns>bool indicating successful validation</returns>
        internal bool ValidCreateDeviceRequest(CreateDeviceRequest request)
        {
            // Starts true and is only ever cleared, so every check runs and logs its own message
            // instead of stopping at the first failure.
            var validRequest = true;

            if (request == null)
            {
                validRequest = false;
                Logger.LogError("CreateDeviceRecord Validation - request was null.");
            }
            else
            {
                if (string.IsNullOrWhiteSpace(request.ApplicationGroup))
                {
                    validRequest = false;
                    Logger.LogError("CreateDeviceRequest Validation - {nameof} was null, empty, or whitespace.", nameof(request.ApplicationGroup));
                }

                // The null-conditional makes a request with no PlatformDetails fail all four
                // platform checks: such a request with a valid ApplicationGroup logs four errors
                // and returns false.
                if (string.IsNullOrWhiteSpace(request.PlatformDetails?.DeviceUdid))
                {
                    validRequest = false;
                    Logger.LogError("CreateDeviceRequest Validation - {nameof} was null, empty, or whitespace.", nameof(request.PlatformDetails.DeviceUdid));
                }

                if (string.IsNullOrWhiteSpace(request.PlatformDetails?.DeviceModel))
                {
                    validRequest = false;
                    Logger.LogError("CreateDeviceRequest Validation - {nameof} was null, empty, or whitespace.", nameof(request.PlatformDetails.DeviceModel));
                }

                if (string.IsNullOrWhiteSpace(request.PlatformDetails?.DeviceOs))
                {
                    validRequest = false;
                    Logger.LogError("CreateDeviceRequest Validation - {nameof} was null, empty, or whitespace.", nameof(request.PlatformDetails.DeviceOs));
                }

                if (string.IsNullOrWhiteSpace(request.PlatformDetails?.DevicePlatformType))
                {
                    validRequest = false;
                    Logger.LogError("CreateDeviceRequest Validation - {nameof} was null, empty, or whitespace.", nameof(request.PlatformDetails.DevicePlatformType));
                }
            }
            return validRequest;
        }
    }
}
