using System.ComponentModel;

namespace VELVEREN.Win32.Agent.Entity.SilentEnrollment
{
    public enum DeviceOwnershipType
    {
        // Corporately-owned, Device type (individual or dedicated)
        [Description("corporate - dedicated")]
        cd = 1,

        // Device owned by an Employee
        [Description("employee owned")]
        eo = 2,

        // Corporately-owned, Device type (shared)
        [Description("corporate - shared")]
        cs = 3,

        // Not available
        [Description("none")]
        na = 4,
        Device = 5,
    }
}
