namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies
{
    /// <summary>
    /// Factory interface for retrieving drift action processor execution policies.
    /// </summary>
    public interface IDriftActionProcessorExecutionPoliciesFactory
    {
        IDriftActionProcessorExecutionPolicy GetExecutionPolicy(string processorName);
    }
}
