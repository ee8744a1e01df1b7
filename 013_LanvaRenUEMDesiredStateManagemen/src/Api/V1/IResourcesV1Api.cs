using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="ResourcesV1Api"/>.
    /// </summary>
    public interface IResourcesV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        ResourcesMetaDataResponseV1Model GetChannelEntitledResources(Guid channelUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default);

        Client.ApiResponse<ResourcesMetaDataResponseV1Model> GetChannelEntitledResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default);

        ResourcesMetaDataResponseV1Model GetEntitledResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default);

        Client.ApiResponse<ResourcesMetaDataResponseV1Model> GetEntitledResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default);
    }
}
