using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;


namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    /// <summary>
    /// This repository is used for all the DB operations required for  resource (profile and application) conflict resolutions.
    /// </summary>
    public interface IConflictStateRepository
    {
        /// <summary>
        /// To persist the conflict state.
        /// </summary>
        /// <param name="conflictResolutionStateModel">Window of execution(start and end) per profile/application.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>Returns true if operation successful else false.</returns> 
        Task<bool> CreateOrUpdateStateAsync(IEnumerable<ConflictResolutionStateModel> conflictResolutionStateModel, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the persisted state i.e. window of execution for the user, device and resourceuuid.
        /// </summary>
        /// <param name="queryFilterAttributeModel">Attributes to query the state table.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>ConflictState object</returns>
        Task<List<ConflictResolutionStateModel>> GetStateAsync(QueryFilterAttributeModel queryFilterAttributeModel, ResourceType resourceType, CancellationToken cancellationToken);

        /// <summary>
        /// delete state
        /// </summary>
        /// <param name="conflictResolutionStateModel">model</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>returns true if success and false otherwise</returns>
        Task<bool> DeleteStateAsync(IEnumerable<ConflictResolutionStateModel> conflictResolutionStateModel, CancellationToken cancellationToken);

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
