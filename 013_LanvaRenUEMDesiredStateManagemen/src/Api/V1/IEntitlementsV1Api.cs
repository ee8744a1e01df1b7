using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="EntitlementsV1Api"/>.
    /// </summary>
    public interface IEntitlementsV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        EntitlementsResponseV1Model GetChannelEntitlements(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model));

        Client.ApiResponse<EntitlementsResponseV1Model> GetChannelEntitlementsWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model));

        EntitlementsResponseV1Model GetEntitlements(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model));

        Client.ApiResponse<EntitlementsResponseV1Model> GetEntitlementsWithHttpInfo(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model));
    }
}
