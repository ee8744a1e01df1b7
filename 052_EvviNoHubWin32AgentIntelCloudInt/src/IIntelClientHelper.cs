namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    using System.Threading.Tasks;
    using Intel.Ccs.Client.Modules;

    /// <summary>
    /// Runs the Intel modules for the agent, in this process or in the 32-bit helper process.
    /// </summary>
    public interface IIntelClientHelper
    {
        /// <summary>
        /// Executes the Intel modules with the given parameters and publishes a device event for each failed module.
        /// </summary>
        Task<IntelExecutionResult> ExecuteIntelModulesAsync(ExecuteParameters executeParameters);

        /// <summary>
        /// Builds the execute parameters that hand a command to one module.
        /// </summary>
        ExecuteParameters PrepareExecutionParameters(IntelModuleExecutionParameters intelModuleExecutionParameters);

        /// <summary>
        /// Runs what the helper process was started for (its argument).
        /// </summary>
        Task ExecuteIntelModulesHandlerAsync(string argumentName);

        /// <summary>
        /// Executes the Intel modules, in the helper process when this one is 32-bit.
        /// </summary>
        Task ExecuteModulesAsync();

        /// <summary>
        /// Runs the client discovery and keeps its JSON in the agent settings.
        /// </summary>
        Task<string> GetClientDiscoveryJsonAsync();

        /// <summary>
        /// Starts the helper process with the given argument and waits for it to exit.
        /// </summary>
        Task ExecuteIntelModulesProcessAsync(string argumentName);
    }
}
