/*
 * On the agent's startup event, marks the apps and profiles workflow migrations as already
 * complete in the 64-bit local-machine registry. It does this only when the hub reports it is not
 * enrolled, and only for the types whose delivery-at-scale feature flag is on. The handler gets
 * events from the base subscriber and reads the enrollment setting through the settings business
 * layer. It writes status and UTC timestamp values that WorkflowMigrator later reads to decide
 * which resource types still need migrating.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Core.Business;

namespace EvviNo.Hub.Win32Agent.DSM.Migration
{
    public class ResourceMigrationOperations : Win32AgentEventSubscriberBase
    {
        private readonly IRegistryManager registryManager;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<ResourceMigrationOperations> logger;

        public ResourceMigrationOperations(IWin32TaskScheduler taskScheduler,
                                           IRegistryManager registryManager,
                                           IAgentSettingBusiness agentSettingBusiness,
                                           IFeatureHelper featureHelper,
                                           ILogger<ResourceMigrationOperations> logger)
                                            : base(taskScheduler)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.featureHelper = featureHelper;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (agentContext.Event == Win32AgentEvent.Startup)
            {
                var initStatus = await this.agentSettingBusiness.TryGetBoolSettingAsync("InitializationStatus")
                                                                .ConfigureAwait(false);
                // initStatus is nullable, so !initStatus ?? false is true only when the setting
                // reads exactly false. A true value or a missing one (null) skips the block, which
                // means nothing is written and the handler stays attached.
                if (!initStatus ?? false) // Not enrolled; set migration status based on feature flag status
                {
                    // Open the registry - use the sub tree if it already exists. Otherwise, just create it.
                    var currentSubKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    // CreateSubKey with write access opens or creates the same key path that
                    // WorkflowMigrator reads, so both classes share these values.
                    var registryKey = registryManager.CreateSubKey(currentSubKey, @"SOFTWARE\LANVAREN\DSM\WorkflowMigration", true);
                    if (featureHelper.GetFeatureKeyValue("AppDeliveryAtScale", false))
                    {
                        logger.LogInformation("The hub is not enrolled yet, setting apps workflow migration status as true", "DsmWfMigrationForAppsComplete");

                        bool noEnrollment = true;
                        // bool.ToString writes "True". WorkflowMigrator parses it with
                        // bool.TryParse, which ignores case, so apps count as migrated and drop
                        // out of later migration.
                        registryManager.SetValue(registryKey, "AppsMigrationStatus", noEnrollment.ToString());

                        registryManager.SetValue(registryKey, "AppsMigrationStatusUpdatedAt", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                    }

                    if (featureHelper.GetFeatureKeyValue("ProfileDeliveryAtScale", false))
                    {
                        logger.LogInformation("The hub is not enrolled yet, setting profiles workflow migration status as true", "DsmWfMigrationForAppsComplete");

                        bool noEnrollment = true;
                        registryManager.SetValue(registryKey, "ProfilesMigrationStatus", noEnrollment.ToString());

                        registryManager.SetValue(registryKey, "ProfilessMigrationStatusUpdatedAt", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                    }
                    // Detaching the handler here means no further agent events reach it once the
                    // not-enrolled defaults have been written. A hub that reads as enrolled keeps
                    // the handler attached.
                    TaskScheduler.OnWin32AgentEvent -= OnWin32AgentEventAsync;
                }
            }
        }
    }
}
