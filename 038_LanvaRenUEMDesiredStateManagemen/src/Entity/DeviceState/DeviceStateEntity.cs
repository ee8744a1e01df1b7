/*
 * Carries a device's reported state: identity, tenant and organization group keys, enrollment and
 * compliance flags, and timestamps. It also holds a map of named segments, such as
 * default_attribute and system_information, that callers decode one segment at a time.
 */
using EvviNo.Hub.DeviceState;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class DeviceStateEntity
{
    public Guid Uuid { get; set; }

    public string ReportedUdid { get; set; }

    public Guid OrganizationGroupUuid { get; set; }

    public Guid TenantUuid { get; set; }

    public Guid EnrollmentUserUuid { get; set; }

    public string EnrollmentStatus { get; set; }

    public DateTimeOffset CreatedAt { get; set; }

    public DateTimeOffset LastSeenAt { get; set; }

    public DateTimeOffset UpdatedAt { get; set; }

    public string Type { get; set; }

    /// <summary>
    /// Keyed by segment name. The entitlement setup requires the default_attribute and
    /// system_information entries.
    /// </summary>
    public SafeNameValueMap<DeviceSegmentEntity> Segments { get; set; }

    public Guid ChannelUuid { get; set; }

    public Device Device { get; set; }

    public Guid? CustomerUuid { get; set; }

    public bool IsCompliant { get; set; }

    public string DeliveryStage { get; set; }
}
