/*
 * Turns DEM installation results and DEM privilege-management events into one device event log
 * each and hands it to DeviceEventLogHelper.PersistAndPublishAsync. That call stores the event,
 * publishes it, and deletes it again only when publishing reports success. Each event carries one
 * changed attribute whose new value is a multi-line text summary built here. Install events take
 * the device UUID from the result. DEM events fetch the UUID from the unified handler and resolve
 * the event's user SID to an account name for the summary.
 */
using LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using VELVEREN.Win32.Agent.Entity.Dem;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using Core.Model.Dem;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Enums;
using DeviceEventTypes = EvviNo.Hub.Common.Enums.DeviceEventTypes;

namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    public class DemDeviceEventClient : IDemDeviceEventClient
    {
        private readonly IDeviceEventsPublisherToConsole publisher;
        private readonly IDeviceEventStoreProvider deviceEventStoreProvider;
        private readonly IUnifiedHandler handler;
        private readonly ILogger<DemDeviceEventClient> logger;

        public DemDeviceEventClient(IDeviceEventsPublisherToConsole publisher, IDeviceEventStoreProvider deviceEventStoreProvider, IUnifiedHandler handler, ILogger<DemDeviceEventClient> logger)
        {
            this.publisher = publisher;
            this.deviceEventStoreProvider = deviceEventStoreProvider;
            this.handler = handler;
            this.logger = logger;
        }

        /// <summary>
        /// Severity is ERROR only when the status is Failed and INFO for every other status.
        /// OldValue is always empty, so the event records only the new state.
        /// </summary>
        public async Task PublishDemInstallAsync(DemOperationResult<DemInstallStatus> result)
        {
            var newValue = BuildInstallNewValue(result);

            var deviceEvent = DeviceEventLogHelper.CreateDeviceEventLog(
                severity: result.Status == DemResult.Failed ? SupportedEventSeverity.ERROR_SEVERITY : SupportedEventSeverity.INFO,
                categoryGroup: SupportedEventCategoryGroup.CATEGORY_CONFIG_DEVICE_OR_APP_OS,
                action: SupportedEventAction.UPDATE,
                subAction: "DEMInstallationStatus",
                eventNotes: "DEMInstallationStatus",
                deviceUuid: result.DeviceUuid,
                eventContext: null,
                attributesChanged: new List<AttributeChanged>
                {
                    new AttributeChanged
                    {
                        AttributeName = "DEMInstallationStatus",
                        OldValue = string.Empty,
                        NewValue = newValue
                    }
                });

            // The event is sent as a one-element batch under the DeviceActivityStatus type. If
            // publishing returns false, the stored copy stays behind for ScheduledEventPublisher
            // to retry.
            await DeviceEventLogHelper.PersistAndPublishAsync(
                publisher,
                deviceEventStoreProvider,
                new[] { deviceEvent },
                DeviceEventTypes.DeviceActivityStatus.ToString()).ConfigureAwait(false);
        }

        /// <summary>
        /// The device UUID is fetched on every call and is not checked. A blank UUID still produces
        /// and publishes an event, unlike the step-up enrollment client.
        /// </summary>
        public async Task PublishDemEventAsync(DemEvent evt)
        {
            var newValue = BuildElevationNewValue(evt);

            var supportedEventSeverity = MapSeverity(evt.Level);
            var deviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);

            var deviceEvent = DeviceEventLogHelper.CreateDeviceEventLog(
                severity: supportedEventSeverity,
                categoryGroup: SupportedEventCategoryGroup.CATEGORY_CONFIG_DEVICE_OR_APP_OS,
                action: SupportedEventAction.UPDATE,
                subAction: DemFeatureType.PrivilegeManagement.ToString(),
                eventNotes: evt.Name,
                deviceUuid: deviceUuid,
                eventContext: null,
                attributesChanged: new List<AttributeChanged>
                {
            new AttributeChanged
            {
                // The event name is used as eventNotes as given. Here it falls back to an empty
                // string, so a null name still yields an attribute with a non-null name.
                AttributeName = evt.Name ?? string.Empty,
                OldValue = string.Empty,
                NewValue = newValue
            }
                });

            await DeviceEventLogHelper.PersistAndPublishAsync(
                publisher,
                deviceEventStoreProvider,
                new[] { deviceEvent },
                DeviceEventTypes.PrivilegeManagement.ToString()).ConfigureAwait(false);
        }

        public string ConvertSidToUserName(string userSid)
        {
            if (string.IsNullOrWhiteSpace(userSid))
            {
                return null;
            }

            try
            {
                return ((NTAccount)new SecurityIdentifier(userSid).Translate(typeof(NTAccount))).Value;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to translate SID.");
                return null;
            }
        }

        /// <summary>
        /// Levels 1 and 2 give ERROR, 3 gives WARN, and 4, 5, null and any other value give INFO.
        /// For example, level 3 maps to WARN and level 7 maps to INFO.
        /// </summary>
        private static SupportedEventSeverity MapSeverity(byte? level)
        {
            return level switch
            {
                1 => SupportedEventSeverity.ERROR_SEVERITY,
                2 => SupportedEventSeverity.ERROR_SEVERITY,
                3 => SupportedEventSeverity.WARN,
                4 => SupportedEventSeverity.INFO,
                5 => SupportedEventSeverity.INFO,
                _ => SupportedEventSeverity.INFO
            };
        }

        /// <summary>
        /// Build new value string for DEM installation event log.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static string BuildInstallNewValue(DemOperationResult<DemInstallStatus> result)
        {
            // When Payload is null, the Version and ExitCode lines end empty. The timestamp uses
            // the "o" round-trip ISO 8601 format, and every line, including the last, ends with a
            // line break.
            var sb = new StringBuilder();
            sb.AppendLine($"Status: {result.Status}");
            sb.AppendLine("Description: " + result.Reason);
            sb.AppendLine("Version: " + result.Payload?.Version);
            sb.AppendLine($"ExitCode: {result.Payload?.ExitCode}");
            sb.AppendLine($"TimeStampUtc: {result.TimestampUtc:o}");
            return sb.ToString();
        }

        private string BuildElevationNewValue(DemEvent evt)
        {
            var sb = new StringBuilder();
            // A null name from a failed translation leaves the UserName line with nothing after
            // the label.
            string userName = ConvertSidToUserName(evt.UserSid);
            sb.AppendLine("Result: " + evt.Description);
            sb.AppendLine("UserName: " + userName);
            sb.AppendLine($"ProcessId: {evt.ProcessId}");
            sb.AppendLine($"WindowsEventID: {evt.WindowsEventId}");
            sb.AppendLine($"TimeStampUtc: {evt.TimestampUtc:o}");
            return sb.ToString();
        }
    }
}
