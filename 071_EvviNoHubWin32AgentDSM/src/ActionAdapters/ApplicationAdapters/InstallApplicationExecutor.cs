/*
 * Turns a batch of install resource actions into install requests, sends them to two installers
 * chosen by target, and maps the installers' results back onto per-action results. Each action
 * first gets a result carrying its target. Appdeployment actions without a version identifier are
 * marked failed and persisted through the write-ahead helper instead of being requested. The
 * appdeployment requests run under a Polly retry policy while the winrtdm requests run directly,
 * and both are awaited together. Statuses are matched back by resource UUID, and requests whose
 * target matches neither value are built but sent to no installer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.Extensions.Logging;
using Polly;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.DmApplications;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.DeviceManagementResources.ResourceValidation.Entities;
using EvviNo.Hub.Win32Agent.DSM;
using EvviNo.Hub.DeviceManagementResources.Extensions;
using ResourceActionStatus = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceActionStatus;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ApplicationAdapters
{
    public class InstallApplicationExecutor : IResourceActionExecutor
    {
        /// <summary>
        /// Receives the com.lanvaren.appdeployment requests, while dmApplicationInstaller receives
        /// the com.lanvaren.winrtdm ones.
        /// </summary>
        private readonly IApplicationInstaller sfdApplicationInstaller;
        private readonly IDmApplicationInstaller dmApplicationInstaller;
        private readonly ILogger<InstallApplicationExecutor> logger;
        /// <summary>
        /// Used here only to persist failures found before any installer call.
        /// </summary>
        private readonly IDeploymentWriteAheadHelper writeAheadHelper;

        public InstallApplicationExecutor(
            IApplicationInstaller applicationInstaller,
            IDmApplicationInstaller dmApplicationInstaller,
            ILogger<InstallApplicationExecutor> logger,
            IDeploymentWriteAheadHelper writeAheadHelper
        )
        {
            this.sfdApplicationInstaller = applicationInstaller;
            this.dmApplicationInstaller = dmApplicationInstaller;
            this.logger = logger;
            this.writeAheadHelper = writeAheadHelper;
        }

        /// <summary>
        /// Returns one result per input action, in input order, created before any install call so
        /// skipped actions still have an entry.
        /// </summary>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            // An empty batch logs an error and returns a new empty list without calling either
            // installer.
            if (resourceActions.Count == 0)
            {
                logger.LogError("There are no applications to be installed. Resource Actions - {@ResourceActions}", resourceActions);
                return new List<ResourceActionResult>();
            }

            var appInstallRequests = new List<ApplicationProcessingRequest>();
            // Target falls back to an empty string when Properties is null or lacks a "target"
            // key, and an empty target matches neither installer filter below.
            var result = resourceActions.Select(x =>
            {
                return new ResourceActionResult
                {
                    ResourceAction = x,
                    Target = x.Properties != null && x.Properties.TryGetValue("target", out var target) ? target : string.Empty
                };
            }).ToList();

            foreach (var actionResult in result)
            {
                var version = string.Empty;
                var appConfigUuid = string.Empty;

                // The null-conditional skips TryGetValue when Properties is null, leaving the
                // empty strings, while a missing key sets the out value to null, so both values
                // may be null or empty.
                actionResult.ResourceAction.Properties?.TryGetValue("version_identifier", out version);
                actionResult.ResourceAction.Properties?.TryGetValue("application_configuration_uuid", out appConfigUuid);

                // Only appdeployment actions need the version identifier, which becomes the
                // request's ProductCode, so a winrtdm action without one still gets a request.
                if (string.IsNullOrWhiteSpace(version)
                    && actionResult.Target == "com.lanvaren.appdeployment")
                {
                    logger.LogError("Failed to obtain product code for the app {ApplicationUuid}. Resources - {@resource}", actionResult.ResourceAction.ResourceUuid, actionResult);
                    actionResult.IsSuccessful = false;
                    actionResult.ActionStatus = ResourceActionStatus.FAILED;
                    // The failure is written through the write-ahead helper and the action never
                    // reaches an installer, but its FAILED result stays in the returned list.
                    await PersistDeploymentStatusAsync(actionResult).ConfigureAwait(false);
                    continue;
                }

                // Client requires all values to be string and not serialized.
                var metaData = new Dictionary<string, string>();
                // Missing keys yield empty strings, so the metadata never gets a null from an
                // absent display name or package identifier.
                var appDisplayName = actionResult.ResourceAction.Properties != null && actionResult.ResourceAction.Properties.TryGetValue("display_name", out var displayName)
                    ? displayName
                    : string.Empty;
                var packageIdentifier = actionResult.ResourceAction.Properties != null && actionResult.ResourceAction.Properties.TryGetValue("package_identifier", out var packageId)
                    ? packageId
                    : string.Empty;

                metaData.Add("package_identifier", packageIdentifier);
                metaData.Add("display_name", appDisplayName);
                // The configuration UUID is added only when present, unlike the two keys above,
                // which are always added.
                if (!string.IsNullOrWhiteSpace(appConfigUuid))
                {
                    metaData.Add("application_configuration_uuid", appConfigUuid);
                }

                // ResourceUuid becomes the request Uuid used to match results back below, IsEvm
                // and IsRequiredApp are false when Policy is null, and missing property keys
                // become empty strings.
                appInstallRequests.Add(new ApplicationProcessingRequest
                {
                    Uuid = actionResult.ResourceAction.ResourceUuid,
                    ProductCode = version,
                    Target = actionResult.Target,
                    Version = actionResult.ResourceAction.Properties != null && actionResult.ResourceAction.Properties.TryGetValue("version", out var appVersion)
                        ? appVersion
                        : string.Empty,
                    Name = appDisplayName,
                    IsEvm = actionResult.ResourceAction.Policy != null && actionResult.ResourceAction.Policy.IsEVM,
                    MetaData = metaData,
                    IsRequiredApp = actionResult.ResourceAction.Policy != null ? actionResult.ResourceAction.Policy.IsRequired : false,
                    DeploymentVersionUuid = actionResult.ResourceAction.Properties != null && actionResult.ResourceAction.Properties.TryGetValue("app_deployment_version_uuid", out var appDeploymentVersionUuid)
                        ? appDeploymentVersionUuid
                        : string.Empty,
                    RollbackAppBuildVersion = actionResult.ResourceAction.Properties != null && actionResult.ResourceAction.Properties.TryGetValue("rollback_app_build_version", out var appBuildVersion)
                        ? appBuildVersion
                        : string.Empty,
                    RollbackAppContext = actionResult.ResourceAction.Properties != null && actionResult.ResourceAction.Properties.TryGetValue("rollback_app_context", out var appContext)
                        ? appContext
                        : string.Empty,
                    // if Actions isn't Null, Filling the value with only IsOneTimeOverride because that's only value we need in Sfd Install
                    IsGeneratedByOnetimeOverride = actionResult.ResourceAction.IsGeneratedByOnetimeOverride.GetValueOrDefault()
                });
            }

            // Reached only when every action failed the version check, so each returned result
            // already carries FAILED.
            if (appInstallRequests.Count == 0)
            {
                logger.LogError("There are no applications to be installed. Resource Actions - {ActionCount}, AppInstallRequests created - {AppInstallRequests}", resourceActions.Count, appInstallRequests.Count);
                return result;
            }

            var appInstallResult = new List<ApplicationResult>();

            // Only the appdeployment call is wrapped in the retry policy, with OnRetryAsync called
            // on each retry.
            var sfdInstallTask = ApplicationInstallRetryPolicy
                .GetSfdInstallRetryPolicy(OnRetryAsync)
                .ExecuteAsync(async () =>
                {
                    return await sfdApplicationInstaller.InstallApplicationAsync(appInstallRequests.Where(x => x.Target == "com.lanvaren.appdeployment"), AssignmentType.Default, userUuid).ConfigureAwait(false);
                });

            // Runs alongside the retried appdeployment call and is not retried.
            var dmInstallTask = dmApplicationInstaller.InstallApplicationAsync(appInstallRequests.Where(x => x.Target == "com.lanvaren.winrtdm"), AssignmentType.Default, userUuid);

            // Task.WhenAll returns results in argument order, so index 0 holds the appdeployment
            // results and index 1 the winrtdm ones. If either call throws, the exception
            // propagates and no statuses are updated.
            var tasks = await Task.WhenAll(sfdInstallTask, dmInstallTask).ConfigureAwait(false);

            appInstallResult.AddRange(tasks[0]);
            appInstallResult.AddRange(tasks[1]);

            // Update status
            appInstallResult.ToList().ForEach(x =>
            {
                // Takes the first action with the result's UUID, so duplicate resource UUIDs in a
                // batch update only the earliest action.
                var resourceActionResult = result.FirstOrDefault(a => a.ResourceAction.ResourceUuid == x.Uuid);

                if (resourceActionResult == null)
                {
                    logger.LogInformation("Result from installing application {PackageIdentifier} is {Status}. Updating results failed in the return because the UUID in the application install result was not found.", x.Uuid, x.Status);
                    return;
                }

                // Both queued and already installed count as success.
                if (x.Status == ValidationStatusCode.ApplicationQueueForInstall || x.Status == ValidationStatusCode.ApplicationInstalled)
                {
                    resourceActionResult.IsSuccessful = true;
                    resourceActionResult.ActionStatus = ResourceActionStatus.SUCCESS;
                }
                else if (x.Status == ValidationStatusCode.ApplicationQueueForInstallFailed)
                {
                    // A queue failure copies the installer's description as it is, even when
                    // empty.
                    resourceActionResult.ActionStatus = ResourceActionStatus.FAILED;
                    resourceActionResult.IsSuccessful = false;
                    resourceActionResult.ErrorMessage = x.Description;
                }
                else
                {
                    resourceActionResult.IsSuccessful = false;
                    resourceActionResult.ActionStatus = ResourceActionStatus.FAILED;
                    // For example, a blank description with status ApplicationUninstalled gives
                    // the message "ApplicationUninstalled".
                    resourceActionResult.ErrorMessage = string.IsNullOrWhiteSpace(x.Description) ? x.Status.ToString() : x.Description;
                }

                logger.LogInformation("Result from installing application {PackageIdentifier} is {Status}", x.Uuid, x.Status);
                return;
            });

            return result;
        }

        /// <summary>
        /// Only logs the attempt number and delay and returns a completed task, so retry limits and
        /// timing come from the policy alone.
        /// </summary>
        private Task OnRetryAsync(DelegateResult<IEnumerable<ApplicationResult>> applicationResult, TimeSpan timespan, int retryCount, Context context)
        {
            logger.LogWarning("Retrying to check if SFD is installed, retry attempt: {retryCount}, waiting for {timeSpan} seconds.", retryCount, timespan);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uses the display name, or an empty string when Properties or the key is missing, and
        /// always persists the status derived from ApplicationQueueForInstallFailed.
        /// </summary>
        private Task PersistDeploymentStatusAsync(ResourceActionResult actionResult)
        {
            string appName = null;
            actionResult.ResourceAction.Properties?.TryGetValue("display_name", out appName);

            return writeAheadHelper.PersistAppsStatusAsync(actionResult.ResourceAction.ResourceUuid, appName ?? string.Empty, ResourceActionType.INSTALL, ValidationStatusCode.ApplicationQueueForInstallFailed.ToResourceActionStatusForInstall());
        }
    }
}
