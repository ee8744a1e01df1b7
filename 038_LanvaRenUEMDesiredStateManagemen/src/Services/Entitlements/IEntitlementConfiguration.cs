/*
 * Declares entitlement configuration lookups: migration status per resource type for a request,
 * read-path enablement per type for an organization group and device type, and the entitlement
 * service URL.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface IEntitlementConfiguration
    {
        Task<Dictionary<ResourceType, bool>> GetMigrationStatusAsync(
            DeviceEntitlementsRequest request, CancellationToken cancellationToken);

        Task<IDictionary<ResourceType, bool>> IsReadPathEnabledAsync(IList<ResourceType> resourceTypes,
            OrganizationGroupIdentifiers ogUuids, string deviceType, CancellationToken cancellationToken);

        string GetEntitlementServiceUrl();
    }
}
