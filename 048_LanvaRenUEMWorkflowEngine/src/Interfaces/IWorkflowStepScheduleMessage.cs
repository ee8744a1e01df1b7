/*
 * Extends IMessage with a read-only step name for schedule messages.
 */
namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStepScheduleMessage : IMessage
    {
        string StepName { get; }
    }
}
