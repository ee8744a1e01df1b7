/*
 * What manages a device, numbered 0 to 6, with Unknown as the default.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum DeviceManagedBy
    {
        Unknown = 0,
        MDM = 1,
        Workspace = 2,
        AppCatalog = 3,
        AppLevel = 4,
        VmWorkspace = 5,
        Offline = 6,
    }
}
