/*
 * Extends IMessage with a read-only step name for step events.
 */
namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowStepEventMessage : IMessage
    {
        string StepName { get; }
    }
}
