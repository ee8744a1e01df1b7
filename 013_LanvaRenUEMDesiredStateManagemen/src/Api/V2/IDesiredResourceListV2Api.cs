using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="DesiredResourceListV2Api"/>.
    /// </summary>
    public interface IDesiredResourceListV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model GetDesiredResourceList(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListV2Request desiredResourceListV2Request);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model> GetDesiredResourceListWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListV2Request desiredResourceListV2Request);
    }
}
