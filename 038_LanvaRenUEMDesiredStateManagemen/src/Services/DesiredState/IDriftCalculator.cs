using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using FluentResults;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// This Interface represent the required functionality for calculating the drift of a device from its desired state
    /// </summary>
    public interface IDriftCalculator
    {
        Result<DriftOutput> CalculateDrift(DesiredResources desiredResource, DeviceStateEntity deviceState, IDictionary<string, string>? driftProperties);
    }
}
