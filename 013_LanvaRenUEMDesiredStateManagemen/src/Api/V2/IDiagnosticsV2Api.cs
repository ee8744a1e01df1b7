using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="DiagnosticsV2Api"/>.
    /// </summary>
    public interface IDiagnosticsV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        DiagnosticsResponseV2Model GetDiagnosticsInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, DiagnosticsRequestV2Model diagnosticsRequestV2Model = default(DiagnosticsRequestV2Model));

        ApiResponse<DiagnosticsResponseV2Model> GetDiagnosticsInfoWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, DiagnosticsRequestV2Model diagnosticsRequestV2Model = default(DiagnosticsRequestV2Model));
    }
}
