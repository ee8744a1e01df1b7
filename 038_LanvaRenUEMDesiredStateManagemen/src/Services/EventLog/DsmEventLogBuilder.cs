/*
 * Turns desired-state action changes and admin action records into event log entries, one for each
 * input whose device is found among the supplied device states. Each public Build method first
 * indexes the device states by Uuid. For each input it then gathers a list of changed attributes
 * through a Get...Attributes helper, and wraps that list in an event through a CreateEventLog
 * variant when the helper returns no error text. Error texts are collected in a second list that
 * is returned beside the events. Severity comes from the action status, and the sub-action name is
 * built from the resource, action type and status. Devices that lack a Device record or an
 * organization group get a minimal event built directly; all others go through the event log
 * client's fluent builder.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.EventLog
{
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
    using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
    using LanvaRen.UEM.Logging;
    using LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    using EnsureThat;
    using global::Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Event log builder.
    /// </summary>
    public class DsmEventLogBuilder : IDsmEventLogBuilder
    {
        /// <summary>
        /// Gets Null object arguement exception message.
        /// </summary>
        public const string NullObjectError = "Received null action argument";

        /// <summary>
        /// Gets Fault message.
        /// </summary>
        public const string FaultMessage = "Missing resource Identifier for {0} action having ActionUuid: {1} and UserUuid: {2} for device {3}";
        
        /// <summary>
        /// Device Uuid Not Found Fault message.
        /// </summary>
        public const string DeviceUuidNotFoundFault = "Device uuid not found";

        /// <summary>
        /// Gets Duplicate message.
        /// </summary>
        public const string DuplicateFaultMessage = "Duplicate event for for ActionUuid: {0} and UserUuid: {1} for device {2} with status as {3}";

        /// <summary>
        /// Gets Action Status Reason Description Message.
        /// </summary>
        public const string ActionStatusReasonDescriptionNotProvidedByClient = "Action status reason description is not provided by client";

        /// <summary>
        /// Gets Bulk_Action_SubActionResource.
        /// </summary>
        public const string BulkSubAction = "BULK_ACTIONS";

        /// <summary>
        /// Gets Resource Deployment Policy SubAction Resource Key.
        /// </summary>
        private const string ResourceDeploymentPolicySubActionResourceKey = "APPLICATION_DEPLOYMENT_PARAMETERS";

        /// <summary>
        /// Resource Name.
        /// </summary>
        private const string ResourceName = "ResourceName";

        /// <summary>
        /// Attribute names written into AttributeChanged entries. StatusReason and
        /// StatusReasonDescription appear in both action and admin action events, while Status is
        /// written only by the admin action helpers.
        /// </summary>
        private const string Status = "Status";

        private const string StatusReason = "StatusReason";

        private const string StatusReasonDescription = "StatusReasonDescription";

        /// <summary>
        /// Used only for debug messages, about skipped duplicate updates and about missing resource
        /// names.
        /// </summary>
        private readonly ILogger<DsmEventLogBuilder> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmEventLogBuilder"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public DsmEventLogBuilder(ILogger<DsmEventLogBuilder> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc/>
        public (List<EventLog>, List<string>) BuildActionUpdatedEvent(IReadOnlyList<(ActionModel, ActionModel)> actionModels, IReadOnlyList<DeviceStateEntity> deviceStates)
        {
            // Null lists throw before any work is done. Empty lists give back two empty lists.
            Ensure.That(actionModels).IsNotNull();
            Ensure.That(deviceStates).IsNotNull();
            var eventLogs = new List<EventLog>();
            var failedLogs = new List<string>();
            // The index is built once per call, so each action's device lookup is a single
            // dictionary hit. Two device states with the same Uuid make ToDictionary throw, and
            // then no events are produced for the whole batch.
            var deviceStateMapper = GetDeviceStateMapper(deviceStates);
            foreach (var (existingAction, updatedAction) in actionModels)
            {
                // Updates that change none of the compared fields produce neither an event nor a
                // failure entry and are only logged at debug level. The comparison treats both
                // sides alike, so the argument order does not change the result.
                if (this.CheckDuplicateEvent(updatedAction, existingAction))
                {
                    this.logger.LogDebug(DuplicateFaultMessage, existingAction.ActionUuid, existingAction.UserUuid, existingAction.DeviceUuid, existingAction.Status);
                    continue;
                }

                // Actions whose device is absent from the supplied states are dropped with no
                // failure entry, unlike the admin builders, which record one.
                if (deviceStateMapper.TryGetValue(updatedAction.DeviceUuid, out var deviceStateEntity))
                {
                    // Collects the resource identity and status reason entries, plus Sources,
                    // Target and Version entries where they differ. A non-empty error means a null
                    // action or an action with neither a resource name nor a resource uuid.
                    var (attributesChanged, errorMessage) = this.GetActionUpdateEventAttributes(updatedAction, existingAction);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        // The failure text takes the place of the event, and the loop continues,
                        // so one bad action does not stop the rest of the batch.
                        failedLogs.Add(errorMessage);
                        continue;
                    }

                    // Severity, notes and sub-action of this event are taken from existingAction,
                    // while the attribute list carries values from both sides.
                    eventLogs.Add(CreateEventLog(existingAction, deviceStateEntity, attributesChanged));
                }
            }

            // Events and failures come back as separate lists, and both can be non-empty after one
            // call.
            return ValueTuple.Create(eventLogs, failedLogs);
        }

        /// <inheritdoc/>
        public (List<EventLog>, List<string>) BuildActionEvent(IReadOnlyList<ActionModel> actionModels, IReadOnlyList<DeviceStateEntity> deviceStates, EventLogOperationType eventLogType)
        {
            Ensure.That(actionModels).IsNotNull();
            Ensure.That(deviceStates).IsNotNull();
            var eventLogs = new List<EventLog>();
            var failedLogs = new List<string>();
            var deviceStateMapper = GetDeviceStateMapper(deviceStates);
            foreach (var actionModel in actionModels)
            {
                // As in the update path, actions whose device is missing are skipped without a
                // failure entry.
                if (deviceStateMapper.TryGetValue(actionModel.DeviceUuid, out var deviceStateEntity))
                {
                    // eventLogType affects only where the values land: NewValue for ACTION_CREATE,
                    // OldValue for ACTION_DELETE.
                    var (attributesChanged, errorMessage) = this.GetActionCreateAndDeleteEventAttributes(actionModel, eventLogType);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        failedLogs.Add(errorMessage);
                        continue;
                    }

                    // The event is built from the single action model, so its severity and
                    // sub-action reflect that model's current status.
                    eventLogs.Add(CreateEventLog(actionModel, deviceStateEntity, attributesChanged));
                }
            }

            return ValueTuple.Create(eventLogs, failedLogs);
        }

        /// <inheritdoc/>
        public (List<EventLog>, List<string>) BuildAdminActionEvent(IReadOnlyList<AdminActionModel> actionModels, IReadOnlyList<DeviceStateEntity> deviceStates)
        {
            Ensure.That(actionModels).IsNotNull();
            Ensure.That(deviceStates).IsNotNull();
            var eventLogs = new List<EventLog>();
            var failedLogs = new List<string>();
            var deviceStateMapper = GetDeviceStateMapper(deviceStates);

            foreach (var actionModel in actionModels)
            {
                // Admin events need the device state for the friendly name and organization
                // details, so the lookup comes before the attributes are built.
                if (deviceStateMapper.TryGetValue(actionModel.DeviceUuid, out var deviceStateEntity))
                {
                    // For a non-null model this helper never reports an error, so failures here
                    // come only from null entries or missing devices.
                    var (attributesChanged, errorMessage) = this.GetAdminActionCreateEventAttributes(actionModel, deviceStateEntity);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        failedLogs.Add(errorMessage);
                        continue;
                    }

                    // The actor comes from the action's audit context, not from a fixed system
                    // actor.
                    eventLogs.Add(CreateEventLogForAdminActions(actionModel, deviceStateEntity, attributesChanged));
                }
                else
                {
                    // A missing device is reported with a fixed message that names no device, so
                    // several misses in one batch give identical entries.
                    failedLogs.Add(DeviceUuidNotFoundFault);
                }
            }

            return ValueTuple.Create(eventLogs, failedLogs);
        }

        /// <inheritdoc/>
        public (List<EventLog>, List<string>) BuildUpdateAdminActionEvent(IReadOnlyList<AdminActionUpdateStatusResult> adminActionUpdateStatusResults, IReadOnlyList<DeviceStateEntity> deviceStates)
        {
            Ensure.That(adminActionUpdateStatusResults).IsNotNull();
            Ensure.That(deviceStates).IsNotNull();
            var eventLogs = new List<EventLog>();
            var failedLogs = new List<string>();
            var deviceStateMapper = GetDeviceStateMapper(deviceStates);

            foreach (var adminActionUpdateStatusResult in adminActionUpdateStatusResults)
            {
                // Results are matched to devices by the result's own DeviceUuid.
                if (deviceStateMapper.TryGetValue(adminActionUpdateStatusResult.DeviceUuid, out var deviceStateEntity))
                {
                    // Builds FriendlyName, StatusReason and Status entries, plus a description
                    // entry when either side has text.
                    var (attributesChanged, errorMessage) = this.GetAdminActionUpdateEventAttributes(adminActionUpdateStatusResult, deviceStateEntity);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        failedLogs.Add(errorMessage);
                        continue;
                    }

                    // Severity and sub-action come from NewStatus, so the event describes the
                    // state being moved to.
                    eventLogs.Add(CreateEventLogForAdminActionUpdate(adminActionUpdateStatusResult, deviceStateEntity, attributesChanged));
                }
                else
                {
                    // Same fixed, device-less message as in BuildAdminActionEvent.
                    failedLogs.Add(DeviceUuidNotFoundFault);
                }
            }

            return ValueTuple.Create(eventLogs, failedLogs);
        }

        /// <inheritdoc/>
        public (List<EventLog>, List<string>) BuildActionStatusUpdatedEvent(IReadOnlyList<ActionModel> modifiedActions, IReadOnlyList<DeviceStateEntity> deviceStates, Dictionary<Guid, ActionModel> existingActionsMap)
        {
            Ensure.That(modifiedActions).IsNotNull();
            Ensure.That(deviceStates).IsNotNull();
            // existingActionsMap is keyed by ActionUuid and supplies the prior state of each
            // modified action.
            Ensure.That(existingActionsMap).IsNotNull();

            var eventLogs = new List<EventLog>();
            var failedLogs = new List<string>();

            var deviceStateMapper = GetDeviceStateMapper(deviceStates);

            foreach (var modifiedAction in modifiedActions)
            {
                // Both lookups must succeed. Because of short-circuiting, the device lookup runs
                // only after the action is found. An action missing from either map is skipped
                // with no failure entry.
                if (existingActionsMap.TryGetValue(modifiedAction.ActionUuid, out var existingAction) &&
                    deviceStateMapper.TryGetValue(modifiedAction.DeviceUuid, out var deviceState))
                {
                    // Only resource identity, ActionUuid and status reason entries are produced
                    // here. Sources, Target and Version differences are not compared on this path,
                    // unlike in BuildActionUpdatedEvent.
                    var (attributesChanged, errorMessage) = this.GetStatusUpdateAndDefaultAttributes(existingAction, modifiedAction);
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        failedLogs.Add(errorMessage);
                        continue;
                    }

                    // The event is built from the modified action, so severity and sub-action
                    // reflect the new status.
                    eventLogs.Add(CreateEventLog(modifiedAction, deviceState, attributesChanged));
                }
            }

            return ValueTuple.Create(eventLogs, failedLogs);
        }

        /// <summary>
        /// Create change attribute.
        /// </summary>
        /// <param name="name">Attribute name.</param>
        /// <param name="attributeValue">Attribute value.</param>
        /// <param name="eventLogType">Event log type.</param>
        /// <returns>Attribute changed object.</returns>
        private static AttributeChanged CreateChangeAttribute(string name, string attributeValue, EventLogOperationType eventLogType)
        {
            // Example: ACTION_CREATE with "v2" gives OldValue "" and NewValue "v2". ACTION_DELETE
            // gives OldValue "v2" and NewValue "". Any other operation type leaves both values
            // empty.
            return new AttributeChanged
            {
                AttributeName = name,
                OldValue = eventLogType == EventLogOperationType.ACTION_DELETE ? attributeValue : string.Empty,
                NewValue = eventLogType == EventLogOperationType.ACTION_CREATE ? attributeValue : string.Empty
            };
        }

        /// <summary>
        /// Get action event type.
        /// </summary>
        /// <param name="actionModel">Action model.</param>
        /// <returns>Device event type.</returns>
        private static string GetEventSubAction(ActionModel actionModel)
        {
            // Resource deployment policy actions use a fixed key in place of their resource type,
            // so the resource type never enters their sub-action name.
            var subActionResource = actionModel.ActionCategory == ActionCategory.RESOURCE_DEPLOYMENT_POLICY_ACTION ? ResourceDeploymentPolicySubActionResourceKey : actionModel.ResourceType.ToString();

            // The sub-action is the three converted parts joined with no separator, in the order
            // resource, action type, status.
            return subActionResource.SnakeToPascalCase()
                   + actionModel.ActionType.SnakeToPascalCase()
                   + actionModel.Status.ToString().SnakeToPascalCase();
        }

        /// <summary>
        /// Get action event type.
        /// </summary>
        /// <param name="actionModel">Action update result.</param>
        /// <returns>Device event type.</returns>
        private static string GetEventSubAction(AdminActionUpdateStatusResult actionModel)
        {
            // Unlike the action version, there is no resource part; only the action type and the
            // new status are used.
            return actionModel.ActionType.ToString().SnakeToPascalCase()
                   + actionModel.NewStatus.ToString().SnakeToPascalCase();
        }

        /// <summary>
        /// Get action event type.
        /// </summary>
        /// <param name="actionModel">Admin action.</param>
        /// <returns>Device event type.</returns>
        private static string GetEventSubAction(AdminActionModel actionModel)
        {
            // Same pattern as the update overload, but it uses the admin action's single Status.
            return actionModel.ActionType.ToString().SnakeToPascalCase()
                   + actionModel.Status.ToString().SnakeToPascalCase();
        }

        private static LanvaRen.UEM.SchemaRegistry.V1.EventLogNs.SupportedEventSeverity GetEventSeverity(ActionStatus actionStatus)
        {
            // FAILED maps to ERROR and BLOCKED maps to WARNING. Every other status falls through
            // the switch and stays INFORMATION.
            var eventSeverity = SupportedEventSeverity.INFORMATION;
            switch (actionStatus)
            {
                case ActionStatus.FAILED:
                    eventSeverity = SupportedEventSeverity.ERROR;
                    break;
                case ActionStatus.BLOCKED:
                    eventSeverity = SupportedEventSeverity.WARNING;
                    break;
            }

            return eventSeverity;
        }

        private static LanvaRen.UEM.SchemaRegistry.V1.EventLogNs.SupportedEventSeverity GetEventSeverity(string actionStatus)
        {
            var eventSeverity = SupportedEventSeverity.INFORMATION;

            // Null, empty or whitespace status text yields INFORMATION.
            if (string.IsNullOrWhiteSpace(actionStatus))
            {
                return eventSeverity;
            }

            // Trimming and upper-casing let " failed" or "Blocked" match the enum names. For
            // example, "blocked " becomes "BLOCKED", which gives WARNING, and "Pending" stays
            // INFORMATION.
            var normalizedStatus = actionStatus.Trim().ToUpperInvariant();
            var failedStatus = ActionStatus.FAILED.ToString().ToUpperInvariant();
            var blockedStatus = ActionStatus.BLOCKED.ToString().ToUpperInvariant();

            if (normalizedStatus == failedStatus)
            {
                eventSeverity = SupportedEventSeverity.ERROR;
            }
            else if (normalizedStatus == blockedStatus)
            {
                eventSeverity = SupportedEventSeverity.WARNING;
            }

            return eventSeverity;
        }

        /// <summary>
        /// Get device state mapper.
        /// </summary>
        /// <param name="deviceStates">Device states.</param>
        /// <returns>Mapper.</returns>
        private static Dictionary<Guid, DeviceStateEntity> GetDeviceStateMapper(IEnumerable<DeviceStateEntity> deviceStates)
        {
            // Uuid is the key. A repeated Uuid throws ArgumentException rather than keeping one of
            // the entries.
            return deviceStates.ToDictionary(state => state.Uuid, state => state);
        }

        /// <summary>
        /// Create event log.
        /// </summary>
        /// <param name="actionModel">Action model.</param>
        /// <param name="deviceStateEntity">Device state entity.</param>
        /// <param name="attributesChanged">Attributes changed.</param>
        /// <returns>Event log.</returns>
        private static EventLog CreateEventLog(ActionModel actionModel, DeviceStateEntity deviceStateEntity, List<AttributeChanged> attributesChanged)
        {
            // Every action event is recorded as an UPDATE in the BULK category, whether it came
            // from a create, a delete or an update. EventNotes holds the status reason's name.
            var eventDetails = new Event
            {
                Severity = GetEventSeverity(actionModel.Status),
                Module = SupportedModuleType.DEVICES,
                Direction = SupportedDeviceEventSourceType.NCD,
                Action = SupportedEventAction.UPDATE,
                CategoryGroup = SupportedEventCategoryGroup.BULK,
                EventNotes = actionModel.StatusReason.ToString(),
                GroupType = SupportedEventGroupType.DEVICE_EVENT,
                SubAction = GetEventSubAction(actionModel),
            };

            // This fallback avoids dereferencing Device further down (parent groups, friendly
            // name) when it is null, and it is also taken when no organization group is set. The
            // actor is the DSM system with an empty actor context, and the device uuid and source
            // are kept in the event context instead.
            if (deviceStateEntity.Device == null || deviceStateEntity.OrganizationGroupUuid == Guid.Empty)
            {
                var empty_actor_context_result = new EventLog
                {
                    Uuid = Guid.NewGuid(),
                    TenantUuid = deviceStateEntity.TenantUuid,
                    CreatedAt = DateTimeOffset.UtcNow,
                    ActorType = ActorTypes.DSM_SYSTEM,
                    ActorContext = new Dictionary<string, string>(),
                    Event = eventDetails,
                    AttributesChanged = attributesChanged
                };
                empty_actor_context_result.SetEventContext("device_uuid", deviceStateEntity.Uuid.ToString());
                empty_actor_context_result.SetEventContext("source", "DsmGenerated");
                return empty_actor_context_result;
            }

            // Initialize with required parameters
            var builder = new LanvaRen.UEM.EventLog.Client.Builder.EventLogBuilder()
                .InitializeWith(Guid.NewGuid(), DateTimeOffset.UtcNow, eventDetails, "DsmGenerated")
                .WithCorrelationId(Guid.NewGuid())
                    .WithOrganizationDetails(deviceStateEntity.TenantUuid, deviceStateEntity.OrganizationGroupUuid, deviceStateEntity.Device.ParentOrganizationGroupUuids.ToList())
                    .WithSystemActor() // Since this is generated by DSM
                    .WithDeviceContext(deviceStateEntity.Uuid, deviceStateEntity.Device.FriendlyName)
                    .WithEnrollmentUserContext(deviceStateEntity.EnrollmentUserUuid, string.Empty, string.Empty);

            // The builder above gives each action event a freshly generated correlation id and a
            // system actor. An empty attribute list goes through SkipAttributesChanged instead of
            // passing an empty list to WithAttributesChanged.
            if (attributesChanged.Count == 0)
            {
                return builder.SkipAttributesChanged().Build();
            }

            // Build with attribute changes
            var eventLog = builder.WithAttributesChanged(attributesChanged).Build();
            return eventLog;
        }

        /// <summary>
        /// Maps an admin update result onto the shared status-update event builder, passing the new
        /// status, the new status reason and the result's audit context.
        /// </summary>
        private static EventLog CreateEventLogForAdminActionUpdate(AdminActionUpdateStatusResult adminActionUpdateStatusResult, DeviceStateEntity deviceStateEntity, List<AttributeChanged> attributesChanged)
        {
            var eventSubAction = GetEventSubAction(adminActionUpdateStatusResult);
            var newStatusReason = adminActionUpdateStatusResult.NewStatusReason.ToString();
            var auditContext = adminActionUpdateStatusResult.Audit;
            return GetEventLogForActionStatusUpdate(adminActionUpdateStatusResult.NewStatus, newStatusReason, eventSubAction, deviceStateEntity, attributesChanged, auditContext);
        }

        /// <summary>
        /// Shared event construction for admin status updates. Severity and notes come from the new
        /// status and reason, and the actor comes from auditContext.
        /// </summary>
        private static EventLog GetEventLogForActionStatusUpdate(ActionStatus newStatus, string newStatusReason, string eventSubAction, DeviceStateEntity deviceStateEntity, List<AttributeChanged> attributesChanged, AuditContext auditContext)
        {
            var eventDetails = new Event
            {
                Severity = GetEventSeverity(newStatus),
                Module = SupportedModuleType.DEVICES,
                Direction = SupportedDeviceEventSourceType.NCD,
                Action = SupportedEventAction.UPDATE,
                CategoryGroup = SupportedEventCategoryGroup.BULK,
                EventNotes = newStatusReason,
                GroupType = SupportedEventGroupType.DEVICE_EVENT,
                SubAction = eventSubAction
            };

            // In the fallback, the actor type is parsed case-insensitively from the audit actor's
            // type text, and text that matches no ActorTypes member becomes UNKNOWN.
            if (deviceStateEntity.Device == null || deviceStateEntity.OrganizationGroupUuid == Guid.Empty)
            {
                var empty_actor_context_result = new EventLog
                {
                    Uuid = Guid.NewGuid(),
                    TenantUuid = deviceStateEntity.TenantUuid,
                    CreatedAt = DateTimeOffset.UtcNow,
                    ActorType = Enum.TryParse<ActorTypes>(auditContext.Actor.ActorType, ignoreCase: true, result: out var parsed) ? parsed : ActorTypes.UNKNOWN,
                    ActorContext = new Dictionary<string, string>(),
                    Event = eventDetails,
                    AttributesChanged = attributesChanged,
                };
                empty_actor_context_result.SetEventContext("device_uuid", deviceStateEntity.Uuid.ToString());
                empty_actor_context_result.SetEventContext("source", "DsmGenerated");
                return empty_actor_context_result;
            }

            // The actor id is non-empty only for audits whose actor type is exactly ADMIN.
            var (actorName, actorId) = GetActorNameAndId(auditContext);

            // Reuses the correlation id of the current log context instead of generating a new one
            // as the action path does.
            var bulkActionlogBuilder = new LanvaRen.UEM.EventLog.Client.Builder.EventLogBuilder()
                .InitializeWith(Guid.NewGuid(), DateTimeOffset.UtcNow, eventDetails, "DsmGenerated")
                .WithCorrelationId(LogContext.Current.CorrelationId)
                .WithOrganizationDetails(deviceStateEntity.TenantUuid, deviceStateEntity.OrganizationGroupUuid, deviceStateEntity.Device.ParentOrganizationGroupUuids.ToList());
            LanvaRen.UEM.EventLog.Client.Builder.EventLog.IAttributesChangedBuilder eventLogBuilder;
            // An admin actor with a uuid becomes a named actor, with the admin name passed for
            // both name arguments. Everything else falls back to the system actor.
            if (actorId != Guid.Empty)
            {
                eventLogBuilder = bulkActionlogBuilder.WithActor(actorId, actorName, actorName)
                    .WithDeviceContext(deviceStateEntity.Uuid, deviceStateEntity.Device.FriendlyName)
                    .WithEnrollmentUserContext(deviceStateEntity.EnrollmentUserUuid, string.Empty, string.Empty);
            }
            else
            {
                eventLogBuilder = bulkActionlogBuilder.WithSystemActor() // Since this is generated by DSM
                    .WithDeviceContext(deviceStateEntity.Uuid, deviceStateEntity.Device.FriendlyName)
                    .WithEnrollmentUserContext(deviceStateEntity.EnrollmentUserUuid, string.Empty, string.Empty);
            }

            // An empty attribute list takes the skip branch, the same as in CreateEventLog.
            if (attributesChanged.Count == 0)
            {
                return eventLogBuilder.SkipAttributesChanged().Build();
            }

            // Build with attribute changes
            var eventLog = eventLogBuilder.WithAttributesChanged(attributesChanged).Build();
            return eventLog;
        }

        /// <summary>
        /// Builds admin create events. These carry no EventNotes, unlike action events, and their
        /// severity comes from the admin action's Status.
        /// </summary>
        private static EventLog CreateEventLogForAdminActions(AdminActionModel actionModel, DeviceStateEntity deviceStateEntity, List<AttributeChanged> attributesChanged)
        {
            var eventDetails = new Event
            {
                Severity = GetEventSeverity(actionModel.Status),
                Module = SupportedModuleType.DEVICES,
                Direction = SupportedDeviceEventSourceType.NCD,
                Action = SupportedEventAction.UPDATE,
                CategoryGroup = SupportedEventCategoryGroup.BULK,
                GroupType = SupportedEventGroupType.DEVICE_EVENT,
                SubAction = GetEventSubAction(actionModel),
            };

            // Same fallback as the update path: no Device or no organization group gives a minimal
            // event, with the actor type parsed from the audit.
            if (deviceStateEntity.Device == null || deviceStateEntity.OrganizationGroupUuid == Guid.Empty)
            {
                var empty_actor_context_result = new EventLog
                {
                    Uuid = Guid.NewGuid(),
                    TenantUuid = deviceStateEntity.TenantUuid,
                    CreatedAt = DateTimeOffset.UtcNow,
                    ActorType = Enum.TryParse<ActorTypes>(actionModel.Audit.Actor.ActorType, ignoreCase: true, result: out var parsed) ? parsed : ActorTypes.UNKNOWN,
                    ActorContext = new Dictionary<string, string>(),
                    Event = eventDetails,
                    AttributesChanged = attributesChanged,
                };
                empty_actor_context_result.SetEventContext("device_uuid", deviceStateEntity.Uuid.ToString());
                empty_actor_context_result.SetEventContext("source", "DsmGenerated");
                return empty_actor_context_result;
            }

            // The audit decides between a named admin actor and the system actor below.
            var (actorName, actorId) = GetActorNameAndId(actionModel.Audit);

            // Like the update path, it uses the ambient correlation id rather than a fresh one.
            var adminActionlogBuilder = new LanvaRen.UEM.EventLog.Client.Builder.EventLogBuilder()
                .InitializeWith(Guid.NewGuid(), DateTimeOffset.UtcNow, eventDetails, "DsmGenerated")
                .WithCorrelationId(LogContext.Current.CorrelationId)
                .WithOrganizationDetails(deviceStateEntity.TenantUuid, deviceStateEntity.OrganizationGroupUuid, deviceStateEntity.Device.ParentOrganizationGroupUuids.ToList());

            LanvaRen.UEM.EventLog.Client.Builder.EventLog.IAttributesChangedBuilder eventLogBuilder;
            if (actorId != Guid.Empty)
            {
                eventLogBuilder = adminActionlogBuilder.WithActor(actorId, actorName, actorName)
                    .WithDeviceContext(deviceStateEntity.Uuid, deviceStateEntity.Device.FriendlyName)
                    .WithEnrollmentUserContext(deviceStateEntity.EnrollmentUserUuid, string.Empty, string.Empty);
            }
            else
            {
                eventLogBuilder = adminActionlogBuilder.WithSystemActor()
                    .WithDeviceContext(deviceStateEntity.Uuid, deviceStateEntity.Device.FriendlyName)
                    .WithEnrollmentUserContext(deviceStateEntity.EnrollmentUserUuid, string.Empty, string.Empty);
            }

            // Skip or supply attributes depending on whether any were collected.
            if (attributesChanged.Count == 0)
            {
                return eventLogBuilder.SkipAttributesChanged().Build();
            }

            // Build with attribute changes
            var eventLog = eventLogBuilder.WithAttributesChanged(attributesChanged).Build();
            return eventLog;
        }

        /// <summary>
        /// Uses an exact, case-sensitive match against the ADMIN member's name. For example, actor
        /// type "ADMIN" returns the admin's name and uuid, while "admin" or any other type returns
        /// an empty name and Guid.Empty, which callers treat as the system actor.
        /// </summary>
        private static (string ActorName, Guid ActorId) GetActorNameAndId(AuditContext auditContext)
        {
            if (auditContext.Actor.ActorType == ActorType.ADMIN.ToString())
            {
                return (auditContext.Actor.AdminName, auditContext.Actor.AdminUuid);
            }

            return (string.Empty, Guid.Empty);
        }

        /// <summary>
        /// Get action update event attribute.
        /// </summary>
        /// <param name="existingAction">Existing.</param>
        /// <param name="updatedAction">Updated.</param>
        /// <returns>Error message.</returns>
        private (List<AttributeChanged>, string) GetActionUpdateEventAttributes(ActionModel existingAction, ActionModel updatedAction)
        {
            // Returns an empty list beside the error, so callers that check the error first never
            // use a partial list.
            var attributesChanged = new List<AttributeChanged>();
            if (existingAction == null || updatedAction == null)
            {
                return ValueTuple.Create(attributesChanged, NullObjectError);
            }

            // The status helper supplies the resource identity and reason entries. Its
            // missing-resource error aborts this method as well, so no field differences are
            // reported for such actions.
            var (statusUpdatedAttrs, statusErr) = this.GetStatusUpdateAndDefaultAttributes(existingAction, updatedAction);
            if (statusErr != string.Empty)
            {
                return ValueTuple.Create(attributesChanged, statusErr);
            }

            attributesChanged.AddRange(statusUpdatedAttrs);

            // Entries are added only for fields that differ. The comparison is ordinal, so a
            // change in letter case alone counts as a change.
            if (existingAction.Sources != updatedAction.Sources)
            {
                attributesChanged.Add(new AttributeChanged
                {
                    AttributeName = "Sources",
                    OldValue = existingAction.Sources,
                    NewValue = updatedAction.Sources
                });
            }

            if (existingAction.Target != updatedAction.Target)
            {
                attributesChanged.Add(new AttributeChanged
                {
                    AttributeName = "Target",
                    OldValue = existingAction.Target,
                    NewValue = updatedAction.Target
                });
            }

            if (existingAction.Version != updatedAction.Version)
            {
                attributesChanged.Add(new AttributeChanged
                {
                    AttributeName = "Version",
                    OldValue = existingAction.Version,
                    NewValue = updatedAction.Version
                });
            }

            // An empty error string tells the caller to build the event.
            return ValueTuple.Create(attributesChanged, string.Empty);
        }

        private (List<AttributeChanged>, string) GetStatusUpdateAndDefaultAttributes(ActionModel existingAction, ActionModel updatedAction)
        {
            var attributesChanged = new List<AttributeChanged>();
            var containsResourceAttribute = false;
            // The null check comes before any metadata is read, because GetResourceNameAttribute
            // dereferences the action.
            if (existingAction == null || updatedAction == null)
            {
                return ValueTuple.Create(attributesChanged, NullObjectError);
            }

            var existingResourceName = this.GetResourceNameAttribute(existingAction);
            var updatedResourceName = this.GetResourceNameAttribute(updatedAction);
            // The resource name entry is added when either side has a name. For example, old
            // metadata with display_name "App" and new metadata without a name give OldValue "App"
            // and NewValue "".
            if (!string.IsNullOrEmpty(existingResourceName) || !string.IsNullOrEmpty(updatedResourceName))
            {
                attributesChanged.Add(new AttributeChanged
                {
                    AttributeName = ResourceName,
                    OldValue = existingResourceName,
                    NewValue = updatedResourceName
                });
                containsResourceAttribute = true;
            }

            // Only the updated action's uuid is checked, and that one value is written as both the
            // old and the new value.
            if (updatedAction.ResourceUuid != Guid.Empty)
            {
                attributesChanged.Add(new AttributeChanged
                {
                    AttributeName = "ResourceUuid",
                    OldValue = updatedAction.ResourceUuid.ToString(),
                    NewValue = updatedAction.ResourceUuid.ToString()
                });
                containsResourceAttribute = true;
            }

            // Without a name or a uuid, the result is the formatted message with ActionType,
            // ActionUuid, UserUuid and DeviceUuid filling placeholders 0 to 3.
            if (!containsResourceAttribute)
            {
                return ValueTuple.Create(attributesChanged, string.Format(FaultMessage, updatedAction.ActionType, updatedAction.ActionUuid, updatedAction.UserUuid, updatedAction.DeviceUuid));
            }

            // ActionUuid and StatusReason entries are always added, even when nothing in them
            // changed.
            attributesChanged.Add(new AttributeChanged
            {
                AttributeName = "ActionUuid",
                OldValue = existingAction.ActionUuid.ToString(),
                NewValue = updatedAction.ActionUuid.ToString()
            });

            attributesChanged.Add(new AttributeChanged
            {
                AttributeName = StatusReason,
                OldValue = existingAction.StatusReason.ToString(),
                NewValue = updatedAction.StatusReason.ToString()
            });

            // A null or empty new description is replaced by the fixed placeholder text. The old
            // description is passed through as is and may be null.
            attributesChanged.Add(new AttributeChanged
            {
                AttributeName = StatusReasonDescription,
                OldValue = existingAction.StatusReasonDescription,
                NewValue = string.IsNullOrEmpty(updatedAction.StatusReasonDescription) ? ActionStatusReasonDescriptionNotProvidedByClient : updatedAction.StatusReasonDescription
            });

            return ValueTuple.Create(attributesChanged, string.Empty);
        }

        /// <summary>
        /// Get action create and delete event attribute.
        /// </summary>
        /// <param name="actionModel">Action model.</param>
        /// <param name="eventLogType">Event log type.</param>
        /// <returns>Error message.</returns>
        private (List<AttributeChanged>, string) GetActionCreateAndDeleteEventAttributes(ActionModel actionModel, EventLogOperationType eventLogType)
        {
            var attributesChanged = new List<AttributeChanged>();
            var containsResourceAttribute = false;
            if (actionModel == null)
            {
                return ValueTuple.Create(attributesChanged, NullObjectError);
            }

            // For create and delete, the resource name goes into both OldValue and NewValue,
            // unlike the later entries, whose placement depends on eventLogType.
            var resourceName = this.GetResourceNameAttribute(actionModel);
            if (!string.IsNullOrEmpty(resourceName))
            {
                attributesChanged.Add(new AttributeChanged
                {
                    AttributeName = ResourceName,
                    OldValue = resourceName,
                    NewValue = resourceName
                });
                containsResourceAttribute = true;
            }

            // The uuid is recorded the same way, unchanged on both sides.
            if (actionModel.ResourceUuid != Guid.Empty)
            {
                attributesChanged.Add(new AttributeChanged
                {
                    AttributeName = "ResourceUuid",
                    OldValue = actionModel.ResourceUuid.ToString(),
                    NewValue = actionModel.ResourceUuid.ToString()
                });
                containsResourceAttribute = true;
            }

            // Same missing-resource rule as the update path, with the same message format.
            if (!containsResourceAttribute)
            {
                return ValueTuple.Create(attributesChanged, string.Format(FaultMessage, actionModel.ActionType, actionModel.ActionUuid, actionModel.UserUuid, actionModel.DeviceUuid));
            }

            // Target, Sources and Version are always recorded, even when they are empty or null.
            attributesChanged.Add(CreateChangeAttribute("Target", actionModel.Target, eventLogType));
            attributesChanged.Add(CreateChangeAttribute("Sources", actionModel.Sources, eventLogType));
            attributesChanged.Add(CreateChangeAttribute("Version", actionModel.Version, eventLogType));
            // ActionUuid is recorded only when it is set.
            if (actionModel.ActionUuid != Guid.Empty)
            {
                attributesChanged.Add(CreateChangeAttribute("ActionUuid", actionModel.ActionUuid.ToString(), eventLogType));
            }

            // A status reason of Unknown is left out.
            if (actionModel.StatusReason != ActionStatusReason.Unknown)
            {
                attributesChanged.Add(CreateChangeAttribute(StatusReason, actionModel.StatusReason.ToString(), eventLogType));
            }

            // An empty string is still recorded here; only null is left out.
            if (actionModel.StatusReasonDescription is not null)
            {
                attributesChanged.Add(CreateChangeAttribute(StatusReasonDescription, actionModel.StatusReasonDescription, eventLogType));
            }

            return ValueTuple.Create(attributesChanged, string.Empty);
        }

        /// <summary>
        /// Get admin action create event attributes.
        /// </summary>
        /// <param name="actionModel">Action model.</param>
        /// <param name="deviceStateEntity">Device state.</param>
        /// <returns>Error message.</returns>
        private (List<AttributeChanged>, string) GetAdminActionCreateEventAttributes(AdminActionModel actionModel, DeviceStateEntity deviceStateEntity)
        {
            // Admin create events need no resource identity, so this helper's only error case is a
            // null model.
            var attributesChanged = new List<AttributeChanged>();

            if (actionModel == null)
            {
                return ValueTuple.Create(attributesChanged, NullObjectError);
            }

            // The entry is named by the audit's actor type text. Its value is the admin's name for
            // ADMIN audits and empty for every other actor type.
            var (actorName, _) = GetActorNameAndId(actionModel.Audit);
            var actorAttribute = new AttributeChanged()
            {
                AttributeName = actionModel.Audit.Actor.ActorType,
                NewValue = actorName,
            };
            attributesChanged.Add(actorAttribute);

            // The value is null when the device record is missing, which matches the minimal-event
            // fallback used for such devices.
            var deviceAttribute = new AttributeChanged()
            {
                AttributeName = "FriendlyName",
                NewValue = deviceStateEntity.Device?.FriendlyName,
            };
            attributesChanged.Add(deviceAttribute);

            // Status is written as new text only, since creation has no earlier value.
            var statusAttribute = new AttributeChanged()
            {
                AttributeName = Status,
                NewValue = actionModel.Status,
            };
            attributesChanged.Add(statusAttribute);
            return ValueTuple.Create(attributesChanged, string.Empty);
        }

        /// <summary>
        /// Get admin action update event attributes.
        /// </summary>
        /// <param name="adminActionUpdateStatusResult">Action model.</param>
        /// <param name="deviceStateEntity">Device state.</param>
        /// <returns>Error message.</returns>
        private (List<AttributeChanged>, string) GetAdminActionUpdateEventAttributes(AdminActionUpdateStatusResult adminActionUpdateStatusResult, DeviceStateEntity deviceStateEntity)
        {
            var attributesChanged = new List<AttributeChanged>();

            // A null result is reported instead of building partial attributes.
            if (adminActionUpdateStatusResult == null)
            {
                return ValueTuple.Create(attributesChanged, NullObjectError);
            }

            var deviceAttribute = new AttributeChanged()
            {
                AttributeName = "FriendlyName",
                NewValue = deviceStateEntity.Device?.FriendlyName,
            };
            attributesChanged.Add(deviceAttribute);

            // A null old reason falls back to an empty string, and the new reason is written as
            // its enum name.
            var statusReasonAttributeChanged = new AttributeChanged()
            {
                AttributeName = StatusReason,
                OldValue = adminActionUpdateStatusResult.OldStatusReason ?? string.Empty,
                NewValue = adminActionUpdateStatusResult.NewStatusReason.ToString(),
            };
            attributesChanged.Add(statusReasonAttributeChanged);

            // Both sides of the status change are written as enum names, so the event shows the
            // transition.
            var statusAttribute = new AttributeChanged()
            {
                AttributeName = Status,
                OldValue = adminActionUpdateStatusResult.OldStatus.ToString(),
                NewValue = adminActionUpdateStatusResult.NewStatus.ToString(),
            };
            attributesChanged.Add(statusAttribute);

            // The description pair is added only when at least one side has non-blank text.
            if (!string.IsNullOrWhiteSpace(adminActionUpdateStatusResult.OldStatusReasonDescription) || !string.IsNullOrWhiteSpace(adminActionUpdateStatusResult.NewStatusReasonDescription))
            {
                var statusReasonDescriptionAttributeChanged = new AttributeChanged()
                {
                    AttributeName = StatusReasonDescription,
                    OldValue = adminActionUpdateStatusResult.OldStatusReasonDescription,
                    NewValue = adminActionUpdateStatusResult.NewStatusReasonDescription,
                };
                attributesChanged.Add(statusReasonDescriptionAttributeChanged);
            }

            return ValueTuple.Create(attributesChanged, string.Empty);
        }

        /// <summary>
        /// Get metadata from Action.
        /// </summary>
        /// <param name="action">Action model.</param>
        /// <returns>Resource name.</returns>
        private string GetResourceNameAttribute(ActionModel action)
        {
            // Missing metadata yields an empty name, which callers read as having no resource
            // name.
            if (string.IsNullOrEmpty(action.MetaData))
            {
                this.logger.LogDebug($"Resource name lookup missing metadata for action : {action}", action);
                return string.Empty;
            }

            // The metadata text is turned into key/value pairs for the two lookups below.
            var metadata = action.MetaData.ToDictionary();

            // display_name wins whenever the key is present, even if its value is blank, in which
            // case that blank value is returned.
            if (metadata.TryGetValue("display_name", out var displayName))
            {
                return displayName;
            }

            // package_identifier is used only when it is present and not blank; otherwise the name
            // is empty.
            if (!metadata.TryGetValue("package_identifier", out var packageIdentifier) ||
                string.IsNullOrWhiteSpace(packageIdentifier))
            {
                this.logger.LogDebug($"Resource name lookup missing for action : {action}", action);
                return string.Empty;
            }

            return packageIdentifier;
        }

        /// <summary>
        /// Check duplicate event.
        /// </summary>
        /// <param name="existingAction">Existing action.</param>
        /// <param name="updatedAction">Updated action.</param>
        /// <returns>Duplicate or not.</returns>
        private bool CheckDuplicateEvent(ActionModel existingAction, ActionModel updatedAction)
        {
            // Compares Status, Sources, Target, Version, StatusReason and the resource name.
            // ActionUuid, ResourceUuid and StatusReasonDescription are not compared, so an update
            // that changes only those is skipped as a duplicate. Resource names are compared
            // without regard to case, so "App" and "APP" count as equal. Both actions' metadata is
            // parsed on every call.
            return existingAction.Status == updatedAction.Status &&
                   existingAction.Sources == updatedAction.Sources &&
                   existingAction.Target == updatedAction.Target &&
                   existingAction.Version == updatedAction.Version &&
                   existingAction.StatusReason == updatedAction.StatusReason &&
                   string.Equals(
                       this.GetResourceNameAttribute(existingAction),
                       this.GetResourceNameAttribute(updatedAction),
                       StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
