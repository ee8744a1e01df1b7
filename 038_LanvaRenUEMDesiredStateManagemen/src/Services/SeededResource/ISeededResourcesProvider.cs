/*
 * Declares a lookup of seeded resources for one device type. Resource types are passed as strings
 * and the results come back grouped by `ResourceType` inside a `Result`.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.SeededResource;

public interface ISeededResourcesProvider
{
    Task<Result<Dictionary<ResourceType, List<LanvaRen.UEM.DesiredStateManagement.Entity.SeededResource>>>> GetSeededResourcesAsync(string deviceType, IReadOnlyList<string> resourceTypes, CancellationToken cancellationToken);
}
