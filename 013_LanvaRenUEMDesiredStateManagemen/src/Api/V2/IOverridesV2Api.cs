using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="OverridesV2Api"/>.
    /// </summary>
    public interface IOverridesV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void BulkDeleteResourceOverrides(Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model);

        ApiResponse<object> BulkDeleteResourceOverridesWithHttpInfo(Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model);

        void BulkOverrideResources(Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model);

        ApiResponse<Object> BulkOverrideResourcesWithHttpInfo(Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model);

        void DeleteOverridesBySource(Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model);

        ApiResponse<Object> DeleteOverridesBySourceWithHttpInfo(Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model);

        void OverrideResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request);

        ApiResponse<Object> OverrideResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request);

        FetchOverridesResponseV2Model QueryOverrides(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, FetchOverridesRequestV2Model fetchOverridesRequestV2Model = null);

        ApiResponse<FetchOverridesResponseV2Model> QueryOverridesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, FetchOverridesRequestV2Model fetchOverridesRequestV2Model = null);
    }
}
