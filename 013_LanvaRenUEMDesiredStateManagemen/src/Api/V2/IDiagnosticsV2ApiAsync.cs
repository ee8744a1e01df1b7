/*
 * Declares a diagnostics lookup for one user, device and tenant, returning
 * DiagnosticsResponseV2Model directly or inside Client.ApiResponse from the WithHttpInfo form. The
 * DiagnosticsRequestV2Model is optional and defaults to null, so the three Guids alone make a
 * valid call.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IDiagnosticsV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task<DiagnosticsResponseV2Model> GetDiagnosticsInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, DiagnosticsRequestV2Model? diagnosticsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<DiagnosticsResponseV2Model>> GetDiagnosticsInfoWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, DiagnosticsRequestV2Model? diagnosticsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
