using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Modules
{
    /// <summary>
    /// Modules executor.
    /// </summary>
    internal interface IModuleRunner
    {
        /// <summary>
        /// Executes the modules.
        /// </summary>
        /// <param name="modules">The module types.</param>
        /// <param name="provisioningParameters">The provisioning parameters.</param>
        /// <param name="isForced">Whether to force the procedure ignoring time conditioning or not.</param>
        /// <param name="executeParameters">The execute parameters.</param>
        /// <param name="bearerToken">The bearer token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The isSuccess flag.</returns>
        Task<InternalModuleExecutionSummary> ExecuteModulesAsync(
            IEnumerable<IModule> modules,
            ProvisioningParameters provisioningParameters,
            bool isForced,
            IExecuteParameters executeParameters,
            IBearerToken bearerToken,
            CancellationToken cancellationToken);
    }
}
