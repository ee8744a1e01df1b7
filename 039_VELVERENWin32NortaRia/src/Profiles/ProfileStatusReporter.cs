/*
 * Reports profile installation statuses to the device gateway over HTTPS, and uses the registry as
 * a retry store for statuses that could not be sent. SendProfileStatusAsync posts a given batch.
 * It saves the batch to the registry when the post fails and deletes those entries when it
 * succeeds. SendSelectiveProfileStatusSampleAsync later replays whatever the registry holds and
 * deletes it once delivered. SendFullListProfilesStatusSampleAsync reports every stored profile
 * for the device's user, but only after AreProfileMigrated confirms the rehydration feature key
 * and both migration markers; otherwise it falls back to the selective sample. All three paths
 * post through SendMultipleProfileStatusAsync, which builds the endpoint from device settings and
 * returns success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Unified.Profiles;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace VELVEREN.Win32.NortaRia.Profiles
{
    public class ProfileStatusReporter : IProfileStatusReporter
    {
       
        /// <summary>
        /// UemSecureRestClient
        /// </summary>
        private readonly VELVEREN.Win32.Unified.Rest.IUemSecureRestClient restClient;

        /// <summary>
        /// Supplies the host name, user UUID, device id and user SID. It is queried on every send
        /// and every full sample, and nothing in this class caches the result.
        /// </summary>
        private readonly IDeviceSettingsProvider deviceSettingsProvider;

        private readonly ILogger<ProfileStatusReporter> logger;

        /// <summary>
        /// Registry store of statuses whose post failed. SendProfileStatusAsync writes to it, and
        /// the selective sample drains it.
        /// </summary>
        private readonly IProfileStatusRegistryManager profileStatusRegistryManager;

        private readonly IProfileStatusReader profileStatusReader;

        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Reads the rehydration feature key that gates the full-list sample.
        /// </summary>
        private readonly IFeatureHelperInternal featureHelperInternal;

        public ProfileStatusReporter(VELVEREN.Win32.Unified.Rest.IUemSecureRestClient restClient, VELVEREN.Win32.Utilities.DeviceSettingsProvider.IDeviceSettingsProvider deviceSettingsProvider, Microsoft.Extensions.Logging.ILogger<ProfileStatusReporter> logger, IProfileStatusRegistryManager profileStatusRegistryManager, IProfileStatusReader profileStatusReader, IRegistryManager registryManager, IFeatureHelperInternal featureHelperInternal)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
            this.profileStatusRegistryManager = profileStatusRegistryManager;
            this.profileStatusReader = profileStatusReader;
            this.registryManager = registryManager;
            this.featureHelperInternal = featureHelperInternal;
        }

        /// <summary>
        /// Unlike the two sample methods, this method has no catch. An exception from reading
        /// device settings or from the registry manager reaches the caller, while an exception
        /// during the HTTP post itself only becomes a false result.
        /// </summary>
        public async Task SendProfileStatusAsync(List<ProfileStatusModel> profileStatuses)
        {
            this.logger.LogInformation("Sending profile status for profileStatuses - {@ProfileStatuses}", new object[1] { profileStatuses });
            ProfileStatusRequestModel profileStatusRequestModel = new ProfileStatusRequestModel
            {
                Profiles = profileStatuses
            };
            // A failed post stores the whole batch for the next selective sample. A successful
            // post deletes any stored entries with the same UUIDs, so an older failed copy of a
            // status that has now been delivered is not sent again.
            if (!await SendMultipleProfileStatusAsync(profileStatusRequestModel))
            {
                this.profileStatusRegistryManager.SaveProfileStatusInRegistry(profileStatusRequestModel.Profiles);
            }
            else
            {
                this.profileStatusRegistryManager.DeleteProfileStatusesFromRegistry(profileStatusRequestModel.Profiles.Select((ProfileStatusModel x) => x.ProfileUuid).ToList());
            }
        }

        public async Task SendFullListProfilesStatusSampleAsync()
        {
            try
            {
                this.logger.LogInformation("Sending full profile status", Array.Empty<object>());
                // The null-conditional leaves deviceSid null when no settings are returned. This
                // SID keys both the migration check and the profile lookup.
                string deviceSid = (await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(continueOnCapturedContext: false))?.UserSid;
                // Until migration is confirmed, only the registry-held statuses are sent instead
                // of the full list.
                if (!AreProfileMigrated(deviceSid))
                {
                    await SendSelectiveProfileStatusSampleAsync().ConfigureAwait(continueOnCapturedContext: false);
                    return;
                }
                var profiles = await profileStatusReader.GetProfilesAsync(deviceSid).ConfigureAwait(continueOnCapturedContext: false);
                // A null or empty profile list ends the sample without any request.
                if (profiles == null || profiles.Count == 0)
                {
                    this.logger.LogDebug("No profiles pending for full list Profile sample.", Array.Empty<object>());
                    return;
                }
                List<ProfileStatusModel> list = new List<ProfileStatusModel>();
                foreach (DeviceStateProfileEntity profile in profiles)
                {
                    // Entries missing a UUID or a version are skipped silently. Guid.Parse throws
                    // on a malformed UUID; the outer catch logs that exception, and nothing is
                    // sent for the whole list.
                    if (!string.IsNullOrWhiteSpace(profile.ProfileUuid) && !string.IsNullOrWhiteSpace(profile.Version))
                    {
                        list.Add(new ProfileStatusModel
                        {
                            ProfileUuid = Guid.Parse(profile.ProfileUuid),
                            Version = profile.Version,
                            Status = ProfileInstallationStatus.UnmanagedNotAssigned.ToString()
                        });
                    }
                }
                ProfileStatusRequestModel profileStatusRequestModel = new ProfileStatusRequestModel
                {
                    Profiles = list,
                    IsSelectiveProfileListSample = false
                };
                // A failed full sample is not saved to the registry; the only record of the
                // failure is the log written inside SendMultipleProfileStatusAsync.
                if (await SendMultipleProfileStatusAsync(profileStatusRequestModel).ConfigureAwait(continueOnCapturedContext: false))
                {
                    this.logger.LogDebug("Full Profile sample successfully sent.", Array.Empty<object>());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers of this method never see a
                // failure.
                this.logger.LogError(ex, "Failed to send full Profile Samples.", Array.Empty<object>());
            }
        }


        public async Task SendSelectiveProfileStatusSampleAsync()
        {
            try
            {
                this.logger.LogInformation("Sending selective profile status", Array.Empty<object>());
                // Reads the retry store filled by SendProfileStatusAsync when its posts fail.
                List<ProfileStatusModel> list = this.profileStatusRegistryManager.LoadAllStatusesFromRegistry();
                if (list == null || list.Count == 0)
                {
                    this.logger.LogDebug("No profiles pending for Selective Profile sample.", Array.Empty<object>());
                    return;
                }
                ProfileStatusRequestModel profileStatusRequestModel = new ProfileStatusRequestModel
                {
                    Profiles = list
                };
                // Entries are deleted only after a successful post; on failure they stay in the
                // registry for the next sample.
                if (await SendMultipleProfileStatusAsync(profileStatusRequestModel))
                {
                    this.logger.LogDebug("Selective Profile sample successfully sent.", Array.Empty<object>());
                    this.profileStatusRegistryManager.DeleteProfileStatusesFromRegistry(profileStatusRequestModel.Profiles.Select((ProfileStatusModel x) => x.ProfileUuid).ToList());
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to send Selective Profile Samples.", Array.Empty<object>());
            }
        }

        /// <summary>
        /// Returns true only when the RehydrateNativeProfileStatus feature key is true and both the
        /// LocalSystem SID (S-1-5-18) and the given user SID are marked as migrated under the
        /// ProfilesMigration key.
        /// </summary>
        private bool AreProfileMigrated(string userSid)
        {
            bool isRehydrationComplete = this.featureHelperInternal.GetFeatureKeyValue("SOFTWARE\\LANVAREN\\DSM", "RehydrateNativeProfileStatus", defaultValue: false);
            if (!isRehydrationComplete)
            {
                this.logger.LogInformation("Profile rehydration is not complete, skipping full list sample.", Array.Empty<object>());
                return false;
            }
            using (RegistryKey rootKey = this.registryManager.OpenSubKey("SOFTWARE\\LANVAREN\\ProfilesMigration", true))
            {
                // Missing values default to "False". bool.TryParse ignores case, so "true" also
                // counts, while anything unparseable counts as not migrated. For example, a system
                // value of "True" with a user value of "1" gives false.
                string systemSidValue = this.registryManager.GetValue(rootKey, "S-1-5-18", bool.FalseString);
                string userSidValue = this.registryManager.GetValue(rootKey, userSid, bool.FalseString);
                bool systemSidParsed;
                bool systemSidMigrated = bool.TryParse(systemSidValue, out systemSidParsed) && systemSidParsed;
                bool userSidParsed;
                bool userSidMigrated = bool.TryParse(userSidValue, out userSidParsed) && userSidParsed;
                if (!systemSidMigrated || !userSidMigrated)
                {
                    this.logger.LogInformation("Profile migration not complete, sending selective list sample. System SID Status: {SystemSidStatus}, User SID Status: {UserSidStatus}.", systemSidMigrated, userSidMigrated);
                    return false;
                }
                return true;
            }
        }

        private async Task<bool> SendMultipleProfileStatusAsync(ProfileStatusRequestModel profileStatusRequestModel)
        {
            // Device settings are fetched before the try block, so a failure here propagates to
            // the caller instead of becoming a false result.
            var workflowDeviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                this.logger.LogInformation("Profile Status Response: {@Profiles}", profileStatusRequestModel.Profiles.Select((ProfileStatusModel profile) => new { ProfileUuid = profile.ProfileUuid, Version = profile.Version, Status = profile.Status }));
                // The endpoint path is built from the device settings' host name, user UUID and
                // device id.
                string requestUri = "https://" + workflowDeviceSettings.HostName + $"/devicesgateway/users/{workflowDeviceSettings.UserUuid}/devices/{workflowDeviceSettings.DeviceId}/profiles/status";
                using HttpResponseMessage response = await restClient.PostAsJsonAsync(requestUri, profileStatusRequestModel).ConfigureAwait(continueOnCapturedContext: false);
                // On a non-success status the response body is read only so it can be logged. The
                // status flag itself is the return value.
                if (!response.IsSuccessStatusCode)
                {
                    this.logger.LogError("Failed to report status for one or more profiles: {@ProfilesList} from device {DeviceUuid}. StatusCode: {HttpStatusCode}, Content : {@Content}", string.Join(",", profileStatusRequestModel.Profiles.Select((ProfileStatusModel x) => x.ProfileUuid.ToString())), workflowDeviceSettings.DeviceId, response.StatusCode, await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false));
                }
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to report status for one or more profiles: {@ProfilesList} from device {DeviceUuid}.", string.Join(",", profileStatusRequestModel.Profiles.Select((ProfileStatusModel x) => x.ProfileUuid.ToString())), workflowDeviceSettings.DeviceId);
                // Any exception during logging, URI building or the post is logged with the
                // profile UUIDs and turned into false.
                return false;
            }
        }
    }
}
