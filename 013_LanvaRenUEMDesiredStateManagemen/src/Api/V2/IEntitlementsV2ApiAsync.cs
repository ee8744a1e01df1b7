/*
 * Declares V2 entitlement queries in two scopes, by channel and by device. Each returns
 * EntitlementsResponseV2Model, directly or wrapped in Client.ApiResponse through the WithHttpInfo
 * twin. Both accept an optional resourceTypes string and an optional EntitlementsRequestV2Model,
 * each defaulting to null.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IEntitlementsV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// Scoped by channelUuid alone; no user or device Guid is taken.
        /// </summary>
        Task<EntitlementsResponseV2Model> GetChannelEntitlementsAsync(System.Guid channelUuid, System.Guid uemTenantUuid, string? resourceTypes = default, EntitlementsRequestV2Model? entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<EntitlementsResponseV2Model>> GetChannelEntitlementsWithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, string? resourceTypes = default, EntitlementsRequestV2Model? entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// deviceUuid is required, but userUuid is a nullable Guid that defaults to null, so a
        /// device-only lookup can leave it out. userUuid sits after the tenant Guid here, unlike
        /// the user-first order used by the other per-device calls.
        /// </summary>
        Task<EntitlementsResponseV2Model> GetEntitlementsAsync(System.Guid deviceUuid, System.Guid uemTenantUuid, System.Guid? userUuid = default, string? resourceTypes = default, EntitlementsRequestV2Model? entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<EntitlementsResponseV2Model>> GetEntitlementsWithHttpInfoAsync(System.Guid deviceUuid, System.Guid uemTenantUuid, System.Guid? userUuid = default, string? resourceTypes = default, EntitlementsRequestV2Model? entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
