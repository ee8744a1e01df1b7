using LanvaRen.UEM.DesiredStateManagement.APIClient.Services.DeviceCommand;
using LanvaRen.UEM.DesiredStateManagement.Constants;
using LanvaRen.UEM.DesiredStateManagement.DataAccess.Provider.Actions;
using LanvaRen.UEM.DesiredStateManagement.DataAccess.Provider.Actions.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.DataAccess.Provider.Actions.ConflictState;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action.EntitlementActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.PlatformSpecific;
using LanvaRen.UEM.DesiredStateManagement.Entity.Settings;
using LanvaRen.UEM.DesiredStateManagement.Entity.Telemetry;
using LanvaRen.UEM.DesiredStateManagement.Entitlement;
using LanvaRen.UEM.DesiredStateManagement.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Helpers;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Properties;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions.Override;
using LanvaRen.UEM.DesiredStateManagement.Services.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Services.DeviceState.CleanupAlgorithm;
using LanvaRen.UEM.DesiredStateManagement.Services.DeviceState.Factory;
using LanvaRen.UEM.DesiredStateManagement.Services.DeviceState.PlatformSpecific;
using LanvaRen.UEM.DesiredStateManagement.Services.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Services.Telemetry;
using LanvaRen.UEM.DesiredStateManagement.Services.V2.Contracts;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.DesiredStateManagement.Utilities.SchemaRegistry;
using LanvaRen.UEM.DesiredStateManagement.Validators;
using LanvaRen.UEM.EntitlementService.APIClient.Contracts;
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
using UEM.DesiredStateManagement.Telemetry;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.PlatformSpecific.MacOS;
using LanvaRen.UEM.Telemetry;
using LanvaRen.UEM.DesiredStateManagement.Services.ActionSchemaValidation;
using LanvaRen.UEM.DesiredStateManagement.Services.DisableActions;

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
        public async Task<BulkResponse<ActionStatusRequest>> UpdateActionStatusAsync(IEnumerable<ActionStatusRequest> actionsStatus, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            EnsureThat.Ensure.That(actionsStatus).IsNotNull();
            EnsureThat.Ensure.That(deviceState).IsNotNull();

            var deviceUuid = deviceState.Uuid;
            var tenantUuid = deviceState.TenantUuid;
            var userUuid = deviceState.EnrollmentUserUuid;
            var organizationGroupUuid = deviceState.OrganizationGroupUuid;

            EnsureThat.Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            EnsureThat.Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            EnsureThat.Ensure.That(userUuid, nameof(userUuid)).IsNotDefault();
            EnsureThat.Ensure.That(organizationGroupUuid, "organizationGroupUuId").IsNotDefault();

            Dictionary<Guid, ActionStatusRequest> actionStatusUuidMap = actionsStatus.ToDictionary(x => x.ActionUuid, x => x);

            var queryFilterAttributes = new QueryFilterAttributeModel()
            {
                UserUuid = userUuid,
                DeviceUuid = deviceUuid,
                TenantUuid = tenantUuid
            };

            var actions = (await this.actionProvider.LoadAllActionsAsync(new List<QueryFilterAttributeModel> { queryFilterAttributes }, cancellationToken).ConfigureAwait(false))
                 .Where(FilterActionsOnProvidedStatus)
                 .ToList();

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
                var persistedActionsMap = actions.ToLookup(x => x.ActionUuid);

                var adminActionsStatus = actionsStatus.Where(x => !persistedActionsMap.Contains(x.ActionUuid))
                                                      .Select(x => new AdminActionUpdateStatusModel(x))
                                                      .Where(x => x.ActionId > 0)
                                                      .ToList();

                adminActionsUpdated = await this.adminActionProvider.UpdateAdminActionStatusAsync(adminActionsStatus, cancellationToken).ConfigureAwait(false);
            }

            // Create list of faulted admin action requests
            var failedBulkRequests = FilterFaultsAndUpdateActionStatusWithEventLogs(actionsStatus, actions, actionsUpdated, actionUuidMap);

            if (adminActionsUpdated.Count > 0)
            {
                failedBulkRequests = FilterAdminActionsFromFaults(failedBulkRequests, adminActionsUpdated);

                await eventLogProvider.BuildAndPublishAdminActionUpdateEventAsync(
                    adminActionsUpdated, [deviceState],
                    cancellationToken).ConfigureAwait(false);
            }

            var actionUuidsToBeInitialized = GetBlockedActionsToBeInitialized(actions, actionUuidMap, actionStatusUuidMap);

            bool statusCodeUpdate = false;

            if (actions.Any())
            {
                statusCodeUpdate = await actionProvider.UpdateActionStatusAsync(actions, cancellationToken).ConfigureAwait(false);
                await overrideService.UpdateOnetimePersistableStatusesAsync(tenantUuid, userUuid, deviceUuid, actions, cancellationToken, actionUuidsToBeInitialized).ConfigureAwait(false);
            }

            await conflictStateProvider.UpdateConflictResolutionStatesAsync(actions, cancellationToken).ConfigureAwait(false);

            await eventLogProvider.BuildAndPublishActionStatusUpdatedEventAsync(
                actionsUpdated,
                new List<DeviceStateEntity> { deviceState },
                actionUuidMap,
                cancellationToken).ConfigureAwait(false);

            await PublishActionEvents(actions, [deviceState], cancellationToken).ConfigureAwait(false);

            if (statusCodeUpdate)
            {
                //Purge one-time overrides that are in terminal states
                await overrideService.PurgeStaleOneTimeOverridesForTerminalActionsAsync(tenantUuid, actions.ToActionStatusUpdateResults(actionUuidMap, statusCodeUpdate), cancellationToken).ConfigureAwait(false);
            }

            return new BulkResponse<ActionStatusRequest>(actionsStatus.Count(), failedBulkRequests);
        }

        /// <summary>
        /// Updates the status of the resource action asynchronous.
        /// </summary>
        /// <param name="deviceState">State of the device.</param>
        /// <param name="resourceActionStatusRequests">The resource action status requests.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public async Task<BulkResponse<ResourceActionStatusRequest>> UpdateResourceActionStatusAsync(DeviceStateEntity deviceState, IEnumerable<ResourceActionStatusRequest> resourceActionStatusRequests, CancellationToken cancellationToken)
        {
            var failedRequests = new List<BulkResponseFault<ResourceActionStatusRequest>>();
            var actionUuidMap = new Dictionary<Guid, ActionModel>();

            var actions = (await actionProvider.LoadAllActionsAsync(deviceState, cancellationToken).ConfigureAwait(false)).ToList();
            var actionsToUpdate = GetActionsToUpdate(actions, resourceActionStatusRequests);

            if (actionsToUpdate.Count != 0)
            {
                try
                {
                    if (await actionProvider.UpdateActionStatusAsync(actionsToUpdate, cancellationToken).ConfigureAwait(false))
                    {
                        await overrideService.PurgeStaleOneTimeOverridesForTerminalActionsAsync(deviceState.TenantUuid, actionsToUpdate.ToActionStatusUpdateResults(actionUuidMap, true), cancellationToken).ConfigureAwait(false);
                    }

                    await conflictStateProvider.UpdateConflictResolutionStatesAsync(actionsToUpdate, cancellationToken).ConfigureAwait(false);

                    await PublishActionEvents(actions, [deviceState], cancellationToken).ConfigureAwait(false);

                    await eventLogProvider.BuildAndPublishActionStatusUpdatedEventAsync(
                        actionsToUpdate,
                        new List<DeviceStateEntity> { deviceState },
                        actionUuidMap,
                        cancellationToken)
                        .ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error updating the action status for request of the device {DeviceId} with error {Error} ", deviceState.Uuid, ex.ToString());
                }
            }

            return new BulkResponse<ResourceActionStatusRequest>(resourceActionStatusRequests.Count(), failedRequests);
        }
    }
}
