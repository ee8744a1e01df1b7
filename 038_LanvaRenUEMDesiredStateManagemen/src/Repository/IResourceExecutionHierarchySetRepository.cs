using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IResourceExecutionHierarchySetRepository
    {
        /// <summary>
        /// to persist the hierarchy for a combination of user, device and tenant
        /// Note: replaces the previous hierarhcy set
        /// </summary>
        /// <param name="queryFilterAttributeModel">Filter Attribute model for User, Device and Tenant</param>
        /// <param name="hierarchy">Hierarchy to persist</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>Returns true if success and false if failed</returns>
        Task<bool> CreateOrUpdateHierarchyAsync(
            QueryFilterAttributeModel queryFilterAttributeModel,
            IEnumerable<ResourceExecutionHierarchy> hierarchy,
            CancellationToken cancellationToken);

        /// <summary>
        /// Method to retrieve hierarchy for a combination of user, device and tenant
        /// </summary>
        /// <param name="queryFilterAttributeModel">Filter Attribute model for User, Device and Tenant</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of hierarchy containing relationship of resource type and resource identifier</returns>
        Task<List<ResourceExecutionHierarchy>> GetHierarchyAsync(
            QueryFilterAttributeModel queryFilterAttributeModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// to delete the hierarchy for a combination of user, device and tenant
        /// Note: replaces the previous hierarhcy set
        /// </summary>
        /// <param name="queryFilterAttributeModel">Filter Attribute model for User, Device and Tenant</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>true if success else false</returns>
        Task<bool> DeleteHierarchyAsync(QueryFilterAttributeModel queryFilterAttributeModel, CancellationToken cancellationToken);
    }
}
