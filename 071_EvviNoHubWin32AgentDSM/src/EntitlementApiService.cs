/*
 * Fetches a user's entitlements from a local cache or from the provider API. A fresh fetch is
 * fanned out to the entitlement cache, profile created-time rehydration, the seeded resources
 * cache and the app metadata table. After any API fetch, the response also goes to the device
 * reassignment state handler and is then returned unchanged. App metadata joins top-level APPS
 * resources with APPS sub-resources of provisioning products, dropping sub-resource entries that
 * match a top-level app.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using global::LanvaRen.UEM.DesiredStateManagement.Entity;
    using global::VELVEREN.Win32.Utilities.Entitlement;
    using global::VELVEREN.Win32.Utilities.SeededResourcesCacheManager;
    using global::Core.Model;
    using global::Core.Provider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Device.Management.Models;

    public class EntitlementApiService : IEntitlementApiService
    {
        private readonly ILogger<EntitlementApiService> logger;

        private readonly IEntitlementProvider entitlementProvider;

        private readonly IManageSeededResourcesCache seededResourcesCacheManager;

        private readonly IAppMetadataProvider appMetadataProvider;

        private readonly IManageEntitlementCache entitlementCacheManager;

        private readonly EvviNo.Hub.Win32Agent.DSM.Handlers.DeviceReassignment.IDeviceReassignmentStateHandler deviceReassignmentStateHandler;

        private readonly EvviNo.Hub.Win32Agent.Workflow.ProfileProvider.IProfileDataHydration profileDataHydration;

        public EntitlementApiService(
            ILogger<EntitlementApiService> logger,
            IEntitlementProvider entitlementProvider,
            IAppMetadataProvider appMetadataProvider,
            IManageSeededResourcesCache seededResourcesCacheManager,
            IManageEntitlementCache entitlementCacheManager,
            EvviNo.Hub.Win32Agent.DSM.Handlers.DeviceReassignment.IDeviceReassignmentStateHandler deviceReassignmentStateHandler,
            EvviNo.Hub.Win32Agent.Workflow.ProfileProvider.IProfileDataHydration profileDataHydration)
        {
            this.logger = logger;
            this.entitlementProvider = entitlementProvider;
            this.appMetadataProvider = appMetadataProvider;
            this.seededResourcesCacheManager = seededResourcesCacheManager;
            this.entitlementCacheManager = entitlementCacheManager;
            this.deviceReassignmentStateHandler = deviceReassignmentStateHandler;
            this.profileDataHydration = profileDataHydration;
        }

        /// <summary>
        /// Takes the cached path only when the caller allows it, the cache manager reports no
        /// update is needed and a cached value exists. That path returns early and skips the
        /// reassignment update. Otherwise the provider's result is returned whether it succeeded or
        /// failed.
        /// </summary>
        public async Task<EvviNo.Hub.Win32Agent.Common.FuncResult.Result<LanvaRen.UEM.DesiredStateManagement.Entity.ResourcesResponse>> GetEntitlementsFromApiOrCacheAsync(
            DeviceSettings deviceSettings,
            bool useCachedEntitlements,
            IEnumerable<ResourceType> resourceTypesToQueryForWorkflowMigration = null)
        {
            if (useCachedEntitlements && !entitlementCacheManager.IsCacheUpdateRequired() && entitlementCacheManager.TryGetCachedEntitlements(out var cachedEntitlements))
            {
                logger.LogDebug("Using cached entitlements data for user SID: {UserSid}", deviceSettings.UserSid);

                return EvviNo.Hub.Win32Agent.Common.FuncResult.Result.Ok(cachedEntitlements);
            }

            logger.LogDebug("Fetching entitlements from API for user SID: {UserSid}", deviceSettings.UserSid);

            // The optional resource types are passed through as given, including null when the
            // caller omits them.
            var entitlementsResponse = await entitlementProvider.GetEntitlementsAsync(deviceSettings, resourceTypesToQueryForWorkflowMigration).ConfigureAwait(false);
            if (entitlementsResponse.IsSuccess)
            {
                // Caching and profile rehydration run only for a successful response with a
                // non-null value. Because the cache write comes first, an exception from
                // rehydration still leaves the new entitlements cached.
                if (entitlementsResponse.Value != default)
                {
                    logger.LogDebug("Caching entitlements data for user SID: {UserSid}", deviceSettings.UserSid);
                    entitlementCacheManager.CacheEntitlements(entitlementsResponse.Value);

                    await profileDataHydration.RehydrateProfilesWithCreatedTimeAsync(entitlementsResponse.Value.Resources, deviceSettings.UserSid).ConfigureAwait(false);
                }

                // The null-conditional access lets a null value skip this step without throwing.
                // The seeded cache keeps its previous contents when the response has no seeded
                // resources.
                if (entitlementsResponse.Value?.SeededResources != default)
                {
                    seededResourcesCacheManager.Update(entitlementsResponse.Value.SeededResources);
                }

                if (entitlementsResponse.Value != default)
                {
                    // This runs after the cache writes, so an exception from the upsert reaches
                    // the caller with the new entitlements already cached.
                    await SaveOrUpdateAppMetadataAsync(entitlementsResponse.Value).ConfigureAwait(false);
                }
            }

            // Updating statuscode to fetch forcedevicereassignment state
            if (deviceReassignmentStateHandler.UpdateForceDeviceReassignmentState(entitlementsResponse))
            {
                // The handler is also called for failed responses. Its boolean only chooses which
                // log line is written and does not change the returned response.
                logger.LogInformation("Device reassignment state updated successfully.");
            }
            else
            {
                logger.LogInformation("Failed to update device reassignment state (see previous error message to exact error) or reassignment state update was not needed based on the DSM response status code.");
            }

            return entitlementsResponse;
        }

        /// <summary>
        /// Pulls the logical display name out of the DSM resource properties for storage on
        /// <see cref="AppMetadataModel.Name"/>. Prefers <c>resource_name</c>; falls back to
        /// <c>display_name</c>. Returns empty when neither is present.
        /// </summary>
        /// <param name="properties">DSM resource properties.</param>
        /// <returns>Logical display name or empty string.</returns>
        private static string ResolveAppNameFromProperties(IDictionary<string, string> properties)
        {
            if (properties == null)
            {
                return string.Empty;
            }

            // A present but empty resource_name also falls back. If display_name is missing too,
            // TryGetValue resets name to null, which the return turns into an empty string.
            if (!properties.TryGetValue("resource_name", out var name) || string.IsNullOrEmpty(name))
            {
                properties.TryGetValue("display_name", out name);
            }

            return name ?? string.Empty;
        }

        private async Task SaveOrUpdateAppMetadataAsync(LanvaRen.UEM.DesiredStateManagement.Entity.ResourcesResponse entitlementsValue)
        {
            // Each top-level APPS resource must carry version, package_identifier, target and
            // version_identifier, because they are read by indexer. The source type and deployment
            // version UUID default to empty when absent.
            var appResources = entitlementsValue.Resources
                .Where(r => r.Type == ResourceType.APPS)
                .Select(r =>
                    new AppMetadataModel()
                    {
                        Version = r.Properties["version"],
                        ApplicationUuId = r.Uuid.ToString(),
                        PackageId = r.Properties["package_identifier"],
                        Target = r.Properties["target"],
                        ProductCode = r.Properties["version_identifier"],
                        ApplicationSourceType = r.Properties.TryGetValue("application_source_type", out var applicationSourceTypeValue) ? applicationSourceTypeValue : string.Empty,
                        AppDeploymentVersionUuid = r.Properties.TryGetValue("app_deployment_version_uuid", out var appDeploymentVersionUuidValue) ? appDeploymentVersionUuidValue : string.Empty,
                        Name = ResolveAppNameFromProperties(r.Properties),
                    })
                .ToList();

            // Sub-resources of PROVISIONING_PRODUCT resources are mapped the same way, using
            // ResourceUuid as the application UUID. The inner lambda's r is the sub-resource, not
            // the outer product.
            var appSubResources = entitlementsValue.Resources.Where(r => r.Type == ResourceType.PROVISIONING_PRODUCT).SelectMany(r =>
                r.SubResources.Where(sr => sr.ResourceType == ResourceType.APPS)
                    .Select(r =>
                        new AppMetadataModel()
                        {
                            Version = r.Properties["version"],
                            ApplicationUuId = r.ResourceUuid.ToString(),
                            PackageId = r.Properties["package_identifier"],
                            Target = r.Properties["target"],
                            ProductCode = r.Properties["version_identifier"],
                            ApplicationSourceType = r.Properties.TryGetValue("application_source_type", out var applicationSourceTypeValue) ? applicationSourceTypeValue : string.Empty,
                            Name = ResolveAppNameFromProperties(r.Properties),
                        })).ToList();
            var appsTobeInserted = new List<AppMetadataModel>();

            // Gathers each sub-resource app that matches any top-level app. A sub-resource
            // matching several top-level apps is added more than once, which makes no difference
            // to the Except that follows.
            foreach (var daApp in appResources)
            {
                // fetching app resources which are same in both workflow and dsm
                appsTobeInserted.AddRange(appSubResources.Where(wfApp => AreAppsIdentical(wfApp, daApp)));
            }

            //// fetching app resources which are present only in workflow
            appResources.AddRange(appSubResources.Except(appsTobeInserted));

            // appResources now holds every top-level app plus the sub-resource apps that matched
            // none of them, and this combined list is what gets upserted.
            logger.LogDebug("Saving distinct Apps in AppMetadataModel table: {@AppMetadata}", appResources);
            await appMetadataProvider.UpsertApplicationUuidAndTargetForAppsAsync(appResources).ConfigureAwait(false);
        }

        /// <summary>
        /// Apps match on UUID, ignoring case. Otherwise versions must be equal, then product codes
        /// decide when both are non-empty, else package IDs decide. Example: UUIDs a and b, version
        /// 1.0 on both, product codes X and x gives a match; with one product code empty and
        /// package IDs P1 and P2, no match.
        /// </summary>
        private static bool AreAppsIdentical(AppMetadataModel wfApp, AppMetadataModel daApp)
        {
            if (string.Equals(wfApp.ApplicationUuId, daApp.ApplicationUuId, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!string.Equals(wfApp.Version, daApp.Version, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(wfApp.ProductCode) && !string.IsNullOrEmpty(daApp.ProductCode))
            {
                return string.Equals(wfApp.ProductCode, daApp.ProductCode, System.StringComparison.OrdinalIgnoreCase);
            }

            return string.Equals(wfApp.PackageId, daApp.PackageId, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
