using LanvaRen.UEM.WorkflowEngine.Entity;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    /// <summary>
    /// Gate interface — application-wired guards that allow or block workflow execution.
    /// </summary>
    public interface IWorkflowExecutionGate
    {
        /// <summary>
        /// Evaluates whether the execution is allowed for the given workflow context.
        /// </summary>
        /// <param name="context">The workflow execution snapshot.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The result of the gate evaluation, with a typed status and optional reason.</returns>
        Task<ExecutionCheckResult> EvaluateAsync(WorkflowExecutionContext context, CancellationToken cancellationToken = default);
    }
}
