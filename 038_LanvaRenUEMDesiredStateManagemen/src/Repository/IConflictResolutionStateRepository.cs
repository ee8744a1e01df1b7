using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IConflictResolutionStateRepository
    {
        /// <summary>
        /// To persist the conflict resolution state.
        /// </summary>
        /// <param name="models">List of conflict resolution models</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>Returns true if operation complete else false</returns>
        Task<bool> CreateOrUpdateStateAsync(IEnumerable<ConflictResolutionStateModel> models, CancellationToken cancellationToken);

        /// <summary>
        /// To fetch the conflict resolution state from the database based on the device uuid or resource uuid.
        /// </summary>
        /// <param name="filterAttributes"> Filter containing device, user and resource uuid</param>
        /// <param name="resourceType">ResourceType is a enum used to specify the resources of type app or profile</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of Conflict Resolution state</returns>
        Task<List<ConflictResolutionStateModel>> GetStateAsync(QueryFilterAttributeModel filterAttributes, ResourceType resourceType, CancellationToken cancellationToken);

        Task<List<int>> GetStateAsync(int retentionPeriodInDays, int batchSize, CancellationToken cancellationToken);

        Task<bool> DeleteStateAsync(IEnumerable<ConflictResolutionStateModel> models, CancellationToken cancellationToken);

        Task<int> DeleteStatesAsync(IEnumerable<int> conflictResolutionStateIds, CancellationToken cancellationToken);
    }
}
