using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="PingApi"/>.
    /// </summary>
    public interface IPingApi : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        DateTime PingGet();

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse< DateTime > PingGetWithHttpInfo();
    }
}
