/*
 * Keeps conflict-resolution state for APPS resources in step with actions and with what devices
 * report. One path turns non-REMOVE app actions into state records and upserts them in one batch.
 * That path skips EVM, purchased and public apps, and apps with no package identifier. The other
 * path loads a device's stored APPS state and compares it with the installed apps in the device's
 * "application" segment. It upserts only the entries whose result is now settled. Each path calls
 * the repository only when it has at least one record to write.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    public class ConflictStateProvider : IConflictStateProvider
    {
        private readonly IConflictStateRepository conflictStateRepository;
        private readonly ILogger<ConflictStateProvider> logger;

        public ConflictStateProvider(IConflictStateRepository conflictStateRepository, ILogger<ConflictStateProvider> logger)
        {
            this.conflictStateRepository = conflictStateRepository;
            this.logger = logger;
        }

        /// <summary>
        /// Only APPS actions whose type is not REMOVE (ignoring case) reach the helper. The helper
        /// sorts each action into either the records to upsert or the skipped EVM and public list.
        /// </summary>
        public async Task UpdateConflictResolutionStatesAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken)
        {
            EnsureThat.Ensure.That(actions, nameof(actions)).IsNotNull();
            var conflictResolutionStateModels = new List<ConflictResolutionStateModel>();
            var evmAndPublicApps = new List<ActionModel>();
            foreach (var action in actions.Where(a => a.ResourceType == Entity.ResourceType.APPS && !string.Equals(a.ActionType, "REMOVE", StringComparison.OrdinalIgnoreCase)))
            {
                this.AddConflictResolutionStateToUpdateIfNeeded(action, conflictResolutionStateModels, evmAndPublicApps);
            }

            if (conflictResolutionStateModels.Count > 0)
            {
                // Any JSON parse error in the helper throws before this point, so a single
                // malformed action stops the whole batch from being written.
                await this.conflictStateRepository.CreateOrUpdateStateAsync(conflictResolutionStateModels, cancellationToken).ConfigureAwait(false);
            }

            if (evmAndPublicApps.Count > 0)
            {
                // Skipped apps get no state record and are only visible in debug logs.
                this.logger.LogDebug("Skipped updating conflict resolution state for EVM and Public apps {@EvmAndPublicApps}", evmAndPublicApps);
            }
        }

        public async Task UpdateConflictResolutionStatesAsync(DeviceStateEntity deviceState, IEnumerable<ResourceType> resourceTypes, CancellationToken cancellationToken)
        {
            EnsureThat.Ensure.That(deviceState, nameof(deviceState)).IsNotNull();
            EnsureThat.Ensure.That(resourceTypes, nameof(resourceTypes)).IsNotNull();
            // These checks throw on an empty device, enrollment-user or tenant GUID before any
            // repository call is made.
            EnsureThat.Ensure.Guid.IsNotEmpty(deviceState.Uuid);
            EnsureThat.Ensure.Guid.IsNotEmpty(deviceState.EnrollmentUserUuid);
            EnsureThat.Ensure.Guid.IsNotEmpty(deviceState.TenantUuid);

            // Only APPS state is reconciled. Any other requested resource type is ignored here.
            if (resourceTypes.Contains(ResourceType.APPS))
            {
                QueryFilterAttributeModel queryFilterAttributeModel = new QueryFilterAttributeModel { DeviceUuid = deviceState.Uuid, UserUuid = deviceState.EnrollmentUserUuid, TenantUuid = deviceState.TenantUuid };
                List<ConflictResolutionStateModel> conflictStates = await this.conflictStateRepository.GetStateAsync(queryFilterAttributeModel, ResourceType.APPS, cancellationToken).ConfigureAwait(false);
                // A missing segment counts as no installed apps. Every stored REMOVE state then
                // resolves to PROCESSED, and INSTALL states stay unchanged.
                var installedApplications = deviceState.GetSegmentAs<ApplicationList>("application")?.InstalledApps ?? new List<DeviceApplication>();
                var conflictStatesToUpdate = this.UpdateConflictResolutionStates(conflictStates, installedApplications);
                if (conflictStatesToUpdate.Any())
                {
                    await this.conflictStateRepository.CreateOrUpdateStateAsync(conflictStatesToUpdate, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Matches each stored state to an installed app by bundle identifier (ignoring case) and
        /// by version through VersionHelper. It sets ActionStatus on the passed-in objects
        /// themselves and returns only the ones it changed.
        /// </summary>
        private IEnumerable<ConflictResolutionStateModel> UpdateConflictResolutionStates(IEnumerable<ConflictResolutionStateModel> conflictStates, IReadOnlyCollection<DeviceApplication> installedApplications)
        {
            var crStatesToUpdate = new List<ConflictResolutionStateModel>();
            foreach (var conflictState in conflictStates)
            {
                var installedApplication = installedApplications.FirstOrDefault(app => string.Equals(app.BundleIdentifier, conflictState.ResourceIdentifier, StringComparison.OrdinalIgnoreCase)
                                && VersionHelper.Equals(app.Version, conflictState.Version, false, ResourceType.APPS));
                var isRemoveAction = string.Equals(conflictState.ActionType, "REMOVE", StringComparison.OrdinalIgnoreCase);
                // An INSTALL counts as settled once a matching app is present. A REMOVE counts as
                // settled once no matching app is present. For example, INSTALL with no match,
                // REMOVE with the app still present, and any other action type are all left out.
                var installNotRemoved = installedApplication != null && string.Equals(conflictState.ActionType, "INSTALL", StringComparison.OrdinalIgnoreCase);
                var isRemoved = installedApplication == null && isRemoveAction;
                if (installNotRemoved || isRemoved)
                {
                    // A REMOVE reaching here has no installed app, so it is always PROCESSED. An
                    // INSTALL is PROCESSED if the matched app reports IsInstalled, and FAILED
                    // otherwise.
                    conflictState.ActionStatus = installedApplication == null || installedApplication.IsInstalled ? ActionStatus.PROCESSED : ActionStatus.FAILED;
                    crStatesToUpdate.Add(conflictState);
                }
            }

            return crStatesToUpdate;
        }

        private void AddConflictResolutionStateToUpdateIfNeeded(ActionModel action, List<ConflictResolutionStateModel> crsModels, List<ActionModel> evmAndPublicApps)
        {
            // Blank metadata becomes an empty dictionary, so the lookups below just miss instead
            // of hitting null.
            var metadata = string.IsNullOrWhiteSpace(action.MetaData) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(action.MetaData);
            var policy = string.IsNullOrWhiteSpace(action.Policy) ? null : JsonConvert.DeserializeObject<ResourcePolicy>(action.Policy);
            // An EVM policy, or a source type of PURCHASED or PUBLIC compared without case, sends
            // the action to the skipped list with no state record.
            if ((policy != null && policy.IsEVM) || (metadata.TryGetValue("application_source_type", out string appSourceType) && (appSourceType.Equals(ApplicationType.PURCHASED.ToString(), StringComparison.OrdinalIgnoreCase) || appSourceType.Equals(ApplicationType.PUBLIC.ToString(), StringComparison.OrdinalIgnoreCase))))
            {
                evmAndPublicApps.Add(action);
                return;
            }

            // The package identifier becomes the ResourceIdentifier that the device-state path
            // later matches against BundleIdentifier. Without it, the action is logged and
            // dropped.
            if (!metadata.TryGetValue("package_identifier", out string bundleIdentifier) || string.IsNullOrWhiteSpace(bundleIdentifier))
            {
                this.logger.LogError("Action type {ActionType} against device {DeviceUuid} for Application {ResourceUuid} does not include bundle identifier in MetaData {MetaData}", action.ActionType, action.DeviceUuid, action.ResourceUuid, action.MetaData);
                return;
            }

            var sources = string.IsNullOrWhiteSpace(action.Sources) ? null : JsonConvert.DeserializeObject<List<Entity.Source>>(action.Sources);
            // Each action maps to a new record. Any status other than PROCESSED is stored as
            // FAILED.
            crsModels.Add(new ConflictResolutionStateModel
            {
                DeviceUuid = action.DeviceUuid,
                UserUuid = action.UserUuid,
                TenantUuid = action.TenantUuid.Value,
                ResourceUuid = action.ResourceUuid,
                ResourceType = action.ResourceType,
                ResourceIdentifier = bundleIdentifier,
                ActionType = action.ActionType,
                ActionStatus = action.Status == ActionStatus.PROCESSED ? ActionStatus.PROCESSED : ActionStatus.FAILED, // CR do not need to handle non terminal states as they should be checked in query for actions
                Version = action.Version,
                Policy = policy,
                Sources = sources,
                LastModifiedTime = action.LastModifiedTime,
            });
        }
    }
}
