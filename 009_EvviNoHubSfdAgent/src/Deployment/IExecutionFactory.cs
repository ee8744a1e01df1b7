using EvviNo.Hub.SfdAgent.Configuration;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Factory to provide execution item instances.
    /// </summary>
    public interface IExecutionFactory
    {
        /// <summary>
        /// Instantiate an execution item to execute the given execution record.
        /// </summary>
        /// <param name="executionPlan">Parent execution plan.</param>
        /// <param name="executionRecord">The execution record.</param>
        /// <returns>Instance a execution item, or no execution item (not supported).</returns>
        IExecutionItem GetExecution(ExecutionPlan executionPlan, ExecutionRecord executionRecord);
    }
}
