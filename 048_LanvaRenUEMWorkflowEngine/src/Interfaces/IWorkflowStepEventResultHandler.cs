/*
 * Declares handling of a step event message together with its execution result.
 */
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStepEventResultHandler
    {
        Task HandleAsync(IWorkflowStepEventMessage message, WorkflowStepExecutionResult result);
    }
}
