namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IBranchProcessor : IStepProcessor
    {
    }
}
