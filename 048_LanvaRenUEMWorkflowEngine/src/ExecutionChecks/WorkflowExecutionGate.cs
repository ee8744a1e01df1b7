/*
 * Decides whether a workflow execution may start by running its checks in list order. It returns
 * the first denying result, or Allow when every check passes or the list is empty. Before the
 * checks run, it tries to load the persisted device workflow into the caller's context, so
 * StatusCheck can see the stored status. A failed load is logged and execution continues without
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.WorkflowEngine.ExecutionChecks;

/// <summary>
/// Runs the execution checks in the given order. The first disallow wins and short-circuits.
/// </summary>
public sealed class WorkflowExecutionGate : IWorkflowExecutionGate
{
    private readonly IReadOnlyList<IWorkflowExecutionCheck> checks;
    private readonly IWorkflowStatusRepository workflowStatusRepository;
    private readonly ILogger<WorkflowExecutionGate> logger;

    public WorkflowExecutionGate(
        IEnumerable<IWorkflowExecutionCheck> checks,
        IWorkflowStatusRepository workflowStatusRepository = null,
        ILogger<WorkflowExecutionGate> logger = null)
    {
        // A null sequence becomes an empty list, which makes EvaluateAsync allow everything. The
        // sequence is copied once, so later changes to the source do not alter the checks.
        this.checks = checks?.ToList() ?? [];
        this.workflowStatusRepository = workflowStatusRepository;
        this.logger = logger;
    }

    /// <inheritdoc />
    public async Task<ExecutionCheckResult> EvaluateAsync(
        WorkflowExecutionContext context,
        CancellationToken cancellationToken = default)
    {
        // The load runs before any check and without the cancellation token. A null context is
        // skipped here and then handed to the checks, where StatusCheck throws.
        await HydratePersistedStatusAsync(context).ConfigureAwait(false);

        foreach (var check in this.checks)
        {
            var result = await check
                .EvaluateAsync(context, cancellationToken)
                .ConfigureAwait(false);
            if (!result.AllowExecution)
            {
                return result;
            }
        }

        return ExecutionCheckResult.Allow();
    }

    /// <summary>
    /// Populates <see cref="WorkflowExecutionContext.PersistedDeviceWorkflow"/> for <see cref="StatusCheck"/>
    /// when the repository is wired and the caller did not fill it.
    /// </summary>
    private async Task HydratePersistedStatusAsync(WorkflowExecutionContext context)
    {
        // The load is skipped when there is no repository, no trigger, or the caller already
        // supplied a snapshot, so a provided value is never overwritten.
        if (this.workflowStatusRepository == null || context?.Trigger == null || context.PersistedDeviceWorkflow != null)
        {
            return;
        }

        try
        {
            context.PersistedDeviceWorkflow = await this.workflowStatusRepository
                .GetWorkflowStatusAsync(context.Trigger.WorkflowUuid, context.DeviceUuid)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            this.logger?.LogWarning(
                ex,
                "Could not read workflow status before execution gate; proceeding without persisted snapshot. WorkflowUuid={WorkflowUuid}",
                context.Trigger.WorkflowUuid);
        }
    }
}
