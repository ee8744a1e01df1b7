/*
 * Throttle check that allows every context and ignores the context and cancellation token.
 * AddWorkflowTriggerDispatch does not register it.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace LanvaRen.UEM.WorkflowEngine.ExecutionChecks;

/// <summary>
/// PRD §9.3.2 — always allows execution.
/// </summary>
public sealed class Throttle : IThrottle
{
    /// <inheritdoc />
    public Task<ExecutionCheckResult> EvaluateAsync(
        WorkflowExecutionContext context,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(ExecutionCheckResult.Allow());
    }
}
