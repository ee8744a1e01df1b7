namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
    using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
    using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
    using LanvaRen.UEM.DesiredStateManagement.Extensions;
    using LanvaRen.UEM.DesiredStateManagement.Mapper;
    using LanvaRen.UEM.DesiredStateManagement.Repository;
    using LanvaRen.UEM.DesiredStateManagement.Result;
    using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
    using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
    using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
    using Microsoft.Extensions.Logging;
    using ResourceActionOrOverrideDelete = Entity.ResourceActionOrOverrideDelete;

    /// <inheritdoc cref="IActionService"/>
    public partial class ActionService : IActionService
    {
        private readonly ILogger<ActionService> logger;
        private readonly IActionProvider actionProvider;
        private readonly IAdminActionProvider adminActionProvider;
        private readonly IOverrideRepository overrideRepository;
        private readonly IActionResultProcessor actionResultProcessor;
        private readonly IEventLogProvider eventLogProvider;
        private readonly IActionEventPublisher actionEventPublisher;
        private readonly IOverrideService overrideService;
        private readonly IConflictStateProvider conflictStateProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionService"/> class.
        /// </summary>
        /// <param name="actionProvider">Provides action repository resources.</param>
        /// <param name="adminActionProvider">Provides admin action repository resources.</param>
        /// <param name="overrideRepository">Provides override repository resources.</param>
        /// <param name="actionResultProcessor">Provides action result processor resources.</param>
        /// <param name="eventLogProvider">Provides event log provider resources.</param>
        /// <param name="actionEventPublisher">Provides action event publisher resources.</param>
        /// <param name="overrideService">Provides override service resources.</param>
        /// <param name="conflictStateProvider">Provides conflict state provider resources.</param>
        /// <param name="logger">logger.</param>
        public ActionService(
            IActionProvider actionProvider,
            IAdminActionProvider adminActionProvider,
            IOverrideRepository overrideRepository,
            IActionResultProcessor actionResultProcessor,
            IEventLogProvider eventLogProvider,
            IActionEventPublisher actionEventPublisher,
            IOverrideService overrideService,
            IConflictStateProvider conflictStateProvider,
            ILogger<ActionService> logger)
        {
            this.actionProvider = actionProvider;
            this.adminActionProvider = adminActionProvider;
            this.overrideRepository = overrideRepository;
            this.actionResultProcessor = actionResultProcessor;
            this.eventLogProvider = eventLogProvider;
            this.actionEventPublisher = actionEventPublisher;
            this.overrideService = overrideService;
            this.conflictStateProvider = conflictStateProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<List<ActionModel>> GetActionsAsync(
            Guid userUuid,
            Guid deviceUuid,
            Guid tenantUuid,
            IEnumerable<ActionStatus> statuses,
            CancellationToken cancellationToken,
            string target = null)
        {
            var actions = new List<ActionModel>();

            var actionUuids = await this.actionProvider
                .GetActionUuidsAsync(userUuid, deviceUuid, tenantUuid, statuses, cancellationToken, target)
                .ConfigureAwait(false);

            var adminActions = await this.adminActionProvider
                .GetLatestActionsAsync(
                    deviceUuid,
                    tenantUuid,
                    cancellationToken,
                    statuses: statuses?.ToList(),
                    target: target)
                .ConfigureAwait(false);

            var actionResults = adminActions.Select(x => x.ToResponse()).ToList();
            var modelTasks = actionResults.Select(x => x.GetActionModelAsync(this.overrideService, cancellationToken));
            var models = await Task.WhenAll(modelTasks).ConfigureAwait(false);
            actions.AddRange(models);
            var adminActionUuids = actions.Select(x => x.ActionUuid);
            actionUuids = actionUuids.Where(x => !adminActionUuids.Contains(x)).ToList();

            if (actionUuids.Any())
            {
                var overridesWithStatuses = await this.overrideRepository
                    .GetOverridesOfActionsAsync(actionUuids)
                    .ConfigureAwait(false);

                var actionsWithoutOverride = overridesWithStatuses.Where(x => x.Item1 == default);

                actions.AddRange(
                    actionsWithoutOverride.Select(x => x.Item2.ToActionModel()));
            }

            return actions;
        }

        /// <inheritdoc/>
        public async Task<BulkResponse<ResourceActionStatusRequest>> UpdateActionStatusesAsync(
            DeviceStateEntity deviceState,
            IEnumerable<ResourceActionStatusRequest> resourceActionStatusRequests,
            CancellationToken cancellationToken)
        {
            var actionsStatus = resourceActionStatusRequests.Select(rasr => new ActionStatusRequest
            {
                ActionUuid = rasr.ActionUuid,
                ActionStatus = (ActionStatus)Enum.Parse(typeof(ActionStatus), rasr!.ActionStatus, ignoreCase: true),
                StatusReason = (StatusReason)Enum.Parse(typeof(StatusReason), rasr.StatusReason, ignoreCase: true),
                StatusReasonDescription = rasr.StatusReasonDescription,
            });

            var bulkResponse = await this.UpdateActionStatusAsync(deviceState, actionsStatus, cancellationToken).ConfigureAwait(false);

            var insertedActions = bulkResponse.Inserted.Select(a => new ResourceActionStatusRequest
            {
                ActionUuid = a.ActionUuid,
                ActionStatus = a.ActionStatus.ToString(),
                StatusReason = a.StatusReason.ToString(),
                StatusReasonDescription = a.StatusReasonDescription,
            }).ToList();

            var faults = bulkResponse.Faults.Select(a => new BulkResponseFault<ResourceActionStatusRequest>(a.ErroCode, a.Message, new ResourceActionStatusRequest
            {
                ActionUuid = a.RequestItem.ActionUuid,
                ActionStatus = a.RequestItem.ActionStatus.ToString(),
                StatusReason = a.RequestItem.StatusReason.ToString(),
                StatusReasonDescription = a.RequestItem.StatusReasonDescription,
            })).ToList();

            return new BulkResponse<ResourceActionStatusRequest>(insertedActions, faults);
        }

        /// <inheritdoc />
        public async Task<List<ActionModel>> ProcessActionsAsync(ActionRequest actionRequest, double reprocessActionTimeInterval, CancellationToken cancellationToken)
        {
            var processedAction = new List<ActionModel>();

            var existingActions = await this.actionProvider.GetLatestActionsAsync(actionRequest, cancellationToken).ConfigureAwait(false);
            var existingAdminActions = await this.adminActionProvider.GetLatestActionsAsync(
                actionRequest.ResourceTypes.Select(x => x.DeviceUuid).FirstOrDefault(),
                actionRequest.TenantUuid,
                cancellationToken,
                actionRequest.ResourceTypes.SelectMany(x => x.Status).ToList(),
                actionRequest.ResourceTypes.SelectMany(x => x.ResourceActions.Where(ra => ra.ResourceTargets != null)
                    .SelectMany(ra => ra.ResourceTargets.Select(t => t.TargetPath))).LastOrDefault()).ConfigureAwait(false);

            // checking id there are no existing actions.
            if (existingActions.IsEmpty && existingAdminActions.IsEmpty)
            {
                processedAction.AddRange(await this.actionProvider.CreateNewActionsAsync(actionRequest, false, cancellationToken).ConfigureAwait(false));
            }
            else
            {
                var mergedActions = this.MergeActions(actionRequest.UserUuid, existingActions, actionRequest, reprocessActionTimeInterval);

                // prcoess merged actions
                if (mergedActions.Any())
                {
                    var processedActions = await this.actionProvider.CreateNewActionsAsync(new ActionRequest { DeviceUuid = actionRequest.DeviceUuid, RequestUuid = actionRequest.RequestUuid, ResourceTypes = mergedActions.ToList(), TenantUuid = actionRequest.TenantUuid, UserUuid = actionRequest.UserUuid }, false, cancellationToken)
                        .ConfigureAwait(false);

                    processedAction.AddRange(processedActions);
                }
            }

            return processedAction;
        }

        /// <inheritdoc />
        public async Task<List<ActionModel>> ProcessActionsBulkAsync(IEnumerable<ActionRequest> actionRequests, double reprocessActionTimeInterval, CancellationToken cancellationToken)
        {
            var processedActions = new List<ActionModel>();

            var existingActions = await this.actionProvider.GetLatestActionsBulkAsync(actionRequests, cancellationToken).ConfigureAwait(false);

            // checking if there are reprocess values
            var actionRequestsWithExistingActions = actionRequests.Where(ar => existingActions.Any(ea => ea.ActionModels.Select(am => am.UserUuid).Contains(ar.UserUuid) &&
            ea.ActionModels.Select(am => am.DeviceUuid).Contains(ar.DeviceUuid) && ea.ActionModels.Select(am => am.ManagementAssetUuid).Contains(ar.ManagementAssetUuid)));

            var actionRequestsWithoutExistingActions = actionRequests.Where(ar => !actionRequestsWithExistingActions.Any(x => x == ar));

            bool IsAdminActionRequest(ActionRequest ar)
            {
                if (ar.ResourceTypes.Any(rt => rt.ResourceActions.Any(ra => ra.ActionCategory == ActionCategory.ADMIN_ACTION)))
                {
                    return true;
                }

                return false;
            }

            var actionRequestsWithExistingAdminActions = actionRequestsWithExistingActions.Where(IsAdminActionRequest);
            var actionRequestsWithExistingConfigActions = actionRequestsWithExistingActions.Where(ar => !actionRequestsWithExistingAdminActions.Contains(ar));

            var existingAdminActions = await this.adminActionProvider.GetDeviceManagementCommandsWithinTimeRange(
                actionRequestsWithExistingAdminActions,
                cancellationToken).ConfigureAwait(false);

            // creating new admin actions
            if (!actionRequestsWithoutExistingActions.Any() && !existingAdminActions.Any() && !existingActions.Any())
            {
                processedActions.AddRange(await this.actionProvider.CreateNewActionsBulkAsync(actionRequests, false, cancellationToken).ConfigureAwait(false));
            }
            else
            {
                // processing new config actions
                if (actionRequestsWithoutExistingActions.Any())
                {
                    processedActions.AddRange(await this.actionProvider.CreateNewActionsBulkAsync(actionRequestsWithoutExistingActions, false, cancellationToken).ConfigureAwait(false));
                }

                var mergedActions = this.MergeActionsWithStatusBulk(actionRequestsWithExistingConfigActions, existingActions, reprocessActionTimeInterval);

                // prcoess merged actions
                if (mergedActions.Any())
                {
                    var actions = await this.actionProvider.CreateNewActionsBulkAsync(mergedActions, false, cancellationToken).ConfigureAwait(false);

                    processedActions.AddRange(actions);
                }
            }

            return processedActions;
        }

        /// <inheritdoc />
        public async Task<BulkResponse<ResourceActionOrOverrideDelete>> DeleteActionsAsync(
            ResourceActionOrOverrideDeleteRequest deleteRequest,
            bool deleteOnetimeOverrides,
            DeviceStateEntity deviceStateEntity,
            CancellationToken cancellationToken)
        {
            var deleteOverridesRequested = new List<DisableOverrideRequest>();
            TimelineActionDeleteModel timelineActionDeleteModel = new TimelineActionDeleteModel();

            var actionUuids = deleteRequest.UuidAndTypes
                .Where(uat => uat.UuidType == null || uat.UuidType is UuidType.ACTION)
                .Select(uat => uat.Uuid)
                .ToList();
            var actions = (await this.actionProvider.GetActionsByUuidAsync(actionUuids.ToImmutableList(), cancellationToken).ConfigureAwait(false)).ToList();

            var overrideUuids = deleteRequest.UuidAndTypes
                .Where(uat => uat.UuidType is UuidType.OVERRIDE)
                .Select(uat => uat.Uuid)
                .ToList();
            var overrides = await this.overrideService
                .GetOverridesByUuidsAsync(overrideUuids.ToList(), deleteRequest.TenantUuid, true, cancellationToken).ConfigureAwait(false);

            overrideUuids.AddRange(overrides.Select(o => o.Uuid));
            actionUuids = actions.Select(a => a.ActionUuid).ToList();

            var overridesOfActions = await this.overrideService.GetOverridesByActionUuidsAsync(actionUuids, deleteRequest.TenantUuid, true, cancellationToken).ConfigureAwait(false);
            var uuidsOfOverridesOfActions = overridesOfActions.Select(x => x.Uuid);
            overrideUuids = overrideUuids.Union(uuidsOfOverridesOfActions).ToList();

            var lifetimeOverridesToDelete = new List<Entity.Override.OverrideModel>();
            var deleteOnetimeOverridesRequested = new List<DisableOverrideRequest>();
            var matchingOverridesOfActions = new List<Entity.Override.OverrideModel>();
            var overrideOfActionsToDisableRequest = new List<DisableOverrideRequest>();
            var overrideOfActionsToReplaceNull = new List<DisableOverrideRequest>();
            var nonMatchingOverrideOfAction = overridesOfActions.Where(o => !overrideUuids.Contains(o.Uuid)).ToList();
            var scopeMatchedOverrides = this.overrideService.GetMatchingOverrideByDeleteOverrideCriteria(overrides, deleteRequest, out var oldPersistedValToHasMatchingOnceOverrideMapun);
            var nonMatchingOverrides = overrides.Except(scopeMatchedOverrides);
            IEnumerable<UnifiedActionModel> unifiedActions = Enumerable.Empty<UnifiedActionModel>();
            if (deleteRequest.DeviceExemption is not null)
            {
                // as we have to fetch overrides and actions using resourceUuid and ResourceType, but we want to fetch overrides using action's management asset uuid, we need to make call to unified action table also.
                var actionQueries = new List<ActionsQueryRequest>();
                var disableOverrideRequestsMetadata = new List<DeleteDeviceExemptionMetadata>();
                unifiedActions = await this.QueryActionsByFilterCriteriaAsync(actionQueries, deleteRequest.TenantUuid, cancellationToken).ConfigureAwait(false);
                var configPayloadOverride = nonMatchingOverrides.Where(o => o.OverrideResourceType != OverrideResourceType.DEVICE_EXEMPTIONS && o.ActionUuid is not null && o.ManagementAssetUuid != default);

                var deviceExemptionsOverrideList = nonMatchingOverrides.Where(o => o.OverrideResourceType == OverrideResourceType.DEVICE_EXEMPTIONS);
                BulkResponse<ResourceActionOrOverrideDelete> bulkResponseFromDeviceExemptions = await this.overrideService.HandleDeviceExemptions(deviceExemptionsOverrideList, actionQueries, unifiedActions, disableOverrideRequestsMetadata).ConfigureAwait(false);
                if (configPayloadOverride.Any() || bulkResponseFromDeviceExemptions.Inserted.Any())
                {
                    if (bulkResponseFromDeviceExemptions.Inserted.Any())
                    {
                        deleteRequest.DeviceExemption.DeleteActionsPostDeviceExemption = true;
                    }

                    BulkResponse<ResourceActionOrOverrideDelete> bulkResponseFromConfigPayload = await this.overrideService.ProcessChangesToDevicePayloads(configPayloadOverride, deleteRequest, unifiedActions).ConfigureAwait(false);
                    bulkResponseFromDeviceExemptions.Inserted.AddRange(bulkResponseFromConfigPayload.Inserted);
                    return bulkResponseFromDeviceExemptions;
                }
            }

            foreach (var matchingOverrideOfAction in overridesOfActions.Where(o => overrideUuids.Contains(o.Uuid)))
            {
                var matchingOrCurrentOverrideUuid = nonMatchingOverrideOfAction.Where(nmo => nmo.InternalCorrelationId == matchingOverrideOfAction.InternalCorrelationId && nmo.OverrideResourceType == matchingOverrideOfAction.OverrideResourceType).Select(ol => ol.Uuid).DefaultIfEmpty(matchingOverrideOfAction.Uuid).First();

                var overrideToDisable = deleteRequest.UuidAndTypes.Where(x => x.Uuid == matchingOverrideOfAction.Uuid).SingleOrDefault();
                overrideOfActionsToDisableRequest.Add(this.overrideService.WriteDisableOverrideRequest(matchingOverrideOfAction, overrideToDisable.Uuid, matchingOrCurrentOverrideUuid));
                overrideOfActionsToReplaceNull.Add(this.overrideService.WriteDisableOverrideRequest(matchingOverrideOfAction, overrideToDisable.Uuid, matchingOrCurrentOverrideUuid));
                var action = actions.Where(a => a.ActionUuid == matchingOverrideOfAction.ActionUuid).FirstOrDefault();
                if (!deleteOnetimeOverrides)
                {
                    actions.Remove(action);
                }

                if (action != default)
                {
                    if (!deleteOnetimeOverrides && !matchingOverrideOfAction.IsConditional)
                    {
                        if (action.Status == ActionStatus.SUCCESS)
                        {
                            action.ClearActionFields();
                            action.Status = ActionStatus.INITIALIZED;
                        }

                        action.DisableActionStatus = ActionStatus.CANCELLED;
                        action.DisableActionReason = StatusReason.OVERRIDE_REMOVED;
                        action.DisableActionReasonDescription = StatusReasonDescription.OVERRIDE_REMOVED;
                        actions.Add(action);
                    }

                    if (action.Status == ActionStatus.FAILED && action.AppliedPayload.Any())
                    {
                        action.Status = ActionStatus.INITIALIZED;
                        actions.Add(action);
                    }
                }

                matchingOverridesOfActions.Add(matchingOverrideOfAction);
            }

            if (deleteOnetimeOverrides)
            {
                var nonMatchingOneTime = await this.overrideService.GetOverridesByResourcesAndStatusAsync(new[] { OverrideResourceType.DEVICE_EXEMPTIONS }, deleteRequest.TenantUuid, deleteRequest.UuidAndTypes.ToList(), OverrideStatus.READY, cancellationToken).ConfigureAwait(false);
                this.overrideService.ValidateOverrides(nonMatchingOneTime, nonMatchingOverrideOfAction, ref unifiedActions, out _, out var tempIsOverrideToBeDeleted);

                var newNonMatchingOneTime = nonMatchingOneTime.Distinct().ToList();

                if (newNonMatchingOneTime.Count > 0)
                {
                    await this.overrideService.DeleteOverridesAsync(deleteRequest.TenantUuid, newNonMatchingOneTime.Select(o => o.Uuid).ToList(), cancellationToken).ConfigureAwait(false);
                    foreach (var nonMatchingOverride in newNonMatchingOneTime)
                    {
                        var currentOverrideUuid = oldPersistedValToHasMatchingOnceOverrideMapun.TryGetValue(nonMatchingOverride.Uuid, out var matchingOrCurrentOverrideUuid) ? matchingOrCurrentOverrideUuid : nonMatchingOverride.Uuid;
                        deleteOnetimeOverridesRequested.Add(this.overrideService.WriteDisableOverrideRequest(nonMatchingOverride, currentOverrideUuid, matchingOrCurrentOverrideUuid));
                        if (nonMatchingOverride.ActionUuid != default)
                        {
                            var action = actions.Where(a => a.ActionUuid == nonMatchingOverride.ActionUuid).FirstOrDefault();
                            if (action != default)
                            {
                                if (!matchingOverridesOfActions.Any(mo => mo.InternalCorrelationId == nonMatchingOverride.InternalCorrelationId))
                                {
                                    action.DisableActionStatus = ActionStatus.CANCELLED;
                                    action.DisableActionReason = StatusReason.OVERRIDE_REMOVED;
                                    action.DisableActionReasonDescription = StatusReasonDescription.OVERRIDE_REMOVED;
                                    actions.Add(action);
                                }
                            }
                        }
                    }
                }

                var newLifetimeOverrides = scopeMatchedOverrides.Where(o => o.Lifetime == OverrideLifetime.LIFETIME);

                if (newLifetimeOverrides.Any())
                {
                    lifetimeOverridesToDelete.AddRange(newLifetimeOverrides);
                }
            }
            else
            {
                lifetimeOverridesToDelete = scopeMatchedOverrides.Where(o => o.Lifetime == OverrideLifetime.LIFETIME && !matchingOverridesOfActions.Any(a => a.InternalCorrelationId == o.InternalCorrelationId)).ToList();
            }

            if (scopeMatchedOverrides.Any() || actionUuids.Any() || deleteRequest.DeviceExemption is not null)
            {
                if (lifetimeOverridesToDelete.Count > 0)
                {
                    var nonMatchingLifetimeOverrideUuids = lifetimeOverridesToDelete.Select(o => o.Uuid);
                    overrides = overrides.Where(o => !nonMatchingLifetimeOverrideUuids.Contains(o.Uuid)).ToList();
                    var lifetimeOverrideResourceTypes = lifetimeOverridesToDelete.Select(o => o.OverrideResourceType).Distinct();
                    var lifetimeOverrideUuids = overrideRepository.GetOverridesOfOverridesAsync(lifetimeOverrideResourceTypes, lifetimeOverridesToDelete.Select(o => o.Uuid).ToList(), deleteRequest.TenantUuid, cancellationToken);

                    var lifetimeOverrideActions = new List<ActionModel>();
                    foreach (var lifetimeOverrideResourceType in lifetimeOverrideResourceTypes)
                    {
                        var lifetimeOverrideDescendantUuids = await lifetimeOverrideUuids;
                        var orderedLifetimeOverrideActions = await actionProvider.GetMatchingActionsInOrderAsync(lifetimeOverrideDescendantUuids, deleteRequest.TenantUuid, lifetimeOverrideResourceType, cancellationToken).ConfigureAwait(false);

                        var nonConditionalLifetimeOverrides = lifetimeOverridesToDelete.Where(o => !o.IsConditional && o.OverrideResourceType == lifetimeOverrideResourceType).ToList();

                        if (nonConditionalLifetimeOverrides.Any())
                        {
                            var correlatedSingleResourceOverridesToDelete = nonConditionalLifetimeOverrides.UniqueCorrelation();
                            var singleResourceOverridesRequestedToDelete = await overrideRepository
                            .DeleteOverridesAsync(
                            deleteRequest.TenantUuid, correlatedSingleResourceOverridesToDelete.Select(r => r.Uuid), cancellationToken).ConfigureAwait(false);

                            var lifetimeOverrideActionUuids = nonConditionalLifetimeOverrides.Where(o => o.ActionUuid != default).Select(o => o.ActionUuid).Distinct();
                            var lifetimeOverrideActionsToDelete = orderedLifetimeOverrideActions.Where(a => lifetimeOverrideActionUuids.Contains(a.ActionUuid));

                            if (lifetimeOverrideActionsToDelete.Any())
                            {
                                foreach (var lifetimeOverrideActionsToDeleteEach in lifetimeOverrideActionsToDelete)
                                {
                                    lifetimeOverrideActionsToDeleteEach.DisableActionStatus = ActionStatus.CANCELLED;
                                    lifetimeOverrideActionsToDeleteEach.DisableActionReason = StatusReason.OVERRIDE_REMOVED;
                                    lifetimeOverrideActionsToDeleteEach.DisableActionReasonDescription = StatusReasonDescription.OVERRIDE_REMOVED;
                                }

                                lifetimeOverrideActions.AddRange(lifetimeOverrideActionsToDelete);
                            }

                            deleteOverridesRequested.AddRange(
                            this.overrideService.WriteDisableOverrideRequests(
                            singleResourceOverridesRequestedToDelete));
                        }

                        var conditionalLifetimeOverrides = lifetimeOverridesToDelete.Where(o => o.IsConditional && o.OverrideResourceType == lifetimeOverrideResourceType).ToList();

                        if (conditionalLifetimeOverrides.Any())
                        {
                            var correlatedCompositeResourceOverridesToDelete = conditionalLifetimeOverrides.CorrelatedGroupingsByOverrideComponent(overrides);
                            var compositeResourceOverridesRequestedToDelete = await overrideRepository
                            .DeleteCompositeOverridesAsync(
                            deleteRequest.TenantUuid, correlatedCompositeResourceOverridesToDelete.Select(o => o.Select(eachOverride => eachOverride.Uuid)), cancellationToken).ConfigureAwait(false);

                            var lifetimeOverrideActionUuids = conditionalLifetimeOverrides.Where(o => o.ActionUuid != default).Select(o => o.ActionUuid).Distinct();
                            var lifetimeOverrideActionsToDelete = orderedLifetimeOverrideActions.Where(a => lifetimeOverrideActionUuids.Contains(a.ActionUuid));

                            if (lifetimeOverrideActionsToDelete.Any())
                            {
                                foreach (var lifetimeOverrideActionsToDeleteEach in lifetimeOverrideActionsToDelete)
                                {
                                    lifetimeOverrideActionsToDeleteEach.DisableActionStatus = ActionStatus.CANCELLED;
                                    lifetimeOverrideActionsToDeleteEach.DisableActionReason = StatusReason.OVERRIDE_REMOVED;
                                    lifetimeOverrideActionsToDeleteEach.DisableActionReasonDescription = StatusReasonDescription.OVERRIDE_REMOVED;
                                }

                                lifetimeOverrideActions.AddRange(lifetimeOverrideActionsToDelete);
                            }

                            deleteOverridesRequested.AddRange(
                            this.overrideService.WriteDisableOverrideRequests(
                            correlatedCompositeResourceOverridesToDelete.SelectMany(c => c), c => compositeResourceOverridesRequestedToDelete.Where(r => r.Id == c.Key).Select(r => r.Id).SingleOrDefault()));
                        }
                    }

                    actions.AddRange(lifetimeOverrideActions);
                }

                var overrideActionsRequestedToDelete = await this.actionProvider
                    .RevertActionsFromOverrideAsync(deleteRequest.TenantUuid, actions, cancellationToken)
                    .ConfigureAwait(false);

                foreach (var overrideActionRequested in overrideActionsRequestedToDelete)
                {
                    var overrideIdToReplaceNull = overrideOfActionsToReplaceNull.Where(o => o.ManagementAssetUuid == overrideActionRequested.ManagementAssetUuid && o.OverrideResourceType == overrideActionRequested.ResourceType && o.AssignmentOverrideType == overrideActionRequested.AssignmentOverrideType).SingleOrDefault();
                    var unassignOverride = overrideOfActionsToDisableRequest.Where(o => o.ManagementAssetUuid == overrideActionRequested.ManagementAssetUuid).SingleOrDefault();
                    overrideActionRequested.OverrideIdToReplaceNull = overrideIdToReplaceNull.OverrideIdOrCorrelationIdToReplaceNull;
                    overrideActionRequested.EventType = unassignOverride.EventType;
                    overrideActionRequested.ResourceUuid = unassignOverride.ResourceUuid;
                    overrideActionRequested.AssignmentOverrideType = unassignOverride.AssignmentOverrideType;
                }

                deleteOverridesRequested.AddRange(overrideActionsRequestedToDelete);
            }

            var overridesRequestedToDelete = await this.overrideService
                .DeleteOverridesAsync(
                deleteRequest.TenantUuid, scopeMatchedOverrides.Select(r => r.Uuid), cancellationToken).ConfigureAwait(false);

            if (scopeMatchedOverrides.Any() || actionUuids.Any())
            {
                if (deleteOnetimeOverridesRequested.Any())
                {
                    deleteOverridesRequested.AddRange(deleteOnetimeOverridesRequested);
                }
                else if (overridesRequestedToDelete.Any())
                {
                    var overrideDeleteRequests = this.overrideService.WriteDisableOverrideRequests(overridesRequestedToDelete);
                    deleteOverridesRequested.AddRange(overrideDeleteRequests);
                }
            }

            List<ResourceActionOrOverrideDelete> inserted = new List<ResourceActionOrOverrideDelete>();

            // For Timeline Override
            ImmutableList<TimelineCriteriaScope> deletedTimelineActions = new List<TimelineCriteriaScope>().ToImmutableList();
            ImmutableList<TimelineCriteriaScope> deletedTimelineOverrides = new List<TimelineCriteriaScope>().ToImmutableList();

            if (deleteOverridesRequested.Any())
            {
                var overrideActionsRequestedToDeleteFromDeviceScopeAction = deleteOverridesRequested.Where(x => !((x.ResourceType == OverrideResourceType.DEVICE_EXEMPTIONS && x.ResourceType == x.OverrideResourceType) || x.AssignmentOverrideType == AssignmentOverrideType.CONSENT));
                var disabledOverridesAndActions = this.overrideService.GetOverridesAndActionsByDisableOverrideRequests(
                   overrideActionsRequestedToDeleteFromDeviceScopeAction.Distinct(), out ImmutableList<string> failedResources);
                if (disabledOverridesAndActions is not null)
                {
                    DirectiveChange directiveChange = new DirectiveChange
                    {
                        OverridesDisabled = disabledOverridesAndActions.overrides.Select(o => o.ToOverrideModel()).ToList(),
                        ActionsDisabled = disabledOverridesAndActions.actions.Select(a => a.ToActionModel()).ToList()
                    };
                    List<DeviceStateEntity> affectedDevices = new()
                    {
                        deviceStateEntity
                    };
                    directiveChange.Context = new ScopeStateEventContext()
                    {
                        CorrelationId = Guid.NewGuid().ToString(),
                        CausationId = Guid.NewGuid().ToString(),
                        RequestUuid = deleteRequest.RequestUuid.ToString(),
                    };

                    await this.overrideService.PublishOverridesAndActionEvents(
                        deviceStateEntity.TenantUuid,
                        affectedDevices: affectedDevices,
                        directiveChange: directiveChange,
                        cancellationToken).ConfigureAwait(false);
                }
            }
            else if (deleteOnetimeOverrides && actionUuids.Count > 0)
            {
                var actionDeletionResponse = await this.actionProvider.AppendInactiveFlagToActionsAsync(deleteRequest.TenantUuid, actionUuids, cancellationToken).ConfigureAwait(false);
                var actionLookups = (await this.actionProvider.GetActionsByUuidAsync(actionUuids.ToImmutableList(), cancellationToken).ConfigureAwait(false)).ToDictionary(a => a.ActionUuid);
                List<ActionModel> deleteTimelineActionModel =
                    actionDeletionResponse.Inserted.Where(x => x.NewStatus == ActionStatus.INACTIVE).Select(x => actionLookups.TryGetValue(x.ActionUuid, out var action) ? action : null)
                    .Where(action => action != null)
                    .ToList();

                if (deleteTimelineActionModel.Count > 0)
                {
                    this.logger.LogInformation("Deleted onetime actions as part of delete action cleanup workflow. [ActionUuids : {ActionUuids}].", deleteTimelineActionModel.Select(x => x.ActionUuid));
                    timelineActionDeleteModel.DeletedActions = deleteTimelineActionModel.ToList();
                    timelineActionDeleteModel.ContextCorrelationId = deleteRequest.RequestUuid.ToString();

                    deletedTimelineActions = deleteTimelineActionModel
                           .Select(x => new TimelineCriteriaScope(x.UserUuid, x.ManagementAssetUuid, x.DeviceUuid, x.TenantUuid))
                               .Distinct()
                           .ToImmutableList();
                }

                var actionResponseFiltered = actionDeletionResponse.Inserted.Where(x => x.NewStatus == ActionStatus.INACTIVE)
                    .Select(x => new ResourceActionOrOverrideDelete
                    {
                        UuidType = UuidType.ACTION,
                        Uuid = x.ActionUuid,
                        UserUuid = actionLookups.TryGetValue(x.ActionUuid, out var action) ? action.UserUuid : Guid.Empty,
                        ManagementAssetUuid = actionLookups.TryGetValue(x.ActionUuid, out action) ? action.ManagementAssetUuid : Guid.Empty,
                        DeviceUuid = actionLookups.TryGetValue(x.ActionUuid, out action) ? action.DeviceUuid : Guid.Empty,
                    }).ToList();

                var overrideUuid = actionLookups.Values.Where(x => x.InternalCorrelationId == actionResponseFiltered.Select(x => x.Uuid).FirstOrDefault()).Select(x => x.OverrideUuid).FirstOrDefault();

                if (overrideUuid != Guid.Empty)
                {
                    var timelineOverride = await overrideService.GetOverridesByUuidsAsync(new List<Guid> { overrideUuid }, deviceStateEntity.TenantUuid, false, cancellationToken).ConfigureAwait(false);
                    var timelineOverrideModel = timelineOverride.FirstOrDefault();

                    if (timelineOverrideModel != null)
                    {
                        var timelineCriteriaScope = new TimelineCriteriaScope(
                                    timelineOverrideModel.UserUuid,
                                    timelineOverrideModel.ManagementAssetUuid,
                                    timelineOverrideModel.DeviceUuid,
                                    deviceStateEntity.TenantUuid);

                        deletedTimelineOverrides = ImmutableList.Create(timelineCriteriaScope);
                    }
                }

                overridesRequestedToDelete = await this.overrideService.DeleteOverridesAsync(deleteRequest.TenantUuid, Enumerable.Empty<Guid>(), cancellationToken).ConfigureAwait(false);
                inserted.AddRange(actionResponseFiltered);
                inserted.AddRange(overridesRequestedToDelete);
            }

            inserted.AddRange(deleteOverridesRequested);

            // Publish timeline events for deleted actions and overrides

            if (deletedTimelineActions.Count > 0 || deletedTimelineOverrides.Count > 0)
            {
                var timelineCriteriaScope = deletedTimelineActions.AddRange(deletedTimelineOverrides)
                        .Distinct()
                        .ToImmutableList();

                var execute = false;
                if (deleteOnetimeOverrides && actionUuids.Count > 0 && actionUuids.Count <= OverridesConstants.ActionsSupportedForTimelineCoreState)
                {
                    execute = true;
                }

                await this
                    .actionProvider
                    .ExecuteTimelineCorePipelineAsync(
                        execute: execute,
                        timelineCriteriaScope: timelineCriteriaScope,
                        overrideDeleteRequest: deleteRequest,
                        timelineDeletedActions: timelineActionDeleteModel,
                        deleteOnetimeOverrides: deleteOnetimeOverrides,
                        cancellationToken: cancellationToken)
                    .ConfigureAwait(false);
            }

            return new BulkResponse<ResourceActionOrOverrideDelete>(inserted, Enumerable.Empty<BulkResponseFault<ResourceActionOrOverrideDelete>>());
        }

        /// <inheritdoc/>
        public async Task UpdateActionsAsync(
            IEnumerable<ResourceActionResult> actionResults,
            IEnumerable<DesiredResource> desiredResources,
            Guid deviceUuid,
            Guid userUuid,
            Guid tenantUuid,
            IDictionary<string, string> metaData,
            CancellationToken cancellationToken)
        {
            var resourceActionResults = actionResults.ToList();
            var resultsByManagementAssetUuid = new Dictionary<Guid, ResourceActionResult>();

            foreach (var actionResult in actionResults)
            {
                resultsByManagementAssetUuid[actionResult.ManagementAssetUuid] = actionResult;
            }

            foreach (var desiredResource in desiredResources)
            {
                if (resultsByManagementAssetUuid.TryGetValue(desiredResource.ManagementAssetUuid, out var resourceActionResult))
                {
                    resourceActionResult.ParentManagementAssetUuid = desiredResource.ParentManagementAssetUuid;
                }
            }

            var existingActions = await this.actionProvider.GetManagementAssetUuidsWithActionIdsAsync(userUuid, deviceUuid, tenantUuid, cancellationToken).ConfigureAwait(false);

            var existingActionUuidLookup = new HashSet<Guid>(existingActions.Select(x => x.ActionUuid));
            var managementAssetUuids = resourceActionResults.Select(x => x.ManagementAssetUuid);
            var actionModels = await this.actionProvider.GetLatestActionsByManagementAssetUuidsAsync(userUuid, deviceUuid, managementAssetUuids, tenantUuid, cancellationToken).ConfigureAwait(false);

            var latestActionModelsLookup = actionModels.ToDictionary(x => x.ManagementAssetUuid);

            var overrideUuids = resourceActionResults.Where(x => x.OverrideUuid != Guid.Empty && x.OverrideUuid is not null).Select(x => x.OverrideUuid.Value).ToList();
            var overrideModels = await this.overrideService.GetOverridesByUuidsAsync(overrideUuids, tenantUuid, false, cancellationToken).ConfigureAwait(false);
            var overrideModelsLookup = overrideModels.ToDictionary(x => x.Uuid);

            for (var i = 0; i < resourceActionResults.Count; i++)
            {
                var resourceActionResult = resourceActionResults.ElementAt(i);
                var desiredResource = desiredResources.Where(x => x.ManagementAssetUuid == resourceActionResult.ManagementAssetUuid).FirstOrDefault();

                if (desiredResource is not null)
                {
                    resourceActionResult.ParentManagementAssetUuid = desiredResource.ParentManagementAssetUuid;
                }

                if (resourceActionResult.ActionCategory is null && resourceActionResult.ActionUuid is not null)
                {
                    if (latestActionModelsLookup.TryGetValue(resourceActionResult.ManagementAssetUuid, out ActionModel value))
                    {
                        resourceActionResult.ActionCategory = value.ActionCategory;
                    }
                }
            }

            this.MaintainFallBackDataForLatestActions(tenantUuid, latestActionModelsLookup, resourceActionResults, metaData);
            var actionResultsToProcess = new List<ResourceActionResult>();

            foreach (var result in resourceActionResults)
            {
                if (result.ActionStatus == ActionStatus.ERROR)
                {
                    throw new UnexpectedResultException("Action status cannot be 'ERROR'");
                }

                if (result.OverrideUuid == Guid.Empty)
                {
                    result.OverrideUuid = null;
                }

                if (result.ActionUuid.HasValue)
                {
                    actionResultsToProcess.Add(result);
                }
                else
                {
                    this.logger.LogInformation(
                    "Action model type creation. ManagementAssetUuid = '{0}'; ActivityDate = '{1}'.",
                    result.ManagementAssetUuid,
                    result.ActivityDate);

                    // For installed apps, user agent on mobile apps is different from action status endpoint.
                    // The app has a bug where activity date keeps getting updated, causing duplicate action updates with the same statuses.
                    // We needed to avoid this by ignoring the action with an activity date more recent than the last updated date.
                    var lastUpdated = existingActions.Where(x => x.ManagementAssetUuid == result.ManagementAssetUuid).Select(x => x.LastUpdated).FirstOrDefault();
                    if (!existingActionUuidLookup.Contains(result.ActionUuid.GetValueOrDefault()) && result.ActivityDate < lastUpdated)
                    {
                        this.logger.LogInformation("Action already present in DB, Activity Date is older than creation, So skipping this update. ActionUuid = '{0}', ManagementAssetUuid = '{1}'.", result.ActionUuid, result.ManagementAssetUuid);
                        continue;
                    }
                }
            }

            if (actionResultsToProcess.Any())
            {
                var (chunkCountTask, updatedActionModels) = await this.actionResultProcessor.ProcessBySkippingWrite(actionResultsToProcess, desiredResources, deviceUuid, userUuid, tenantUuid, metaData, cancellationToken).ConfigureAwait(false);

                if (updatedActionModels.Any())
                {
                    if (updatedActionModels.Any(a => a.ActionCategory == ActionCategory.CONFIG))
                    {
                        await this.overrideService.AddOverrideForMultiInstanceActions(updatedActionModels, cancellationToken).ConfigureAwait(false);
                    }

                    // Publish action event failures are logged in action sender itself using the device uuid , and will be updated via jobs subsequently.
                    if ((await chunkCountTask.ConfigureAwait(false)) == 1)
                    {
                        await this.actionResultProcessor.MaintainActionStatusUpdatedCountInitialInfo(
                            updatedActionModels,
                            productName: veriscopeProductName,
                            deviceUuid,
                            ConsumedFeatureCategories.CONFIGURATION,
                            repeat: 3,
                            delay: TimeSpan.FromSeconds(10),
                            cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <inheritdoc />
        public async Task<BulkResponse<ActionStatusRequest>> UpdateActionStatusAsync(
            DeviceStateEntity deviceState, IEnumerable<ActionStatusRequest> actionsStatus, CancellationToken cancellationToken)
        {
            this.logger.LogDebug("Fetching actions from the input");
            var requestsWithoutAdminActions = actionsStatus.Where(asr => !asr.IsAdminAction);
            var requestsWithAdminActions = actionsStatus.Where(asr => asr.IsAdminAction);
            List<BulkResponseFault<ActionStatusRequest>> adminFaults = new List<BulkResponseFault<ActionStatusRequest>>();
            var adminActionAuditV2StatusRequests = new List<AdminActionAuditV2StatusWithProperties>();

            if (requestsWithAdminActions.Any())
            {
                (requestsWithoutAdminActions, adminFaults, adminActionAuditV2StatusRequests) = await this.adminActionProvider.HandleAdminActionStatusWithPredictionAsync(requestsWithAdminActions, requestsWithoutAdminActions, deviceState, cancellationToken).ConfigureAwait(false);
            }

            var actionsStatusLookup = requestsWithoutAdminActions.ToDictionary(r => r.ActionUuid);
            var updatedActionModels = await this.actionProvider
                .UpdateActionsStatusByIdAsync(
                    deviceState.TenantUuid, actionsStatus, cancellationToken,
                    source: ActionSource.API)
                .ConfigureAwait(false);

            this.logger.LogDebug("Fetched actions with the status request from the input.");

            bool shouldProcessActions((ActionModel, ActionModel) action)
            {
                if (action.Item2.LastModifiedTime - action.Item1.LastModifiedTime == TimeSpan.Zero)
                {
                    return true;
                }

                var adminActionRequest = actionsStatusLookup.TryGetValue(action.Item2.ActionUuid, out var actionStatusRequest) && actionStatusRequest is not null && (actionStatusRequest.IsAdminAction || actionStatusRequest.Prediction is not null);

                AdminActionV2 actionV2 = new AdminActionV2();

                if (adminActionRequest)
                {
                    if (actionStatusRequest!.Prediction is not null)
                    {
                        actionV2 = AdminActionPropertyMapper.CreateAdminActionFromActionStatusRequest(actionStatusRequest, deviceState.TenantUuid);
                    }
                    else
                    {
                        actionV2 = AdminActionPropertyMapper.CreateAdminActionFromActionModel(action.Item1, deviceState.TenantUuid);
                    }

                    var hasPrediction = adminActionAuditV2StatusRequests.Exists(x => x.ActionId == actionV2.ActionId);

                    if (actionV2?.Properties is not null && actionV2.Properties.ContainsKey(AdminActionPropertyToken.PropertiesKey))
                    {
                        var isNoChangePredictionDecision = CommandStatusPrediction.IsNoChangeType(actionV2!.Properties![AdminActionPropertyToken.PropertiesKey], this.logger);

                        if (isNoChangePredictionDecision && hasPrediction)
                        {
                            var qualifyAction = action.Item2.LastModifiedTime - action.Item1.LastModifiedTime >= TimeSpan.FromSeconds(AdminActionPropertyToken.NoChangeSuccessActionUpdateDelaySeconds)
                            && action.Item2.LastModifiedTime - action.Item1.LastModifiedTime <= TimeSpan.FromSeconds(AdminActionPropertyToken.NoChangeSuccessActionUpdateSLASeconds);

                            if (qualifyAction)
                            {
                                this.logger.LogInformation(
                                "Process a no change SUCCESS admin action status update. ActionStatusRequest Uuid: {ActionUuid}; ActionStatus: {ActionStatus}; Prediction Decision: {Decision}; Properties: {Properties}. ActionModel Prediction Status: {PredictionStatus}; Prediction Decision: {PredictionDecision}; Properties: {ModelProperties}.",
                                actionStatusRequest!.ActionUuid,
                                actionV2!.Status,
                                actionStatusRequest.Prediction.Decision,
                                actionV2!.Properties![AdminActionPropertyToken.PropertiesKey],
                                AdminActionV2.PredictionStatus(action.Item1.MetaData!),
                                AdminActionV2.PredictionDecision(action.Item1.MetaData!),
                                JsonAppSerializer.Serialize(action.Item1.MetaData));
                                return true;
                            }
                            else
                            {
                                this.logger.LogInformation(
                                "Skip and ignore admin action status processing of a no change SUCCESS admin action update. ActionStatusRequest Uuid: {ActionUuid}; ActionStatus: {ActionStatus}; Prediction Decision: {Decision}; Properties: {Properties}. ActionModel Prediction Status: {PredictionStatus}; Prediction Decision: {PredictionDecision}; Properties: {ModelProperties}.",
                                actionStatusRequest!.ActionUuid,
                                actionV2!.Status,
                                actionStatusRequest.Prediction.Decision,
                                actionV2!.Properties![AdminActionPropertyToken.PropertiesKey],
                                AdminActionV2.PredictionStatus(action.Item1.MetaData!),
                                AdminActionV2.PredictionDecision(action.Item1.MetaData!),
                                JsonAppSerializer.Serialize(action.Item1.MetaData));
                                return false;
                            }
                        }
                    }
                    else
                    {
                        var qualifyAction = ActionStatusQualifyForUpdate(action, AdminActionPropertyToken.NoPredictionAdminActionTimelineUpdateSLASeconds);
                        if (qualifyAction)
                        {
                            this.logger.LogInformation(
                                "Process a non-old update admin action status update. ActionStatusRequest Uuid: {ActionUuid}; ActionStatus: {ActionStatus}; Prediction Decision: {Decision}; Properties: {Properties}. ActionModel Prediction Status: {PredictionStatus}; Prediction Decision: {PredictionDecision}; Properties: {ModelProperties}.",
                                actionStatusRequest!.ActionUuid,
                                actionV2!.Status,
                                actionStatusRequest.Prediction?.Decision,
                                actionV2!.Properties?[AdminActionPropertyToken.PropertiesKey],
                                AdminActionV2.PredictionStatus(action.Item1.MetaData!),
                                AdminActionV2.PredictionDecision(action.Item1.MetaData!),
                                JsonAppSerializer.Serialize(action.Item1.MetaData));
                            return true;
                        }
                        else
                        {
                            this.logger.LogInformation(
                                "Skip an old update admin action status update. ActionStatusRequest Uuid: {ActionUuid}; ActionStatus: {ActionStatus}; Prediction Decision: {Decision}; Properties: {Properties}. ActionModel Prediction Status: {PredictionStatus}; Prediction Decision: {PredictionDecision}; Properties: {ModelProperties}.",
                                actionStatusRequest!.ActionUuid,
                                actionV2!.Status,
                                actionStatusRequest.Prediction?.Decision,
                                actionV2!.Properties?[AdminActionPropertyToken.PropertiesKey],
                                AdminActionV2.PredictionStatus(action.Item1.MetaData!),
                                AdminActionV2.PredictionDecision(action.Item1.MetaData!),
                                JsonAppSerializer.Serialize(action.Item1.MetaData));
                            return false;
                        }
                    }
                }

                return true;
            }

            var updatedActions = updatedActionModels.Where(m => m.Item1.LastModifiedTime != m.Item2.LastModifiedTime).Where(action => shouldProcessActions(action));

            // check if there is an anamoly , where which ever api sending success admin actions were actually send with in 5 mints of action generation.
            // if we don't do this there is a chance for action to be in desired status , though device is in correct status.
            var adminActions = updatedActions
                .Where(c => c.Item1.TargetPath == null
                            || c.Item1.TargetPath.Any(t => t.StartsWith(AdminActionsConstants.AdminActionApiPathParameter)));

            var adminActionsTriggeredAfter5Mints = adminActions.Where(c => c.Item2.LastModifiedTime - c.Item1.LastModifiedTime > TimeSpan.FromMinutes(5));
            if (adminActionsTriggeredAfter5Mints.Any() && deviceState != null)
            {
                this.eventLogProvider.BuildSupressedEvents(deviceState, adminActionsTriggeredAfter5Mints.Select(c => c.Item2));
            }

            var updatedActionsResults = await this.adminActionProvider.ApproximateAdminActionsStatusUpdateResultsForCommandAsync(updatedActions, cancellationToken);

            var currentActionStatusMap = actionsStatus
            .ToDictionary(x => x.ActionUuid);

            // No need to pass on BLOCKED -> INITIALIZED actions to EL
            var blockedActionsToBeInitialized = this.GetBlockedActionsToBeInitialized(
                updatedActionModels.Select(x => x.Item2),
                oldActionStatusMap: updatedActionModels.ToDictionary(x => x.Item1.ActionUuid, x => x.Item1),
                currentActionStatusMap: currentActionStatusMap);

            var requestsWithoutAdminActionsResult = requestsWithoutAdminActions.Select(req => updatedActionsResults.ContainsKey(req.ActionUuid) ? updatedActionsResults[req.ActionUuid]?.UpdateSuccessful : false);

            var result = actionsStatus.Zip(
                requestsWithoutAdminActionsResult,
            (req, success) => new ActionStatusUpdateResult
            {
                UpdateSuccessful = success,
                Uuid = req.Uuid,
                ActionUuid = req.ActionUuid,
                ManagementAssetUuid = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.ManagementAssetUuid).FirstOrDefault(),
                OldStatus = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.DisableStatus ? u.Item2.DisableActionStatus.GetValueOrDefault() : u.Item2.Status).FirstOrDefault(),
                OldStatusReason = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.DisableStatus
                        ? u.Item2.DisableActionReason.GetValueOrDefault()
                        : u.Item2.StatusReason).FirstOrDefault(),
                OldStatusReasonDescription = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.DisableStatus
                        ? u.Item2.DisableActionReasonDescription.GetValueOrDefault()
                        : u.Item2.StatusReasonDescription).FirstOrDefault(),
                NewStatus = req.ActionStatus,
                NewStatusReason = req.StatusReason,
                NewStatusReasonDescription = req.StatusReasonDescription,
                DeployTimeout = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.ActionTimeout).FirstOrDefault(),
                InActiveTimeout = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.InActiveTimeout).FirstOrDefault(),
                SequenceNumber = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.SequenceNumber).FirstOrDefault(),
                OverrideUuid = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                    .Select(u => u.Item2.OverrideUuid).FirstOrDefault(),
                ActionCategory = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                   .Select(u => u.Item2.ActionCategory).FirstOrDefault(),
                Source = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                   .Select(u => u.Item2.Source).FirstOrDefault(),
                ActivityDate = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                   .Select(u => u.Item2.MetaData is null ? null : u.Item2.MetaData.ToActionDateMetaData()).FirstOrDefault(),
                ModuleName = updatedActions.Where(u => req.ActionUuid == u.Item2.ActionUuid)
                   .Select(u => u.Item2.ModuleName).FirstOrDefault(),
            })

            // Filter out actions that are not updated more than 5 minutes
            .Except(updatedActions.Where(u => u.Item2.LastModifiedTime - u.Item1.LastModifiedTime < TimeSpan.FromMinutes(5)).Select(
                x =>
                {
                    var actionStatus = actionsStatusLookup[x.Item1.ActionUuid];
                    return new ActionStatusUpdateResult
                    {
                        ActionUuid = x.Item1.ActionUuid,
                        Uuid = actionStatus.Uuid,
                        ManagementAssetUuid = x.Item1.ManagementAssetUuid,
                        OldStatus = x.Item1.DisableStatus
                            ? x.Item1.DisableActionStatus.GetValueOrDefault()
                            : x.Item1.Status,
                        OldStatusReason = x.Item1.DisableStatus
                            ? x.Item1.DisableActionReason.GetValueOrDefault()
                            : x.Item1.StatusReason,
                        OldStatusReasonDescription = x.Item1.DisableStatus
                            ? x.Item1.DisableActionReasonDescription.GetValueOrDefault()
                            : x.Item1.StatusReasonDescription,
                        NewStatus = actionStatus.ActionStatus,
                        NewStatusReason = actionStatus.StatusReason,
                        NewStatusReasonDescription = actionStatus.StatusReasonDescription,
                        DeployTimeout = x.Item1.ActionTimeout,
                        InActiveTimeout = x.Item1.InActiveTimeout,
                        SequenceNumber = x.Item1.SequenceNumber,
                        OverrideUuid = x.Item1.OverrideUuid,
                        ActionCategory = x.Item1.ActionCategory,
                        Source = x.Item1.Source,
                        ActivityDate = actionStatus.Metadata is null ? null : actionStatus.Metadata.ToActionDateMetaData(),
                        ModuleName = x.Item1.ModuleName,
                    };
                }));

            // update the status into the database and then pass it to the event log provider
            var adminFaultsRemoved = this.FilterAdminActionsFromFaults(adminFaults, updatedActionsResults.Values);

            if (updatedActionsResults.Any())
            {
                var adminFaultAuditV2StatusRequestsRemoved = new HashSet<Guid>(adminActionAuditV2StatusRequests.Where(x => x.ActionStatusRequest is not null)
                    .Select(x => (x.ActionStatusRequest, updatedActionsResults.ContainsKey(x.ActionStatusRequest!.ActionUuid)))
                    .Where(x => x.Item2)
                    .Select(x => x.ActionStatusRequest!.Uuid));

                if (adminFaultAuditV2StatusRequestsRemoved.Count < adminActionAuditV2StatusRequests.Count)
                {
                    var requestsToAudit = adminActionAuditV2StatusRequests.Where(x => !adminFaultAuditV2StatusRequestsRemoved.Contains(x.BulkResponseActionUuid));
                    await this.adminActionProvider.AuditActionStatusRequests(requestsToAudit, deviceState, cancellationToken).ConfigureAwait(false);
                }
            }

            var updatedActionUuids = new HashSet<Guid>(updatedActions.Select(x => x.Item2.ActionUuid));

            // To support backwards compatibility with old app version, we added BLOCKED -> INITIALIZED  transition not which might send this transition request.
            // via old app versions, should be removed in couple of releases.
            var faults = adminFaultsRemoved.Where(f => !(f.ErroCode == ErrorCode.INVALID_TRANSITION.ToString()
                && f.RequestItem.ActionStatus == ActionStatus.INITIALIZED
                && !updatedActionUuids.Contains(f.RequestItem.ActionUuid)))
                .Select(f => new BulkResponseFault<ActionStatusRequest>(f.ErroCode, f.Message, new ActionStatusRequest()
        {
                    ActionStatus = f.RequestItem.ActionStatus,
                    StatusReason = f.RequestItem.StatusReason,
                    StatusReasonDescription = f.RequestItem.StatusReasonDescription,
                    Metadata = f.RequestItem.Metadata,
                    ActionUuid = f.RequestItem.ActionUuid,
                    Prediction = f.RequestItem.Prediction,
                })).ToList();

            if (result.Any() && adminFaultsRemoved.Count < requestsWithAdminActions.Count())
            {
                await this.ProcessActionResultsPostActionStatusUpdateAsync(deviceState.TenantUuid, deviceState, result, cancellationToken).ConfigureAwait(false);
            }

            return new BulkResponse<ActionStatusRequest>(
                result.Select(r => new ActionStatusRequest
                {
                    Uuid = r.Uuid,
                    ActionUuid = r.ActionUuid,
                    ActionStatus = r.NewStatus,
                    StatusReason = r.NewStatusReason,
                    StatusReasonDescription = r.NewStatusReasonDescription,
                }),
                faults);
        }

        /// <inheritdoc />
        public async Task<List<UnifiedActionModel>> QueryActionsByFilterCriteriaAsync(IEnumerable<ActionsQueryRequest> actionQueries, Guid tenantUuid, CancellationToken cancellationToken)
        {
            return await this.actionProvider.QueryActionsByFilterCriteriaAsync(actionQueries, tenantUuid, cancellationToken).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task PurgeDuplicateStaleActionsAsync(
            IEnumerable<QueryFilterAttributeModel> queryFilterAttributes,
            CancellationToken cancellationToken)
        {
            if (queryFilterAttributes.Any())
            {
                await this.actionProvider.PurgeDuplicateStaleActionsAsync(
                    queryFilterAttributes,
                    cancellationToken).ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        public async Task<BulkResponse<ActionStatusModel>> UpdateActionsStatusV2Async(Guid tenantUuid, ActionStatusUpdateRequest request, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            var requestsWithoutAdminActions = request.ActionsStatus.Where(asr => !asr.IsAdminAction);
            var requestsWithAdminActions = request.ActionsStatus.Where(asr => asr.IsAdminAction);
            List<BulkResponseFault<ActionStatusRequest>> adminFaults = new List<BulkResponseFault<ActionStatusRequest>>();
            var adminActionAuditV2StatusRequests = new List<AdminActionAuditV2StatusWithProperties>();

            if (requestsWithAdminActions.Any())
            {
                (requestsWithoutAdminActions, adminFaults, adminActionAuditV2StatusRequests) = await this.adminActionProvider.HandleAdminActionStatusWithPredictionAsync(requestsWithAdminActions, requestsWithoutAdminActions, deviceState, cancellationToken, updateActionV2Status: true).ConfigureAwait(false);
            }

            var bulkUpdateResult = await this.actionProvider
                .UpdateActionsStatusV2Async(
                    tenantUuid, request.ActionsStatus, false, cancellationToken).ConfigureAwait(false);

            var updatedActionModels = bulkUpdateResult.Updated?.Select(x => x.Item2)?.Union(bulkUpdateResult.Inserted) ?? Enumerable.Empty<ActionModel>();

            if (updatedActionModels.Any())
            {
                await this.actionResultProcessor.MaintainActionStatusUpdatedCountInitialInfo(
                    updatedActionModels,
                    productName: veriscopeProductName,
                    deviceState!.Uuid,
                    ConsumedFeatureCategories.CONFIGURATION,
                    repeat: 3,
                    delay: TimeSpan.FromSeconds(10),
                    cancellationToken).ConfigureAwait(false);

                if (requestsWithAdminActions.Any())
                {
                    var adminFaultsRemoved = this.FilterAdminActionsFromFaults(adminFaults, bulkUpdateResult.AdminActionUpdateStatusResults);

                    if (bulkUpdateResult.AdminActionUpdateStatusResults.Count != 0)
                    {
                        var adminFaultAuditV2StatusRequestsRemoved = new HashSet<Guid>(adminActionAuditV2StatusRequests.Where(x => x.ActionStatusRequest is not null)
                        .Select(x => (x.ActionStatusRequest, bulkUpdateResult.AdminActionUpdateStatusResults.Any(a => a.Uuid == x.ActionStatusRequest!.ActionUuid)))
                        .Where(x => x.Item2)
                        .Select(x => x.ActionStatusRequest!.Uuid));

                        if (adminFaultAuditV2StatusRequestsRemoved.Count < adminActionAuditV2StatusRequests.Count)
                        {
                            var requestsToAudit = adminActionAuditV2StatusRequests.Where(x => !adminFaultAuditV2StatusRequestsRemoved.Contains(x.BulkResponseActionUuid));
                            await this.adminActionProvider.AuditActionStatusRequests(requestsToAudit, deviceState, cancellationToken).ConfigureAwait(false);
                        }
                    }

                    var updatedActionUuids = updatedActionModels.Select(a => a.ActionUuid);

                    // To support backwards compatibility with old app version, we added BLOCKED -> INITIALIZED  transition not which might send this transition request.
                    // via old app versions, should be removed in couple of releases.
                    adminFaults = adminFaultsRemoved.Where(f => !(f.ErroCode == ErrorCode.INVALID_TRANSITION.ToString()
                        && f.RequestItem.ActionStatus == ActionStatus.INITIALIZED
                        && !updatedActionUuids.Contains(f.RequestItem.ActionUuid)))
                .Select(f => new BulkResponseFault<ActionStatusRequest>(
                    f.ErroCode,
                    f.Message,
                    new ActionStatusRequest()
                    {
                        ActionStatus = f.RequestItem.ActionStatus,
                        StatusReason = f.RequestItem.StatusReason,
                        StatusReasonDescription = f.RequestItem.StatusReasonDescription,
                        Metadata = f.RequestItem.Metadata,
                        ActionUuid = f.RequestItem.ActionUuid,
                        Prediction = f.RequestItem.Prediction,
                    })).ToList();
                }
            }

            var fallbackFaultsForOldAppsWhichSendsBlockedToInitializedStatusRequest = bulkUpdateResult.Faults
                .Where(x => x.Exception is InvalidTransitionException)
                .Select(x => new BulkResponseFault<ActionStatusRequest>(
                    ErrorCode.INVALID_TRANSITION.ToString(),
                    x.Exception.Message,
                    x.RequestItem!.ToActionStatusRequest()));

            var bulkResponse = new BulkResponse<ActionStatusRequest>(
                bulkUpdateResult.Updated.Select(r => r.Item2.ToActionStatusRequest()).Union(bulkUpdateResult.Inserted.Select(r => r.ToActionStatusRequest())),
                adminFaults.Union(bulkUpdateResult.Faults.Select(x => new BulkResponseFault<ActionStatusRequest>(x.ErroCode, x.Message, x.RequestItem!.ToActionStatusRequest()))).Union(fallbackFaultsForOldAppsWhichSendsBlockedToInitializedStatusRequest));
            return bulkResponse.ToV2Response();
        }

        /// <inheritdoc />
        public async Task<BulkResponse<ActionStatusModel>> UpdateActionsStatusV2ByCriteriaAsync(
            Guid tenantUuid,
            BulkActionStatusUpdateRequest request,
            DeviceStateEntity deviceState,
            CancellationToken cancellationToken)
        {
            var bulkUpdateResult = await this.actionProvider
                .UpdateActionsStatusV2ByCriteriaAsync(
                    tenantUuid,
                    request.ActionsStatus.ToList(),
                    false,
                    null, // admin fail not allowed via this entry point.
                    cancellationToken).ConfigureAwait(false);

            var updatedActionModels = bulkUpdateResult.Updated?.Select(x => x.Item2)?.Union(bulkUpdateResult.Inserted) ?? Enumerable.Empty<ActionModel>();

            if (updatedActionModels.Any())
            {
                await this.actionResultProcessor.MaintainActionStatusUpdatedCountInitialInfo(
                    updatedActionModels,
                    productName: veriscopeProductName,
                    deviceState!.Uuid,
                    ConsumedFeatureCategories.CONFIGURATION,
                    repeat: 3,
                    delay: TimeSpan.FromSeconds(10),
                    cancellationToken).ConfigureAwait(false);
            }

            var fallbackFaultsForOldAppsWhichSendsBlockedToInitializedStatusRequest = bulkUpdateResult.Faults
                .Where(x => x.Exception is InvalidTransitionException)
                .Select(x => new BulkResponseFault<ActionStatusRequest>(
                    ErrorCode.INVALID_TRANSITION.ToString(),
                    x.Exception.Message,
                    x.RequestItem!.ToActionStatusRequest()));

            var bulkResponse = new BulkResponse<ActionStatusRequest>(
                bulkUpdateResult.Updated.Select(r => r.Item2.ToActionStatusRequest()).Union(bulkUpdateResult.Inserted.Select(r => r.ToActionStatusRequest())),
                bulkUpdateResult.Faults.Select(x => new BulkResponseFault<ActionStatusRequest>(x.ErroCode, x.Message, x.RequestItem!.ToActionStatusRequest())).Union(fallbackFaultsForOldAppsWhichSendsBlockedToInitializedStatusRequest));
            return bulkResponse.ToV2Response();
        }

        private static bool ActionStatusQualifyForUpdate((ActionModel, ActionModel) action, double reprocessActionTimeInterval)
        {
            var utcNow = DateTime.UtcNow;
            var actionMetadata = action.Item1.MetaData.ToDictionary();
            if (actionMetadata != null && actionMetadata.TryGetValue("force_sync", out var forceSyncValueString) && string.Equals(forceSyncValueString, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return (utcNow - action.Item2.LastModifiedTime).TotalSeconds > reprocessActionTimeInterval ?
                new[]
            {
                    ActionStatus.PROCESSED,
                    ActionStatus.IN_PROGRESS,
                    ActionStatus.FAILED,
                    ActionStatus.BLOCKED,
            }.Contains(action.Item2.Status) : new[]
            {
                    ActionStatus.FAILED,
                    ActionStatus.BLOCKED,
            }.Contains(action.Item2.Status);
        }

        /// <summary>
        /// Helper method to process the action results post status change.
        /// </summary>
        /// <param name="tenantUuid">Tenant uuid for which action had to be processed.</param>
        /// <param name="deviceState">The device State.</param>
        /// <param name="actionsResults">The successful action result for the status change.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A task.</returns>
        private async Task ProcessActionResultsPostActionStatusUpdateAsync(
            Guid tenantUuid,
            DeviceStateEntity deviceState,
            IEnumerable<ActionStatusUpdateResult> actionsResults,
            CancellationToken cancellationToken)
        {
            // Publish event logs for the success updated admin action models.
            var successfulUpdates = actionsResults.Where(r => r.UpdateSuccessful.GetValueOrDefault()).ToList();
            if (successfulUpdates.Count > 0)
            {
                await this.PublishEventLogsForActions(deviceState, cancellationToken, successfulUpdates)
                    .ConfigureAwait(false);

                var nonAdminActions = successfulUpdates
                    .Where(r => !(r.ActionCategory == LanvaRen.UEM.DesiredStateManagement.Entity.ActionCategory.ADMIN_ACTION)).ToList();
                if (nonAdminActions.Count > 0)
                {
                    var enrollmentUserUuid = deviceState.EnrollmentUserUuid;
                    var deviceUuid = deviceState.Uuid;
                    var actions = nonAdminActions.Select(
                        r =>
                        {
                            r.TenantUuid = deviceState.TenantUuid;
                            return r.ToActionModel();
                        })
                        .ToList();

                    var blockedReprocessedActionUuids = new HashSet<Guid>(actionsResults.Where(
                        r => r.OldStatus == ActionStatus.BLOCKED && r.NewStatus == ActionStatus.INITIALIZED).Select(r => r.ActionUuid));
                    await this.overrideService.UpdateOnetimePersistableStatusesAsync(
                        tenantUuid, enrollmentUserUuid, deviceUuid, actions, cancellationToken, blockedReprocessedActionUuids).ConfigureAwait(false);
                    await this.conflictStateProvider.UpdateConflictResolutionStatesAsync(actions, cancellationToken).ConfigureAwait(false);

                    await this.PublishActionEvents(actions, new List<DeviceStateEntity> { deviceState }, cancellationToken).ConfigureAwait(false);
                    await this.overrideService.PurgeStaleOneTimeOverridesForTerminalActionsAsync(tenantUuid, nonAdminActions, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// To publish event logs for actions.
        /// </summary>
        /// <param name="deviceState">The device state.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="successfulUpdates">The successful updates.</param>
        /// <returns>A task.</returns>
        private async Task PublishEventLogsForActions(DeviceStateEntity deviceState, CancellationToken cancellationToken, List<ActionStatusUpdateResult> successfulUpdates)
        {
            var updatedValues = successfulUpdates.Select(
                r =>
                {
                    r.TenantUuid = deviceState.TenantUuid;
                    var actionModel = r.ToActionModel();
                    var oldActionModel = actionModel.DeepClone(); // creating clone
                    oldActionModel.Status = r.OldStatus;
                    oldActionModel.StatusReason = r.OldStatusReason;
                    oldActionModel.StatusReasonDescription = r.OldStatusReasonDescription;
                    return (actionModel, oldActionModel);
                }).ToList();

            var oldActionStatusMap = updatedValues.ToDictionary(x => x.oldActionModel.ActionUuid, x => x.oldActionModel);

            var actions = updatedValues.Select(x => x.actionModel).ToList();

            await this.eventLogProvider.BuildAndPublishActionStatusUpdatedEventAsync(actions, new List<DeviceStateEntity> { deviceState }, oldActionStatusMap, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Helper method to filter out admin actions from faults.
        /// </summary>
        /// <param name="faults">Faults from action update request.</param>
        /// <param name="actionModels">Admin Action models.</param>
        /// <returns>Filtered faults.</returns>
        private List<BulkResponseFault<ActionStatusRequest>> FilterAdminActionsFromFaults(List<BulkResponseFault<ActionStatusRequest>> faults, IEnumerable<AdminActionUpdateStatusResult> actionModels)
        {
            var actionLookup = actionModels.ToLookup(x => x.Uuid);

            return actionLookup.Count > 0 ? faults.Where(f => !actionLookup.Contains(f.RequestItem.ActionUuid)).ToList() : faults;
        }

        /// <summary>
        /// Get all BLOCKED --> INITIALIZED reprocessed actions.
        /// </summary>
        /// <param name="updatedActions">Existing updated actions (before actual update).</param>
        /// <param name="oldActionStatusMap">Old actions action - status map.</param>
        /// <param name="currentActionStatusMap">Current actions action - status map.</param>
        /// <returns>Set of blocked actions that are being reprocessed.</returns>
        private HashSet<Guid> GetBlockedActionsToBeInitialized(
            IEnumerable<ActionModel> updatedActions,
            Dictionary<Guid, ActionModel> oldActionStatusMap,
            Dictionary<Guid, ActionStatusRequest> currentActionStatusMap)
        {
            HashSet<Guid> blockedActionsToBeInitialized = new HashSet<Guid>(updatedActions
                .Where(action =>
                oldActionStatusMap.TryGetValue(action.ActionUuid, out var oldAction) && oldAction.Status is ActionStatus.BLOCKED
                && currentActionStatusMap.TryGetValue(action.ActionUuid, out var currentEntry) && currentEntry.ActionStatus is ActionStatus.INITIALIZED)
                .Select(action => action.ActionUuid));
            return blockedActionsToBeInitialized;
        }
    }
}
