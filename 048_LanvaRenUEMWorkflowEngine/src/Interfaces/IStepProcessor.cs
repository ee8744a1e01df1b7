/*
 * Declares processing of one step with its context and workflow; the refactor flag defaults to
 * false.
 */
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IStepProcessor
    {
        Task<WorkflowStepExecutionResult> ProcessAsync(WorkflowStep workflowStep, StepExecutionContext context, Workflow workflow, bool workflowRefactorEnabled = false);
    }
}
