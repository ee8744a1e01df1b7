/*
 * Bundles a device state, the overrides to apply to it, and a flag asking to skip the entitlements
 * check.
 */
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    public class OverrideRequest
    {
        public DeviceStateEntity DeviceState { get; set; }

        public IReadOnlyCollection<OverrideModel> Overrides { get; set; }
        
        public bool SkipEntitlementsCheck { get; set; }
    }
}
