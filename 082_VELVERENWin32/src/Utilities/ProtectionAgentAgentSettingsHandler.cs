/*
 * Pulls agent settings from the device-services SettingsEndpoint over HTTPS, stores them through
 * the agent setting business layer, and tells the rest of the agent they changed.
 * FetchAndSaveAllAgentSettingsSettingsEndPointAsync drives the flow. It requests device settings,
 * parses the XML body into key/value pairs, saves them, and hands before/after snapshots to the
 * change observer. It then fetches shared-device settings and finally sends an AgentSettingChanged
 * IPC message. The outcome is kept as stored settings: a failed device fetch writes
 * IsAgentSettingsPending as True, and the shared-device result is written to
 * IsSharedDeviceSettingsFetched, which IsSharedDeviceSettingsFetchedAsync reads back.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;

using VELVEREN.Win32.Utilities.AgentSettingsTracker;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.UDID;
using EvviNo.Hub.Win32Agent.Common.Rest;
using VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Sdk.ClientPlatform;
using EvviNo.Hub.Logging;
using Core.Model;
using Core.Provider;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// All collaborators are injected through the constructor and the class keeps no state of its
    /// own, so every result it produces lives in the settings store.
    /// </summary>
    public class ProtectionAgentAgentSettingsHandler : IAgentSettingsHandler
    {
        private readonly ILogger<ProtectionAgentAgentSettingsHandler> logger;
        private readonly IIpcHelper ipcHelper;
        private readonly Core.Business.IAgentSettingBusiness agentSettingBusiness;
        private readonly IAWDeviceID awDeviceId;
        private readonly IRestClient restClient;
        private readonly IHelper helper;

        public ProtectionAgentAgentSettingsHandler(
            IIpcHelper ipcHelper, 
            Core.Business.IAgentSettingBusiness agentSettingBusiness, 
            IAWDeviceID awDeviceId, 
            ILogger<ProtectionAgentAgentSettingsHandler> logger, 
            IRestClient restClient,
            IHelper helper)
        {
            this.ipcHelper = ipcHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.awDeviceId = awDeviceId;
            this.logger = logger;
            this.restClient = restClient;
            this.helper = helper;
        }

        /// <summary>
        /// Static, so a raw endpoint body can be parsed without an instance; it uses the same
        /// parser type as GetSharedDeviceSettings.
        /// </summary>
        public static Dictionary<string, string> ParseResponseForSettings(string settingResult)
        {
            var agentSettingsXmlParser = new AgentSettingsXmlParser();
            return agentSettingsXmlParser.GetSettingsDictionary(settingResult);
        }

        /// <summary>
        /// Builds the endpoint URL and returns the raw response body. It returns an empty string
        /// whenever no body was obtained: no device id, a non-success status, or any exception.
        /// Callers treat empty as nothing fetched.
        /// </summary>
        public async Task<string> GetSettingsEndPointResponseAsync(SettingsEndpointConfigEnum settingsEndpointConfigEnum = SettingsEndpointConfigEnum.ForDevice)
        {
            
            var settingResult = string.Empty;

            try
            {
                logger.LogDebug("Fetching Settings for {settingsEndpointConfigEnum}", settingsEndpointConfigEnum);

                var hostname = "https://" + helper.GetServerName();

                // A stored Udid setting wins over the device-id provider. The provider is asked
                // only when no such setting row exists, so a stored empty value yields an empty
                // udid and skips the request.
                var temporaryUDID = await agentSettingBusiness.GetSettingsAsync("Udid").ConfigureAwait(false);
                string udid = String.Empty;

                if (temporaryUDID != null)
                {
                    udid = temporaryUDID.Value;
                }

                else
                {
                    udid = await awDeviceId.GetUdidAsync(false).ConfigureAwait(false);
                }

                // Without a udid no request is sent and settingResult stays empty.
                if (!string.IsNullOrEmpty(udid))
                {
                    // configtypeid and deviceType are sent as integer enum values, so a ForDevice
                    // request and a ForSharedDevice request differ only in configtypeid.
                    var settingsEndpoint = $"{hostname}/deviceservices/SettingsEndpoint.aspx?uid={udid}&configtypeid={(int)settingsEndpointConfigEnum}&bundleid={helper.GetBundleId()}&deviceType={(int)helper.GetPlatform()}";

                    using (var response =
                       await restClient.GetAsync(settingsEndpoint).ConfigureAwait(false))
                    {
                        // A non-success status is not treated as an error; it leaves the empty
                        // result, which callers read as a failed fetch.
                        if (response.IsSuccessStatusCode)
                        {
                            settingResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return string.Empty;
            }

            return settingResult;
        }

        public async Task FetchAndSaveAllAgentSettingsSettingsEndPointAsync()
        {
            try
            {
                string settingResult = await this.GetSettingsEndPointResponseAsync(SettingsEndpointConfigEnum.ForDevice)
                    .ConfigureAwait(false);

                // An empty body and a body with no parsed pairs both mark settings as pending and
                // stop before anything is saved or announced.
                if (string.IsNullOrEmpty(settingResult))
                {
                    await SetAgentSettingsFetchedAsync(false).ConfigureAwait(false);
                    return;
                }

                var agentSettingsDictionary = ParseResponseForSettings(settingResult);

                if (agentSettingsDictionary.Count == 0)
                {
                    await SetAgentSettingsFetchedAsync(false).ConfigureAwait(false);
                    return;
                }

                // Read before saving so the observer receives the old and the new full setting
                // sets; doing this after the save would make both snapshots equal.
                var existingAgentSettings = await this.agentSettingBusiness.GetAllSettingsAsync().ConfigureAwait(false);

                var agentSettingsModels = new List<AgentSettingModel>();

                foreach (var pair in agentSettingsDictionary)
                {
                    agentSettingsModels.Add(new AgentSettingModel { Key = pair.Key, Value = pair.Value });
                }

                await agentSettingBusiness.SaveAgentSettingAsync(agentSettingsModels).ConfigureAwait(false);

                var updatedAgentSettings = await agentSettingBusiness.GetAllSettingsAsync().ConfigureAwait(false);

                // The observer is a static instance that may not be set yet; without it the change
                // comparison is skipped and the flow continues.
                if (AgentSettingsTracker.AgentSettingChangedObserver.Instance != null)
                {
                    await AgentSettingsTracker.AgentSettingChangedObserver.Instance
                    .ProcessAgentSettingChangedAsync(new AgentSettingsTracker.AgentSettingsSnapShot(existingAgentSettings, updatedAgentSettings))
                    .ConfigureAwait(false);
                }

                // The shared-device fetch handles its own failures and returns a bool that is
                // ignored here, so the IPC message below is sent even when that fetch fails.
                await FetchAndSaveSharedDeviceSettingsAsync().ConfigureAwait(false);

                // Sent last, so the system process is told only after both device and
                // shared-device settings are stored.
                await ipcHelper
                     .DelegateToSystemProcessIpcAsync(new IpcEntity { IpcTypes = IpcTypes.AgentSettingChanged })
                     .ConfigureAwait(false);

            }
            catch (Exception exception)
            {
                // Any failure in parsing, saving, observing or IPC marks settings as pending
                // again, even if some settings were already saved.
                await SetAgentSettingsFetchedAsync(false).ConfigureAwait(false);
                logger.LogError("{Exception}", exception);
            }
        }

        public async Task<bool> FetchAndSaveSharedDeviceSettingsAsync()
        {
            try
            {
                var sharedDeviceSettings = await GetSettingsEndPointResponseAsync(SettingsEndpointConfigEnum.ForSharedDevice).ConfigureAwait(false);

                // Whitespace-only bodies count as missing here, unlike the IsNullOrEmpty check
                // used for device settings.
                if (String.IsNullOrWhiteSpace(sharedDeviceSettings))
                {
                    await SetSharedDeviceSettingsFetchedAsync(false);
                    return false;
                }
                await ExtractAndSaveSharedDeviceSettingsAsync(sharedDeviceSettings).ConfigureAwait(false);
                return true;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to Fetch Shared Device settings");
                await SetSharedDeviceSettingsFetchedAsync(false);
                return false;
            }
        }

        /// <summary>
        /// Only two keys are read. Each defaults to false when absent or not a valid bool, and the
        /// two are stored with the second one inverted. Example: AutoConfigureLocationGroup=true
        /// gives promptGroupCodeForSharedDevice=False, and an absent key gives True.
        /// </summary>
        public async Task ExtractAndSaveSharedDeviceSettingsAsync(string sharedDevicesettings)
        {
            var sharedDeviceSettings = GetSharedDeviceSettings(sharedDevicesettings);

            // List of SharedDevice settings that are read from the response.
            var settingsKeyList = new List<string>();
            settingsKeyList.Add("AutoConfigureLocationGroup");
            settingsKeyList.Add("IsDeviceReassignmentPaused");

            var returnList = new Dictionary<string, bool>();
            var logError = false;

            foreach (var setting in settingsKeyList)
            {
                bool value = false;
                if (sharedDeviceSettings.TryGetValue(setting, out string sValue))
                {
                    if (!Boolean.TryParse(sValue, out value))
                    {
                        // we'll assume false.
                        value = false;
                        logError = true;
                        logger.LogError("Failed to parse {key} to boolean", setting);
                    }
                }
                // Every listed key gets an entry, so the two indexer lookups in the save below
                // cannot miss.
                returnList.Add(setting, value);
            }

            if (logError)
            {
                // The whole raw response is logged once, after all keys are tried, and only if
                // some value failed to parse.
                logger.LogError("Logging settings due to error {sharedDevicesettings}", sharedDevicesettings);
            }

            await agentSettingBusiness.SaveAgentSettingAsync(new List<AgentSettingModel>()
            {
                new AgentSettingModel
                {
                    Key = "IsDeviceReassignmentPaused",
                    Value = returnList["IsDeviceReassignmentPaused"].ToString()
                },
                new AgentSettingModel
                {
                    Key = "promptGroupCodeForSharedDevice",
                    Value = (!returnList["AutoConfigureLocationGroup"]).ToString()
                }
            }).ConfigureAwait(false);

            // Reached only when the save did not throw; a failure propagates to
            // FetchAndSaveSharedDeviceSettingsAsync, which then records False.
            await SetSharedDeviceSettingsFetchedAsync(true).ConfigureAwait(false);
        }

        public Dictionary<string, string> GetSharedDeviceSettings(string sharedDeviceSettings)
        {
            var agentSettingsXmlParser = new AgentSettingsXmlParser();
            return agentSettingsXmlParser.GetSettingsDictionary(sharedDeviceSettings);
        }

        public async Task<bool> IsSharedDeviceSettingsFetchedAsync()
        {
            var isFetched = await agentSettingBusiness.GetSettingsAsync("IsSharedDeviceSettingsFetched");
            if (isFetched == null)
            {
                return false;
            }
            // Compared case-insensitively with "True", which is what bool.ToString writes in
            // SetSharedDeviceSettingsFetchedAsync; a missing row counts as not fetched.
            return string.Equals(isFetched.Value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        private async Task SetSharedDeviceSettingsFetchedAsync(bool isSharedDeviceSettingsFetched)
        {
            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "IsSharedDeviceSettingsFetched",
                Value = isSharedDeviceSettingsFetched.ToString()
            });
        }

        /// <summary>
        /// The flag is stored inverted under IsAgentSettingsPending: passing false writes True
        /// (still pending) and passing true writes False.
        /// </summary>
        private async Task SetAgentSettingsFetchedAsync(bool isAgentSettingsFetched)
        {
            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "IsAgentSettingsPending",
                Value = isAgentSettingsFetched ? bool.FalseString : bool.TrueString
            });
        }
    }
}
