/*
 * Install and removal states numbered 1 to 7, then Corrupted at 9; 8 has no member.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum FileActionAndEventActionStatus
    {
        PendingInstall = 1,
        UnconfirmedInstall,
        ConfirmedInstall,
        PendingRemoval,
        UnconfirmedRemoval,
        ConfirmedRemoval,
        PendingInformation,
        Corrupted = 9
    }
}
