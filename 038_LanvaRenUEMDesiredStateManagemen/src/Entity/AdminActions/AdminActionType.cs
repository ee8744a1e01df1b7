/*
 * Kinds of admin action, numbered from 1. Description attributes carry underscored names, e.g.
 * CLEARPASSCODE reads as CLEAR_PASSCODE.
 */
using System.ComponentModel;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions
{
   public enum AdminActionType
    {
        [Description("UNKNOWN")]
        UNKNOWN = 1,

        [Description("CLEAR_PASSCODE")]
        CLEARPASSCODE = 2,

        [Description("DEVICE_LOCK")]
        DEVICELOCK = 3,

        [Description("MAXIMUM_RESIDENT_USERS")]
        MAXIMUMRESIDENTUSERS = 4
    }
}
