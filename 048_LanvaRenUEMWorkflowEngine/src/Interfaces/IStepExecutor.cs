/*
 * Declares execution of a single step driven only by a step execution context.
 */
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IStepExecutor
    {
        Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context);
    }
}
