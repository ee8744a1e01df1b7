/*
 * Execution check that denies a start when the context's persisted device workflow is InProgress.
 * It allows the start otherwise, including when no persisted record is present.
 */
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace LanvaRen.UEM.WorkflowEngine.ExecutionChecks;

/// <summary>
/// PRD §9.3.1 — allows execution unless the persisted workflow status is <see cref="WorkflowStatus.InProgress"/>.
/// </summary>
public sealed class StatusCheck : IStatusCheck
{
    /// <inheritdoc />
    public Task<ExecutionCheckResult> EvaluateAsync(
        WorkflowExecutionContext context,
        CancellationToken cancellationToken = default)
    {
        if (context == null)
        {
            throw new System.ArgumentNullException(nameof(context));
        }

        // WorkflowExecutionGate may fill this value before the check runs; null counts as no
        // conflict, so the start is allowed.
        var deviceWorkflow = context.PersistedDeviceWorkflow;
        if (deviceWorkflow != null &&
            deviceWorkflow.Status == WorkflowStatus.InProgress)
        {
            // The reason code and message go back to the gate, which stops at the first deny.
            return Task.FromResult(ExecutionCheckResult.Deny(
                "WorkflowInProgress",
                "Persisted workflow status is InProgress; concurrent start is not allowed."));
        }

        return Task.FromResult(ExecutionCheckResult.Allow());
    }
}
