/*
 * Declares a contravariant handler for schedule messages that returns a step execution result.
 */
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStepScheduleHandler<in T>
       where T : IWorkflowStepScheduleMessage
    {
        Task<WorkflowStepExecutionResult> HandleAsync(T message);
    }
}
