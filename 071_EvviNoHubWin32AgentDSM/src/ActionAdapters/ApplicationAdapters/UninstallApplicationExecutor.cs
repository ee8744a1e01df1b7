/*
 * Resolves each uninstall resource action to stored app metadata, splits the resulting requests by
 * target between two uninstallers, and turns their results into per-action results. Actions
 * lacking a package identifier are failed at once and persisted through the write-ahead helper,
 * while actions with no metadata or no metadata target are dropped without any result. After both
 * uninstall calls finish, dependency records are deleted for the appdeployment product codes.
 * Installer results are then mapped back to actions by resource UUID or by the product code
 * remembered per action UUID. The returned list holds early failures first, then appdeployment
 * results, then winrtdm results, so its count follows the installer results rather than the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.DmApplications;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.Extensions;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.DeviceManagementResources.ResourceValidation.Entities;
using ResourceActionStatus = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceActionStatus;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ApplicationAdapters
{
    public class UninstallApplicationExecutor : IResourceActionExecutor
    {
        private const string InternalApplication = "INTERNAL";
        private readonly IDmApplicationUninstaller dmApplicationUninstaller;
        private readonly IAppMetadataProvider appMetadataProvider;
        /// <summary>
        /// Receives the com.lanvaren.appdeployment requests, while dmApplicationUninstaller
        /// receives the com.lanvaren.winrtdm ones.
        /// </summary>
        private readonly IApplicationUninstaller sfdApplicationUninstaller;
        private readonly ILogger logger;
        private readonly IAppDependencyProvider appDependencyProvider;
        private readonly IDeploymentWriteAheadHelper writeAheadHelper;

        public UninstallApplicationExecutor(
            IAppMetadataProvider appMetadataProvider,
            IApplicationUninstaller applicationUninstaller,
            IDmApplicationUninstaller dmApplicationUninstaller,
            ILogger<UninstallApplicationExecutor> logger,
            IAppDependencyProvider appDependencyProvider,
            IDeploymentWriteAheadHelper writeAheadHelper
        )
        {
            this.appMetadataProvider = appMetadataProvider;
            this.sfdApplicationUninstaller = applicationUninstaller;
            this.dmApplicationUninstaller = dmApplicationUninstaller;
            this.logger = logger;
            this.appDependencyProvider = appDependencyProvider;
            this.writeAheadHelper = writeAheadHelper;
        }

        /// <summary>
        /// An empty input is not special-cased, so both uninstallers are still called with empty
        /// sequences.
        /// </summary>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            var result = new List<ResourceActionResult>();

            var applicationProcessingRequests = new List<ApplicationProcessingRequest>();

            // Maps ActionUuid to the metadata product code for the fallback match in
            // CheckIfMatchingResourceAction, and Add throws ArgumentException if two kept actions
            // share an ActionUuid.
            var actionProductCodeMap = new Dictionary<Guid, string>();

            foreach (var resourceAction in resourceActions)
            {
                // Properties is dereferenced with no null check, so every action must carry it,
                // and missing keys leave the out variables null.
                resourceAction.Properties.TryGetValue("display_name", out var appName);
                resourceAction.Properties.TryGetValue("package_identifier", out var packageId);
                resourceAction.Properties.TryGetValue("version", out var version);
                resourceAction.Properties.TryGetValue("ByPassARPCheck", out var bypassARPCheck);
                resourceAction.Properties.TryGetValue("IsGeneratedByOnetimeOverride", out var isGeneratedByOnetimeOverride);
                // The version_identifier value in displayName is used only as the first argument
                // of the metadata lookup.
                resourceAction.Properties.TryGetValue("version_identifier", out var displayName);

                if (string.IsNullOrWhiteSpace(packageId))
                {
                    logger.LogError("Failed to uninstall application because the package identifier was not provided. Resource Action : {@ResourceAction}", resourceAction);
                    var uninstallResult = new ResourceActionResult() { IsSuccessful = false, ActionStatus = ResourceActionStatus.FAILED, ResourceAction = resourceAction };
                    result.Add(uninstallResult);
                    // The failure is persisted and recorded, and the action gets no request.
                    await PersistDeploymentStatusAsync(uninstallResult).ConfigureAwait(false);
                    continue;
                }

                var appMetaDataModel = await appMetadataProvider.GetAppMetaDataAsync(displayName, packageId, version).ConfigureAwait(false);

                // Skipped actions get no request and no early result, and are logged only at debug
                // level.
                if (appMetaDataModel == null)
                {
                    logger.LogDebug("AppMetadata not found for {@PackageId} and {@Version}. Skipping the resource uninstallation.", packageId, version);
                    continue;
                }

                if (string.IsNullOrWhiteSpace(appMetaDataModel.Target))
                {
                    logger.LogDebug("Target is missing for {@PackageId} and {@Version}. Skipping the resource uninstallation.", packageId, version);
                    continue;
                }

                // Recorded only for actions that reach a request, and the product code may be
                // null.
                actionProductCodeMap.Add(resourceAction.ActionUuid, appMetaDataModel.ProductCode);

                var metaData = new Dictionary<string, string>();
                // Only display_name goes into the metadata, as an empty string when absent, while
                // Name below keeps the raw value, which may be null.
                metaData["display_name"] = appName ?? string.Empty;

                // Version, target and product code come from stored metadata rather than the
                // action. Each flag is true only when its property parses as boolean true,
                // case-insensitively, so a missing or malformed value gives false.
                applicationProcessingRequests.Add(new ApplicationProcessingRequest()
                {
                    Uuid = resourceAction.ResourceUuid,
                    PackageIdentifier = packageId,
                    Version = appMetaDataModel.Version ?? string.Empty,
                    Target = appMetaDataModel.Target,
                    Name = appName,
                    ProductCode = appMetaDataModel.ProductCode,
                    ApplicationSourceType = appMetaDataModel.ApplicationSourceType ?? string.Empty,
                    ActionSource = resourceAction.Sources,
                    ByPassARPCheck = bool.TryParse(bypassARPCheck, out bool byPassARP) && byPassARP,
                    // if Actions isn't Null, Filling the value with only IsOneTimeOverride because that's only value we need in Sfd Uninstall
                    IsGeneratedByOnetimeOverride = bool.TryParse(isGeneratedByOnetimeOverride, out bool isGeneratedByOnetimeOverride1) && isGeneratedByOnetimeOverride1,
                    MetaData = metaData
                });
            }

            // The two calls run one after the other, appdeployment first, and requests whose
            // target matches neither value go to neither.
            var sfdUninstallResult = await sfdApplicationUninstaller.UnInstallApplicationAsync(applicationProcessingRequests.Where(r => r.Target == "com.lanvaren.appdeployment"), userUuid).ConfigureAwait(false);

            var dmUnInstallRequestResult = await dmApplicationUninstaller.UnInstallApplicationAsync(applicationProcessingRequests.Where(r => r.Target == "com.lanvaren.winrtdm"), userUuid).ConfigureAwait(false);

            // Product codes are collected whether or not their uninstall succeeded.
            var productCodes = applicationProcessingRequests.Where(r => r.Target == "com.lanvaren.appdeployment").Select(x => x.ProductCode).ToList();

            // Skips the dependency deletion when there are no appdeployment requests.
            if (productCodes.Any())
            {
                await appDependencyProvider.DeleteAppDependenciesAsync(productCodes).ConfigureAwait(false);
            }

            // Success means uninstalled or queued for uninstall, the same codes that
            // GetActionStatus maps to SUCCESS. ResourceAction is null when no input action matches
            // the result.
            result.AddRange(sfdUninstallResult.Select(s => new ResourceActionResult()
            {
                IsSuccessful = s.Status == ValidationStatusCode.ApplicationUninstalled || s.Status == ValidationStatusCode.ApplicationQueueForUnInstallSuccessful,
                ActionStatus = GetActionStatus(s.Status),
                ResourceAction = resourceActions.FirstOrDefault(ra => CheckIfMatchingResourceAction(ra, s, actionProductCodeMap))
            }));

            // The winrtdm results are mapped the same way and appended after the appdeployment
            // ones.
            result.AddRange(dmUnInstallRequestResult.Select(s => new ResourceActionResult()
            {
                IsSuccessful = s.Status == ValidationStatusCode.ApplicationUninstalled || s.Status == ValidationStatusCode.ApplicationQueueForUnInstallSuccessful,
                ActionStatus = GetActionStatus(s.Status),
                ResourceAction = resourceActions.FirstOrDefault(ra => CheckIfMatchingResourceAction(ra, s, actionProductCodeMap))
            }));

            return result;
        }

        /// <summary>
        /// For an uninstall, ApplicationInstalled maps to FAILED like the two failure codes, and
        /// any unlisted code gives UNKNOWN.
        /// </summary>
        private static ResourceActionStatus GetActionStatus(ValidationStatusCode statusCode)
        {
            switch (statusCode)
            {
                case ValidationStatusCode.ApplicationUninstalled:
                case ValidationStatusCode.ApplicationQueueForUnInstallSuccessful:
                    return ResourceActionStatus.SUCCESS;

                case ValidationStatusCode.ApplicationQueueForUnInstallFailed:
                case ValidationStatusCode.ApplicationMetadataFailed:
                    return ResourceActionStatus.FAILED;

                case ValidationStatusCode.ApplicationInstalled:
                    return ResourceActionStatus.FAILED;

                default:
                    return ResourceActionStatus.UNKNOWN;
            }
        }

        /// <summary>
        /// Matches on equal non-empty resource UUIDs, or on the product code stored for the
        /// action's ActionUuid compared to the result's ignoring case. For example, stored "{ABC}"
        /// matches result "{abc}", and two null product codes also match because
        /// string.Equals(null, null) is true.
        /// </summary>
        private static bool CheckIfMatchingResourceAction(ResourceAction resourceAction, ApplicationResult applicationResult, Dictionary<Guid, string> actionProductCodeMap)
        {
            return (resourceAction.ResourceUuid != Guid.Empty && resourceAction.ResourceUuid == applicationResult.Uuid)
                || (actionProductCodeMap.TryGetValue(resourceAction.ActionUuid, out var productCode)
                    && string.Equals(productCode, applicationResult.ProductCode, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Uses the display name, or an empty string when absent, and always persists the status
        /// derived from ApplicationQueueForUnInstallFailed.
        /// </summary>
        private Task PersistDeploymentStatusAsync(ResourceActionResult actionResult)
        {
            string appName = null;
            actionResult.ResourceAction?.Properties?.TryGetValue("display_name", out appName);

            return writeAheadHelper.PersistAppsStatusAsync(actionResult.ResourceAction.ResourceUuid, appName ?? string.Empty, ResourceActionType.REMOVE, ValidationStatusCode.ApplicationQueueForUnInstallFailed.ToResourceActionStatusForUninstall());
        }
    }
}
