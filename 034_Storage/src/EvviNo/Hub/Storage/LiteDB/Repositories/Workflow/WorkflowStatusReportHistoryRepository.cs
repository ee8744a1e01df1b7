/*
 * Gives workflow status report history a LiteDB collection with only the generic repository's
 * operations.
 */
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Workflow
{
    public class WorkflowStatusReportHistoryRepository : GenericRepositoryAsync<WorkflowStatusReportingModel>, IWorkflowStatusReportHistoryRepository
    {
        public WorkflowStatusReportHistoryRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
