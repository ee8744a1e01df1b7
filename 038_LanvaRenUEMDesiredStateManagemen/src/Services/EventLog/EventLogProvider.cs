using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using LanvaRen.UEM.SchemaRegistry.V1;
using EnsureThat;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace LanvaRen.UEM.DesiredStateManagement.Services.EventLog
{
    using EventLog = LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog;

    /// <summary>
    /// Service for Handling Event log.
    /// </summary>
    public class EventLogProvider : IEventLogProvider
    {
        private readonly IEventLogPublisher eventLogService;
        private readonly ILogger<EventLogProvider> logger;
        private readonly IDsmEventLogBuilder dsmEventLogBuilder;
        private const string InProgressActionsReceivedMessage = "Received actions are in In-Progress status, hence skipping event building.";
        private const string InProgressAndTerminalActionsReceivedMessage = "Received actions are in In-Progress, Processed, Failed, Device State Confirmed status, hence skipping event building.";
        private const string EmptyActionCollectionMessage = "Empty action model collection received.";

        /// <summary>
        /// Provides Event Log Service.
        /// </summary>
        /// <param name="eventLogService">Service to publish event logs.</param>
        /// <param name="logger">Service to log errors.</param>
        /// <param name="dsmEventLogBuilder">Service to build events.</param>
        public EventLogProvider(IEventLogPublisher eventLogService, ILogger<EventLogProvider> logger, IDsmEventLogBuilder dsmEventLogBuilder)
        {
            this.eventLogService = eventLogService;
            this.logger = logger;
            this.dsmEventLogBuilder = dsmEventLogBuilder;
        }

        /// <summary>
        /// Building and publishing action create event.
        /// </summary>
        /// <param name="addedActionModels">Inserted actioned model.</param>
        /// <param name="deviceStates">Available device state model.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task of Building and publishing action create event</returns>
        public async Task BuildAndPublishActionCreateEventAsync(IReadOnlyList<ActionModel> addedActionModels, IReadOnlyList<DeviceStateEntity> deviceStates, CancellationToken cancellationToken)
        {
            _ = Ensure.That(addedActionModels).IsNotNull();
            _ = Ensure.That(deviceStates).IsNotNull();
            var eventLogsToPublish = new List<EventLog>();
            try
            {
                if (addedActionModels.Count == 0)
                {
                    logger.LogDebug(EmptyActionCollectionMessage);
                }

                var validActionModels = addedActionModels
                        .Where(model => model.Status != ActionStatus.IN_PROGRESS).ToList();
                if (validActionModels.Count > 0)
                {
                    var (newEvents, newFaults) = dsmEventLogBuilder.BuildActionEvent(validActionModels, deviceStates, EventLogOperationType.ACTION_CREATE);
                    eventLogsToPublish.AddRange(newEvents);
                    LogEventLogBuildFaults(newFaults, EventLogOperationType.ACTION_CREATE);

                    await PublishEventLogsPerOrganizationGroupAsync(deviceStates, eventLogsToPublish, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug(InProgressActionsReceivedMessage);
                }
            }
            catch (System.Exception ex)
            {
                var deviceInfo = this.BuildDeviceLogInformation(deviceStates);
                logger.LogError(ex, "Error while building event log for action creation operation with {deviceInfo}", deviceInfo);
            }
        }

        /// <summary>
        /// Building and publishing admin action create event.
        /// </summary>
        /// <param name="addedActionModels">Inserted actioned model.</param>
        /// <param name="deviceStates">Available device state model.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task of Building and publishing action create event</returns>
        public async Task BuildAndPublishAdminActionCreateEventAsync(IReadOnlyList<AdminActionModel> addedActionModels, IReadOnlyList<DeviceStateEntity> deviceStates, CancellationToken cancellationToken)
        {
            _ = Ensure.That(addedActionModels).IsNotNull();
            _ = Ensure.That(deviceStates).IsNotNull();
            var eventLogsToPublish = new List<EventLog>();
            try
            {
                if (addedActionModels.Count == 0)
                {
                    logger.LogDebug(EmptyActionCollectionMessage);
                }

                // Create admin events
                if (addedActionModels.Count > 0)
                {
                    var (newEvents, newFaults) = dsmEventLogBuilder.BuildAdminActionEvent(addedActionModels, deviceStates);
                    eventLogsToPublish.AddRange(newEvents);
                    LogEventLogBuildFaults(newFaults, EventLogOperationType.ACTION_CREATE);

                    await PublishEventLogsPerOrganizationGroupAsync(deviceStates, eventLogsToPublish, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug(InProgressActionsReceivedMessage);
                }
            }
            catch (System.Exception ex)
            {
                var deviceInfo = this.BuildDeviceLogInformation(deviceStates);
                logger.LogError(ex, "Error while building event log for action creation operation with {deviceInfo}", deviceInfo);
            }
        }

        /// <summary>
        /// Building and publishing admin action update Event.
        /// </summary>
        /// <param name="adminActionUpdateStatusResults">Updating actions.</param>
        /// <param name="deviceStates">Available device state model.</param>
        /// /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task of building and publishing action update event.</returns>
        public async Task BuildAndPublishAdminActionUpdateEventAsync(IReadOnlyList<AdminActionUpdateStatusResult> adminActionUpdateStatusResults, IReadOnlyList<DeviceStateEntity> deviceStates, CancellationToken cancellationToken)
        {
            _ = Ensure.That(adminActionUpdateStatusResults).IsNotNull();
            _ = Ensure.That(deviceStates).IsNotNull();
            var eventLogsToPublish = new List<EventLog>();

            try
            {
                if (adminActionUpdateStatusResults.Count == 0)
                {
                    logger.LogDebug(EmptyActionCollectionMessage);
                    logger.LogDebug(InProgressActionsReceivedMessage);
                    return;
                }

                var (newEvents, newFaults) = dsmEventLogBuilder.BuildUpdateAdminActionEvent(adminActionUpdateStatusResults, deviceStates);
                eventLogsToPublish.AddRange(newEvents);
                LogEventLogBuildFaults(newFaults, EventLogOperationType.ACTION_UPDATE);

                await PublishEventLogsPerOrganizationGroupAsync(deviceStates, eventLogsToPublish, cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                var deviceInfo = this.BuildDeviceLogInformation(deviceStates);
                logger.LogError(ex, "Error while building event log for action update operation with {deviceInfo}", deviceInfo);
            }
        }

        /// <summary>
        /// building and publishing action update event.
        /// </summary>
        /// <param name="actionsToBeUpdated">Updating actions.</param>
        /// <param name="deviceStates">Available Device State Model.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task of building and publishing action update event.</returns>
        public async Task BuildAndPublishActionUpdatedEventAsync(IReadOnlyList<(ActionModel newActionModel, ActionModel oldActionModel)> actionsToBeUpdated, IReadOnlyList<DeviceStateEntity> deviceStates, CancellationToken cancellationToken)
        {
            _ = Ensure.That(actionsToBeUpdated).IsNotNull();
            _ = Ensure.That(deviceStates).IsNotNull();
            var eventLogsToPublish = new List<EventLog>();
            try
            {
                if (actionsToBeUpdated.Count == 0)
                {
                    logger.LogDebug(EmptyActionCollectionMessage);
                }

                if (actionsToBeUpdated
                   .Where(model => model.Item1.Status != ActionStatus.IN_PROGRESS).ToList().Count > 0)
                {
                    var (newEvents, newFaults) = dsmEventLogBuilder.BuildActionUpdatedEvent(actionsToBeUpdated
                   .Where(model => model.newActionModel.Status != ActionStatus.IN_PROGRESS).ToList(), deviceStates);
                    eventLogsToPublish.AddRange(newEvents);
                    LogEventLogBuildFaults(newFaults, EventLogOperationType.ACTION_UPDATE);

                    await PublishEventLogsPerOrganizationGroupAsync(deviceStates, eventLogsToPublish, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug(InProgressActionsReceivedMessage);
                }
            }
            catch (System.Exception ex)
            {
                var deviceInfo = this.BuildDeviceLogInformation(deviceStates);
                logger.LogError(ex, "Error while building event log for action update operation with {deviceInfo}", deviceInfo);
            }
        }

        /// <summary>
        /// Building and publishing action delete event.
        /// </summary>
        /// <param name="deletedActionModels">Delete actions model.</param>
        /// <param name="deviceStates">Available device state model.</param>
        /// <param name="actionStatusReason">Action status reason.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task of building and publishing action delete event.</returns>
        public async Task BuildAndPublishActionDeleteEventAsync(IReadOnlyList<ActionModel> deletedActionModels, IReadOnlyList<DeviceStateEntity> deviceStates, ActionStatusReason actionStatusReason, CancellationToken cancellationToken)
        {
            _ = Ensure.That(deletedActionModels).IsNotNull();
            _ = Ensure.That(deviceStates).IsNotNull();
            var eventLogsToPublish = new List<EventLog>();
            try
            {
                if (deletedActionModels.Count == 0)
                {
                    logger.LogDebug(EmptyActionCollectionMessage);
                }

                if (deletedActionModels
                                .Where(model => model.Status != ActionStatus.IN_PROGRESS && model.Status != ActionStatus.PROCESSED && model.Status != ActionStatus.FAILED && model.Status != ActionStatus.DEVICE_STATE_CONFIRMED).ToList().Count > 0)
                {
                    var deletedActionModelsToLog = deletedActionModels
                                .Where(model => model.Status != ActionStatus.IN_PROGRESS && model.Status != ActionStatus.PROCESSED && model.Status != ActionStatus.FAILED && model.Status != ActionStatus.DEVICE_STATE_CONFIRMED)
                                .Select(model =>
                                {
                                    model.Status = ActionStatus.ACTION_REMOVED;
                                    model.StatusReason = actionStatusReason;
                                    return model;
                                }).ToList();
                    var actionModelsToLog = deletedActionModelsToLog.ToDictionary(action => action.ActionUuid, action => action);
                    var (newEvents, newFaults) = dsmEventLogBuilder.BuildActionStatusUpdatedEvent(deletedActionModelsToLog, deviceStates, actionModelsToLog);
                    eventLogsToPublish.AddRange(newEvents);
                    LogEventLogBuildFaults(newFaults, EventLogOperationType.ACTION_DELETE);

                    await PublishEventLogsPerOrganizationGroupAsync(deviceStates, eventLogsToPublish, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug(InProgressAndTerminalActionsReceivedMessage);
                }
            }
            catch (System.Exception ex)
            {
                var deviceInfo = this.BuildDeviceLogInformation(deviceStates);
                logger.LogError(ex, "Error while building event log for action deletion operation with {deviceInfo}", deviceInfo);
            }
        }

        /// <summary>
        /// Building and publishing action status updated event.
        /// </summary>
        /// <param name="modifiedActions">Action models with updated status.</param>
        /// <param name="deviceStates">Available Device State Model.</param>
        /// <param name="existingActionsMap">Action models before update.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task of building and publishing action status updated event.</returns>
        public async Task BuildAndPublishActionStatusUpdatedEventAsync(
            IReadOnlyList<ActionModel> modifiedActions,
            IReadOnlyList<DeviceStateEntity> deviceStates,
            Dictionary<Guid, ActionModel> existingActionsMap,
            CancellationToken cancellationToken)
        {
            _ = Ensure.That(modifiedActions).IsNotNull();
            _ = Ensure.That(deviceStates).IsNotNull();
            _ = Ensure.That(existingActionsMap).IsNotNull();
            var eventLogsToPublish = new List<EventLog>();

            try
            {
                if (modifiedActions.Count == 0)
                {
                    logger.LogDebug(EmptyActionCollectionMessage);
                }

                var validActionModels = modifiedActions.Where(model => model.Status != ActionStatus.IN_PROGRESS).ToList();
                if (validActionModels.Count > 0)
                {
                    var (newEvents, newFaults) = dsmEventLogBuilder.BuildActionStatusUpdatedEvent(validActionModels, deviceStates, existingActionsMap);
                    eventLogsToPublish.AddRange(newEvents);
                    LogEventLogBuildFaults(newFaults, EventLogOperationType.ACTION_DELETE);

                    await PublishEventLogsPerOrganizationGroupAsync(deviceStates, eventLogsToPublish, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug(InProgressActionsReceivedMessage);
                }
            }
            catch (System.Exception ex)
            {
                var deviceInfo = this.BuildDeviceLogInformation(deviceStates);
                logger.LogError(ex, "Error while building event log for action status update operation with {deviceInfo}", deviceInfo);
            }
        }

        /// <summary>
        /// Groups device states by organization group.
        /// </summary>
        /// <param name="deviceStates">Collection of device states to group.</param>
        /// <returns> Collection of tuple with organization group and tenant guids.</returns>
        private static IEnumerable<(OrganizationGroupIdentifiers, Guid)> GroupDeviceStatesByOrganization(IReadOnlyList<DeviceStateEntity> deviceStates)
        {
            return deviceStates
            .GroupBy(ds => (ds.OrganizationGroupUuid, ds.CustomerUuid, ds.TenantUuid))
            .Select(ogGroup => (new OrganizationGroupIdentifiers(ogGroup.Key.CustomerUuid ?? Guid.Empty, ogGroup.Key.OrganizationGroupUuid), ogGroup.Key.TenantUuid));
        }

        /// <summary>
        /// Publishing actions log event to the repective organization group.
        /// </summary>
        /// <param name="deviceStates">Available Device State Model.</param>
        /// <param name="eventLogsToPublish">eventlogs to be posted to the event topic.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task of publishing actions events to different organization groups.</returns>
        private async Task PublishEventLogsPerOrganizationGroupAsync(
            IReadOnlyList<DeviceStateEntity> deviceStates,
            List<EventLog> eventLogsToPublish,
            CancellationToken cancellationToken)
        {
            foreach (var (ogUuids, tenantUuid) in GroupDeviceStatesByOrganization(deviceStates))
            {
                var logsForGroup = eventLogsToPublish
                    .Where(e => e.OrganizationGroup.Uuid == ogUuids.OrganizationGroupUuid && e.TenantUuid == tenantUuid)
                    .ToList();
                await PostActionLogEventAsync(ogUuids, tenantUuid, logsForGroup, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Publishes action event to the EventLogs topic based on operation type.
        /// </summary>
        /// <param name="ogUuids">Organization group uuids to be used to get topic name.</param>
        /// <param name="tenantUuid">TenantUuid to be posted in the topic.</param>
        /// <param name="eventsToPublish">events to be posted to the event topic.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Return task to publish action log event to the event topic.</returns>
        private async Task PostActionLogEventAsync(OrganizationGroupIdentifiers ogUuids, Guid tenantUuid, List<EventLog> eventsToPublish, CancellationToken cancellationToken)
        {
            if (eventsToPublish.Count == 0)
            {
                logger.LogDebug("Received Empty event log collecton");
                return;
            }

            await eventLogService.PostEventsAsync(ogUuids, tenantUuid, eventsToPublish, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Logs the faults encountered in the event and log building operation.
        /// </summary>
        /// <param name="faults">List of fault messages to be logged.</param>
        /// <param name="operation">Operation for which event log is being built.</param>
        private void LogEventLogBuildFaults(List<string> faults, EventLogOperationType operation)
        {
            if (faults.Count > 0)
            {
                logger.LogWarning("Error while building event log for {operationName} having faults : {faults}", operation.ToString(), string.Join(".", faults));
            }
        }

        /// <summary>
        /// Builds device log information.
        /// </summary>
        /// <param name="deviceStates">Device states for whom event to be build.</param>
        /// <returns>Device log information.</returns>
        private string BuildDeviceLogInformation(IReadOnlyList<DeviceStateEntity> deviceStates)
        {
            var deviceStateInformation = new StringBuilder();
            foreach (var deviceState in deviceStates)
            {
                var userUuid = deviceState.EnrollmentUserUuid == Guid.Empty ? "Empty user Uuid" : deviceState.EnrollmentUserUuid.ToString();
                deviceStateInformation.Append($" DeviceUuid: {deviceState.Uuid.ToString()} & TenantUuid: {deviceState.TenantUuid.ToString()} & UserUuid: {userUuid},");
            }

            return deviceStateInformation.ToString();
        }
    }
}
