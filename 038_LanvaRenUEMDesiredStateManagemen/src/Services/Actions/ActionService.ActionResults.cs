using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.Logging;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public partial class ActionService : IActionService
    {
        /// <summary>
        /// Processes action results received for V2 endpoint
        /// 1. Validates action exists with same targetUuid, actionUuid, deviceUuid and userUuid
        /// 2. Action result should be greater than action last updated timestamp(make sure its not saving outdated result)
        /// If both of the above are valid result is append to action store(document db)
        /// </summary>
        /// <param name="deviceState"></param>
        /// <param name="resourceActionStatusRequests"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<BulkResponse<ResourceActionStatusRequest>> UpdateActionStatusesAsync(
                                                                        DeviceStateEntity deviceState,
                                                                        IEnumerable<ResourceActionStatusRequest> resourceActionStatusRequests,
                                                                        CancellationToken cancellationToken)
        {
            Ensure.That(deviceState, nameof(deviceState)).IsNotNull();
            Ensure.That(resourceActionStatusRequests, nameof(resourceActionStatusRequests)).IsNotNull();

            var deviceUuid = deviceState.Uuid;
            var tenantUuid = deviceState.TenantUuid;
            var enrollmentUserUuid = deviceState.EnrollmentUserUuid;
            Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            Ensure.That(enrollmentUserUuid, "userUuid").IsNotDefault();

            // Get all the actions linked with the device and user
            var existingActions = await GetAllActionsAsync(enrollmentUserUuid, deviceUuid, tenantUuid, cancellationToken).ConfigureAwait(false);

            // Step 1: Validate result and create updated action list
            var actionsToBeUpdated = resourceActionStatusRequests.Select(resourceActionStatusRequest =>
                                                (resourceActionStatusRequest, actions: existingActions?.Where(ea => Equals(resourceActionStatusRequest.ResourceUuid, ea.ResourceUuid) &&
                                                                                                                    Equals(resourceActionStatusRequest.Action, ea.ActionType))));
            var bulkResponseFault = new List<BulkResponseFault<ResourceActionStatusRequest>>();
            var updatedActions = new List<ActionModel>();
            var existingActionMap = new Dictionary<Guid, ActionModel>();

            foreach (var (resourceActionStatusRequest, actions) in actionsToBeUpdated)
            {
                if (!actions.Any())
                {
                    bulkResponseFault.Add(new BulkResponseFault<ResourceActionStatusRequest>(resourceActionStatusRequest, "Resource uuid or action or target provided is not valid."));
                }
                // Step 2: Update existing actions when id match
                UpdateExistingActionMap(existingActionMap, actions);
                FilterActionsToBeUpdated(updatedActions, actions, resourceActionStatusRequest, bulkResponseFault);
            }

            if (updatedActions.Count > 0)
            {
                // Step 3: Update in action store
                await actionProvider.UpdateActionStatusAsync(updatedActions, cancellationToken).ConfigureAwait(false);

                //Build action status updated event and publish to event log
                await eventLogProvider.BuildAndPublishActionStatusUpdatedEventAsync(updatedActions, new List<DeviceStateEntity> { deviceState }, existingActionMap, cancellationToken).ConfigureAwait(false);

                await PublishActionEvents(updatedActions, new List<DeviceStateEntity> { deviceState }, cancellationToken).ConfigureAwait(false);
            }

            return new BulkResponse<ResourceActionStatusRequest>(resourceActionStatusRequests.Count(), bulkResponseFault);
        }

        /// <summary>
        /// Processes action results received for V3 endpoint. We invoke this method from an event bus trigger, not an API endpoint.
        /// 1. Validates action exists with same AID, DeviceUuid, actionUuid, deviceUuid and userUuid
        /// 2. Action result should be greater than action last updated timestamp(make sure its not saving outdated result)
        /// If both of the above are valid result is append to action store(document db)
        /// </summary>
        /// <param name="userUuid">user uuid</param>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="tenantUuid">tenant uuid</param>
        /// <param name="actionResults">action status results</param>
        /// <param name="desiredResources">current state of device</param>
        /// <param name="metaData">action meta data</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns></returns>
        public async Task UpdateActionsAsync(IEnumerable<ResourceActionResult> actionResults,
                                                    IEnumerable<DesiredResource> desiredResources,
                                                    Guid deviceUuid, Guid userUuid, Guid tenantUuid,
                                                    IDictionary<string, string> metaData,
                                                    CancellationToken cancellationToken)
        {
            Ensure.That(userUuid, nameof(userUuid)).IsNotDefault();
            Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();
            Ensure.That(actionResults, nameof(actionResults)).IsNotNull();
            Ensure.That(metaData, nameof(metaData)).IsNotNull();

            await UpdateActionStoreAsync(actionResults, deviceUuid, userUuid, tenantUuid, cancellationToken).ConfigureAwait(false);

            await ProcessActionResultsCoreAsync(actionResults, desiredResources, deviceUuid, userUuid, tenantUuid, metaData, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Process the action status v2 update from endpoint and update action store.
        /// If action is an admin action update the status(CM) for admin action and continue processing as regular action.
        /// If both of the above are valid result is append to action store(document db)
        /// </summary>
        /// <param name="deviceState">device state</param>
        /// <param name="tenantUuid">tenant uuid</param>
        /// <param name="request">action status update request</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<BulkResponse<ActionStatusModel>> UpdateActionsStatusV2Async(
                                                                                    Guid tenantUuid,
                                                                                    ActionStatusUpdateRequest request,
                                                                                    DeviceStateEntity deviceState,
                                                                                    CancellationToken cancellationToken)
        {
            Ensure.That(deviceState).IsNotNull();

            // Process V2 action status updates with admin action updates
            var (actionStatusUpdateResults, adminActionStatusUpdateResults) = await actionProvider.UpdateActionsStatusV2Async(tenantUuid, request, cancellationToken).ConfigureAwait(false);

            await ProcessActionResultsPostActionStatusUpdateAsync(tenantUuid, deviceState, actionStatusUpdateResults, cancellationToken).ConfigureAwait(false);

            var successfulAdminActions = adminActionStatusUpdateResults.Where(r => r.UpdateSuccessful.GetValueOrDefault()).ToList();

            if (successfulAdminActions.Count > 0)
            {
                await eventLogProvider.BuildAndPublishAdminActionUpdateEventAsync(successfulAdminActions, new List<DeviceStateEntity> { deviceState }, cancellationToken).ConfigureAwait(false);
            }

            var failedActionStatusUpdateResults = actionStatusUpdateResults
                                                .Where(result => !result.UpdateSuccessful.HasValue || !result.UpdateSuccessful.Value)
                                                .Select(result => new BulkResponseFault<ActionStatusModel>(
                                                                    new ActionStatusModel
                                                                    {
                                                                        DeviceUuid = result.DeviceUuid,
                                                                        UserUuid = result.UserUuid,
                                                                        ActionUuid = result.ActionUuid,
                                                                        ActionStatus = result.NewStatus,
                                                                        ActionStatusReason = result.NewStatusReason,
                                                                        StatusReasonDescription = result.NewStatusReasonDescription
                                                                    },
                                                                    result.ErrorMessage
                                                                )
                                                );

            var failedAdminActionStatusUpdateResults = adminActionStatusUpdateResults
                                                .Where(result => !result.UpdateSuccessful.HasValue || !result.UpdateSuccessful.Value)
                                                .Select(result => new BulkResponseFault<ActionStatusModel>(
                                                                      new ActionStatusModel
                                                                      {
                                                                          DeviceUuid = result.DeviceUuid,
                                                                          UserUuid = result.UserUuid,
                                                                          ActionUuid = result.Uuid,
                                                                          ActionStatus = result.NewStatus,
                                                                          ActionStatusReason = Enum.TryParse<ActionStatusReason>(result.NewStatusReason, out var actionStatusReason)? actionStatusReason : default,
                                                                          StatusReasonDescription = result.NewStatusReasonDescription
                                                                      },
                                                                      result.ErrorMessage
                                                                  )
                                                );

            return new BulkResponse<ActionStatusModel>(request.ActionStatuses.Count, failedActionStatusUpdateResults.Union(failedAdminActionStatusUpdateResults).ToList());
        }
    }
}
