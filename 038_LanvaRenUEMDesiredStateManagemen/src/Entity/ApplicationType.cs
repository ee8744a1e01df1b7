/*
 * Application kinds numbered 0 to 6. UNKNOWN is 5, so default(ApplicationType) is INTERNAL.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum ApplicationType
    {
        INTERNAL = 0,
        PUBLIC = 1,
        PURCHASED = 2,
        CUSTOMB2B = 3,
        WEB = 4,
        UNKNOWN = 5,
        PRODUCT = 6,
    }
}
