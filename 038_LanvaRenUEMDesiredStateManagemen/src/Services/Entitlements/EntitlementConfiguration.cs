/*
 * Decides, per device request, which entitlement resource types are served by the new path. It
 * builds the entitlement service URL from options, works out per resource type whether migration
 * is complete, and checks feature flags to see whether the read path is enabled. Migration status
 * comes from a provider, or from a fixed successful status when configuration disables those
 * calls. That status is then spread onto resource types by a mapper keyed by the device type
 * string. For read-path status, platform default types are enabled outright, and each distinct
 * feature flag of the remaining types is queried once.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Configuration;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.DesiredStateManagement.Services.FeatureFlag;
using LanvaRen.UEM.DesiredStateManagement.Services.Settings;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FeatureFlagConstants = LanvaRen.UEM.DesiredStateManagement.Utilities.FeatureFlag;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class EntitlementConfiguration : IEntitlementConfiguration
    {
        private readonly IFeatureFlagProvider featureFlagProvider;
        private readonly IMigrationStatusProvider migrationStatusProvider;
        /// <summary>
        /// URL options are looked up from this container on each GetEntitlementServiceUrl call
        /// rather than captured at construction.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<EntitlementConfiguration> logger;
        private readonly IConfigurationHelper configurationHelper;

        public EntitlementConfiguration(
            IFeatureFlagProvider featureFlagProvider,
            IMigrationStatusProvider migrationStatusProvider,
            IServiceProvider serviceProvider,
            ILogger<EntitlementConfiguration> logger,
            IConfigurationHelper configurationHelper)
        {
            this.featureFlagProvider = featureFlagProvider;
            this.migrationStatusProvider = migrationStatusProvider;
            this.serviceProvider = serviceProvider;
            this.logger = logger;
            this.configurationHelper = configurationHelper;
        }

        /// <summary>
        /// Gets the entitlement service url.
        /// </summary>
        /// <returns>Url of the Entitlement service.</returns>
        public string GetEntitlementServiceUrl()
        {
            // If the UrlConfiguration options are not registered or have no value, the null base
            // concatenates as empty and the result is just "/entitlement-service". A base ending
            // in "/" is used as given and produces a doubled slash.
            string url = serviceProvider.GetService<IOptions<UrlConfiguration>>()?.Value?.EntitlementServiceBaseUrl + "/entitlement-service";
            return url;
        }

        /// <summary>
        /// Gets the migration status.
        /// Based on the DeviceType, fetches the status of migration for each resource type
        /// </summary>
        /// <param name="request">Device Entitlements Request</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Dictionary containing migration result for each resource type.</returns>
        public async Task<Dictionary<ResourceType, bool>> GetMigrationStatusAsync(DeviceEntitlementsRequest request, CancellationToken cancellationToken)
        {            
            // The helper decides from the device type alone. When no check is needed, its
            // dictionary is the final answer. Otherwise it is the starting dictionary the mappers
            // add to, so it must not already hold the keys they add, because Dictionary.Add throws
            // on duplicates.
            var (isMigrationStatusCheckRequired, resourceMigrationResult) = DeviceTypeHelper.IsMigrationCheckRequired(request.DeviceType);

            if (!isMigrationStatusCheckRequired)
            {
                return resourceMigrationResult;
            }

            // Assigned on both branches below, so every path reaches the mapper with a result.
            Result<MigrationStatus> migrationResult;

            // With migration status calls disabled, the provider is skipped and a fixed successful
            // status from MigrationStatusConstants is used.
            if (configurationHelper.IsMigrationStatusCallsDisabled())
            {
                migrationResult = Result<MigrationStatus>.Ok(MigrationStatusConstants.AllMigrationCompleted);
            }
            else
            {
                migrationResult = await migrationStatusProvider.GetMigrationStatusAsync(request.OrganizationGroupUuid).ConfigureAwait(false);
            }

            // The @ prefix makes the structured logger serialize the whole result object rather
            // than its ToString.
            logger.LogDebug("Migration status values for organization group {ogUuid} are {@migrationStatusData}", request.OrganizationGroupUuid, migrationResult);

            // A device type that the helper sends here but the switch does not list throws
            // ArgumentException.
            return UpdateResourceMigrationResultBasedOnDeviceType(request, migrationResult, resourceMigrationResult);
        }

        /// <summary>
        /// Is read path enabled for provided list of resource types.
        /// </summary>
        /// <param name="resourceTypes">List of resource types provided by the request.</param>
        /// <param name="ogUuids">Organization group ID</param>
        /// <param name="deviceType">Device type</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>True if read path enabled, false otherwise.</returns>
        public async Task<IDictionary<ResourceType, bool>> IsReadPathEnabledAsync(IList<ResourceType> resourceTypes, OrganizationGroupIdentifiers ogUuids, string deviceType, CancellationToken cancellationToken)
        {
            // Default types are set true, and the others are filled only after a successful flag
            // query. When the query fails, or no type has a known flag, non-default types are
            // absent from the map rather than false, so a caller's lookup has to handle missing
            // keys.
            var resourceTypeToStatusMap = new Dictionary<ResourceType, bool>();
            var defaultResourceTypes = new HashSet<ResourceType>();
            var resourceToFeatureFlagMap = new Dictionary<ResourceType, FeatureFlagConstants>();
            foreach (var resourceType in resourceTypes)
            {
                // Default types skip the flag lookup and are recorded so the later pass does not
                // overwrite them.
                if (DefaultResourceTypes.IsDefaultResourceType(deviceType, resourceType))
                {
                    resourceTypeToStatusMap[resourceType] = true;
                    defaultResourceTypes.Add(resourceType);
                    continue;
                }
                var featureFlag = FeatureFlagResolver.GetEntitlementFeatureFlagName(resourceType, deviceType);
                // Types with no known flag are left out of this map; after a successful query they
                // come out false.
                if (FeatureFlagConstants.Unknown != featureFlag)
                {
                    // Add throws ArgumentException if the same non-default type appears twice in
                    // resourceTypes, whereas the default path above uses the indexer and tolerates
                    // repeats.
                    resourceToFeatureFlagMap.Add(resourceType, featureFlag);
                }
            }

            if (resourceToFeatureFlagMap.Count > 0)
            {
                // Several types may share one flag, so each distinct flag is sent in the query
                // only once.
                var distinctFeatureFlags = resourceToFeatureFlagMap.Values.Distinct().ToList();
                var flagStatus = await featureFlagProvider.QueryFeatureFlagsStatusAsync(ogUuids, distinctFeatureFlags, cancellationToken).ConfigureAwait(false);
                if (flagStatus.IsSuccess)
                {
                    // Except is a set operation, so repeated types are visited once. Each type
                    // gets true only when it has a flag, the response contains that flag, and the
                    // flag is enabled. Example: with APPS a default type, PROFILES on an enabled
                    // flag and BOOKS with no flag, the map ends as APPS true, PROFILES true, BOOKS
                    // false.
                    var restResourceTypes = resourceTypes.Except(defaultResourceTypes);
                    foreach (var resourceType in restResourceTypes)
                    {
                        resourceTypeToStatusMap[resourceType] = resourceToFeatureFlagMap.ContainsKey(resourceType) && flagStatus.Value.ContainsKey(resourceToFeatureFlagMap[resourceType]) && flagStatus.Value[resourceToFeatureFlagMap[resourceType]].IsEnabled;
                    }
                }
            }

            // Logs the inputs beside the map, so a missing or false entry can be traced back to
            // its device type and flags.
            logger.LogDebug("Loaded entitlement resource type to status map: {@EntitlementResourceTypeToStatusMap}. Default resource types: {@DefaultResourceTypes}. Input arguments: {@ResourceTypes}, {@OrganizationGroupIdentifiers}, and {@DeviceType}.",
                resourceTypeToStatusMap, defaultResourceTypes, resourceTypes, ogUuids, deviceType);
            return resourceTypeToStatusMap;
        }

        /// <summary>
        /// This section updates the migration result based on the device type flavor.
        /// If any new resource type is added.
        /// Add entry of resource type and its migration status to the resource migration result variable.
        /// Update device type type to new entry in Dictionary ==> migrationStatusMapper and create a new method accordingly (refer method AddMigrationStatusForAndroid
        /// for android).
        /// </summary>
        private static void AddMigrationStatusForAndroid(Result<MigrationStatus> migrationResult, Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            // The IsSuccess check short-circuits, so Value is read only for a successful result
            // and a failed lookup reports false for each type. WORKFLOWS is set true whatever the
            // result.
            resourceMigrationResult.Add(ResourceType.APPS, migrationResult.IsSuccess && migrationResult.Value.IsAndroidAppsMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROFILES, migrationResult.IsSuccess && migrationResult.Value.IsAndroidProfilesMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROVISIONING_PRODUCT, migrationResult.IsSuccess && migrationResult.Value.IsProvisioningProductMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.WORKFLOWS, true);
            resourceMigrationResult.Add(ResourceType.COMPLIANCE_POLICY, migrationResult.IsSuccess && migrationResult.Value.IsCompliancePoliciesMigrationCompleted);
        }

        /// <summary>
        /// Follows the Android pattern; BOOKS is added here and by no other mapper, and WORKFLOWS
        /// is again true whatever the lookup returned.
        /// </summary>
        private static void AddMigrationStatusForApple(Result<MigrationStatus> migrationResult, Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            resourceMigrationResult.Add(ResourceType.APPS, migrationResult.IsSuccess && migrationResult.Value.IsAppleAppsMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.BOOKS, migrationResult.IsSuccess && migrationResult.Value.IsAppleBooksMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROFILES, migrationResult.IsSuccess && migrationResult.Value.IsAppleProfilesMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.WORKFLOWS, true);
            resourceMigrationResult.Add(ResourceType.COMPLIANCE_POLICY, migrationResult.IsSuccess && migrationResult.Value.IsCompliancePoliciesMigrationCompleted);
        }

        /// <summary>
        /// Unlike Android and Apple, macOS takes WORKFLOWS from the workflow migration flag, so a
        /// failed lookup reports it false too.
        /// </summary>
        private static void AddMigrationStatusForAppleOSX(Result<MigrationStatus> migrationResult, Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            resourceMigrationResult.Add(ResourceType.WORKFLOWS, migrationResult.IsSuccess && migrationResult.Value.IsWorkflowMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROFILES, migrationResult.IsSuccess && migrationResult.Value.IsMacOsProfilesMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROVISIONING_PRODUCT, migrationResult.IsSuccess && migrationResult.Value.IsProvisioningProductMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.APPS, migrationResult.IsSuccess && migrationResult.Value.IsMacOsAppsMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.TIME_WINDOW, migrationResult.IsSuccess && migrationResult.Value.IsTimeWindowMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.COMPLIANCE_POLICY, migrationResult.IsSuccess && migrationResult.Value.IsCompliancePoliciesMigrationCompleted);
        }

        /// <summary>
        /// Shared by all five printer device types in the mapper, so each of them reports the same
        /// single PROFILES status.
        /// </summary>
        private static void AddMigrationStatusForPrinter(Result<MigrationStatus> migrationResult, Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            resourceMigrationResult.Add(ResourceType.PROFILES, migrationResult.IsSuccess && migrationResult.Value.IsPrinterProfilesMigrationCompleted);
        }

        /// <summary>
        /// Windows Mobile reports only profiles and provisioning products; other types stay absent
        /// from the result.
        /// </summary>
        private static void AddMigrationStatusWindowsMobile(Result<MigrationStatus> migrationResult, Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            resourceMigrationResult.Add(ResourceType.PROFILES, migrationResult.IsSuccess && migrationResult.Value.IsWinMoProfilesMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROVISIONING_PRODUCT,
                migrationResult.IsSuccess && migrationResult.Value.IsProvisioningProductMigrationCompleted);
        }

        private static void AddMigrationStatusForLinux(Result<MigrationStatus> migrationResult, Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            resourceMigrationResult.Add(ResourceType.PROFILES, migrationResult.IsSuccess && migrationResult.Value.IsLinuxProfilesMigrationCompleted);
        }

        /// <summary>
        /// WinRT covers the widest set, nine types, each read from the status, with domain join
        /// configuration taken from the offline domain join flag.
        /// </summary>
        private static void AddMigrationStatusForWinRT(Result<MigrationStatus> migrationResult, Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            resourceMigrationResult.Add(ResourceType.WORKFLOWS, migrationResult.IsSuccess && migrationResult.Value.IsWorkflowMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROFILES, migrationResult.IsSuccess && migrationResult.Value.IsProfilesMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.PROVISIONING_PRODUCT, migrationResult.IsSuccess && migrationResult.Value.IsProvisioningProductMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.APPS, migrationResult.IsSuccess && migrationResult.Value.IsAppsMigrationCompleted);        
            resourceMigrationResult.Add(ResourceType.UPDATE_POLICY, migrationResult.IsSuccess && migrationResult.Value.IsUpdatePolicyMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.TIME_WINDOW, migrationResult.IsSuccess && migrationResult.Value.IsTimeWindowMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.DOMAIN_JOIN_CONFIG, migrationResult.IsSuccess && migrationResult.Value.IsOfflineDomainJoinMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.COMPLIANCE_POLICY, migrationResult.IsSuccess && migrationResult.Value.IsCompliancePoliciesMigrationCompleted);
            resourceMigrationResult.Add(ResourceType.BASELINE, migrationResult.IsSuccess && migrationResult.Value.IsBaselineMigrationCompleted);
        }

        /// <summary>
        /// The switch mirrors the mapper's keys and compares them case-sensitively. A new device
        /// type needs both a case here and a mapper entry: a case without an entry throws
        /// KeyNotFoundException from the indexer, and an entry without a case is rejected as
        /// unsupported. The dictionary passed in is mutated and returned.
        /// </summary>
        private Dictionary<ResourceType, bool> UpdateResourceMigrationResultBasedOnDeviceType(
            DeviceEntitlementsRequest request,
            Result<MigrationStatus> migrationResult,
            Dictionary<ResourceType, bool> resourceMigrationResult)
        {
            switch (request.DeviceType)
            {
                case "ANDROID":
                case "APPLE":
                case "EPSON":
                case "LINUX":
                case "APPLE_OS_X":
                case "WINDOWS_MOBILE":
                case "AVERY_DENNISON_PRINTER":
                case "ZEBRA_PRINTER":
                case "TOSHIBA_PRINTER":
                case "DATA_MAX_O_NEIL_PRINTER":
                case "WIN_RT":
                    migrationStatusMapper[request.DeviceType].Invoke(migrationResult, resourceMigrationResult);
                    break;

                default:
                    throw new ArgumentException("Device Type '" + request.DeviceType + "' is not supported for updating resource migration result.");
            }

            return resourceMigrationResult;
        }

        /// <summary>
        /// Static and shared by all instances, filled once by the field initializer and exposed
        /// read-only; the five printer keys all point at the same method.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, Action<Result<MigrationStatus>, Dictionary<ResourceType, bool>>> migrationStatusMapper = new Dictionary<string, Action<Result<MigrationStatus>, Dictionary<ResourceType, bool>>>()
        {
            {"ANDROID", AddMigrationStatusForAndroid },
            {"APPLE", AddMigrationStatusForApple },
            {"APPLE_OS_X", AddMigrationStatusForAppleOSX },
            {"AVERY_DENNISON_PRINTER", AddMigrationStatusForPrinter },
            {"DATA_MAX_O_NEIL_PRINTER", AddMigrationStatusForPrinter },
            {"EPSON", AddMigrationStatusForPrinter },
            {"TOSHIBA_PRINTER", AddMigrationStatusForPrinter },
            {"ZEBRA_PRINTER", AddMigrationStatusForPrinter },
            {"WINDOWS_MOBILE", AddMigrationStatusWindowsMobile },
            {"WIN_RT", AddMigrationStatusForWinRT },
            {"LINUX", AddMigrationStatusForLinux }
        };
    }
}
