/*
 * Extends the generic step status contract with a delete of every status for the given step uuids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IWorkflowStepStatusRepository : IGenericRepositoryAsync<WorkflowStepStatusModel>
    {
        Task<int> DeleteManyAsync(ICollection<string> uuids);
    }
}
