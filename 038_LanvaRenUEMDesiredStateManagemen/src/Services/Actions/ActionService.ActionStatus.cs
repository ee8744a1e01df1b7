/*
 * Records the statuses a device reports for a batch of actions. Each request is matched by action
 * UUID against the actions stored for the device's user, device and tenant, and any request with
 * no stored match is sent to the admin-action provider instead. The matched actions and the
 * collections built here then pass in order through fault filtering, status persistence, one-time
 * override and conflict-resolution updates, and event publishing. The result is a bulk response
 * giving the request count and the requests that failed.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using EnsureThat;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.Telemetry;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Service implementation for the actions
    /// </summary>
    public partial class ActionService : IActionService
    {
        /// <summary>
        /// Updates the action status.
        /// </summary>
        /// <param name="actionsStatus">The actions.</param>
        /// <param name="deviceState">State of the device.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// Task represents Async calls.
        /// </returns>
        public async Task<BulkResponse<ActionStatusRequest>> UpdateActionStatusAsync(DeviceStateEntity deviceState, IEnumerable<ActionStatusRequest> actionsStatus, CancellationToken cancellationToken)
        {
            // Both arguments are checked before any dereference, because the device identifiers
            // below are read from deviceState.
            EnsureThat.Ensure.That(actionsStatus).IsNotNull();
            EnsureThat.Ensure.That(deviceState).IsNotNull();

            var deviceUuid = deviceState.Uuid;
            var tenantUuid = deviceState.TenantUuid;
            var userUuid = deviceState.EnrollmentUserUuid;
            var organizationGroupUuid = deviceState.OrganizationGroupUuid;

            // Every identifier is required, since the user, device and tenant UUIDs scope the
            // action query and the override updates.
            EnsureThat.Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            EnsureThat.Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            EnsureThat.Ensure.That(userUuid, nameof(userUuid)).IsNotDefault();
            EnsureThat.Ensure.That(organizationGroupUuid, "organizationGroupUuId").IsNotDefault();

            // ToDictionary throws if two requests share an ActionUuid, so a batch may report each
            // action at most once.
            Dictionary<Guid, ActionStatusRequest> actionStatusUuidMap = actionsStatus.ToDictionary(x => x.ActionUuid, x => x);
            // Local predicate that keeps only loaded actions the device actually reported on.
            bool FilterActionsOnProvidedStatus(ActionModel action) => actionStatusUuidMap.ContainsKey(action.ActionUuid);

            var queryFilterAttributes = new QueryFilterAttributeModel()
            {
                UserUuid = userUuid,
                DeviceUuid = deviceUuid,
                TenantUuid = tenantUuid
            };

            // The provider returns every action for this user, device and tenant. The filter
            // narrows that list to the reported ones, so `actions` never holds more entries than
            // there are distinct request UUIDs.
            var actions = (await this.actionProvider.LoadAllActionsAsync(new List<QueryFilterAttributeModel> { queryFilterAttributes }, cancellationToken).ConfigureAwait(false))
                 .Where(FilterActionsOnProvidedStatus)
                 .ToList();

            // These start empty and are handed to the helper calls below. The event publishing
            // further down reads them.
            var actionUuidMap = new Dictionary<Guid, ActionModel>();
            var actionsUpdated = new List<ActionModel>();
            var adminActionsUpdated = new List<AdminActionUpdateStatusResult>();

            /*
                get list of adminActions from updateActionStatusRequest
                update from database and get model
                update in final response
                pass in updateStatus with models
            */
            if (actionsStatus.Count() != actions.Count)
            {
                // A count mismatch means some requests had no stored action. For example, with 3
                // requests and 2 matches, 1 request is left over. The lookup gives a membership
                // test over the matched UUIDs.
                var persistedActionsMap = actions.ToLookup(x => x.ActionUuid);

                // Requests whose UUID is not among the stored actions are treated as admin-action
                // statuses. Models with an empty Uuid are dropped before the update.
                var adminActionsStatus = actionsStatus.Where(x => !persistedActionsMap.Contains(x.ActionUuid))
                                                      .Select(x => new AdminActionUpdateStatusModel(x))
                                                      .Where(x => x.Uuid != Guid.Empty)
                                                      .ToList();

                adminActionsUpdated = await this.adminActionProvider.UpdateAdminActionStatusAsync(adminActionsStatus, cancellationToken).ConfigureAwait(false);
            }

            // Create list of faulted admin action requests
            var failedBulkRequests = FilterFaultsAndUpdateActionStatusWithEventLogs(actionsStatus, actions, actionsUpdated, actionUuidMap);

            // Admin-action results only exist when the mismatch branch ran and the provider
            // returned updates.
            if (adminActionsUpdated.Count > 0)
            {
                // Requests the admin-action update handled are taken out of the failure list,
                // because the regular action path had no stored action for them.
                failedBulkRequests = FilterAdminActionsFromFaults(failedBulkRequests, adminActionsUpdated);

                await eventLogProvider.BuildAndPublishAdminActionUpdateEventAsync(
                    adminActionsUpdated, [deviceState],
                    cancellationToken).ConfigureAwait(false);
            }

            // This is computed before persistence, using the reported statuses and the map filled
            // by the fault helper.
            var actionUuidsToBeInitialized = GetBlockedActionsToBeInitialized(actions, actionUuidMap, actionStatusUuidMap);

            bool statusCodeUpdate = false;

            // Persistence and the override update are skipped when no reported UUID matched a
            // stored action.
            if (actions.Any())
            {
                // The returned flag later decides whether stale one-time overrides are purged.
                statusCodeUpdate = await actionProvider.UpdateActionStatusAsync(actions, cancellationToken).ConfigureAwait(false);
                await overrideService.UpdateOnetimePersistableStatusesAsync(tenantUuid, userUuid, deviceUuid, actions, cancellationToken, actionUuidsToBeInitialized).ConfigureAwait(false);
            }

            // Conflict-resolution states are updated even when `actions` is empty.
            await conflictStateProvider.UpdateConflictResolutionStatesAsync(actions, cancellationToken).ConfigureAwait(false);

            // Publishes using the updated list and the UUID map built by the fault helper, scoped
            // to this single device.
            await eventLogProvider.BuildAndPublishActionStatusUpdatedEventAsync(
                actionsUpdated,
                new List<DeviceStateEntity> { deviceState },
                actionUuidMap,
                cancellationToken).ConfigureAwait(false);

            await PublishActionEvents(actions, [deviceState], cancellationToken).ConfigureAwait(false);

            // Purging runs only when the provider reported a status update, and is based on the
            // results derived from the actions and the map.
            if (statusCodeUpdate)
            {
                //Purge one-time overrides that are in terminal states
                await overrideService.PurgeStaleOneTimeOverridesForTerminalActionsAsync(tenantUuid, actions.ToActionStatusUpdateResults(actionUuidMap, statusCodeUpdate), cancellationToken).ConfigureAwait(false);
            }

            // The total is the request count, so requests handled as admin actions still count
            // toward it.
            return new BulkResponse<ActionStatusRequest>(actionsStatus.Count(), failedBulkRequests);
        }
    }
}
