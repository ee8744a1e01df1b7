using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.EntitledOverrides;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.EntitledOverrides
{
    /// <summary>
    /// The synchronous operations of <see cref="EntitledOverridesV1Api"/>.
    /// </summary>
    public interface IEntitledOverridesV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void BulkDeleteEntitledOverrides(Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel);

        ApiResponse<object> BulkDeleteEntitledOverridesWithHttpInfo(Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel);

        void EntitledOverrideResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest);

        ApiResponse<object> EntitledOverrideResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest);
    }
}
