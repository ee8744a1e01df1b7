using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.GlobalOverride;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.GlobalOverride
{
    /// <summary>
    /// The synchronous operations of <see cref="GlobalOverridesV1Api"/>.
    /// </summary>
    public interface IGlobalOverridesV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void CreateGlobalOverride(Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel);

        ApiResponse<object> CreateGlobalOverrideWithHttpInfo(Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel);

        void DeleteGlobalOverride(Guid uemTenantUuid, Guid resourceUuid);

        ApiResponse<object> DeleteGlobalOverrideWithHttpInfo(Guid uemTenantUuid, Guid resourceUuid);
    }
}
