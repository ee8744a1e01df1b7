/*
 * Desired state kinds: UNKNOWN 0, ADD 1, REMOVE 2 by implicit numbering.
 */
#pragma warning disable CS1591
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum DesiredStateType
    {
        UNKNOWN = 0,
        ADD,
        REMOVE
    }
}
