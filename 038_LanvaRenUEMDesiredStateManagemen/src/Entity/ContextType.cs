/*
 * Device or user context for a resource; 0 means unknown.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum ContextType
    {
        UNKNOWN = 0,
        DEVICE = 1,
        USER = 2,
    }
}
