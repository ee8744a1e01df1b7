namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IStatusCheck : IWorkflowExecutionCheck
    {
    }
}
