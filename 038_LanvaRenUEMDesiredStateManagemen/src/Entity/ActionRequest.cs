/*
 * Pairs one device's state with the read-only collection of actions to process for that device.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Entity{
    public class ActionRequest
    {
        public DeviceStateEntity DeviceState { get; set; }
        public IReadOnlyCollection<ActionModel> Actions { get; set; }
    }
}
