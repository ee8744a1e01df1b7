using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="ResourceActionsV1Api"/>.
    /// </summary>
    public interface IResourceActionsV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void DeleteDeviceActionsForResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, bool? deleteOnetimeOverrides = null, List<ResourceActionDeleteRequestV1Model> resourceActionDeleteRequestV1Model = null);

        ApiResponse<Object> DeleteDeviceActionsForResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, bool? deleteOnetimeOverrides = null, List<ResourceActionDeleteRequestV1Model> resourceActionDeleteRequestV1Model = null);

        DeviceResourcesActionResponseV1Model GetDeviceActionsForResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string status = null, string target = null);

        ApiResponse<DeviceResourcesActionResponseV1Model> GetDeviceActionsForResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string status = null, string target = null);

        void PostActionsStatus(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceActionStatusRequestV1Model resourceActionStatusRequestV1Model = null);

        ApiResponse<Object> PostActionsStatusWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceActionStatusRequestV1Model resourceActionStatusRequestV1Model = null);
    }
}
