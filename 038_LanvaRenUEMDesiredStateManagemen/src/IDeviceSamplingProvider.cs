/*
 * Reports device activity and returns a sampling fault response wrapped in a Result, cancellable
 * by token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement
{
    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling;
    using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

    public interface IDeviceSamplingProvider
    {
        Task<Result<SamplingFaultResponse>> ReportDeviceActivityAsync(DeviceActivityParameters deviceActivityParameters, CancellationToken token);
    }
}
