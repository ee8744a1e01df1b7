using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="AdminActionV2Api"/>.
    /// </summary>
    public interface IAdminActionV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void SaveAdminActionsV2(Guid uemTenantUuid, AdminActionsRequestV2Model adminActionsRequestV2Model = null);

        ApiResponse<object> SaveAdminActionsV2WithHttpInfo(Guid uemTenantUuid, AdminActionsRequestV2Model adminActionsRequestV2Model = null);
    }
}
