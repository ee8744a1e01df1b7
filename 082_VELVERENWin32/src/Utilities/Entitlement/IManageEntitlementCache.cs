/*
 * Stores a ResourcesResponse, reads it back through a Try pattern, and reports whether the stored
 * copy needs updating.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace VELVEREN.Win32.Utilities.Entitlement
{
    public interface IManageEntitlementCache
    {
        bool CacheEntitlements(ResourcesResponse resources);
        bool TryGetCachedEntitlements(out ResourcesResponse resources);
        bool IsCacheUpdateRequired();
    }
}
