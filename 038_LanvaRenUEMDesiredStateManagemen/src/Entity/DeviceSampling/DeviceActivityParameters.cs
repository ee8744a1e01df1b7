/*
 * Gathers a device's id, type and tenant, three flags describing the kind of call, and its
 * optional last-seen, check-in and entitlement evaluation times into one parameter object.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling
{
    public class DeviceActivityParameters
    {
        public Guid DeviceUuid { get; set; }
        public string DeviceType { get; set; }
        public bool OfflineCheckinCall { get; set; }
        public bool SimulatedCheckInCall { get; set; }
        public bool NonDeviceCheckInCall { get; set; }
        public DateTimeOffset? LastSeenAt { get; set; }
        public DateTimeOffset? LastCheckinAt { get; set; }
        public DateTimeOffset? LastEntitlementEvalAt { get; set; }
        public Guid TenantUuid { get; set; }
    }
}
