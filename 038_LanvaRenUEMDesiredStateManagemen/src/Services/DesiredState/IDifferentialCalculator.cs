using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// This Interface represent the required functionality for creating Actions based on comparing between Device current state and the target state
    /// </summary>
    public interface IDifferentialCalculator
    {
        /// <summary>
        /// Comparing between Device current state and the target state to generate DSM actions + Processing and filtering
        /// logic after that is needed to get the final list of DSM actions.
        /// </summary>
        /// <param name="entitlementResponse">The response from the entitlement service which is desired state of device</param>
        /// <param name="deviceState">The current device state in DSM</param>
        /// <param name="blockRemoveActionResourceTypes">List resource types that block removal action for them</param>
        /// <param name="includeDesiredResourcesList">Flag to indicator whether to include desired resources list in the returned result</param>
        /// <param name="driftProperties">Optional dictionary containing context-specific drift calculation parameters</param>
        /// <returns>
        /// <![CDATA[Tuple<ActionList, DesiredResourceList>]]> - Tuple containing list of actions and list of desired resources (empty if 
        /// includeDesiredResourcesList is false)
        /// </returns>
        Task<(IEnumerable<ResourceAction>, IEnumerable<DesiredResource>)> CalculateDriftAsync(ResourcesResponse entitlementResponse, DeviceStateEntity deviceState, double reprocessActionTimeInterval, List<ResourceType> blockRemoveActionResourceTypes, CancellationToken cancellationToken,  bool isOfflineCheckIn = false, bool includeDesiredResourcesList = false, Dictionary<string, string>? driftProperties = null);
    }
}
