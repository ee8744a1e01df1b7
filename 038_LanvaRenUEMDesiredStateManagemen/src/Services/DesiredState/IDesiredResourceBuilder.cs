using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// Interface to build the desired resource.
    /// </summary>
    public interface IDesiredResourceBuilder
    {
        /// <summary>
        /// Builds the desired resource.
        /// </summary>
        /// <param name="deviceState">The device state.</param>
        /// <param name="unfilteredEntitlementResponse">The unfiltered entitlement response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="driftProperties">The drift properties.</param>
        /// <returns>The desired resource.</returns>
        Task<DesiredResourceDetails> BuildDesiredResourceAsync(
            DeviceStateEntity deviceState,
            ResourcesResponse unfilteredEntitlementResponse,
            CancellationToken cancellationToken,
            Dictionary<string, string> driftProperties = null);
    }
}
