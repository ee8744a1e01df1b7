using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public interface IAdpDriftCalculator
    {
        /// <summary>
        /// Gets the set of actions that are required to mitigate installed state drift
        /// for all installed ADPs including orphaned ADP.
        /// </summary>
        /// <param name="entitledResources">The entitled resources.</param>
        /// <param name="deviceState">The device state.</param>
        /// <param name="installedAdps">The installed ADPs.</param>
        /// <param name="driftProperties">The drift properties.</param>
        /// <returns>The drifted actions.</returns>
        IReadOnlyCollection<ResourceDeploymentPolicyAction> GetDriftedAdpActions(
            List<DesiredResource> entitledResources,
            DeviceStateEntity deviceState,
            List<InstalledDeploymentPolicy> installedAdps,
            IDictionary<string, string> driftProperties);
    }
}
