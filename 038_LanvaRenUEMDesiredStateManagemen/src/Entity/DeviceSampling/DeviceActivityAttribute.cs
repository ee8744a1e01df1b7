/*
 * Holds two optional timestamps with offsets, last check-in and last entitlement evaluation;
 * either may be null.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling
{
    public class DeviceActivityAttribute
    {
        public DateTimeOffset? LastCheckinAt { get; set; }

        public DateTimeOffset? LastEntitlementEvaluationAt { get; set; }
    }
}
