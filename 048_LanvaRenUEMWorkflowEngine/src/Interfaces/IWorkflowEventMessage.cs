namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorkflowEventMessage : IMessage
    {
    }
}
