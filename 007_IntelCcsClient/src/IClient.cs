using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Modules;

namespace Intel.Ccs.Client
{
    /// <summary>
    /// The data class that provides the client library entry point.
    /// </summary>
    public interface IClient
    {
        /// <summary>
        /// Executes the provisioning procedure and returns the result (true, false, or InvalidOperationException).
        /// </summary>
        /// <param name="provisioningParameters">The provisioning parameters (project ID, subscription key, API URI, API version, token URL, client secret, endpoint).</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result.</returns>
        Task<bool> ProvisionAsync(ProvisioningParameters provisioningParameters, CancellationToken cancellationToken = default);

        /// <summary>
        /// Executes the client library procedure without parameters.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result.</returns>
        Task<ExecutionResult> ExecuteAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Executes the client library procedure with parameters.
        /// </summary>
        /// <param name="executeParameters">The execute parameters.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result.</returns>
        Task<ExecutionResult> ExecuteAsync(IExecuteParameters executeParameters, CancellationToken cancellationToken = default);

        /// <summary>
        /// The modules availability.
        /// </summary>
        /// <returns>The assembly modules information.</returns>
        IEnumerable<IModuleInfo> GetModules();

        /// <summary>
        /// Force executes the procedure for the specified modules.
        /// </summary>
        /// <param name="executeParameters">The execute parameters.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result.</returns>
        Task<ExecutionResult> ForceExecuteAsync(ForceExecuteParameters executeParameters, CancellationToken cancellationToken = default);

        /// <summary>
        /// Force executes the procedure for the specified modules.
        /// </summary>
        /// <param name="modules">Collection of modules to be executed.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result.</returns>
        Task<ExecutionResult> ForceExecuteAsync(IEnumerable<IModuleInfo> modules, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unprovisions the system from CCS (deletes all client library data).
        /// This typically should be called when uninstalling a CCS module.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A flag indicating whether the deletion procedure was successful.</returns>
        Task<bool> UnprovisionAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks to see if the system is provisioned to CCS.
        /// </summary>
        /// <returns>A flag indicating whether the system is provisioned to CCS.</returns>
        bool IsSystemProvisioned();

        /// <summary>
        /// Retrieve the provisioning data. This can be used to retrieve endpoints and extra provisioning data from the client library agent.
        /// </summary>
        /// <returns>The provisioned data.</returns>
        Task<ProvisioningData> GetSystemProvisioningDataAsync(System.Threading.CancellationToken cancellationToken = default);
    }
}
