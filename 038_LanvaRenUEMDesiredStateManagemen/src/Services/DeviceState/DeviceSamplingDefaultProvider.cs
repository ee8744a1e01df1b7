/*
 * Supplies a default sampling provider that accepts any device activity report and returns a
 * successful result with an empty fault response.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DeviceState
{
    public class DeviceSamplingDefaultProvider : IDeviceSamplingProvider
    {
        public async Task<Result<SamplingFaultResponse>> ReportDeviceActivityAsync(DeviceActivityParameters deviceActivityParameters, CancellationToken token)
        {
            // The task is already completed, so the await finishes at once; the parameters and
            // token are not read.
            return await Task.FromResult(Result<SamplingFaultResponse>.Ok(new SamplingFaultResponse())).ConfigureAwait(false);
        }
    }
}
