/*
 * Builds EventLog records with fixed defaults: a device actor, the unified-agent source, the
 * package group, and empty tenant and organization UUIDs. It offers variants for application or
 * targeted-system-update status and for step-up enrollment. Batches are persisted before they are
 * published, and both steps run under one process-wide semaphore that ScheduledEventPublisher also
 * takes, so a live send and a scheduled flush never overlap. Because of the persist-first order, a
 * failed publish leaves the events in the store for the scheduled retry.
 */
using LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    public static class DeviceEventLogHelper
    {
        /// <summary>
        /// An initial and maximum count of 1 makes this a mutual-exclusion lock for async code.
        /// Being static, it is shared by every client and the scheduled publisher. It is not
        /// reentrant, so waiting on it while already holding it would never complete.
        /// </summary>
        private static readonly SemaphoreSlim DeviceEventLockValue = new SemaphoreSlim(1, 1);
        public static SemaphoreSlim DeviceEventLock => DeviceEventLockValue;

        public static EventLog CreateDeviceEventLog(
            SupportedEventSeverity severity,
            SupportedEventCategoryGroup categoryGroup,
            SupportedEventAction action,
            string subAction,
            string eventNotes,
            string deviceUuid,
            Dictionary<string, string> eventContext,
            List<AttributeChanged> attributesChanged)
        {
            // Every call gets a fresh Uuid and the current UTC time. The caller's eventContext is
            // copied rather than modified, and device_uuid is set after the copy, so it overwrites
            // any entry of the same name.
            return new EventLog
            {
                Uuid = Guid.NewGuid(),
                TenantUuid = Guid.Empty,
                CreatedAt = DateTime.UtcNow,
                OrganizationGroup = new EventLogOrganizationGroup
                {
                    Uuid = Guid.Empty,
                    ParentOrganizationGroupUuids = new List<Guid>()
                },
                ActorType = ActorTypes.DEVICE,
                Event = new Event
                {
                    Severity = severity,
                    Module = SupportedModuleType.MODULE_DEVICE_EVENT_LOG,
                    CategoryGroup = categoryGroup,
                    GroupType = SupportedEventGroupType.PACKAGE,
                    Direction = SupportedDeviceEventSourceType.EVENT_SOURCE_TYPE_UNIFIED_AGENT,
                    Action = action,
                    SubAction = subAction,
                    EventNotes = eventNotes
                },
                ActorContext = new Dictionary<string, string>(),
                EventContext = new Dictionary<string, string>(eventContext ?? new Dictionary<string, string>())
                {
                    ["device_uuid"] = deviceUuid
                },
                AttributesChanged = attributesChanged ?? new List<AttributeChanged>()
            };
        }

        /// <summary>
        /// DeploymentState must not be null, because Equals is called on it. Only "Failed",
        /// compared without regard to case, gives ERROR, and any other state gives INFO.
        /// </summary>
        public static EventLog CreateEventLogFromResourceStatus(DeviceEventApplicationData data, string deviceUuid)
        {
            var severity = data.DeploymentState.Equals("Failed", StringComparison.OrdinalIgnoreCase)
                ? SupportedEventSeverity.ERROR_SEVERITY : SupportedEventSeverity.INFO;
            // Only TargetedSystemUpdate gets the dedicated action, sub-action and attribute name.
            // Every other resource type is reported as an application status.
            bool isTargetedSystemUpdate = data.ResourceType == EventResourceType.TargetedSystemUpdate;
            var action = isTargetedSystemUpdate
                ? SupportedEventAction.DEVICE_OR_APP_OS_TARGETED_SYSTEM_UPDATE
                : SupportedEventAction.UPDATE_ATTRIBUTES;
            // The sub-action text is reused as eventNotes below.
            var subAction = isTargetedSystemUpdate ? "Targeted System Update Status" : "Application Status";
            var attributeName = isTargetedSystemUpdate ? "TargetedSystemUpdate" : "Application";

            return CreateDeviceEventLog(
                severity: severity,
                categoryGroup: SupportedEventCategoryGroup.CATEGORY_CONFIG_DEVICE_OR_APP_OS,
                action: action,
                subAction: subAction,
                eventNotes: subAction,
                deviceUuid: deviceUuid,
                eventContext: null,
                attributesChanged: new List<AttributeChanged>
                {
                    new AttributeChanged
                    {
                        AttributeName = attributeName,
                        OldValue = string.Empty,
                        NewValue = BuildEventStatusAttributeValue(data, isTargetedSystemUpdate)
                    }
                });
        }

        /// <summary>
        /// Step-up enrollment is always reported with the INSTALL action. The message is stored
        /// verbatim as the attribute's new value.
        /// </summary>
        public static EventLog CreateEventLogFromStepUpEnrollment(bool succeeded, string message, string deviceUuid)
        {
            return CreateDeviceEventLog(
                severity: succeeded ? SupportedEventSeverity.INFO : SupportedEventSeverity.ERROR_SEVERITY,
                categoryGroup: SupportedEventCategoryGroup.CATEGORY_CONFIG_DEVICE_OR_APP_OS,
                action: SupportedEventAction.INSTALL,
                subAction: "Step-Up Enrollment Status",
                eventNotes: "Step-Up Enrollment Status",
                deviceUuid: deviceUuid,
                eventContext: null,
                attributesChanged: new List<AttributeChanged>
                {
                    new AttributeChanged
                    {
                        AttributeName = "StepUpEnrollment",
                        OldValue = string.Empty,
                        NewValue = message
                    }
                });
        }

        /// <summary>
        /// Exceptions from saving or publishing are not caught here. They reach the caller after
        /// the lock is released, and an event saved before a failed publish stays stored.
        /// </summary>
        public static async Task PersistAndPublishAsync(
            IDeviceEventsPublisherToConsole publisher,
            IDeviceEventStoreProvider deviceEventStoreProvider,
            IEnumerable<EventLog> eventLogs,
            string eventType)
        {
            bool lockAcquired = false;
            try
            {
                // The flag is set only after the wait returns, so the finally block never releases
                // a lock this call did not take.
                await DeviceEventLock.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;
                // storeEntities is lazy and is enumerated by both Save and Delete, each time
                // producing new objects with the same Ids. eventLogs is enumerated up to three
                // times, so callers pass a materialized array.
                var storeEntities = eventLogs.ToDeviceEventStoreEntities(eventType);
                await deviceEventStoreProvider.SaveEventsAsync(storeEntities).ConfigureAwait(false);
                // A false result skips the delete, leaving the events for ScheduledEventPublisher
                // to resend.
                if (await publisher.PublishEventAsync(eventLogs).ConfigureAwait(false))
                {
                    await deviceEventStoreProvider.DeleteEventsAsync(storeEntities).ConfigureAwait(false);
                }
            }
            finally
            {
                if (lockAcquired)
                {
                    DeviceEventLock.Release();
                }
            }
        }

        /// <summary>
        /// For a targeted system update, the name and product code are labelled Update and
        /// UpdateUuid, and otherwise Application and ApplicationId. The remaining lines are shared
        /// by both.
        /// </summary>
        private static string BuildEventStatusAttributeValue(DeviceEventApplicationData data, bool isTsu)
        {
            var sb = new StringBuilder();
            if (isTsu)
            {
                sb.AppendLine("Update: " + data.ApplicationName);
                sb.AppendLine("UpdateUuid: " + data.ProductCode);
            }
            else
            {
                sb.AppendLine("Application: " + data.ApplicationName);
                sb.AppendLine("ApplicationId: " + data.ProductCode);
            }
            sb.AppendLine("DeploymentState: " + data.DeploymentState);
            sb.AppendLine("DeploymentMode: " + data.DeploymentType);
            sb.AppendLine("Description: " + data.Description);
            // The Exit Code line is left out entirely when ExitCode is null or blank.
            if (!string.IsNullOrWhiteSpace(data.ExitCode))
            {
                sb.AppendLine("Exit Code: " + data.ExitCode);
            }

            sb.AppendLine("EventDatetime: " + data.Timestamp);
            // Append rather than AppendLine, so this summary does not end with a line break,
            // unlike the DEM summaries.
            sb.Append("ReasonCode: " + data.ReasonCode);
            return sb.ToString();
        }
    }
}
