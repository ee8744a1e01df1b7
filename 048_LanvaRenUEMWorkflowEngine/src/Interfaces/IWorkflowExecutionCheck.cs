/*
 * Declares an asynchronous check over a workflow execution context that yields an
 * ExecutionCheckResult.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowExecutionCheck
    {
        Task<ExecutionCheckResult> EvaluateAsync(WorkflowExecutionContext context, CancellationToken cancellationToken = default);
    }
}
