using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    /// <summary>
    /// Implements the methods required to resolve resources conflicts.
    /// </summary>
    public interface IResourceConflictsResolver
    {
        /// <summary>
        /// Build the resource hierarchy for defining priorities based on resource config.
        /// </summary>
        /// <param name="resources">The resources.</param>
        /// <param name="overrides">The overrides.</param>
        /// <returns>The computed resource execution hierarchy.</returns>
        IEnumerable<ResourceExecutionHierarchy> ComputeResourceHierarchy(IEnumerable<Resource> resources, IEnumerable<OverrideModel> overrides);

        /// <summary>
        /// Gets the desired state for a list of resources, note that the list will be mutated.
        /// </summary>
        /// <param name="hierarchy">The <see cref="Entity.ConflictResolution.ResourceExecutionHierarchy"/> to compute.</param>
        /// <param name="executionTrail">The execution trail.</param>
        /// <returns>The resources with the new desired state and the upddated conflict state.</returns>
        (IEnumerable<MutableDesiredResource> DesiredResources, IEnumerable<ConflictResolutionStateModel> UpdatedConflictState) ResolveDesiredResource(
            IEnumerable<ResourceExecutionHierarchy> hierarchy,
            IEnumerable<ConflictResolutionStateModel> executionTrail);

        /// <summary>
        /// Gets the excluded resources and overrides.
        /// </summary>
        /// <param name="resources">Entitled resources.</param>
        /// <param name="overrides">Overrides.</param>
        /// <returns>The excluded resources and overrides.</returns>
        (IEnumerable<Resource> ExcludedResources, IEnumerable<OverrideModel> ExcludedOverrides) GetExcludedResourcesAndOverrides(IEnumerable<Resource> resources, IEnumerable<OverrideModel> overrides);
    }
}
