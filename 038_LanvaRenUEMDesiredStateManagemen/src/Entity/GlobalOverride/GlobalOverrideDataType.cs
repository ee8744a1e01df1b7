/*
 * Flat record of a global override, with device, resource and action types held as plain ints
 * rather than enums.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride
{
    public class GlobalOverrideDataType
    {
        public Guid GlobalOverrideUuid { get; set; }
        public Guid ResourceUuid { get; set; }
        public int DeviceType { get; set; }
        public int ResourceType { get; set; }
        public int ActionType { get; set; }
        public string Source { get; set; }
        public string Metadata { get; set; }
        public Guid TenantUuid { get; set; }
    }
}
