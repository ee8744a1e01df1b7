/*
 * Decides which resource types (apps, profiles) still need their workflow-installed resources
 * migrated, drives that migration through IWorkflowResourceMigrator, and records completion in the
 * registry. A type is pending based on two values: its status under
 * SOFTWARE\LANVAREN\DSM\WorkflowMigration and its feature flag.
 * DoWorkflowInstalledResourceMigrationAsync narrows the pending types to those the response
 * supports. It then asks the migrator to create overrides and then to validate them. Only after
 * both succeed does it write the status values, so the finished types drop out of the next pending
 * list.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DSM.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.Migration.Workflow
{
    public class WorkflowMigrator : IWorkflowMigrator
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IWorkflowResourceMigrator workflowResourceMigrator;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<WorkflowMigrator> logger;

        public WorkflowMigrator(IFeatureHelper featureHelper,
                                IWorkflowResourceMigrator workflowResourceMigrator,
                                IRegistryManager registryManager,
                                ILogger<WorkflowMigrator> logger)
        {
            this.featureHelper = featureHelper;
            this.workflowResourceMigrator = workflowResourceMigrator;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// A type is pending when its registry status is not true and its feature flag is on. For
        /// example, apps already migrated, profiles not, and both flags on gives [PROFILES]. With
        /// both flags off the list is empty.
        /// </summary>
        public IList<ResourceType> GetResourcesRequiredForWorkflowMigration()
        {
            var resourceTypes = new List<ResourceType>();
            var flags = GetWfMigrationStatusFlags();

            if (!flags.Apps && this.featureHelper.GetFeatureKeyValue("AppDeliveryAtScale", false))
            {
                resourceTypes.Add(ResourceType.APPS);
            }

            if (!flags.Profiles && this.featureHelper.GetFeatureKeyValue("ProfileDeliveryAtScale", false))
            {
                resourceTypes.Add(ResourceType.PROFILES);
            }

            return resourceTypes;
        }
        public async Task DoWorkflowInstalledResourceMigrationAsync(ResourcesResponse resourcesResponse)
        {
            try
            {
                IEnumerable<ResourceType> requiredResourceTypes = GetResourcesRequiredForWorkflowMigration();

                // This is a deferred query, and a null SupportedTypes yields no types. Each later
                // enumeration (Any, the two migrator calls, Contains) re-runs the filter over the
                // already built list.
                IEnumerable<ResourceType> resourcesToMigrate = requiredResourceTypes.Where((r) => resourcesResponse.SupportedTypes?.Contains(r) ?? false);
                if (resourcesToMigrate.Any())
                {
                    var isCreatedOverride = await CreateOverridesAsync(resourcesToMigrate, resourcesResponse.Resources)
                                                        .ConfigureAwait(false);

                    // If override creation or validation reports false, no status is written. The
                    // same types are then returned as pending on the next call, and the migration
                    // is tried again.
                    if (isCreatedOverride)
                    {
                        var isMigrationCompleted = await workflowResourceMigrator.ValidateMigrationCompletedAsync(resourcesToMigrate)
                                                                                .ConfigureAwait(false);
                        if (isMigrationCompleted)
                        {
                            // Open the registry - use the sub tree if it already exists. Otherwise, just create it.
                            var currentSubKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                            var registryKey = registryManager.CreateSubKey(currentSubKey, @"SOFTWARE\LANVAREN\DSM\WorkflowMigration", true);

                            if (resourcesToMigrate.Contains(ResourceType.APPS))
                            {
                                // Written as the literal "true", which GetWfMigrationStatusFlags
                                // parses back as completed.
                                registryManager.SetValue(registryKey, "AppsMigrationStatus", "true");

                                registryManager.SetValue(registryKey, "AppsMigrationStatusUpdatedAt", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                            }
                            if (resourcesToMigrate.Contains(ResourceType.PROFILES))
                            {
                                registryManager.SetValue(registryKey, "ProfilesMigrationStatus", "true");

                                registryManager.SetValue(registryKey, "ProfilessMigrationStatusUpdatedAt", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                            }
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception in the steps above, including registry access, is logged with the
                // whole response and not rethrown, so callers cannot tell success from failure.
                logger.LogError(exception, "Failed to migrate resources for workflow intalled resources, For {@Resource}.", resourcesResponse);
            }
        }

        public ResourceMigrationStatus GetWfMigrationStatusFlags()
        {
            var flags = new ResourceMigrationStatus();
            // Open the registry key if it exists.
            var currentSubKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var migrationRegistryPath = @"SOFTWARE\LANVAREN\DSM\WorkflowMigration";
            // The key is only opened here, never created. When it is absent, both flags keep their
            // initial values.
            var migrationRegistryKey = this.registryManager.OpenSubKey(currentSubKey, migrationRegistryPath, true);

            if (migrationRegistryKey != null)
            {
                bool isAppsMigrationCompleted;
                // Convert.ToString turns a missing value into an empty string, which TryParse
                // rejects, so only values that parse to true set the flag. Both "True" and "true"
                // count.
                if (bool.TryParse(Convert.ToString(this.registryManager.GetValue(migrationRegistryKey, "AppsMigrationStatus")), out isAppsMigrationCompleted)
                        && isAppsMigrationCompleted)
                {
                    flags.Apps = true;
                }

                bool isProfilesMigrationCompleted;
                if (bool.TryParse(Convert.ToString(this.registryManager.GetValue(migrationRegistryKey, "ProfilesMigrationStatus")), out isProfilesMigrationCompleted)
                    && isProfilesMigrationCompleted)
                {
                    flags.Profiles = true;
                }
            }

            return flags;
        }

        private async Task<bool> CreateOverridesAsync(IEnumerable<ResourceType> requiredResourceTypes, IEnumerable<Resource> resource)
        {
            this.logger.LogDebug("Migrating workflow installed resource for the resource types {@ResourceTypes}", requiredResourceTypes);
            bool isCreated = false;
            // Keeps only resources whose workflow_assigned property is true and whose type is
            // pending. A null resource list passes null to the migrator.
            IEnumerable<Resource> workflowInstalledResources = resource?.Where((r) => r.Properties.GetBoolValue("workflow_assigned", false) && requiredResourceTypes.Contains(r.Type));
            try
            {
                // A migrator exception is logged and turned into false, so the caller skips
                // validation and writes no status.
                isCreated = await this.workflowResourceMigrator.MigrateWorkflowInstalledResourcesAsync(workflowInstalledResources)
                                                                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Override creation failed for resource types {@ResourceTypes}.", requiredResourceTypes);
            }

            return isCreated;
        }
    }
}
