/*
 * Actions on a resource: UNKNOWN is 0 and the rest number 1 to 8 in declared order.
 */
#pragma warning disable CS1591
namespace LanvaRen.UEM.DesiredStateManagement.Entity.Action
{
    public enum ResourceActionType
    {
        UNKNOWN = 0,
        INSTALL,
        REMOVE,
        REINSTALL,
        UPGRADE,
        BLOCK_OR_REMOVE,
        NOOP,
        BLOCK_INSTALL,
        BLOCK_REMOVE
    }
}
