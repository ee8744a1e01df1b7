/*
 * Who performed an admin action. Values start at 1, so a default of 0 has no name.
 */
using System.ComponentModel;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions
{
    #pragma warning disable CS1591
    public enum ActorType
    {
        [Description("UNKNOWN")]
        UNKNOWN = 1,

        [Description("ADMIN")]
        ADMIN = 2
    }
}
