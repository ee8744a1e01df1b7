namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.ManagedApplicationListSample
{
    /// <summary>
    /// Status of an enterprise (MDM) app package in the managed application list: installed for
    /// the user, or assigned and not yet installed. Reported by name.
    /// </summary>
    public enum ManagedStatus
    {
        Installed,
        Pending
    }
}
