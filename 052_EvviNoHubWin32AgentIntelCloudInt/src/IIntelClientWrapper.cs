namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    using System.Threading.Tasks;
    using Intel.Ccs.Client.Modules;

    /// <summary>
    /// The Intel client library as the agent uses it.
    /// </summary>
    public interface IIntelClientWrapper
    {
        /// <summary>
        /// Executes the modules enabled for the device.
        /// </summary>
        Task<IntelExecutionResult> ExecuteAsync();

        /// <summary>
        /// Executes the modules with the given parameters.
        /// </summary>
        Task<IntelExecutionResult> ExecuteAsync(ExecuteParameters executeParameters);

        /// <summary>
        /// Provisions the device to the Intel cloud.
        /// </summary>
        Task<bool> ProvisionAsync(IntelProvisioningParameters parameter);

        /// <summary>
        /// Removes the device's provisioning.
        /// </summary>
        Task<bool> UnprovisionAsync();

        /// <summary>
        /// Runs the client discovery and returns its result as JSON.
        /// </summary>
        Task<string> GetJsonAsync();
    }
}
