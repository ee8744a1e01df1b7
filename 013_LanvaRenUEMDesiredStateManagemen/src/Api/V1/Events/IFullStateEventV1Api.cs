using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    /// <summary>
    /// The synchronous operations of <see cref="FullStateEventV1Api"/>.
    /// </summary>
    public interface IFullStateEventV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void PostFullStateEvent(Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object> PostFullStateEventWithHttpInfo(Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model);
    }
}
