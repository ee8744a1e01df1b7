using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="EntitlementsV2Api"/>.
    /// </summary>
    public interface IEntitlementsV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model GetChannelEntitlements(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse< LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model > GetChannelEntitlementsWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model GetEntitlements(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse< LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model > GetEntitlementsWithHttpInfo(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default);
    }
}
