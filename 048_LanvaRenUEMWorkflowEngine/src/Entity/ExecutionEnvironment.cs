/*
 * Where a state runs; Default is 0, the value of an unset field.
 */
namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public enum ExecutionEnvironment
    {
        Default,
        Device,
        FreestyleWorker
    }
}
