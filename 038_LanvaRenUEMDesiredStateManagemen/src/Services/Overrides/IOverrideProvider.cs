using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    public interface IOverrideProvider
    {
        /// <summary>
        /// Create, update or republish a collection of overrides
        /// </summary>
        /// <param name="overrideV2Models">The collection of overrides</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<bool> CreateOverridesV2Async(IEnumerable<OverridesV2Model> overrideV2Models, CancellationToken cancellationToken);

        /// <summary>
        /// Delete a collection of overrides
        /// </summary>
        /// <param name="overrideUuids">The collection of override UUIDs</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<bool> DeleteOverridesV2Async(IEnumerable<Guid> overrideUuids, CancellationToken cancellationToken);

        /// <summary>
        /// Fetch the lookup overrides which are not expired based
        /// on the override source type, owner, device and user attributes
        /// </summary>
        /// <param name="overrideV2QueryFilterAttributes">Filters based on override source type, owner, device and user attributes</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<IList<OverridesV2Model>> FetchOverridesV2Async(IEnumerable<OverrideV2HashQueryFilterAttributeModel> overrideV2QueryFilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// Fetch the overrides(must not bew expired) along with its child overrides and filter the migration status to Override Magnitude
        /// </summary>
        /// <param name="blockingOverrideV2QueryFilterAttributes">Filters based on override source type, owner, device and user attributes</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<List<OverridesV2Model>> FetchOverridesV2Async(IList<OverrideV2QueryFilterAttributeModel> blockingOverrideV2QueryFilterAttributes, CancellationToken cancellationToken);
    }
}
