using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Apis
{
    /// <summary>
    /// Implementation of IEnrollmentEulaApi for handling enrollment EULA operations
    /// </summary>
    public class EnrollmentEulaApi : IEnrollmentEulaApi
    {
        /// <summary>
        /// Sent as the "type" field in every accept or decline payload.
        /// </summary>
        private const string EnrollmentEulaType = "ENROLLMENT";
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IGreenBoxEndpoints greenBoxEndpoints;

        public ILogger<EnrollmentEulaApi> Logger { get; }

        public EnrollmentEulaApi(
            ILogger<EnrollmentEulaApi> logger,
            IGreenBoxEndpoints gbEndpoints,
            IHttpClientFactory httpClientFactory)
        {
            Logger = logger;
            greenBoxEndpoints = gbEndpoints;
            this.httpClientFactory = httpClientFactory;
        }

        /// <inheritdoc/>
        public async Task<PendingEnrollmentEulaRootResponse> GetPendingEnrollmentEulaAsync()
        {
            try
            {
                var endpointUrl = greenBoxEndpoints.PendingEnrollmentEulaUrl;
                Logger.LogInformation("Fetching pending enrollment EULA from: {Url}", endpointUrl);

                // This client is never disposed. The factory owns the handler, so no connection is
                // lost.
                var client = httpClientFactory.CreateClient("GreenBoxAuth");
                var response = await client.GetAsync(new Uri(endpointUrl)).ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var responseData = JsonConvert.DeserializeObject<PendingEnrollmentEulaRootResponse>(content);

                    // The count falls back to 0 when the body or its Eulas list is null, so
                    // logging never throws.
                    Logger.LogDebug("Successfully fetched pending enrollment EULAs. Count: {Count}",
                        responseData?.Eulas?.Count ?? 0);

                    return responseData;
                }

                Logger.LogWarning("Failed to fetch pending enrollment EULA. Status Code: {StatusCode}", response?.StatusCode);
                return null;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while fetching pending enrollment EULA");
                return null;
            }
        }

        /// <inheritdoc/>
        public async Task<EnrollmentEulaContent> GetEnrollmentEulaContentAsync(string deviceUdid, string eulaUuid)
        {
            try
            {
                Logger.LogInformation("Fetching enrollment EULA content for Device: {DeviceUdid}, EULA: {EulaUuid}",
                    deviceUdid, eulaUuid);

                var endpointUrl = greenBoxEndpoints.GenerateEnrollmentEulaUrl(deviceUdid, eulaUuid);
                return await GetEulaContentAsync(endpointUrl).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while fetching enrollment EULA content for DeviceUDID: {DeviceUdid}, EulaUUID: {EulaUuid}",
                    deviceUdid, eulaUuid);
                return null;
            }
        }

        /// <inheritdoc/>
        public async Task<EnrollmentEulaContent> GetEnrollmentEulaContentWithRevisionAsync(string deviceUdid, string eulaUuid, int revisionNumber)
        {
            try
            {
                Logger.LogInformation("Fetching enrollment EULA content with revision for Device: {DeviceUdid}, EULA: {EulaUuid}, Revision: {RevisionNumber}", 
                    deviceUdid, eulaUuid, revisionNumber);

                var endpointUrl = greenBoxEndpoints.GenerateEnrollmentEulaWithRevisionUrl(deviceUdid, eulaUuid, revisionNumber);
                return await GetEulaContentAsync(endpointUrl).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while fetching enrollment EULA content with revision for DeviceUDID: {DeviceUdid}, EulaUUID: {EulaUuid}, Revision: {RevisionNumber}", 
                    deviceUdid, eulaUuid, revisionNumber);
                return null;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> AcceptEnrollmentEulaAsync(string deviceUdid, string eulaUuid)
        {
            try
            {
                Logger.LogInformation("Accepting enrollment EULA for Device: {DeviceUdid}, EULA: {EulaUuid}", 
                    deviceUdid, eulaUuid);

                return await PostEnrollmentEulaResponseAsync(deviceUdid, eulaUuid, true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while accepting enrollment EULA for DeviceUDID: {DeviceUdid}, EulaUUID: {EulaUuid}", 
                    deviceUdid, eulaUuid);
                return false;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> DeclineEnrollmentEulaAsync(string deviceUdid, string eulaUuid)
        {
            try
            {
                Logger.LogInformation("Declining enrollment EULA for Device: {DeviceUdid}, EULA: {EulaUuid}", 
                    deviceUdid, eulaUuid);

                var success = await PostEnrollmentEulaResponseAsync(deviceUdid, eulaUuid, false).ConfigureAwait(false);

                if (success)
                {
                    success = await UnenrollDeviceAsync(deviceUdid, eulaUuid).ConfigureAwait(false);
                }

                return success;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while declining enrollment EULA for DeviceUDID: {DeviceUdid}, EulaUUID: {EulaUuid}", 
                    deviceUdid, eulaUuid);
                return false;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> UnenrollDeviceAsync(string deviceUdid, string eulaUuid)
        {
            try
            {
                Logger.LogInformation("Unenrolling device: {DeviceUdid}, EULA: {EulaUuid}", 
                    deviceUdid, eulaUuid);

                var endpointUrl = greenBoxEndpoints.GenerateEnrollmentEulaUrl(deviceUdid, eulaUuid);
                var client = httpClientFactory.CreateClient("GreenBoxAuth");
                var response = await client.DeleteAsync(new Uri(endpointUrl)).ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    Logger.LogInformation("Successfully unenrolled device: {DeviceUdid}, EULA: {EulaUuid}", deviceUdid, eulaUuid);
                    return true;
                }

                Logger.LogError("Failed to unenroll device: {DeviceUdid}, EULA: {EulaUuid}. Status Code: {StatusCode}", 
                    deviceUdid, eulaUuid, response?.StatusCode);
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while unenrolling device: {DeviceUdid}, EULA: {EulaUuid}", deviceUdid, eulaUuid);
                return false;
            }
        }

        /// <inheritdoc/>
        public async Task<EnrollmentEulasResponse> GetEnrollmentEulasListAsync(string deviceUdid)
        {
            try
            {
                Logger.LogInformation("Fetching enrollment EULAs list for Device: {DeviceUdid}", deviceUdid);

                var endpointUrl = greenBoxEndpoints.GenerateEnrollmentEulasListUrl(deviceUdid);
                var client = httpClientFactory.CreateClient("GreenBoxAuth");
                var response = await client.GetAsync(new Uri(endpointUrl)).ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    Logger.LogDebug("Successfully fetched enrollment EULAs list for Device: {DeviceUdid}", deviceUdid);

                    return JsonConvert.DeserializeObject<EnrollmentEulasResponse>(content);
                }

                Logger.LogWarning("Failed to fetch enrollment EULAs list for Device: {DeviceUdid}. Status Code: {StatusCode}", deviceUdid, response?.StatusCode);
                return null;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while fetching enrollment EULAs list for DeviceUDID: {DeviceUdid}", deviceUdid);
                return null;
            }
        }

        /// <summary>
        /// Posts enrollment EULA response (accept or decline)
        /// </summary>
        private async Task<bool> PostEnrollmentEulaResponseAsync(string deviceUdid, string eulaUuid, bool accept)
        {
            try
            {
                var action = accept ? "accept" : "decline";

                // First, get the EULA content to retrieve revision number and EULA content ID
                var eulasListResponse = await GetEnrollmentEulaContentAsync(deviceUdid, eulaUuid).ConfigureAwait(false);

                if (eulasListResponse == null)
                {
                    Logger.LogError("Failed to retrieve enrollment EULA content for Device: {DeviceUdid}, EULA: {EulaUuid}. Cannot {Action} without content details.",
                        deviceUdid, eulaUuid, action);
                    return false;
                }

                var endpointUrl = greenBoxEndpoints.GenerateEnrollmentEulaUrl(deviceUdid, eulaUuid);
                var client = httpClientFactory.CreateClient("GreenBoxAuth");

                // Build the request payload
                var requestPayload = new
                {
                    type = EnrollmentEulaType,
                    revisionNumber = eulasListResponse.RevisionNumber,
                    eulaContentId = eulasListResponse.EulaContentId,
                    accept
                };

                var jsonContent = new StringContent(
                    JsonConvert.SerializeObject(requestPayload),
                    Encoding.UTF8,
                    "application/json");

                var response = await client.PostAsync(new Uri(endpointUrl), jsonContent).ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    return true;
                }

                Logger.LogError("Failed to {Action} enrollment EULA for Device: {DeviceUdid}, EULA: {EulaUuid}. Status Code: {StatusCode}",
                    action, deviceUdid, eulaUuid, response?.StatusCode);
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while posting enrollment EULA response for Device: {DeviceUdid}, EULA: {EulaUuid}", deviceUdid, eulaUuid);
                return false;
            }
        }

        /// <summary>
        /// Shared by the plain and revision-specific content fetches. Any failure returns null,
        /// which makes PostEnrollmentEulaResponseAsync stop before posting.
        /// </summary>
        private async Task<EnrollmentEulaContent> GetEulaContentAsync(string eulaContentUrl)
        {
            try
            {
                var client = httpClientFactory.CreateClient("GreenBoxAuth");
                var response = await client.GetAsync(new Uri(eulaContentUrl)).ConfigureAwait(false);

                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var enrollmentEulaContent = JsonConvert.DeserializeObject<EnrollmentEulaContent>(responseContent);

                    Logger.LogDebug("Successfully retrieved EULA content. Title: {Title}", enrollmentEulaContent?.Title);

                    return enrollmentEulaContent;
                }

                Logger.LogWarning("Failed to retrieve EULA content. Status Code: {StatusCode}", response?.StatusCode);
                return null;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred while retrieving EULA content from URL: {EulaContentUrl}", eulaContentUrl);
                return null;
            }
        }
    }
}
