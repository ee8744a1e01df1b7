using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public interface IEntitlementsFilter
    {
        /// <summary>
        /// Filters the resources response for rule and permanent overrides.
        /// </summary>
        /// <param name="input">The entitlement response from entitlement service</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="userUuid">The user uuid.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A tuple containing the newEntitlementsResponse and overridenResources.</returns>
        (ResourcesResponse, List<MutableDesiredResource>)
            FilterResourcesResponseForRuleAndPermanentOverrides(
                ResourcesResponse input,
                Guid deviceUuid,
                Guid userUuid,
                CancellationToken cancellationToken);
    }
}
