using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="ResourcesV2Api"/>.
    /// </summary>
    public interface IResourcesV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        ResourcesMetaDataResponseV2Model GetChannelResources(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?));

        ApiResponse<ResourcesMetaDataResponseV2Model> GetChannelResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?));

        ResourcesMetaDataResponseV2Model GetResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?));

        ApiResponse<ResourcesMetaDataResponseV2Model> GetResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?));
    }
}
