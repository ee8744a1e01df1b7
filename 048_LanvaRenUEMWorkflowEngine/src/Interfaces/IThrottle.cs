namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IThrottle : IWorkflowExecutionCheck
    {
    }
}
