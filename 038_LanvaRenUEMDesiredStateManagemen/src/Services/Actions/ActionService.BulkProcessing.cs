/*
 * Reconciles batches of incoming action requests with stored actions, and passes filtered queries
 * and stale-action purges through to actionProvider. ProcessActionsBulkAsync checks every request,
 * then loads existing actions for the device, tenant and user of each request. It passes each
 * request, the loaded actions and a shared list of matched action ids to
 * DetermineIfAddOrUpdateActionRequest, which splits the request into creates and updates. Loaded
 * actions whose ids were not matched are dropped before everything goes to SaveActionsAsync. That
 * method saves and publishes creates before updates and returns only the actions whose status is
 * INITIALIZED.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ActionRequest = LanvaRen.UEM.DesiredStateManagement.Entity.ActionRequest;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public partial class ActionService : IActionService
    {
        /// <summary>
        /// Any exception, including the argument checks below failing, is caught and logged, so
        /// callers never see a purge failure and get no deleted count back.
        /// </summary>
        public async Task PurgeDuplicateStaleActionsAsync(IEnumerable<QueryFilterAttributeModel> queryFilterAttributes,
                                                          CancellationToken cancellationToken)
        {
            try
            {
                Ensure.That(queryFilterAttributes)
                    .IsNotNull();

                // An empty collection throws here, but the catch below turns that into a logged
                // error.
                CollectionEnsureHelper.EnsureThatHasItems(queryFilterAttributes, nameof(queryFilterAttributes),
                    options => options.WithMessage("PurgeDuplicateStaleActionsAsync : Received empty QueryFilterAttributeModel"));

                var deletedCount = await actionProvider.FilterAndPurgeDuplicateStaleActionsAsync(queryFilterAttributes, cancellationToken)
                    .ConfigureAwait(false);
                logger.LogDebug("Purged {PurgedActionsCount} stale actions with {queryFilterAttributes}.", deletedCount, queryFilterAttributes);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "An error occurred while purging stale actions with {queryFilterAttributes}.", queryFilterAttributes);
            }
        }

        /// <summary>
        /// Unlike the purge, a failed check here throws to the caller; an all-zero tenant id is
        /// rejected before the provider is called.
        /// </summary>
        public async Task<List<UnifiedActionModel>> QueryActionsByFilterCriteriaAsync(IEnumerable<ActionsQueryRequest> actionQueries,
                                                                    Guid tenantUuid,
                                                                    CancellationToken cancellationToken)
        {
            Ensure.That(actionQueries, nameof(actionQueries))
                .IsNotNull();

            Ensure.That(tenantUuid, nameof(tenantUuid))
                .IsNotDefault();

            return await actionProvider.QueryActionsByFilterCriteriaAsync(actionQueries, tenantUuid, cancellationToken).ConfigureAwait(false);
        }

        public async Task<List<ActionModel>> ProcessActionsBulkAsync(IEnumerable<ActionRequest> actionRequests,
                                                                     double reprocessActionTimeInterval,
                                                                     CancellationToken cancellationToken)
        {
            Ensure.That(actionRequests, nameof(actionRequests))
                .IsNotNull();

            // The input is read once into a list so that validation, the filter projection, the
            // matching loop and the device state list all see the same requests.
            var processingActionRequests = actionRequests.ToList();
            // Every request is checked before anything is loaded or saved, so one request with a
            // missing device state or a default id throws and stops the whole batch.
            processingActionRequests.ForEach(action =>
            {
                Ensure.That(action.DeviceState, nameof(action.DeviceState))
                .IsNotNull();

                Ensure.That(action.DeviceState.EnrollmentUserUuid, nameof(action.DeviceState.EnrollmentUserUuid))
                    .IsNotDefault();

                Ensure.That(action.DeviceState.Uuid, nameof(action.DeviceState.Uuid))
                .IsNotDefault();

                Ensure.That(action.DeviceState.TenantUuid, nameof(action.DeviceState.TenantUuid))
                    .IsNotDefault();
            });

            List<ActionModel> actionsAdded = new List<ActionModel>();
            List<ActionModel> actionsUpdated = new List<ActionModel>();
            // This projection is lazy and makes one filter per request; requests that share a
            // device, tenant and user give identical filters, which are passed on as they are.
            var queryFilterAttributes = processingActionRequests.Select(a => new QueryFilterAttributeModel
            {
                DeviceUuid = a.DeviceState.Uuid,
                TenantUuid = a.DeviceState.TenantUuid,
                UserUuid = a.DeviceState.EnrollmentUserUuid,
            });

            var existingActions = new List<ActionModel>();
            // This list is shared by every DetermineIfAddOrUpdateActionRequest call in the loop
            // and is then used to decide which loaded actions are kept.
            var markedAsMatched = new List<Guid>();

            existingActions.AddRange(await actionProvider.LoadAllActionsAsync(queryFilterAttributes,
                cancellationToken).ConfigureAwait(false));

            foreach (var request in processingActionRequests)
            {
                var (createActionModels, updateActionModels) = DetermineIfAddOrUpdateActionRequest(request, existingActions, markedAsMatched);

                actionsAdded.AddRange(createActionModels);
                actionsUpdated.AddRange(updateActionModels);

            }
            var notMatchedExistingActions = existingActions.Where(ignoredAction => !markedAsMatched.Contains(ignoredAction.ActionUuid));
            // Only existing actions whose ActionUuid was marked are kept, so the update step
            // receives just the stored actions that matched a request.
            existingActions.RemoveAll(action => !markedAsMatched.Contains(action.ActionUuid));

            logger.LogDebug("Filtered out existing actions that didn't match with incoming actions. {@ignoredActions} and {@existingActionsAfterFiltering}",
                            notMatchedExistingActions, existingActions);

            // Every request's device state goes to SaveActionsAsync, which needs at least one for
            // event publishing.
            var deviceStateList = processingActionRequests.Select(a => a.DeviceState).ToList();

            return await SaveActionsAsync(actionsAdded, actionsUpdated, existingActions,
                deviceStateList, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);
        }

        public async Task<List<ActionModel>> SaveActionsAsync(IList<ActionModel>? actionsAdded,
                                                              IList<ActionModel>? actionsUpdated,
                                                              IEnumerable<ActionModel> existingActions,
                                                              List<DeviceStateEntity> deviceStateList,
                                                              double reprocessActionTimeInterval,
                                                              CancellationToken cancellationToken)
        {
            Ensure.That(deviceStateList, nameof(deviceStateList)).IsNotNull();
            // At least one device state is required even when there is nothing to add or update;
            // an empty list throws.
            Ensure.That(deviceStateList.Count, nameof(deviceStateList)).IsGt(0);

            // New actions are saved before their create event and action events are published.
            if (actionsAdded != null && actionsAdded.Count > 0)
            {
                await actionProvider.SaveActionsAsync(actionsAdded, cancellationToken).ConfigureAwait(false);
                await eventLogProvider.BuildAndPublishActionCreateEventAsync(actionsAdded.ToArray(), deviceStateList, cancellationToken).ConfigureAwait(false);
                await PublishActionEvents(actionsAdded.ToList(), deviceStateList, cancellationToken).ConfigureAwait(false);
            }

            if (actionsUpdated != null && actionsUpdated.Count > 0)
            {
                // The list returned by ProcessAndSaveUpdatedActionsAsync replaces the incoming
                // updates. That method also receives the existing actions and the reprocess
                // interval, and its list is what gets published and returned.
                actionsUpdated = await ProcessAndSaveUpdatedActionsAsync(actionsUpdated, existingActions, reprocessActionTimeInterval, deviceStateList, cancellationToken).ConfigureAwait(false);
                await PublishActionEvents(actionsUpdated.ToList(), deviceStateList, cancellationToken).ConfigureAwait(false);
            }

            logger.LogDebug("added and updated actions {@ActionsAdded}, {@ActionsUpdated}", actionsAdded, actionsUpdated);
            // A null update list becomes empty so that the Concat below is valid.
            actionsUpdated ??= new List<ActionModel>();

            // For example, two added actions in INITIALIZED status plus one processed update in
            // another status returns just the two added actions.
            var addedAndUpdated = actionsAdded == null ? actionsUpdated : actionsAdded.Concat(actionsUpdated);
            return addedAndUpdated.Where(x => x.Status == ActionStatus.INITIALIZED).ToList();
        }
    }
}
