#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// This encapsulate how the device is enrolled. It will be the super set of DeviceEnrollmentType.
    /// </summary>
    public enum EnrollmentCategory
    {
        Unknown = 0,
        VmWorkspace = 1,
        Offline = 2,
        EvviNoDirectEnrollment = 3,
        Hub = 4,
        HubManaged = 5,
    }
}
