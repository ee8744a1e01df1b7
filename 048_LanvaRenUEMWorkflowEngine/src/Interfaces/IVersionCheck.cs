namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IVersionCheck : IWorkflowExecutionCheck
    {
    }
}
