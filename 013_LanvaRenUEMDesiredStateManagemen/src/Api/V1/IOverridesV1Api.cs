using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="OverridesV1Api"/>.
    /// </summary>
    public interface IOverridesV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void DeleteMatchingOverrides(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model));

        ApiResponse<object> DeleteMatchingOverridesWithHttpInfo(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model));

        void DeleteOverrides(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>));

        ApiResponse<object> DeleteOverridesWithHttpInfo(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>));

        void OverrideResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request));

        ApiResponse<object> OverrideResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request));
    }
}
