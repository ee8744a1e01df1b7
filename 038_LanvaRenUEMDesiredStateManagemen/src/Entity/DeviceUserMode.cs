#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The user modal state of the device.
    /// Only applicable for Android Devices in EASCC enrolled mode.
    /// In EASCC enrollment - user can log into single user session or multi user session.
    /// </summary>
    public enum DeviceUserMode
    {
        SingleUserMode = 0,
        MultiUserMode = 1,
    }
}
