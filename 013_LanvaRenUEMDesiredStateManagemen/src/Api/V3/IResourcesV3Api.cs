using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V3
{
    /// <summary>
    /// The synchronous operations of <see cref="ResourcesV3Api"/>.
    /// </summary>
    public interface IResourcesV3Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model GetChannelResourcesV3(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default);

        ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> GetChannelResourcesV3WithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model GetResourcesV3(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default);

        ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> GetResourcesV3WithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default);
    }
}
