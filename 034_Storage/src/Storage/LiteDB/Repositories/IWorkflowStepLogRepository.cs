using Core.Model.Workflow;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IWorkflowStepLogRepository : IGenericRepositoryAsync<WorkflowStepLogModel>
    {
    }
}
