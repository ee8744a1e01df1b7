/*
 * Declares running a workflow for one context identifier, with an optional scope string that
 * defaults to null.
 */
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowExecutor
    {
        Task<WorkflowExecutionResult> ExecuteAsync(Workflow workflow, Guid contextIdentifier, bool workflowRefactorEnabled, string scope = null);
    }
}
