using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines a framework execution handler.
    /// </summary>
    public interface IExecutionHandler
    {
        /// <summary>
        /// Gets or sets the session instance's execution status object.  Providers can use this
        /// to store plugin history or other data. For a block item, for instance, by serialization 
        /// and deserialization, it is used to translate from AsyncStatus of the operating system to a HUB exit code. On subsequent 
        /// asynchronous operation, the current status and results can be retrieved and not the last state forwarded.
        /// Plugins provide the implementation.
        /// </summary>
        ExExecStatus ExStatus { get; set; }

        /// <summary>
        /// Execute the project business.
        /// </summary>
        /// <param name="flags">Execution flags.</param>
        /// <param name="properties">Project context properties.</param>
        /// <param name="serviceProvider">Service provider to access services directly supplied by the context.</param>
        /// <param name="cancellationToken">Cancellation operations token.</param>
        /// <returns>
        /// Item1 contains an HRESULT or Win32-style operation return value. Item2 contains the process exit
        /// code if the plugin is a command line executable.  Checks of item1 should follow the procedure:
        ///     FAILED(item1) : Failure.
        ///     ERROR_SUCCESS : Success, since ValidateStateCode succeeded.
        ///     ERROR_SUCCESS_REBOOT_INITIATED : Success, and reboot in progress.
        ///     ERROR_SUCCESS_REBOOT_REQUIRED : Success, but reboot required.
        ///     ERROR_INSTALL_ALREADY_RUNNING : Another installation is currently in progress, deferral requested.
        ///     ERROR_IO_PENDING : Success, but asynchronous operation ongoing. Caller is responsible to call 
        ///     GetAsyncStatus operation to complete, or wait for the operation to complete by the
        ///     await SendWaitAsync on the execution plan in the case of a success with reboot condition.
        /// </returns>
        Task<(uint, uint)> RunAsync(PluginFlags flags, IDictionary<string, object> properties, IServiceProvider serviceProvider, CancellationToken cancellationToken);
    }
}
