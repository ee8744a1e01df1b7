/*
 * Reports asset drift as a successful result with nothing to do and nothing in desired state,
 * whatever input it gets.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using FluentResults;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public class AssetDriftCalculator : IDriftCalculator
    {

        public Result<DriftOutput> CalculateDrift(DesiredResources desiredResource,
            DeviceStateEntity deviceState,
            IDictionary<string,string> driftProperties)
        {
            // None of the three arguments is read, so even null inputs yield this same empty
            // success.
            return FluentResults.Result.Ok(new DriftOutput
            {
                ResourceActions = new List<ResourceAction>(),
                ResourcesInDesiredState = new List<ResourceInDesiredState>()
            });
        }
    }
}
