using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="BlockUnblockActionsV1Api"/>.
    /// </summary>
    public interface IBlockUnblockActionsV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void BlockResourceActions(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object> BlockResourceActionsWithHttpInfo(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request);

        ResourceQueryV1Response GetBlockedResources(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<ResourceQueryV1Response> GetBlockedResourcesWithHttpInfo(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request);

        void UnblockResourceActions(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object> UnblockResourceActionsWithHttpInfo(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request);
    }
}
