/*
 * Global override actions; DELETE = 1 is the only member.
 */
#pragma warning disable CS1591
namespace LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride
{
    public enum ActionType
    {
        DELETE=1
    }
}
