/*
 * Converts desired-state entities into the request models for resource events and action-change
 * events. This includes mapping entity resource types and action statuses onto event enums,
 * parsing source lists and picking a resource identifier out of metadata.
 * DesiredStateEventPublisher uses GetDesiredResourceToSend and ToEventResourceType; the
 * action-change conversion builds on the same identifier and type mappings.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Source = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events.Source;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events.ResourceType;

namespace EvviNo.Hub.Win32Agent.DSM.EventPublisher
{
    public static class DsmEventExtensions
    {
        /// <summary>
        /// Each desired resource maps to one model in the same order, and each of its action
        /// sources maps to one source model.
        /// </summary>
        public static List<DeviceDesiredResourceModel> GetDesiredResourceToSend(this IList<DesiredResource> desiredState)
        {
            return desiredState.Select(d => new DeviceDesiredResourceModel()
            {
                ResourceUuid = d.Uuid,
                ResourceIdentifier = GetResourceIdentifier(d.Properties, d.Type),
                Type = d.Type.ToEventResourceType(),
                ActionType = d.ActionType,
                Version = d.Version,
                Target = d.Target,
                Sources = d.ActionSources.Select(s => new DeviceDesiredResourceSourceModel()
                {
                    ActionType = s.ActionType,
                    Source = new Source(
                        type: s.Source?.Type,
                        identifier: Guid.TryParse(s.Source?.SourceInfo?.Identifier, out var identifier) ? identifier : null,
                        name: s.Source?.SourceInfo?.Name,
                        tag: s.Source?.SourceInfo?.Tag
                    )
                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// Each action model maps to one change event, with its JSON source list and metadata
        /// string parsed along the way.
        /// </summary>
        public static List<DeviceActionChangeModel> GetActionChangeEventsToSend(this IList<ActionModel> actionModelsTosend)
        {
            return actionModelsTosend.Select(a => new DeviceActionChangeModel()
            {
                Action = a.ActionType,
                ResourceUuid = a.ResourceUuid,
                LastModifiedAt = a.LastModifiedTime.ToString("o", CultureInfo.InvariantCulture),
                Target = a.Target,
                Version = a.Version,
                ResourceType = a.ResourceType.ToEventResourceType(),
                Status = a.Status.ToDeviceActionStatus(),
                Sources = MapToDeviceActionSources(a.Sources),
                ResourceIdentifier = string.IsNullOrEmpty(a.MetaData) ? string.Empty : GetResourceIdentifier(a.MetaData.ToDictionary(), a.ResourceType)
            }).ToList();
        }

        /// <summary>
        /// Entity and event names differ for several values, such as Tunnel to Vpn_profile and
        /// PROVISIONING_PRODUCT to Product. Any value not listed throws ArgumentOutOfRangeException
        /// instead of falling back to Unknown.
        /// </summary>
        public static ResourceType ToEventResourceType(this LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType resourceType)
        {
            return resourceType switch
            {
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Tunnel => ResourceType.Vpn_profile,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.PROFILES => ResourceType.Config_profile,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.APPS => ResourceType.App,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Apn => ResourceType.Apn,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Wifi => ResourceType.Wifi,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.SecurityPolicy => ResourceType.Sec_policy,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Certificate => ResourceType.Cert,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Policy => ResourceType.Policy,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.PROVISIONING_PRODUCT => ResourceType.Product,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Schedule => ResourceType.Schedule,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Custom => ResourceType.Custom,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Thresholds => ResourceType.Thresholds,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.AppResource => ResourceType.App_resource,
                LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.UNKNOWN => ResourceType.Unknown,
                _ => throw new ArgumentOutOfRangeException(nameof(resourceType), resourceType, "Incorrect resource type")
            };
        }

        /// <summary>
        /// Any status not listed throws ArgumentOutOfRangeException, which fails the whole list
        /// conversion.
        /// </summary>
        public static DeviceActionStatus ToDeviceActionStatus(this ActionStatus status)
        {
            return status switch
            {
                ActionStatus.IN_PROGRESS => DeviceActionStatus.Action_initiated,
                ActionStatus.FAILED => DeviceActionStatus.Action_failed,
                ActionStatus.PROCESSED => DeviceActionStatus.Action_completed,
                ActionStatus.ACTION_REMOVED => DeviceActionStatus.Action_canceled,
                ActionStatus.INITIALIZED => DeviceActionStatus.Action_requested,
                ActionStatus.DEVICE_STATE_CONFIRMED => DeviceActionStatus.Action_sent,
                _ => throw new ArgumentOutOfRangeException(nameof(status), status, "Incorrect action status")
            };
        }

        /// <summary>
        /// Sources arrive as a JSON array string. When deserialisation yields null, the result is
        /// an empty list rather than null.
        /// </summary>
        private static List<Source> MapToDeviceActionSources(string sources)
        {
            var actionSourceList = JsonConvert.DeserializeObject<List<LanvaRen.UEM.DesiredStateManagement.Entity.Source>>(sources);
            return actionSourceList?.Select(source =>
            {
                var name = source.SourceInfo?.Name ?? string.Empty;
                var tag = source.SourceInfo?.Tag ?? string.Empty;

                return new Source(
                    type: source.Type?.ToString() ?? string.Empty,
                    identifier: Guid.TryParse(source.SourceInfo?.Identifier, out var id) ? id : Guid.Empty,
                    name: name,
                    tag: tag
                );
            })?.ToList() ?? new List<Source>();
        }

        private static string GetResourceIdentifier(IDictionary<string, string> metadata, LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType resourceType)
        {
            // Custom resources are identified by "external_update_uuid" and all other types by
            // "package_identifier". A missing key gives an empty string.
            var key = resourceType == LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.Custom ? "external_update_uuid" : "package_identifier";
            return metadata.TryGetValue(key, out var value) ? value : string.Empty;
        }
    }
}
