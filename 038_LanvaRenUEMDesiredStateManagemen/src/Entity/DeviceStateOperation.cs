/*
 * Device state change kinds numbered from 1; a default value of 0 has no name.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum DeviceStateOperation
    {
        REPLACE = 1,
        REMOVE = 2,
        ADD = 3
    }
}
