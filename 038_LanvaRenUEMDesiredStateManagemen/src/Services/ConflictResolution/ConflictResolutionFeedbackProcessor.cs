/*
 * Keeps conflict-resolution state, override statuses and scheduled tasks in step with feedback
 * from devices. ProcessActionAckForConflictResolutionAsync takes a batch of action
 * acknowledgements. It schedules a delayed task for each successful non-EVM app install, marks the
 * matching overrides failed or processed, and then sorts app results against the stored execution
 * hierarchy into state entries to delete or to write. ProcessResourceScheduleFeedbackAsync takes
 * one schedule execution result. It deletes or fails the stored state, marks overrides completed
 * or failed, passes them on to the DSM feedback processor and removes the schedule. Override
 * models are changed in memory before their status is persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Scheduler;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using Microsoft.Extensions.Logging;
using ActionType = LanvaRen.UEM.DesiredStateManagement.Utilities.Constants.ActionType;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    internal class ConflictResolutionFeedbackProcessor : IConflictResolutionFeedbackProcessor
    {
        private readonly IConflictStateRepository conflictStateRepository;
        private readonly ITaskScheduler scheduler;
        private readonly IOverrideService overrideService;
        /// <summary>
        /// Used only after a schedule result changes override statuses; it gets the resource
        /// together with those overrides.
        /// </summary>
        private readonly Messaging.IDsmFeedbackProcessor dsmFeedbackProcessor;
        private readonly ILogger<ConflictResolutionFeedbackProcessor> logger;

        public ConflictResolutionFeedbackProcessor(
            IConflictStateRepository conflictStateRepository,
            ITaskScheduler scheduler,
            IOverrideService overrideService,
            ILogger<ConflictResolutionFeedbackProcessor> logger,
            Messaging.IDsmFeedbackProcessor dsmFeedbackProcessor
            )
        {
            this.conflictStateRepository = conflictStateRepository;

            this.scheduler = scheduler;
            this.overrideService = overrideService;
            this.logger = logger;
            this.dsmFeedbackProcessor = dsmFeedbackProcessor;
        }

        /// <summary>
        /// The steps run in a fixed order: scheduling, override status updates, hierarchy read,
        /// then state writes. Only the hierarchy read and the state writes are guarded, so an
        /// exception in the first steps ends the call before any state is written.
        /// </summary>
        public async Task ProcessActionAckForConflictResolutionAsync(IEnumerable<ResourceActionResult> resourceActionResult, Guid deviceUuid, Guid userUuid, Guid tenantUuid, CancellationToken cancellationToken)
        {
            // Runs outside any try block, so an error from the scheduler ends the whole call
            // before any override is touched.
            await ScheduleCRStateMaintenanceTaskAsync(resourceActionResult, deviceUuid, userUuid, tenantUuid).ConfigureAwait(false);

            // One fetch of all overrides for the user, device and tenant is shared by both
            // markers. The failed pass runs before the processed pass.
            var overrides = await overrideService.GetOverridesAsync(userUuid, deviceUuid, tenantUuid, cancellationToken).ConfigureAwait(false);

            await MarkOverridesForFailedActionAsync(resourceActionResult, overrides, cancellationToken).ConfigureAwait(false);

            await MarkOverridesProcessedForSuccessfulActionAsync(resourceActionResult, overrides, cancellationToken).ConfigureAwait(false);

            // If the hierarchy cannot be read, the error is logged and the method returns.
            // Override status changes made above have already been persisted and stay in place.
            IEnumerable<ResourceExecutionHierarchy> currentHierarchy = null;
            try
            {
                currentHierarchy = await conflictStateRepository.GetHierarchyAsync(new QueryFilterAttributeModel() { DeviceUuid = deviceUuid, TenantUuid = tenantUuid, UserUuid = userUuid }, cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Cannot process action acknowledgements because unable to retrieve current hierarchy.");
                return;
            }

            // Only APPS results take part. PopulateTrailForApps catches its own exceptions and
            // returns two empty lists, in which case the count checks below skip both repository
            // calls.
            var (trailEntriesToBeCreatedOrUpdated, trailEntriesToBeDeleted) = PopulateTrailForApps(resourceActionResult.Where(r => r.ResourceAction.Type == Entity.ResourceType.APPS), currentHierarchy, deviceUuid, userUuid, tenantUuid);

            // Deletion is attempted before create/update. A failure in either is logged with both
            // lists and not rethrown, so the caller sees success.
            try
            {
                if (trailEntriesToBeDeleted.Count > 0)
                {
                    await conflictStateRepository.DeleteStateAsync(trailEntriesToBeDeleted, cancellationToken).ConfigureAwait(false);
                }

                if (trailEntriesToBeCreatedOrUpdated.Count > 0)
                {
                    await conflictStateRepository.CreateOrUpdateStateAsync(trailEntriesToBeCreatedOrUpdated, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Error occurred while deleting and updating {@EntriesToBeDeleted}, {@EntriesToBeUpdated}", trailEntriesToBeDeleted, trailEntriesToBeCreatedOrUpdated);
            }
        }

        public async Task ProcessResourceScheduleFeedbackAsync(ResourceScheduleExecutionResult resourceScheduleResultMessage, CancellationToken cancellationToken)
        {
            logger.LogDebug("Processing CR feedback for {DeviceUuid}, {UserUuid} and {ResourceUuid} with {@Sources}", resourceScheduleResultMessage.DeviceUuid, resourceScheduleResultMessage.UserUuid, resourceScheduleResultMessage.ResourceUuid, resourceScheduleResultMessage.Sources);

            // Reads every state of the given resource type for the device, user and tenant, then
            // takes the first entry whose ResourceUuid equals the message's. Any later duplicates
            // are ignored.
            var stateToDelete = (await conflictStateRepository.GetStateAsync(new QueryFilterAttributeModel { DeviceUuid = resourceScheduleResultMessage.DeviceUuid, UserUuid = resourceScheduleResultMessage.UserUuid, TenantUuid = resourceScheduleResultMessage.TenantUuid }
                , resourceScheduleResultMessage.ResourceType, cancellationToken).ConfigureAwait(false)).FirstOrDefault(crsm => crsm.ResourceUuid == resourceScheduleResultMessage.ResourceUuid);

            // With no stored state only the schedule is removed; overrides are not touched.
            if (stateToDelete == null)
            {
                await scheduler.RemoveAsync(resourceScheduleResultMessage.ScheduleId).ConfigureAwait(false);
                return;
            }

            // Installed resource: the state is deleted, INSTALL overrides are marked completed and
            // the schedule is removed, in that order. An exception in an earlier step leaves the
            // schedule in place.
            if (resourceScheduleResultMessage.IsResourceInstalled())
            {
                logger.LogDebug("Deleting state and schedule for {DeviceUuid}, {UserUuid} and {ResourceUuid} as it is already installed.", resourceScheduleResultMessage.DeviceUuid, resourceScheduleResultMessage.UserUuid, resourceScheduleResultMessage.ResourceUuid);
                await conflictStateRepository.DeleteStateAsync(new List<ConflictResolutionStateModel>() { stateToDelete }, cancellationToken).ConfigureAwait(false);
                await MarkOverridesCompletedForInstalledResourceAsync(resourceScheduleResultMessage, cancellationToken).ConfigureAwait(false);
                await scheduler.RemoveAsync(resourceScheduleResultMessage.ScheduleId).ConfigureAwait(false);
                return;
            }

            // Failed install keeps the state entry but rewrites it with FAILED status. If the
            // result is neither installed nor failed, nothing is changed and the schedule is not
            // removed.
            if (resourceScheduleResultMessage.IsResourceInstallationFailed())
            {
                logger.LogDebug("Updating state for {DeviceUuid}, {UserUuid} and {ResourceUuid} as its installation has failed.", resourceScheduleResultMessage.DeviceUuid, resourceScheduleResultMessage.UserUuid, resourceScheduleResultMessage.ResourceUuid);
                stateToDelete.ActionStatus = ActionStatus.FAILED;
                await conflictStateRepository.CreateOrUpdateStateAsync(new List<ConflictResolutionStateModel>() { stateToDelete }, cancellationToken).ConfigureAwait(false);
                await MarkOverridesFailedForFailedResourcesAsync(resourceScheduleResultMessage, cancellationToken).ConfigureAwait(false);
                await scheduler.RemoveAsync(resourceScheduleResultMessage.ScheduleId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Direct match between the override's resource and the resource the schedule result is
        /// about.
        /// </summary>
        private static bool MatchByResourceUuid(OverrideModel overrideModel, ResourceScheduleExecutionResult resourceScheduleExecutionResult) => overrideModel.ResourceUuid == resourceScheduleExecutionResult.ResourceUuid;

        /// <summary>
        /// Only overrides that carry source info can match. They need a result source with the same
        /// identifier, compared ignoring case, and the same resource uuid.
        /// </summary>
        private static bool MatchBySource(OverrideModel resourceTypeOverride, List<Source> allSources) => resourceTypeOverride.Source?.SourceInfo != null && allSources.Any(s => resourceTypeOverride.Source.SourceInfo.Identifier.EqualsIgnoreCase(s.SourceInfo?.Identifier) && s.ResourceUuid == resourceTypeOverride.ResourceUuid);

        /// <summary>
        /// The counterpart of MatchBySource for overrides without source info: they match when
        /// their resource uuid appears among the result sources' uuids.
        /// </summary>
        private static bool MatchByLowerVersionResourceUuid(OverrideModel resourceTypeOverride, IEnumerable<Guid> lowerVersionResourceUuids) => resourceTypeOverride.Source?.SourceInfo == null && lowerVersionResourceUuids.Any(r => r == resourceTypeOverride.ResourceUuid);

        /// <summary>
        /// Splits app action results into two lists. Results that failed and whose version equals
        /// the last node of their hierarchy get a state with no status set. All other processed
        /// results get PROCESSED or FAILED from IsSuccessful. Results skipped by
        /// DoesResourceActionNeedToBeProcessed appear in neither list.
        /// </summary>
        private (IList<ConflictResolutionStateModel> EntriesToBeCreatedOrUpdated, IList<ConflictResolutionStateModel> EntriesToBeDeleted) PopulateTrailForApps(IEnumerable<ResourceActionResult> resultItems, IEnumerable<ResourceExecutionHierarchy> currentHierarchy, Guid deviceUuid, Guid userUuid, Guid tenantUuid)
        {
            try
            {
                var failOrUndefinedEntriesToBeCreatedOrUpdated = new List<ConflictResolutionStateModel>();
                var definedEntriesToBeDeleted = new List<ConflictResolutionStateModel>();

                foreach (var appResourceItem in resultItems)
                {
                    if (DoesResourceActionNeedToBeProcessed(appResourceItem.ResourceAction, currentHierarchy, out ResourceExecutionHierarchy hierarchy))
                    {
                        // A missing "version" property becomes an empty string, which is then
                        // compared against the hierarchy version.
                        string packageVersion = appResourceItem.ResourceAction.Properties.TryGetValue("version", out string version) ? version : string.Empty;

                        var state = ConflictResolutionStateModel.CreateFromAction(appResourceItem.ResourceAction);
                        state.UserUuid = userUuid;
                        state.DeviceUuid = deviceUuid;
                        state.TenantUuid = tenantUuid;

                        // Example: the last hierarchy node has version "2.0". A failed action with
                        // version "2.0" goes to the no-status list. A failed action with "1.5" is
                        // set to FAILED, and a successful one is set to PROCESSED whatever its
                        // version.
                        if (VersionHelper.Equals(hierarchy.ResourceHierarchyNodes.Last().Version, packageVersion, false, Entity.ResourceType.UNKNOWN) && !appResourceItem.IsSuccessful)
                        {
                            failOrUndefinedEntriesToBeCreatedOrUpdated.Add(state);
                        }
                        else
                        {
                            state.ActionStatus = appResourceItem.IsSuccessful ? ActionStatus.PROCESSED : ActionStatus.FAILED;
                            definedEntriesToBeDeleted.Add(state);
                        }
                    }
                }

                // The first element of the returned tuple is the list with an explicit status; the
                // second is the version-matched failure list. The caller deconstructs them by
                // position.
                return (definedEntriesToBeDeleted, failOrUndefinedEntriesToBeCreatedOrUpdated);
            }
            catch (System.Exception exception)
            {
                // Any exception in the loop discards partial results; both lists come back empty.
                logger.LogError(exception, "Error occurred while trying to populate trail for apps for {@ResourceActions}, {@Resourcehierarchies} for device {DeiceUuid} and user {UserUuid}", resultItems, currentHierarchy, deviceUuid, userUuid);
                return (new List<ConflictResolutionStateModel>(), new List<ConflictResolutionStateModel>());
            }
        }

        /// <summary>
        /// Returns true only for actions that are not EVM, not REMOVE, and whose package identifier
        /// has a hierarchy with at least one node. On false, hierarchy may be null or may hold a
        /// nodeless match.
        /// </summary>
        private bool DoesResourceActionNeedToBeProcessed(ResourceAction resourceAction, IEnumerable<ResourceExecutionHierarchy> currentHierarchy, out ResourceExecutionHierarchy hierarchy)
        {
            hierarchy = null;

            if (resourceAction.Policy != null && resourceAction.Policy.IsEVM)
            {
                logger.LogDebug("Not adding {@ResourceAction} in state hierarchy because it is EVM", resourceAction);
                return false;
            }

            // Compared with the literal "REMOVE" using ordinal, case-sensitive equality.
            if (resourceAction.Action == "REMOVE")
            {
                logger.LogDebug("Not adding {@ResourceAction} in state hierarchy because it's action type is Remove", resourceAction);
                return false;
            }

            // A missing "package_identifier" becomes an empty string and is looked up like any
            // other identifier.
            string resourceIdentifier = resourceAction.Properties.TryGetValue("package_identifier", out string identifier) ? identifier : string.Empty;
            hierarchy = currentHierarchy.FirstOrDefault(d => d.ResourceIdentifier == resourceIdentifier);
            if (hierarchy == null || hierarchy.ResourceHierarchyNodes == null || !hierarchy.ResourceHierarchyNodes.Any())
            {
                logger.LogDebug("Not adding {@ResourceAction} in state hierarchy because it is not present in hierarchy as it may be generated due to onetime overrides.", resourceAction);
                return false;
            }

            return true;
        }

        private async Task MarkOverridesCompletedForInstalledResourceAsync(ResourceScheduleExecutionResult resourceScheduleExecutionResult, CancellationToken cancellationToken)
        {
            // Fetches overrides for this result's resource type only, then keeps INSTALL overrides
            // matched by any of the three matchers.
            var resourceTypeOverrides = await overrideService.GetOverridesAsync(resourceScheduleExecutionResult.UserUuid, resourceScheduleExecutionResult.DeviceUuid, resourceScheduleExecutionResult.TenantUuid, new List<ResourceType> { resourceScheduleExecutionResult.ResourceType }, cancellationToken).ConfigureAwait(false);

            // Sources without a ResourceUuid are dropped. The query is lazy and is re-enumerated
            // for each override checked.
            var resourceExecutionResultResourceUuids = resourceScheduleExecutionResult.Sources.Where(r => r.ResourceUuid.HasValue).Select(s => s.ResourceUuid.Value);
            var resultSources = resourceScheduleExecutionResult.Sources;

            var overridesToBeUpdated = new List<OverrideModel>();
            foreach (var overrideModel in resourceTypeOverrides.Where(o => o.ActionType.EqualsIgnoreCase(ActionType.INSTALL)))
            {
                // The matchers are OR'd, so an override needs to satisfy just one of them to be
                // completed.
                if (MatchByResourceUuid(overrideModel, resourceScheduleExecutionResult) || MatchByLowerVersionResourceUuid(overrideModel, resourceExecutionResultResourceUuids) || MatchBySource(overrideModel, resultSources))
                {
                    overrideModel.Status = OverrideStatus.COMPLETED;
                    overridesToBeUpdated.Add(overrideModel);
                }
            }

            logger.LogDebug("Marking {@Overrides} as completed", overridesToBeUpdated);

            // The status update and the DSM call both happen only when at least one override was
            // matched.
            if (overridesToBeUpdated.Any())
            {
                await overrideService.UpdateStatusAsync(overridesToBeUpdated, OverrideStatus.COMPLETED, cancellationToken).ConfigureAwait(false);
                var dsmResource = new MutableDesiredResource()
                                .SetUuid(resourceScheduleExecutionResult.ResourceUuid)
                                .SetProperties(resourceScheduleExecutionResult.Properties);

                // A single resource, carrying the result's uuid and properties, is paired with
                // every override just completed.
                var pairs = new List<(DesiredResource DesiredResource, IEnumerable<OverrideModel> IgnoredOverrides)> { (DesiredResource: dsmResource, IgnoredOverrides: overridesToBeUpdated.AsEnumerable()) };
                await dsmFeedbackProcessor.ProcessResourcesAndOverridesForFeedbackAsync(pairs, resourceScheduleExecutionResult.DeviceUuid, resourceScheduleExecutionResult.UserUuid, resourceScheduleExecutionResult.TenantUuid, cancellationToken).ConfigureAwait(false);
            }
        }

        private async Task MarkOverridesFailedForFailedResourcesAsync(ResourceScheduleExecutionResult resourceScheduleExecutionResult, CancellationToken cancellationToken)
        {
            // Narrower than the completed path: only INSTALL overrides whose resource uuid equals
            // the result's are failed, with no source matching.
            var resourceTypeOverrides = await overrideService.GetOverridesAsync(resourceScheduleExecutionResult.UserUuid, resourceScheduleExecutionResult.DeviceUuid, resourceScheduleExecutionResult.TenantUuid, new List<ResourceType> { resourceScheduleExecutionResult.ResourceType }, cancellationToken).ConfigureAwait(false);

            var overridesToBeUpdated = new List<OverrideModel>();
            foreach (var overrideModel in resourceTypeOverrides.Where(o => o.ActionType.EqualsIgnoreCase(ActionType.INSTALL)).Where(x => MatchByResourceUuid(x, resourceScheduleExecutionResult)))
            {
                overrideModel.Status = OverrideStatus.FAILED;
                overridesToBeUpdated.Add(overrideModel);
            }

            logger.LogDebug("Marking {@Overrides} as failed", overridesToBeUpdated);

            if (overridesToBeUpdated.Any())
            {
                await overrideService.UpdateStatusAsync(overridesToBeUpdated, OverrideStatus.FAILED, cancellationToken).ConfigureAwait(false);
                var dsmResource = new MutableDesiredResource()
                                .SetUuid(resourceScheduleExecutionResult.ResourceUuid)
                                .SetProperties(resourceScheduleExecutionResult.Properties);

                var pairs = new List<(DesiredResource DesiredResource, IEnumerable<OverrideModel> IgnoredOverrides)> { (DesiredResource: dsmResource, IgnoredOverrides: overridesToBeUpdated.AsEnumerable()) };

                await dsmFeedbackProcessor.ProcessResourcesAndOverridesForFeedbackAsync(pairs, resourceScheduleExecutionResult.DeviceUuid, resourceScheduleExecutionResult.UserUuid, resourceScheduleExecutionResult.TenantUuid, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// For each failed action result, overrides on the same resource uuid whose action type
        /// equals the result's action (ignoring case) are set to FAILED and persisted in one call.
        /// </summary>
        private async Task MarkOverridesForFailedActionAsync(IEnumerable<ResourceActionResult> resourceActionResult, IEnumerable<OverrideModel> overrides, CancellationToken cancellationToken)
        {
            var failedsResourceActionResults = resourceActionResult.Where(r => !r.IsSuccessful);
            var overridesToBeUpdated = new List<OverrideModel>();
            foreach (var actionResult in failedsResourceActionResults.Select(x => x.ResourceAction))
            {
                // Matching on action type as well means a failed REMOVE affects only REMOVE
                // overrides. An override matched by two failed results is added twice.
                var overridesToBeIgnored = overrides.Where(s => s.ResourceUuid == actionResult.ResourceUuid && s.ActionType.EqualsIgnoreCase(actionResult.Action));
                overridesToBeUpdated.AddRange(overridesToBeIgnored);
            }

            overridesToBeUpdated.ForEach(o => o.Status = OverrideStatus.FAILED);

            if (overridesToBeUpdated.Any())
            {
                await overrideService.UpdateStatusAsync(overridesToBeUpdated, OverrideStatus.FAILED, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Schedules one task for each successful, non-EVM APPS result whose action equals
        /// ActionType.INSTALL. That comparison is case-sensitive, unlike the override checks.
        /// </summary>
        private async Task ScheduleCRStateMaintenanceTaskAsync(IEnumerable<ResourceActionResult> resourceActionResult, Guid deviceUuid, Guid userUuid, Guid tenantUuid)
        {
            foreach (var resultItem in resourceActionResult)
            {
                if (resultItem.IsSuccessful && resultItem.ResourceAction.Type == Entity.ResourceType.APPS && resultItem.ResourceAction.Action == ActionType.INSTALL)
                {
                    if (resultItem.ResourceAction.Policy == null || !resultItem.ResourceAction.Policy.IsEVM)
                    {
                        // Pipe-joined key in the order device, user, resource, type, tenant, e.g.
                        // "d|u|r|APPS|t" with each letter standing for its uuid.
                        var appInstallMetadata = $"{deviceUuid}|{userUuid}|{resultItem.ResourceAction.ResourceUuid}|{resultItem.ResourceAction.Type}|{tenantUuid}";
                        var appInstallSchedulerMessage = new AppTaskSchedulerMessage(new ScheduleMetadata(Guid.NewGuid(), deviceUuid, userUuid, appInstallMetadata, tenantUuid), resultItem.ResourceAction.ResourceUuid, resultItem.ResourceAction.Sources, resultItem.ResourceAction.Properties);
                        // Each task gets a new Guid and fires one minute after scheduling; the
                        // call does not pass the cancellation token.
                        await scheduler.ScheduleAsync(appInstallSchedulerMessage, TimeSpan.FromMinutes(1)).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Successful results mark INSTALL overrides on the same resource uuid as PROCESSED,
        /// whatever the result's own action type. This runs after the failed pass over the same
        /// override instances.
        /// </summary>
        private async Task MarkOverridesProcessedForSuccessfulActionAsync(IEnumerable<ResourceActionResult> resourceActionResult, IEnumerable<OverrideModel> overrides, CancellationToken cancellationToken)
        {
            var successResourceActionResults = resourceActionResult.Where(r => r.IsSuccessful);
            var installOverrides = overrides.Where(o => o.ActionType.EqualsIgnoreCase(ActionType.INSTALL));

            var overridesToBeUpdated = new List<OverrideModel>();
            foreach (var result in successResourceActionResults)
            {
                // An override matched by several successful results is added once for each of
                // them.
                overridesToBeUpdated.AddRange(installOverrides.Where(o => o.ResourceUuid == result.ResourceAction.ResourceUuid));
            }

            logger.LogDebug("Marking {@Overrides} as processed", overridesToBeUpdated);

            if (overridesToBeUpdated.Any())
            {
                overridesToBeUpdated.ForEach(o => o.Status = OverrideStatus.PROCESSED);
                await overrideService.UpdateStatusAsync(overridesToBeUpdated, OverrideStatus.PROCESSED, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
