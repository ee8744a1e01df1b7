/*
 * Keeps workflow step logs in a LiteDB collection. Single delete works by execution id.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Core.Model.Workflow;
using LiteDB;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace Storage.LiteDB.Repositories
{
    public class WorkflowStepLogRepository : GenericRepositoryAsync<WorkflowStepLogModel>, IWorkflowStepLogRepository
    {
        public WorkflowStepLogRepository(ILiteDatabaseAsync db) : base(db)
        {
        }

        public override Task<int> DeleteAsync(WorkflowStepLogModel entity)
        {
            // Removes every log entry of this ExecutionId, meaning all logged steps of one
            // execution, and returns the count.
            return DbSet.DeleteManyAsync(e => e.ExecutionId.Equals(entity.ExecutionId));
        }
    }
}
