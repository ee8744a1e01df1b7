/*
 * A facade over the agent settings store and the unified handler. It reads and writes enrollment
 * and staging flags, sends command acknowledgements to the server, checks server connectivity and
 * starts HMAC recovery. It also removes enrollment shortcuts and fetches the managed app catalog.
 * Flags are stored as strings: booleans through bool.ToString and read back by a case-insensitive
 * match against "True", and staging mode as its integer value. Device identity and the HMAC key
 * always come through Handler, so its caching decides when the settings store or registry is
 * consulted. Network calls use either the secure REST client, the HMAC API wrapper, or a plain
 * WebRequest POST when no HMAC key is present.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.API;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace VELVEREN.Win32.Unified.Helper
{
    public class UnifiedHelper : IUnifiedHelper
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IApiWrapper apiWrapper;
        private readonly IHelper helper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUemSecureRestClient restClient;
        private readonly IMessageHandler messageHandler;
        private readonly ILogger<UnifiedHelper> logger;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IHmacUpdater hmacUpdater;

        public UnifiedHelper(
            IHelper helper,
            IUnifiedHandler unifiedHandler,
            IFileSystemWrapper fileSystemWrapper,
            IApiWrapper apiWrapper,
            IAgentSettingBusiness agentSettingBusiness,
            IUemSecureRestClient restClient,
            IMessageHandler messageHandler,
            ILogger<UnifiedHelper> logger,
            IDeviceManagementProvider deviceManagementProvider,
            IHmacUpdater hmacUpdater)
        {
            this.helper = helper;
            this.Handler = unifiedHandler;
            this.fileSystemWrapper = fileSystemWrapper;
            this.apiWrapper = apiWrapper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.restClient = restClient;
            this.messageHandler = messageHandler;
            this.logger = logger;
            this.deviceManagementProvider = deviceManagementProvider;
            this.hmacUpdater = hmacUpdater;
        }

        /// <summary>
        /// The same handler instance passed in at construction. All UDID, UUID, HMAC and ack-rule
        /// lookups go through it, so they share its cache.
        /// </summary>
        public IUnifiedHandler Handler { get; }

        /// <summary>
        /// A missing setting, a null value or any text other than "True" in some casing gives
        /// false. For example, "true" gives true and "yes" gives false.
        /// </summary>
        public async Task<bool> GetAgentInitializedAsync()
        {
            AgentSettingModel loadedSetting = await this.GetAgentSettingsAsync("InitializationStatus").ConfigureAwait(false);
            string value = loadedSetting?.Value;
            return value != null && value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stores "True" or "False", which is the form the boolean readers in this class expect.
        /// </summary>
        public async Task SetStagingEnabledAsync(bool isStagingEnabled)
        {
            await this.SaveAgentSettingsAsync(new AgentSettingModel
            {
                Key = "isStagingEnabled",
                Value = isStagingEnabled.ToString()
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// A missing setting maps to None. Otherwise the stored text is parsed as an integer and
        /// cast, so a stored "2" becomes (EnrollmentStagingMode)2. A non-numeric value makes
        /// int.Parse throw FormatException, and a null value makes it throw ArgumentNullException.
        /// </summary>
        public async Task<EnrollmentStagingMode> GetStagingModeAsync()
        {
            AgentSettingModel loadedSetting = await this.GetAgentSettingsAsync("StagingMode").ConfigureAwait(false);
            return loadedSetting == null ? EnrollmentStagingMode.None : 
                (EnrollmentStagingMode)(int.Parse(loadedSetting.Value));
        }

        /// <summary>
        /// Stored as the integer value, not the name, matching the int.Parse in
        /// GetStagingModeAsync.
        /// </summary>
        public async Task SetStagingModeAsync(EnrollmentStagingMode stagingMode)
        {
            var modeValue = (int)stagingMode;
            await this.SaveAgentSettingsAsync(new AgentSettingModel
            {
                Key = "StagingMode",
                Value = modeValue.ToString()
            }).ConfigureAwait(false);
        }

        public async Task<bool> IsEnrollmentUserIdentifiedAsync()
        {
            var loadedSetting = await this.GetAgentSettingsAsync("isEnrollmentUserIdentified").ConfigureAwait(false);
            string value = loadedSetting?.Value;
            return value != null && value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        public async Task SetIsEnrollmentUserIdentifiedAsync(bool isEnrollmentUserIdentified)
        {
            await this.SaveAgentSettingsAsync(new AgentSettingModel
            {
                Key = "isEnrollmentUserIdentified",
                Value = isEnrollmentUserIdentified.ToString()
            }).ConfigureAwait(false);
        }

        public async Task<bool> IsEnrollmentThroughAgentAsync()
        {
            var loadedSetting = await this.GetAgentSettingsAsync("isEnrollmentThroughAgent").ConfigureAwait(false);
            string value = loadedSetting?.Value;
            return value != null && value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        public async Task<string> GetStagingUserSidAsync()
        {
            AgentSettingModel loadedSetting = await this.GetAgentSettingsAsync("stagingUserSid").ConfigureAwait(false);
            return loadedSetting?.Value;
        }

        /// <summary>
        /// A null SID is ignored and leaves any existing value in place. An empty string is saved.
        /// </summary>
        public async Task SetStagingUserSidAsync(string stagingUserSid)
        {
            if (stagingUserSid != null)
            {
                await this.SaveAgentSettingsAsync(new AgentSettingModel
                {
                    Key = "stagingUserSid",
                    Value = stagingUserSid
                });
            }
        }

        public Task<string> GetDeviceUdidAsync()
        {
            return this.Handler.FetchDeviceUdidAsync();
        }

        public Task<string> GetDeviceUuidAsync()
        {
            return this.Handler.FetchDeviceUuidAsync();
        }
        
        public bool IsPreAckRequired(DeviceQueueCommandType type)
        {
            return this.Handler.IsCommandPreAckRequired(type);
        }

        public bool IsPostAckRequired(DeviceQueueCommandType type)
        {
           return this.Handler.IsCommandPostAckRequired(type);
        }

        /// <summary>
        /// Returns the server's response text, or an empty string when any step throws, so callers
        /// cannot tell a failure from an empty reply. Also writes the resolved UDID into the passed
        /// command entity.
        /// </summary>
        public async Task<string> SendAcknowledgementAsync(ProcessCommandEntity commandEntity, bool success)
        {
            string responseString;

            try
            {
                commandEntity.DeviceUdid = await this.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
                this.logger.LogDebug("Sending Ack for device");
                this.logger.LogDebug("Profile execution status : {success}", success);
                string ackMessage;
                // Status "2" is sent for failure and "1" for success.
                var ackStatus = "2";

                if (success)
                {
                    ackStatus = "1";
                }

                ackMessage = this.messageHandler.GetCommandProcessorAckData(
                    await this.Handler.FetchDeviceUdidAsync().ConfigureAwait(false),
                    ackStatus,
                    commandEntity.CommandUdid);

                var hmac = await this.Handler.FetchHMacKeyAsync().ConfigureAwait(false);
                // Without a key, the ack goes as an unsigned JSON POST to the Processor.aspx
                // endpoint. With a key, it goes through the HMAC wrapper to the v3 processor
                // endpoint.
                if (string.IsNullOrEmpty(hmac))
                {
                    responseString = await this.PostRequestSynchronusAsync(this.GetProcessorUrl(), ackMessage).ConfigureAwait(false);
                }
                else
                {
                    var udid = await this.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
                    var bundleId = "com.lanvaren.windowsprotectionagent";

                    responseString = await this.apiWrapper.HmacPostAsync(
                            this.GetHmacProcessorUrl(), udid, ackMessage, hmac, bundleId, "", true, false)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // Also catches the WebException that WebRequest raises for non-success HTTP
                // statuses on the unsigned path.
                this.logger.LogError(exception, "Failed to send acknowledgement for device");
                responseString = string.Empty;
            }
            return responseString;
        }

        /// <summary>
        /// Concatenates the scheme, the helper's server name and a fixed path with no trimming, so
        /// a server name that ends in a slash produces a doubled slash.
        /// </summary>
        public string GetProcessorUrl()
        {
            return "https://" + this.helper.GetServerName() + "/deviceservices/windowspc/Processor.aspx";
        }

        public string GetHmacProcessorUrl()
        {
            return "https://" + this.helper.GetServerName() + "/deviceservices/awmdmsdk/v3/processor";
        }

        /// <summary>
        /// Fails fast with InvalidOperationException when no HMAC key can be found. Otherwise the
        /// result is PostToHmacUrlAsync's: false only for 401 or 403.
        /// </summary>
        public async Task<bool> CheckServerConnectivityAsync()
        {
            if (string.IsNullOrEmpty(await this.Handler.FetchHMacKeyAsync().ConfigureAwait(false)))
            {
                throw new InvalidOperationException("HMAC is null. Initialization failed.");
            }

            return await this.PostToHmacUrlAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The delay argument is not read here. With a key present, it returns true and posts
        /// nothing. Without one, it posts once using a throwaway key and returns false.
        /// </summary>
        public async Task<bool> InitiateHmacAutoRecoveryAsync(int delayToRecoverHmacInSeconds = 300)
        {
            this.logger.LogInformation("Initiating HMAC Auto Recovery flow from server.");
            var hmacToken = await this.Handler.FetchHMacKeyAsync().ConfigureAwait(false);

            if (string.IsNullOrEmpty(hmacToken))
            {
                this.logger.LogInformation("Hmac not found on the device. Creating a random hmac to initiate hmac auto recovery.");
                // The random GUID is cached in the handler only for the duration of the post, so
                // the HMAC-dependent request has a non-empty token.
                hmacToken = Guid.NewGuid().ToString();
                this.Handler.CacheHmacToken(hmacToken);
                try
                {
                    await this.PostToHmacUrlAsync().ConfigureAwait(false);
                }
                finally
                {
                    // Runs even if the post throws, so the throwaway key never remains cached. The
                    // exception itself still propagates to the caller.
                    this.Handler.CacheHmacToken(string.Empty);
                    this.hmacUpdater.InvalidateHmac();
                }

                return false;
            }

            this.logger.LogInformation("Hmac found on the device. We do not need to initiate auto recovery.");

            return true;
        }

        /// <summary>
        /// Returns false only when the server answers 401 or 403. A success status, any other error
        /// status, or a RestException all return true.
        /// </summary>
        private async Task<bool> PostToHmacUrlAsync()
        {
            this.logger.LogDebug("Server connectivity check started.");
            var hmacprocessorUrl = this.GetHmacProcessorUrl();

            var udid = await this.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var content = await this.messageHandler.GetWebRequestAsync(udid, false).ConfigureAwait(false);

            this.logger.LogDebug("Posting to HMac Url : {hmacprocessorUrl}.", hmacprocessorUrl);
            // Set on the shared REST client and not restored afterwards, so later calls through
            // the same client keep this setting.
            this.restClient.HandleServerVersionUpgrade = false;
            HttpResponseMessage response;

            try
            {
                response = await this.restClient
                    .PostAsync(hmacprocessorUrl, content)
                    .ConfigureAwait(false);
            }
            catch (RestException restException)
            {
                this.logger.LogError(restException, "Exception");
                return true;
            }

            if (response.IsSuccessStatusCode)
            {
                this.logger.LogInformation("Server connectivity check successful.");
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized ||
                     response.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                this.logger.LogError("Server connectivity check Failed, Server responded with status {response.StatusCode}", response.StatusCode);
                return false;
            }

            // The body is read only so its length can be logged; the return value does not depend
            // on it.
            var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            this.logger.LogDebug("Connectivity check response from the server : {StatusCode}, {ContentLength}", response?.StatusCode, responseString?.Length);

            return true;
        }

        /// <summary>
        /// Deletes two fixed shortcut names from both the all-users desktop and the all-users Start
        /// menu, checking existence before each delete. The first exception skips the remaining
        /// deletions and is only logged.
        /// </summary>
        public void HandleShortcuts()
        {
            try
            {
                var desktopDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                var startMenuDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);

                if (this.fileSystemWrapper.IsFileExists(desktopDirectory + "\\LanvaRen Enrollment.lnk"))
                {
                    this.fileSystemWrapper.DeleteFile(desktopDirectory + "\\LanvaRen Enrollment.lnk");
                }

                if (this.fileSystemWrapper.IsFileExists(startMenuDirectory + "\\LanvaRen Enrollment.lnk"))
                {
                    this.fileSystemWrapper.DeleteFile(startMenuDirectory + "\\LanvaRen Enrollment.lnk");
                }

                if (this.fileSystemWrapper.IsFileExists(desktopDirectory + "\\LanvaRen.lnk"))
                {
                    this.fileSystemWrapper.DeleteFile(desktopDirectory + "\\LanvaRen.lnk");
                }

                if (this.fileSystemWrapper.IsFileExists(startMenuDirectory + "\\LanvaRen.lnk"))
                {
                    this.fileSystemWrapper.DeleteFile(startMenuDirectory + "\\LanvaRen.lnk");
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to Handle Shortcuts Reason");
            }
        }

        /// <summary>
        /// Keeps only catalog entries with a non-empty BuildPackageVersion and returns those
        /// version strings as the IDs. The logged count is taken before this filter.
        /// </summary>
        public async Task<List<string>> GetManagedAppIdsRtAsync()
        {
            var managedApps = await this.GetManagedAppDetailsAsync().ConfigureAwait(false);
            this.logger.LogDebug("Valid Managed apps count: {Count}", managedApps.Count);
            return managedApps
                .Where(managedApp => !string.IsNullOrEmpty(managedApp.BuildPackageVersion))
                .Select(managedApp =>
                {
                    return managedApp.BuildPackageVersion;
                })
                .ToList();
        }

        public async Task<IEnumerable<ManagedAppDetails>> GetManagedAppCatalogRtAsync()
        {
            var managedApps = await this.GetManagedAppDetailsAsync().ConfigureAwait(false);
            // Uses the same filter as GetManagedAppIdsRtAsync, but returns a deferred Where over
            // the in-memory list, so the filter runs when the caller enumerates.
            return managedApps.Where(managedApp => !string.IsNullOrEmpty(managedApp.BuildPackageVersion));
        }

        public Task<AgentSettingModel> GetAgentSettingsAsync(string agentSettingKey)
        {
            return this.agentSettingBusiness.GetSettingsAsync(agentSettingKey);
        }

        public Task<bool> SaveAgentSettingsAsync(AgentSettingModel agentSettingModel)
        {
            return this.agentSettingBusiness.SaveAgentSettingAsync(agentSettingModel);
        }

        public Task<IEnumerable<ManagedAppDetails>> GetManagedAppCatalogAsync()
        {
            return this.GetManagedAppCatalogRtAsync();
        }

        public Task<List<string>> GetManagedAppIdsAsync()
        {
            return this.GetManagedAppIdsRtAsync();
        }

        /// <summary>
        /// Sends a plain, unsigned JSON POST. ContentLength is the UTF-8 byte count, not the
        /// character count; for example, "é" is one character but two bytes.
        /// </summary>
        private async Task<string> PostRequestSynchronusAsync(string postUrl, string content)
        {
            this.logger.LogDebug("Posting Request Synchronous.");
            var webRequest = WebRequest.Create(postUrl);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/json";
            var byteArray = System.Text.Encoding.UTF8.GetBytes(content);
            webRequest.ContentLength = byteArray.Length;

            // The request stream must be disposed before GetResponseAsync so the body is complete
            // when the response is requested.
            using (var stream = await webRequest.GetRequestStreamAsync().ConfigureAwait(false))
            {
                await stream.WriteAsync(byteArray, 0, byteArray.Length).ConfigureAwait(false);
            }

            using (var webResponse = await webRequest.GetResponseAsync().ConfigureAwait(false))
            using (var stream = webResponse.GetResponseStream())
            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Always returns a non-null list. A 403, a null or non-success response, a blank body, a
        /// JSON literal null, or any exception each give an empty list.
        /// </summary>
        private async Task<List<ManagedAppDetails>> GetManagedAppDetailsAsync()
        {
            var managedAppsUrl = "https://" + this.helper.GetServerName() + "/deviceservices/awmdmsdk/v3/appcatalog";

            this.logger.LogDebug("Fetching Managed Application Ids.");

            try
            {
                var response = await this.restClient
                    .GetAsync(managedAppsUrl)
                    .ConfigureAwait(false);

                // A 403 returns early without the "No Managed apps Found" debug log that other
                // failures write.
                if (response?.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    return new List<ManagedAppDetails>();
                }

                if (response == null || !response.IsSuccessStatusCode)
                {
                    this.logger.LogDebug("No Managed apps Found.");
                    return new List<ManagedAppDetails>();
                }

                var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return new List<ManagedAppDetails>();
                }

                // A body of "null" deserializes to null, and the fallback turns it into an empty
                // list.
                return JsonConvert.DeserializeObject<List<ManagedAppDetails>>(responseString)
                       ?? new List<ManagedAppDetails>();
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception");
            }

            // Reached only after an exception has been logged; the successful paths return inside
            // the try.
            return new List<ManagedAppDetails>();
        }
    }
}
