/*
 * Reconciles the agent's stored profile records and the Windows provisioning node cache with the
 * list of managed profiles fetched from the device gateway. PerformProfileStatusMigrationAsync
 * runs a one-time migration guarded by an agent setting flag: it first updates stored agent
 * profile records and then writes node cache entries for native profiles.
 * RehydrateNativeProfileStatusAsync rebuilds only the native node cache entries. It does so when
 * the device node cache key is missing, or when per-SID markers under the ProfilesMigration key
 * show a pending migration. Both paths fetch profiles through FetchAllManagedProfilesAsync, which
 * pages and retries, and both reach the registry through GetOrCreateRegistryKey.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.UserInfo;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Polly;
using Polly.Retry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using IRestClient = EvviNo.Hub.Win32Agent.Common.Rest.IRestClient;

namespace EvviNo.Hub.DeviceManagementResources.Profiles
{
    /// <summary>
    ///     Provides functionality to perform profile status migration.
    /// </summary>
    public class ProfileStatusMigration : IProfileStatusMigration
    {
        /// <summary>
        /// With RetryAttempts at 3 and RetryTimeSpan at 2, the retry policy waits 2^1 = 2, 2^2 = 4
        /// and 2^3 = 8 seconds. One page can therefore take up to four requests and 14 seconds of
        /// waiting.
        /// </summary>
        private const int RetryAttempts = 3;
        private const int RetryTimeSpan = 2;

        /// <summary>
        /// Static, so it is shared by every instance in the process. A count of one lets only one
        /// rehydration run at a time and makes a second caller wait rather than skip.
        /// </summary>
        private static readonly SemaphoreSlim RehydrateNativeProfileStatusGate = new(1, 1);

        private readonly IAgentSettingBusiness agentSettingsBusiness;
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly IUserProvider userProvider;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<ProfileStatusMigration> logger;
        private readonly IRegistryManager registryManager;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IFeatureHelperInternal featureHelperInternal;
        private readonly IFeatureHelper featureHelper;

        public ProfileStatusMigration(IUemSecureRestClient restClient,
            IUserProvider userProvider,
            IDeviceSettingsProvider deviceSettingsProvider,
            IRegistryManager registryManager,
            IProfilexBusiness profilexBusiness,
            ILogger<ProfileStatusMigration> logger,
            IHelper helper,
            IAgentSettingBusiness agentSettingBusiness,
            IUserMapBusiness userMapBusiness,
            IFeatureHelperInternal featureHelperInternal,
            IFeatureHelper featureHelper)
        {
            this.restClient = restClient;
            this.userProvider = userProvider;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.profilexBusiness = profilexBusiness;
            this.logger = logger;
            this.registryManager = registryManager;
            this.helper = helper;
            agentSettingsBusiness = agentSettingBusiness;
            this.userMapBusiness = userMapBusiness;
            this.featureHelperInternal = featureHelperInternal;
            this.featureHelper = featureHelper;
        }

        /// <summary>
        ///     Performs profile status migration from the server.
        /// </summary>
        /// <param name="userSid">The user sid.</param>
        /// <returns>True if migration is successful, false otherwise.</returns>
        public async Task<bool> PerformProfileStatusMigrationAsync(string userSid)
        {
            try
            {
                // Stays false unless the stored flag says migration is not needed or MigrateAsync
                // succeeds. A false result leaves the flag at true, so the next call tries again.
                var migrationCompleted = false;

                var isMigrationRequiredAgentSetting = await agentSettingsBusiness
                    .GetSettingsAsync("IsProfileStatusMigrationRequired")
                    .ConfigureAwait(false);

                // Set migration required flag to true if not found
                if (isMigrationRequiredAgentSetting == null)
                {
                    // A missing setting is persisted as "true" right away, so a run that fails
                    // later still leaves a record that migration is pending.
                    isMigrationRequiredAgentSetting = new AgentSettingModel
                    {
                        Key = "IsProfileStatusMigrationRequired",
                        Value = "true"
                    };
                    await agentSettingsBusiness.SaveAgentSettingAsync(isMigrationRequiredAgentSetting)
                        .ConfigureAwait(false);
                }
                else
                {
                    // If migration is not required, set migration completed to true
                    migrationCompleted = !Convert.ToBoolean(isMigrationRequiredAgentSetting.Value);
                }

                // Check version beyond which we need to perform migration
                Version.TryParse(await helper.GetServerVersionAsync().ConfigureAwait(false), out var serverVersion);

                if (!migrationCompleted &&
                    serverVersion >= Version.Parse("20.09.0.0"))
                {
                    migrationCompleted = await MigrateAsync(userSid).ConfigureAwait(false);
                }

                // Update the migration required flag to false
                if (migrationCompleted)
                {
                    // The setting object is never null here, because it was either loaded or
                    // created above. Saving "false" makes later calls skip migration without
                    // contacting the server.
                    isMigrationRequiredAgentSetting.Value = "false";
                    await agentSettingsBusiness.SaveAgentSettingAsync(isMigrationRequiredAgentSetting)
                        .ConfigureAwait(false);
                }

                return migrationCompleted;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to migrate profiles.");
                // Any failure, including a setting save or the HTTP error thrown while fetching
                // profiles, is logged and reported as false. The caller sees no exception, and the
                // flag is not set to false.
                return false;
            }
        }

        /// <summary>
        ///     Rehydrates native profile status from the server.
        /// </summary>
        /// <returns>True if rehydration is successful, false otherwise.</returns>
        public async Task<bool> RehydrateNativeProfileStatusAsync()
        {
            // The wait sits outside the try, so the finally block releases the semaphore only
            // after it was actually acquired.
            await RehydrateNativeProfileStatusGate.WaitAsync().ConfigureAwait(false);
            try
            {
                // Get Active User onced to avoid multiple calls to user mapping file.
                var userSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                // Besides deciding, this marks the rehydration status as pending when the device
                // node cache is missing. If the fetch or the registry writes below fail, that
                // pending mark stays for the next attempt.
                var rehydrateNativeProfiles = ShouldRehydrateNativeProfiles();
                // Check if profiles are already migrated
                var migrateNativeProfiles = ShouldMigratedNativeProfiles(userSid);

                logger.LogDebug(
                    "Rehydrate Native Profiles Status: {RehydrateNativeProfiles}, Migrate Native Profiles Status: {MigrateNativeProfiles}",
                    rehydrateNativeProfiles, migrateNativeProfiles);

                // When the device node cache exists and no migration is pending, the method
                // returns true without any network call and records rehydration as complete.
                if (!rehydrateNativeProfiles && !migrateNativeProfiles)
                {
                    logger.LogDebug("Skipping native profile rehydration.");
                    // At this point we've asserted that rehydration or migration isn't needed
                    // So let's mark the rehydration as complete.
                    UpdateNativeProfileRehydrationStatus(true);
                    return true;
                }

                // A non-success response that outlasts the retries throws HttpRequestException.
                // The catch below turns it into false and leaves the status as it was set earlier.
                var managedProfilesResponse = await FetchAllManagedProfilesAsync().ConfigureAwait(false);
                // Unlike MigrateAsync, agent-targeted profiles are ignored here; only Native and
                // NativeLegacy entries reach the node cache.
                var nativeProfiles = managedProfilesResponse.Profiles
                    .Where(x => x.ProfileTarget == ProfileTarget.Native ||
                                x.ProfileTarget == ProfileTarget.NativeLegacy).ToList();

                var migrationCompleted =
                    await MigrateNativeProfilesAsync(nativeProfiles, userSid).ConfigureAwait(false);
                // MigrateNativeProfilesAsync has no path that returns false, so this branch runs
                // whenever no exception occurred. That includes runs where user nodes were skipped
                // for lack of an active user.
                if (migrationCompleted)
                {
                    logger.LogInformation("Native profile rehydration completed successfully.");
                    UpdateNativeProfileRehydrationStatus(true);
                    // Markers are written only when the migration path was needed, and only for
                    // the "S-1-5-18" value and the current user SID. Another user who becomes
                    // active later has no marker and triggers migration again.
                    if (migrateNativeProfiles)
                    {
                        using var profilesMigrationKey =
                            GetOrCreateRegistryKey("SOFTWARE\\LANVAREN\\ProfilesMigration");
                        registryManager.SetValue(profilesMigrationKey, "S-1-5-18",
                            bool.TrueString);
                        registryManager.SetValue(profilesMigrationKey, userSid, bool.TrueString);
                    }
                }

                return migrationCompleted;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to rehydrate native profiles.");
                return false;
            }
            finally
            {
                RehydrateNativeProfileStatusGate.Release();
            }
        }

        /// <summary>
        /// Determines whether native profiles require rehydration.
        /// <para>
        /// Rehydration is required when the device node cache registry key is unavailable. In that case
        /// the rehydration status is marked as pending.
        /// </para>
        /// </summary>
        /// <returns>
        /// <c>true</c> if rehydration is required;
        /// <c>false</c> if the device node cache is available.
        /// </returns>
        private bool ShouldRehydrateNativeProfiles()
        {
            // Only the device Nodes key is checked; a missing user node cache does not by itself
            // trigger rehydration.
            if (!IsNodeCacheRegistryKeyAvailable("SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes"))
            {
                logger.LogDebug("Device Node Cache is unavailable. Proceed to rehydrate.");
                UpdateNativeProfileRehydrationStatus(false); // Update the rehydration status to indicate pending rehydration.
                return true;
            }

            return false;
        }

        private bool ShouldMigratedNativeProfiles(string userSid)
        {
            // All three switches must be on. Any one of them off returns false before the registry
            // is touched.
            var isDsmEnabled = featureHelper.GetFeatureKeyValue("DSM", false);
            var isProfileSupportedOnDsm = featureHelper.IsSupportedTypeOnDsm(ResourceType.PROFILES);
            var isProfileSupportedOnServer = featureHelper.IsResourceTypeSupportedOnServer(ResourceType.PROFILES);

            if (!isDsmEnabled || !isProfileSupportedOnDsm || !isProfileSupportedOnServer)
            {
                logger.LogInformation(
                    "DSM feature is disabled or Profiles resource type is not supported on DSM/Server. Skipping profile migration.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(userSid))
            {
                logger.LogInformation(
                    "There's no active user, we cannot currently migrate user based profiles. Skipping operation.");
                return false;
            }

            // The ProfilesMigration key is created if absent, so even this check writes an empty
            // key on first use.
            using var profilesMigrationKey = GetOrCreateRegistryKey("SOFTWARE\\LANVAREN\\ProfilesMigration");

            // Both reads default to "False" when the value is missing, so a device or user that
            // was never migrated counts as pending.
            var isMigratedDevicetProfiles =
                registryManager.GetValue(profilesMigrationKey, "S-1-5-18", bool.FalseString);

            var isMigratedUserProfiles =
                registryManager.GetValue(profilesMigrationKey, userSid, bool.FalseString);

            // Only when both values parse as booleans and both are true does this return false. A
            // value such as "yes" fails TryParse and leads to migration again. Example: device
            // "True" with the user value missing reads "False" for the user and returns true.
            if (bool.TryParse(isMigratedDevicetProfiles, out var deviceProfilesMigratedStatus) &&
                bool.TryParse(isMigratedUserProfiles, out var userProfileMigratedStatus))
            {
                if (deviceProfilesMigratedStatus && userProfileMigratedStatus)
                {
                    logger.LogInformation("Profiles are already migrated. Skipping operation.");
                    return false;
                }
            }

            return true;
        }

        private async Task<bool> MigrateAsync(string userSid)
        {
            // HTTP failures throw from here and reach the catch in
            // PerformProfileStatusMigrationAsync.
            var managedProfilesResponse = await FetchAllManagedProfilesAsync().ConfigureAwait(false);
            
            // An empty server list counts as success, so the flag is cleared and migration is not
            // retried.
            if (managedProfilesResponse?.Profiles == null || managedProfilesResponse.Profiles.Count == 0)
            {
                return true;
            }

            // Default and AgentLegacy targets go to the stored agent records, and Native and
            // NativeLegacy targets go to the node cache. A profile with any other target is in
            // neither list.
            var agentProfiles = managedProfilesResponse.Profiles.Where(x =>
                    x.ProfileTarget == ProfileTarget.Default || x.ProfileTarget == ProfileTarget.AgentLegacy)
                .ToList();
            var nativeProfiles = managedProfilesResponse.Profiles.Where(x =>
                    x.ProfileTarget == ProfileTarget.Native || x.ProfileTarget == ProfileTarget.NativeLegacy)
                .ToList();

            // Native profiles are migrated only after every matching agent record has been saved.
            // A failed save stops here and returns false.
            var migrationSuccessful = await MigrateAgentProfilesAsync(agentProfiles, userSid);

            if (migrationSuccessful)
            {
                migrationSuccessful =
                    await MigrateNativeProfilesAsync(nativeProfiles, userSid).ConfigureAwait(false);
            }

            return migrationSuccessful;
        }

        private async Task<bool> MigrateAgentProfilesAsync(List<ManagedProfile> agentProfiles, string userSid)
        {
            // With no agent profiles from the server there is nothing to match, so the local store
            // is not read at all.
            if (agentProfiles == null || agentProfiles.Count == 0)
            {
                return true;
            }

            // Local records are loaded for this user SID. Each is matched to a server profile
            // whose UniqueKey equals its UniqueId, ignoring case; unmatched local records are left
            // unchanged.
            var profiles = await profilexBusiness.SelectAllProfilexAsync(userSid).ConfigureAwait(false);
            for (var i = 0; i < profiles.Length; i++)
            {
                var existingProfile = profiles[i];
                var managedProfile = agentProfiles.FirstOrDefault(x =>
                    string.Equals(x.UniqueKey, existingProfile.UniqueId, StringComparison.InvariantCultureIgnoreCase));
                if (managedProfile != null)
                {
                    // Server values overwrite the local ones, and a null ProfileTarget is stored
                    // as Default.
                    existingProfile.ProfileUuid = managedProfile.ProfileUuid.ToString();
                    existingProfile.Version = managedProfile.Version.ToString();
                    existingProfile.ProfileTarget = (int?)managedProfile.ProfileTarget ?? (int)ProfileTarget.Default;
                    existingProfile.ProfileContext = managedProfile.Context.ToString();
                    existingProfile.SetUserSidIfUserContextProfileOrDefault(userSid);

                    var isSaved = await profilexBusiness.SaveProfilexBusinessAsync(existingProfile);
                    if (!isSaved)
                    {
                        logger.LogError("Failed to update agent profile with ID - {ProfileId}.",
                            existingProfile.CompositeKey);
                        // The first failed save aborts the loop. Records saved before it keep
                        // their new values, and later records are not updated.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs synchronously and hands back an already completed task.
        /// </summary>
        private Task<bool> MigrateNativeProfilesAsync(List<ManagedProfile> nativeProfiles, string userSid)
        {
            // Only profiles whose server status is confirmed install, unconfirmed install or
            // pending removal get a node entry. The query is deferred, so Any and the foreach
            // below each evaluate it over nativeProfiles.
            var deviceBasedProfiles = nativeProfiles.Where(x => x.Context == ProfileContext.DEVICE
                                                                && (x.Status == ServerProfileStatus.CONFIRMED_INSTALL ||
                                                                    x.Status == ServerProfileStatus.UNCONFIRMED_INSTALL ||
                                                                    x.Status == ServerProfileStatus.PENDING_REMOVAL));
            RegistryKey deviceNodeCacheRegistryKey = null;
            // With no device profiles, the empty Nodes key is still created.
            // ShouldRehydrateNativeProfiles then finds it next time and does not mark rehydration
            // pending again.
            if (!deviceBasedProfiles.Any())
            {
                deviceNodeCacheRegistryKey = GetOrCreateRegistryKey("SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes");
                logger.LogDebug(
                    "No native device profiles. Device Node Cache created: {IsCreated}",
                    deviceNodeCacheRegistryKey != null);
                deviceNodeCacheRegistryKey?.Dispose();
            }

            foreach (var profile in deviceBasedProfiles)
            {
                var currentKey = registryManager.GetLocalMachineSettingValueWith64Bit(
                    string.Format(CultureInfo.InvariantCulture, "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes\\{0}",
                        profile.ProfileUuid),
                    "ExpectedValue");
                // An entry whose ExpectedValue already equals the server version is left alone.
                // Example: a stored "3" with version 3 is skipped, while a stored "2" is
                // overwritten with "3". A blank value is always rewritten.
                if (!string.IsNullOrWhiteSpace(currentKey) && currentKey == profile.Version.ToString())
                {
                    continue;
                }

                // Each profile gets its own key, named by ProfileUuid under the device Nodes key,
                // holding ExpectedValue and NodeUri.
                using var registryKey = GetOrCreateRegistryKey(string.Format(CultureInfo.InvariantCulture,
                    "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes\\{0}", profile.ProfileUuid));
                registryManager.SetValue(registryKey, "ExpectedValue",
                    profile.Version.ToString());
                registryManager.SetValue(registryKey, "NodeUri", "./Profile/Device");
            }

            logger.LogDebug("Device Node Cache rehydration is complete");

            // Migrate user-based profiles only if there's an active user
            if (string.IsNullOrWhiteSpace(userSid))
            {
                // Device entries are already written at this point, and the method still returns
                // true, so the caller records rehydration as complete without any user nodes.
                logger.LogInformation(
                    "There's no active user, we cannot currently migrate user based profiles. User node migration is skipped.");
                return Task.FromResult(true);
            }

            // Same status filter as for device profiles, applied to USER context.
            var userBasedProfiles = nativeProfiles.Where(x => x.Context == ProfileContext.USER
                                                              && (x.Status == ServerProfileStatus.CONFIRMED_INSTALL ||
                                                                  x.Status == ServerProfileStatus.UNCONFIRMED_INSTALL ||
                                                                  x.Status == ServerProfileStatus.PENDING_REMOVAL));
            if (!userBasedProfiles.Any())
            {
                // The user Nodes key sits under the user SID inside LocalMachine.
                // ShouldRehydrateNativeProfiles does not look at it.
                using var userNodeCacheRegistryKey =
                    GetOrCreateRegistryKey(string.Format(CultureInfo.InvariantCulture,
                        "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\{0}\\LanvaRenMDM\\Nodes",
                        userSid));
                logger.LogDebug("No native user profiles. User Node Cache created: {IsCreated}",
                    userNodeCacheRegistryKey != null);
            }

            foreach (var profile in userBasedProfiles)
            {
                var currentKey = registryManager.GetLocalMachineSettingValueWith64Bit(
                    string.Format(CultureInfo.InvariantCulture, "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\{0}\\LanvaRenMDM\\Nodes\\{1}",
                        userSid, profile.ProfileUuid),
                    "ExpectedValue");
                // Same skip rule as for device entries, keyed by user SID and ProfileUuid.
                if (!string.IsNullOrWhiteSpace(currentKey) && currentKey == profile.Version.ToString())
                {
                    continue;
                }

                using var registryKey = GetOrCreateRegistryKey(string.Format(CultureInfo.InvariantCulture,
                    "SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\{0}\\LanvaRenMDM\\Nodes\\{1}",
                    userSid, profile.ProfileUuid));
                registryManager.SetValue(registryKey, "ExpectedValue",
                    profile.Version.ToString());
                // The NodeUri value marks user entries, while device entries carry
                // ./Profile/Device.
                registryManager.SetValue(registryKey, "NodeUri", "./Profile/User");
            }

            logger.LogDebug("User Node Cache rehydration is complete");

            return Task.FromResult(true);
        }

        private async Task<ManagedProfilesResponseModel>
            FetchAllManagedProfilesAsync()
        {
            var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

            var managedProfilesList = new ManagedProfilesResponseModel
            {
                Profiles = new List<ManagedProfile>()
            };

            // Only responses with status 500, 503 or 504 are retried. Other codes return at once,
            // and exceptions thrown by GetAsync are not handled by this policy.
            var retryPolicy = Policy.HandleResult<HttpResponseMessage>(message =>
                    message.StatusCode == HttpStatusCode.InternalServerError ||
                    message.StatusCode == HttpStatusCode.GatewayTimeout ||
                    message.StatusCode == HttpStatusCode.ServiceUnavailable)
                .WaitAndRetryAsync(RetryAttempts, retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)));

            var userUuid = await userProvider.GetUserUuidAsync().ConfigureAwait(false);
            var headers = new Dictionary<string, string> { { "Accept", "application/json" } };
            // The URL combines the device settings' HostName and DeviceId with the user UUID.
            var baseUri = "https://" + deviceSettings.HostName + $"/devicesgateway/users/{userUuid}/devices/{deviceSettings.DeviceId}/profiles";

            var page = 0;
            const int pageSize = 1000;
            ManagedProfilesResponseModel responseModel;
            // Pages are requested from 0 upward, and the loop goes on while the server reports a
            // PageSize of at least 1000. Example: pages reporting 1000 and then 240 take two
            // requests, while a first page reporting 240 takes one.
            do
            {
                var uri = $"{baseUri}?page_size={pageSize}&page={page++}";

                var response = await retryPolicy.ExecuteAsync(() =>
                    restClient.GetAsync(uri, null, headers, AuthenticationLevel.Device)).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    responseModel = await response.ReadAsJsonAsync<ManagedProfilesResponseModel>();

                    // Response model can be null if 204 no content is returned
                    if (responseModel == null)
                    {
                        logger.LogInformation("No content returned by Api, {Status}", response.StatusCode);
                        // Breaking here leaves the loop before the while condition reads the null
                        // model.
                        break;
                    }

                    if (responseModel.Profiles != null && responseModel.Profiles.Count > 0)
                    {
                        managedProfilesList.Profiles.AddRange(responseModel.Profiles);
                        // Total grows by the page size the server reports, not by the number of
                        // profiles added.
                        managedProfilesList.Total += responseModel.PageSize;
                    }
                }
                else
                {
                    // Any non-success status ends the whole fetch with an exception, whether it
                    // was retried or not, and profiles gathered from earlier pages are dropped.
                    throw new HttpRequestException(
                        $"Failed to get managed profiles for device with Status Code {response.StatusCode}");
                }
            } while (responseModel.PageSize >= pageSize);

            // Profiles in the returned model is never null, though it may be empty.
            return managedProfilesList;
        }

        /// <summary>
        /// Retrieves an existing registry key or creates a new one if it does not exist.
        /// This method attempts to open the specified registry key under the local machine hive. If the key does not exist,
        /// it will create a new registry key at the specified path. The method returns the existing or newly created registry key.
        /// </summary>
        /// <param name="keyPath">
        /// The full path of the registry key to open or create (e.g., "SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\Device\LanvaRenMDM\Nodes").
        /// </param>
        /// <returns>
        /// The <see cref="RegistryKey"/> for the specified path. If the key already exists, it is returned; otherwise,
        /// a new key is created and returned.
        /// </returns>
        /// <remarks>
        /// • Opens the base registry key under `LocalMachine` using the `registryManager`.
        /// • Attempts to open the subkey with write access (`true`).
        /// • If the subkey does not exist, it creates a new one.
        /// • Uses `using` to ensure the base registry key is properly released.
        /// </remarks>
        private RegistryKey GetOrCreateRegistryKey(string keyPath)
        {
            using var baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine);
            // The returned key is not disposed here, so the caller owns it; only the base key is
            // released on return.
            return registryManager.OpenSubKey(baseKey, keyPath, true) ?? registryManager.CreateSubKey(baseKey, keyPath);
        }

        /// <summary>
        /// Checks if the given NodeCache registry key exists in the local machine hive.
        /// </summary>
        /// <param name="nodeCacheKeyPath">
        /// The path of the registry key to check
        /// (e.g., "SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\Device\LanvaRenMDM\Nodes").
        /// </param>
        /// <returns>
        /// True if the node exists, false if it doesn't.
        /// </returns>
        /// <remarks>
        /// • The method opens the base registry key in the `LocalMachine` hive using `registryManager`.
        /// • It attempts to open the specified key path and returns `true` if the key is found, or `false` if it does not exist.
        /// </remarks>
        private bool IsNodeCacheRegistryKeyAvailable(string nodeCacheKeyPath)
        {
            using var baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine);
            // Opened without write access, only to test whether the key exists.
            using var nodeCacheKey = registryManager.OpenSubKey(baseKey, nodeCacheKeyPath);
            return nodeCacheKey != null;
        }

        /// <summary>
        /// Updates the rehydration status for native profiles, indicating whether the profiles have been rehydrated or not.
        /// This method updates the agent configuration in the registry to store the rehydration status, allowing
        /// the system to track whether the profile rehydration process has been completed.
        /// </summary>
        /// <param name="rehydrationStatus">
        /// True if profiles have been successfully rehydrated and do not require further rehydration.
        /// False if rehydration is pending and profiles still need to be synced.
        /// </param>
        /// <remarks>
        /// • The method sets the rehydration status key in the registry under the agent configuration node in `LocalMachine`.
        /// • If `rehydrationStatus` is true, it indicates that profiles are up-to-date, and no further rehydration is needed.
        /// • If `rehydrationStatus` is false, it indicates that profiles are pending and need to be rehydrated on the next sync.
        /// </remarks>
        private void UpdateNativeProfileRehydrationStatus(bool rehydrationStatus)
        {
            // ShouldRehydrateNativeProfiles writes false here, and a successful or skipped run
            // writes true. A run that fails in between leaves the last written value in place.
            featureHelperInternal.SetFeatureKeyValue("SOFTWARE\\LANVAREN\\DSM", "RehydrateNativeProfileStatus", rehydrationStatus);
        }
    }
}
