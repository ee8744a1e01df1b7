/*
 * Reads the pending EULA text for a device and posts the user's accept or decline choice. Both
 * calls go through the "GreenBoxAuth" named HTTP client, to a URL that GenerateGetEulaContentUrl
 * builds from the device UDID and EULA UUID. GetPendingEulaContentAsync delegates the GET and JSON
 * parsing to GetAsync, while HandleAppEulaUserActionAsync serializes the payload and POSTs it. A
 * thrown exception, a null response or a non-success status is logged and turned into null or
 * false rather than passed on to the caller.
 */
namespace EvviNo.IntelligentHub.App.Logic.Apis
{
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using EvviNo.IntelligentHub.Modules.Infra.Contract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

    public class EulaApi : IEulaApi
    {
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IGreenBoxEndpoints greenBoxEndpoints;

        public ILogger<IEulaApi> Logger { get; }

        /// <summary>
        /// Arguments are stored as given, with no null checks, unlike the validated constructors of
        /// the entitlement and landing APIs.
        /// </summary>
        public EulaApi(
            ILogger<IEulaApi> logger,
            IGreenBoxEndpoints gbEndpoints,
            IHttpClientFactory httpClientFactory)
        {
            Logger = logger;
            this.greenBoxEndpoints = gbEndpoints;
            this.httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Gets the pending EULA content for the specified device.
        /// </summary>
        /// <param name="deviceUDID">The device UDID.</param>
        /// <param name="eulaUUID">The EULA UUID.</param>
        /// <returns>The content of the pending EULA.</returns>
        public async Task<AppEulaDetail> GetPendingEulaContentAsync(string deviceUDID, string eulaUUID)
        {
            // The try also covers building the URL, so a failure there is logged with both
            // identifiers and yields null as well.
            try
            {
                string eulaContentUrl = greenBoxEndpoints.GenerateGetEulaContentUrl(deviceUDID, eulaUUID);
                var eulaContent = await GetAsync(eulaContentUrl).ConfigureAwait(false);
                return eulaContent;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Exception occurred while fetching pending EULA content for DeviceUDID: {deviceUDID}, EulaUUID: {eulaUUID}", deviceUDID, eulaUUID);
            }
            
            return null;
        }

        /// <summary>
        /// Handle App EULA user Accept/Decline action.
        /// </summary>
        /// <param name="deviceUDID">The device UDID.</param>
        /// <param name="eulaUUID">The EULA UUID.</param>
        /// <param name="payload">Payload indicating whether the user has accepted or declined the EULA.</param>
        /// <returns>True if the user action was handled successfully, false otherwise.</returns>
        public async Task<bool> HandleAppEulaUserActionAsync(string deviceUDID, string eulaUUID, AppEulaUserActionPayload payload)
        {
            try
            {
                // The action is POSTed to the same URL that GetPendingEulaContentAsync reads the
                // content from.
                var eulaUserActionUrl = greenBoxEndpoints.GenerateGetEulaContentUrl(deviceUDID, eulaUUID);
                // Json.NET's default settings serialize the payload with property names exactly as
                // declared on AppEulaUserActionPayload.
                var strResult = JsonConvert.SerializeObject(payload);

                using var httpContent = new StringContent(strResult, new UTF8Encoding(), "application/json");
                var client = httpClientFactory.CreateClient("GreenBoxAuth");

                client.DefaultRequestHeaders.Add("Accept", "application/json");
                var response = await client.PostAsync(new Uri(eulaUserActionUrl), httpContent).ConfigureAwait(false);

                // Only a 2xx status returns true; any other status, or a null response, falls
                // through to the error log and false.
                if (response != null && response.IsSuccessStatusCode)
                {
                    Logger.LogInformation("Successfully handled EULA user action for EulaUUID: {eulaUUID}", eulaUUID);
                    return true;
                }

                Logger.LogError("Failed to handle EULA user action for EulaUUID: {eulaUUID}. Status Code: {statusCode}", eulaUUID, response?.StatusCode);
            }
            catch (Exception exception)
            {
                Logger.LogError(exception, "Exception occurred while handling EULA user action for EulaUUID: {eulaUUID}", eulaUUID);
            }

            return false;
        }

        /// <summary>
        /// Both a failure status and an exception give null, so the return value alone can't tell
        /// them apart; only the log entry differs.
        /// </summary>
        private async Task<AppEulaDetail> GetAsync(string eulaContentUrl)
        {
            try
            {
                Logger.LogInformation("Getting EULA content from URL: {eulaContentUrl}", eulaContentUrl);

                var client = httpClientFactory.CreateClient("GreenBoxAuth");
                // Asks for HAL+JSON, while the action POST above accepts plain JSON.
                client.DefaultRequestHeaders.Add("Accept", "application/hal+json");
                var response = await client.GetAsync(new Uri(eulaContentUrl)).ConfigureAwait(false);

                // The body is read only on success; for failures only the status code is logged,
                // not the server's text.
                if(response is not null && response.IsSuccessStatusCode)
                {
                    var strResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    Logger.LogInformation("Successfully retrieved EULA content");
                    // For an empty body, Json.NET returns null, so a success can also yield null.
                    return JsonConvert.DeserializeObject<AppEulaDetail>(strResult);
                }
                else
                {
                    Logger.LogError("Failed to retrieve EULA content. Status Code:{statusCode}", response?.StatusCode);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while retrieving EULA content");
            }
            return null;
        }
    }
}
