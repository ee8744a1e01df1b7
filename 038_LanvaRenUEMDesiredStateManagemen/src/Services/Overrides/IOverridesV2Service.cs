/*
 * Declares one async lookup that turns a `ResourcesResponse` plus a list of hash query filter
 * attributes into a list of `OverridesV2Model` entries.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides;

public interface IOverridesV2Service
{
    Task<IList<OverridesV2Model>> FetchOverridesV2Async(ResourcesResponse resourcesResponse, IList<OverrideV2HashQueryFilterAttributeModel> blockQueryFilter, CancellationToken cancellationToken);
}
