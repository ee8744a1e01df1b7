/*
 * Prepares a server entitlement response for a desired-state sync by combining it with what is
 * stored in the registry and the local repositories. PrepareForSyncOperationAsync runs the steps
 * in a fixed order over one writable DSM registry key that every helper shares. HandleBackOff,
 * through SetBackOff, writes back-off timestamps for apps or profiles; FilterSupportedTypes later
 * reads them to drop those types until the time passes. The method then purges stale one-time
 * overrides and merges stored overrides and local-override actions into the response. It returns
 * the mutated response together with a device-only or device-and-user context.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
    using LanvaRen.UEM.DesiredStateManagement.Mapper;
    using LanvaRen.UEM.DesiredStateManagement.Repository;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using VELVEREN.Win32.Utilities.Extensions;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using Newtonsoft.Json;

    /// <inheritdoc />
    public class EntitlementsPreparer : IEntitlementsPreparer
    {
        private readonly VELVEREN.Win32.Utilities.GenericHelper.IHelper helper;
        private readonly VELVEREN.Win32.Utilities.RegistryManager.IRegistryManager registryManager;
        private readonly VELVEREN.Win32.Utilities.FeatureHelper.IFeatureHelper featureHelper;
        private readonly IOverrideRepository overrideRepository;
        private readonly IActionRepository actionRepository;
        /// <summary>
        /// Used only to ask the system process for a forced check-in after a back-off has been set.
        /// </summary>
        private readonly VELVEREN.Win32.Utilities.IIpcHelper ipcHelper;
        /// <summary>
        /// Serves two roles: it migrates installed resources during preparation, and its status
        /// flags decide whether a back-off is needed at all.
        /// </summary>
        private readonly EvviNo.Hub.Win32Agent.DSM.Migration.Workflow.IWorkflowMigrator workflowMigrator;
        private readonly ILogger<EntitlementsPreparer> logger;

        public EntitlementsPreparer(
            VELVEREN.Win32.Utilities.GenericHelper.IHelper helper,
            VELVEREN.Win32.Utilities.RegistryManager.IRegistryManager registryManager,
            VELVEREN.Win32.Utilities.FeatureHelper.IFeatureHelper featureHelper,
            IOverrideRepository overrideRepository,
            IActionRepository actionRepository,
            VELVEREN.Win32.Utilities.IIpcHelper ipcHelper,
            EvviNo.Hub.Win32Agent.DSM.Migration.Workflow.IWorkflowMigrator workflowMigrator,
            ILogger<EntitlementsPreparer> logger)
        {
            this.helper = helper;
            this.registryManager = registryManager;
            this.featureHelper = featureHelper;
            this.overrideRepository = overrideRepository;
            this.actionRepository = actionRepository;
            this.ipcHelper = ipcHelper;
            this.workflowMigrator = workflowMigrator;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<(ResourcesResponse entitlements, DeviceContext deviceContext)> PrepareForSyncOperationAsync(
            ResourcesResponse entitlements,
            Guid deviceUuid,
            Guid userUuid)
        {
            // Both keys are disposed when the method returns, so every helper must finish with the
            // key before then. The subkey is opened writable, or created if it is missing, because
            // later steps set and delete values under it.
            using var registryBaseKey = this.registryManager.OpenBaseKey();
            using var dsmRootRegistryKey = this.registryManager.OpenSubKey(registryBaseKey, "SOFTWARE\\LANVAREN\\DSM", true) ??
                                     this.registryManager.CreateSubKey(registryBaseKey, "SOFTWARE\\LANVAREN\\DSM");

            // This must run before FilterSupportedTypes. It compares the incoming types with the
            // stored "DsmSupportedTypes" value, which FilterSupportedTypes then overwrites with
            // the current list. In the reverse order, a newly supported type would never look new.
            this.HandleBackOff(entitlements.SupportedTypes, dsmRootRegistryKey);

            // DsmMigration related tasks
            await this.workflowMigrator.DoWorkflowInstalledResourceMigrationAsync(entitlements)
                .ConfigureAwait(continueOnCapturedContext: false);

            // The result is DeviceOnly when no one is logged on or the session is not valid.
            // Because of short-circuiting, the session check is awaited only when someone is
            // logged on.
            var isDeviceContext = !this.helper.IsLoggedOn() || !await this.helper.IsValidUserSessionAsync()
                .ConfigureAwait(continueOnCapturedContext: false) ? DeviceContext.DeviceOnly : DeviceContext.DeviceAndUser;

            // Back off : Filter the Supported Resource types if backoff for application or profile has been set.
            entitlements.SupportedTypes = this.FilterSupportedTypes(entitlements.SupportedTypes, dsmRootRegistryKey);

            // Record the server response for supported resource types
            this.ProcessServerSupportedResourceTypes(entitlements.ServerSupportedResourceTypes, dsmRootRegistryKey);

            // Purge DB of server entitlement overrides if client has all ONE_TIME remove overrides in specific entitlement response.
            await this.PurgeStaleOneTimePersistableOverridesAsync(
                entitlements,
                deviceUuid,
                userUuid,
                CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);

            // The load runs after the purge, so overrides deleted there are not merged back in. It
            // is limited to the exact device and user pair.
            var overrides = (await this.overrideRepository
                .LoadAllAsync(x =>
                        x.DeviceUuid == deviceUuid &&
                        x.UserUuid == userUuid,
                        CancellationToken.None)
                .ConfigureAwait(continueOnCapturedContext: false)).ToOverrideModels();

            this.logger.LogDebug("Overrides in database  : {@OverridesFromDb}", overrides);
            // When the server sent no overrides, the database list is used alone. Otherwise the
            // two are concatenated lazily, without removing duplicates.
            entitlements.Overrides = entitlements.Overrides == null
                ? overrides
                : entitlements.Overrides.Concat(overrides);

            var localActions = await this.actionRepository
                .LoadAllAsync(x =>
                                  x.DeviceUuid == deviceUuid &&
                                  x.UserUuid == userUuid &&
                                  x.ActionStatus.Status == LanvaRen.UEM.DesiredStateManagement.Entity.ActionStatus.INITIALIZED,
                              CancellationToken.None)
                .ConfigureAwait(continueOnCapturedContext: false);

            this.logger.LogDebug("Actions in database : {@ActionsFromDb}", localActions);

            // Keeps only INITIALIZED actions whose properties hold "IsLocalOverride" equal to
            // Boolean.TrueString. String equality is ordinal, so a stored "true" in lower case
            // does not match "True".
            var actions = localActions
                .ToResourceActions()
                .Where(x => x.Properties != null &&
                            x.Properties.TryGetValue("IsLocalOverride", out var value) &&
                            value == Boolean.TrueString);

            this.logger.LogDebug("Flitered Actions from database : {@ActionsFromDb}", actions);
            // A null action list is replaced by the filtered actions. An existing list is extended
            // in place, so the caller's list object grows.
            if (entitlements.ResourceActions == null)
            {
                entitlements.ResourceActions = actions.ToList();
            }
            else
            {
                entitlements.ResourceActions.AddRange(actions);
            }

            this.logger.LogDebug(
                "Overrides in entitlements (both server and local) : {@AllOverrides}",
                entitlements.Overrides);

            // The returned response is the same instance that was passed in, now modified.
            return (entitlements, isDeviceContext);
        }

        /// <summary>
        /// Deletes stored overrides for resources whose one-time REMOVE action the server reports
        /// as PROCESSED or DEVICE_STATE_CONFIRMED. It returns early when either the overrides or
        /// the actions are null or empty. For example, a REMOVE action generated by a one-time
        /// override, with status PROCESSED and resource R, yields the filter (device, user, R), and
        /// overrides matching it are deleted.
        /// </summary>
        private async Task PurgeStaleOneTimePersistableOverridesAsync(ResourcesResponse resourcesResponse, Guid deviceUuid, Guid userUuid, CancellationToken cancellationToken)
        {
            if (resourcesResponse.Overrides.IsNullOrEmpty() ||
                resourcesResponse.ResourceActions.IsNullOrEmpty())
            {
                return;
            }

            var oneTimeRemoveOverrideFilter = resourcesResponse.ResourceActions
                .Where(action =>
                    action.Action == "REMOVE" &&
                    action.IsGeneratedByOnetimeOverride == true &&
                    (action.Status == LanvaRen.UEM.DesiredStateManagement.Entity.ActionStatus.PROCESSED ||
                    action.Status == LanvaRen.UEM.DesiredStateManagement.Entity.ActionStatus.DEVICE_STATE_CONFIRMED))
                .Select(o => new QueryFilterWithResourceAttributeModel
                {
                    QueryFilterModel = new QueryFilterAttributeModel
                    {
                        UserUuid = userUuid,
                        DeviceUuid = deviceUuid,
                    },
                    ResourceUuid = o.ResourceUuid,
                }).Distinct();

            // The query is deferred, so Any and DeleteAsync each evaluate it again over the
            // response's actions.
            if (!oneTimeRemoveOverrideFilter.Any())
            {
                return;
            }

            this.logger.LogDebug(
                "ONE_TIME remove overrides filter considered to perform Delete operation on stale ONETIME_PERSISTABLE overrides - {@OneTimeRemoveOverridesFilter}",
                oneTimeRemoveOverrideFilter);

            var purgedStaleOverrides = await this.overrideRepository.DeleteAsync(oneTimeRemoveOverrideFilter, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            this.logger.LogDebug("Purged Stale ONETIME_PERSISTABLE overrides {@PurgedStaleOverrides}", purgedStaleOverrides);
        }

        /// <summary>
        /// Returns the types this sync may process. A null input becomes an empty list. When the
        /// feature flag is on, SCRIPTS and SENSORS are added to the same list instance that was
        /// passed in, so the caller's list changes too. If any step throws, the error is logged and
        /// the list as filtered up to that point is returned.
        /// </summary>
        private List<ResourceType> FilterSupportedTypes(List<ResourceType> supportedTypes, RegistryKey dsmRootRegistryKey)
        {
            List<ResourceType> filteredSupportedTypes = supportedTypes ?? new List<ResourceType>();

            try
            {
                if (this.featureHelper.GetFeatureKeyValue("ScriptAndSensorSupportForWorkflowsViaDSM", false))
                {
                    filteredSupportedTypes.Add(ResourceType.SCRIPTS);
                    filteredSupportedTypes.Add(ResourceType.SENSORS);
                }

                // Back off for Applications
                var dsmWfMigrationForAppsBackOffTime = this.registryManager.GetValue(dsmRootRegistryKey, "DsmAppBackoffTime")?.ToString();
                // Three cases follow: no value means no back-off. A parsable time in the future
                // removes APPS. An expired or unparsable value is deleted, so the back-off ends.
                // For example, a value of "...T10:30:00Z" drops APPS at 10:15 and is deleted at
                // 10:31.
                if (dsmWfMigrationForAppsBackOffTime == null)
                {
                    this.logger.LogDebug("No back off period set for DSM WF Overrides Migration for Apps.");
                }
                else if (dsmWfMigrationForAppsBackOffTime.TryParseDateToUtc("yyyy-MM-ddTHH:mm:ssZ", out DateTime backOffUntilTime) &&
                         backOffUntilTime > DateTimeOffset.UtcNow)
                {
                    this.logger.LogWarning(
                        "DSM WF Overrides Migration for Apps is underway, backing off from processing APPS. Back off period is enabled until {DsmWfMigrationForAppsBackOffTime}",
                        backOffUntilTime);
                    filteredSupportedTypes = filteredSupportedTypes.Where(x => x != ResourceType.APPS).ToList();
                }
                else
                {
                    this.logger.LogDebug("Back off time for DSM WF Overrides Migration for Apps {DsmWfMigrationForAppsBackOffTime} is expired or invalid.", backOffUntilTime);
                    this.registryManager.DeleteValue(dsmRootRegistryKey, "DsmAppBackoffTime", false);
                }

                // Back off for Profiles
                var dsmWfOverridesMigrationForProfilesBackOffTime = this.registryManager.GetValue(dsmRootRegistryKey, "DsmProfileBackoffTime")?.ToString();
                // Follows the same three-way logic as the apps block, applied to the profiles
                // timestamp and PROFILES.
                if (dsmWfOverridesMigrationForProfilesBackOffTime == null)
                {
                    this.logger.LogDebug("No back off period set for DSM WF Overrides Migration for Profiles.");
                }
                else if (dsmWfOverridesMigrationForProfilesBackOffTime.TryParseDateToUtc("yyyy-MM-ddTHH:mm:ssZ", out DateTime profilesBackOffUntilTime) &&
                         profilesBackOffUntilTime > DateTimeOffset.UtcNow)
                {
                    this.logger.LogWarning(
                        "DSM WF Overrides Migration for Apps is underway, backing off from processing Profiles. Back off period is enabled until {DsmWfOverridesMigrationForProfilesBackOffUntilTime}",
                        dsmWfOverridesMigrationForProfilesBackOffTime);
                    filteredSupportedTypes = filteredSupportedTypes.Where(x => x != ResourceType.PROFILES).ToList();
                }
                else
                {
                    this.logger.LogDebug("Back off time for DSM WF Overrides Migration for Profiles {DsmWfOverridesMigrationForProfilesBackOffUntilTime} is expired or invalid.", dsmWfOverridesMigrationForProfilesBackOffTime);
                    this.registryManager.DeleteValue(dsmRootRegistryKey, "DsmProfileBackoffTime", false);
                }

                // Records the list from before the back-off removal, including any scripts and
                // sensors added above. A type held back is therefore still recorded as known, and
                // HandleBackOff does not restart its back-off on the next sync.
                this.registryManager.SetValue(dsmRootRegistryKey, "DsmSupportedTypes", JsonConvert.SerializeObject(supportedTypes));
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to filter Supported Types based on DSM Migration back off.");
            }

            return filteredSupportedTypes;
        }

        /// <summary>
        /// Compares the server types recorded last time with the current ones. Each of APPS or
        /// PROFILES that was listed before but is now missing has its migration status reset to
        /// "false". For example, previous [APPS, PROFILES] and current [PROFILES] give APPS from
        /// Except, so AppsMigrationStatus becomes "false". The current list is then stored for the
        /// next comparison.
        /// </summary>
        private void ProcessServerSupportedResourceTypes(List<ResourceType> serverSupportedResourceTypes, RegistryKey dsmRootRegistryKey)
        {
            // Record the server response for supported resource types
            var serverSupportedTypes = this.registryManager.GetValue(dsmRootRegistryKey, "DsmServerSupportedTypes");

            var previousServerSupportedTypes = serverSupportedTypes == null
                ? new List<ResourceType>()
                : JsonConvert.DeserializeObject<List<ResourceType>>(serverSupportedTypes.ToString());

            // This mainly handles the migration scenario where no server supported types have been recorded yet.
            if (serverSupportedTypes == null)
            {
                // With no record yet, both types are treated as previously supported. On the first
                // run, a server that lacks either type therefore resets its status.
                previousServerSupportedTypes.Add(ResourceType.APPS);
                previousServerSupportedTypes.Add(ResourceType.PROFILES);
            }

            var newResourceTypeSupported = previousServerSupportedTypes.Except(serverSupportedResourceTypes);
            // Opens the "WorkflowMigration" subkey writable, creating it if needed, and disposes
            // it when the method returns.
            using var dsmMigrationStatusKey = this.registryManager.CreateSubKey(dsmRootRegistryKey, "WorkflowMigration", true);

            // If apps are not supported reset the status to false
            if (newResourceTypeSupported.Contains(ResourceType.APPS))
            {
                this.registryManager.SetValue(dsmMigrationStatusKey, "AppsMigrationStatus", "false");
            }

            // If profiles are not supported reset the status to false
            if (newResourceTypeSupported.Contains(ResourceType.PROFILES))
            {
                this.registryManager.SetValue(dsmMigrationStatusKey, "ProfilesMigrationStatus", "false");
            }

            this.registryManager.SetValue(dsmRootRegistryKey, "DsmServerSupportedTypes", JsonConvert.SerializeObject(serverSupportedResourceTypes));
        }

        /// <summary>
        /// Does nothing for a null or empty list. Otherwise it computes the incoming types absent
        /// from the stored "DsmSupportedTypes" value; stored JSON that deserializes to null counts
        /// as an empty list. For example, stored [PROFILES] and incoming [APPS, PROFILES] give
        /// [APPS], which calls SetBackOff.
        /// </summary>
        private void HandleBackOff(List<ResourceType> supportedResourceTypes, RegistryKey dsmRootRegistryKey)
        {
            if (supportedResourceTypes == null ||
                !supportedResourceTypes.Any())
            {
                return;
            }

            // Backoff for Profile and Applications
            var serverSupportedTypes = this.registryManager.GetValue(dsmRootRegistryKey, "DsmSupportedTypes");

            var previousServerSupportedTypes = serverSupportedTypes == null
                ? new List<ResourceType>()
                : JsonConvert.DeserializeObject<List<ResourceType>>(serverSupportedTypes.ToString()) ?? new List<ResourceType>();

            var newResourceTypeSupported =
                supportedResourceTypes.Except(previousServerSupportedTypes);

            if (newResourceTypeSupported.Contains(ResourceType.APPS) ||
                newResourceTypeSupported.Contains(ResourceType.PROFILES))
            {
                this.SetBackOff(newResourceTypeSupported, dsmRootRegistryKey);
            }
        }

        /// <summary>
        /// Sets a back-off only for a newly supported type whose migration flag is still false. Its
        /// timestamp format matches the one FilterSupportedTypes parses. For example, at 10:00:00Z
        /// both keys receive "...T10:30:00Z", built with the invariant culture.
        /// </summary>
        private void SetBackOff(IEnumerable<ResourceType> newResourceTypeSupported, RegistryKey dsmRootRegistryKey)
        {
            Entities.ResourceMigrationStatus wfMigrationStatusFlags = this.workflowMigrator.GetWfMigrationStatusFlags();

            //// LORDADEX agent processes resource only _after_ sync finishes.
            //// Wait 30 min to process after current agent updates. WMM should finish within 30 min.
            var scheduledTime =
                DateTimeOffset.UtcNow.AddMinutes(30).ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);

            // Collects whether either back-off was written, so at most one check-in is requested
            // even when both types are new.
            var triggerForceCheckIn = false;
            if (newResourceTypeSupported.Contains(ResourceType.APPS) &&
                !wfMigrationStatusFlags.Apps)
            {
                this.logger.LogWarning("Setting DSM back off time {scheduledTime} for application {backoffTimeKeyName}", scheduledTime, "DsmAppBackoffTime");
                this.registryManager.SetValue(dsmRootRegistryKey, "DsmAppBackoffTime", scheduledTime);
                triggerForceCheckIn = true;
            }

            if (newResourceTypeSupported.Contains(ResourceType.PROFILES) &&
                !wfMigrationStatusFlags.Profiles)
            {
                this.logger.LogWarning("Setting DSM back off time {scheduledTime} for profile {backoffTimeKeyName}", scheduledTime, "DsmProfileBackoffTime");
                this.registryManager.SetValue(dsmRootRegistryKey, "DsmProfileBackoffTime", scheduledTime);
                triggerForceCheckIn = true;
            }

            if (triggerForceCheckIn)
            {
                //// Trigger DM sync
                this.TriggerForceCheckIn();
            }
        }

        /// <summary>
        /// Requests a forced check-in in a single IPC message with both request flags combined. Any
        /// exception is logged and swallowed, so preparing the sync goes on even if the request
        /// fails.
        /// </summary>
        private void TriggerForceCheckIn()
        {
            try
            {
                this.ipcHelper.DelegateToSystemProcessIpc(new VELVEREN.Win32.Agent.Entity.Ipc.IpcEntity()
                {
                    IpcTypes = VELVEREN.Win32.Agent.Entity.Ipc.IpcTypes.RequestForForceCheckIn | VELVEREN.Win32.Agent.Entity.Ipc.IpcTypes.RequestForceCheckInTrigger
                });
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to force a DM sync after WF migration.");
            }
        }
    }
}
