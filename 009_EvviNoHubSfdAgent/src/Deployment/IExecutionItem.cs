using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines an execution item that encapsulates one or more operating system commands to execute.
    /// </summary>
    public interface IExecutionItem : IDisposable
    {
        /// <summary>
        /// Gets the registry status and actions for the item.
        /// </summary>
        ExecutionRecord ExecutionRecord { get; }

        /// <summary>
        /// Gets or sets the session instance's execution status object.  Providers can use this
        /// to store plugin history or other data. For a block item, by serialization 
        /// and deserialization, it is used to translate from AsyncStatus of the operating system to a HUB exit code. On subsequent asynchronous
        /// operation, the current status and results can be retrieved and not the last state forwarded.
        /// Plugins provide the implementation.
        /// </summary>
        ExExecStatus ExStatus { get; set; }

        /// <summary>
        /// Execute the commands delegating to the framework's execution handler.
        /// </summary>
        /// <param name="executionCallback">Asynchronous callback to signify execution completion.</param>
        /// <returns>
        /// An HRESULT or Win32-style operation return value.
        /// FAILED(value) : Failure.
        /// ERROR_SUCCESS : Success, since ValidateStateCode succeeded.
        /// ERROR_SUCCESS_REBOOT_INITIATED : Success, and reboot in progress.
        /// ERROR_SUCCESS_REBOOT_REQUIRED : Success, but reboot required.
        /// ERROR_IO_PENDING : Success, but asynchronous operation ongoing. The execution callback will be forwarded this item to signify completion.
        /// </returns>
        Task<uint> ExecuteAsync(IExecutionCallback executionCallback);

        /// <summary>
        /// Executes the commands delegating to the execution handler.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>
        /// Success or failure.
        /// Item1 is the framework defined result return code to be translated with Hr2StateCode in Utilities.cs.
        /// Item2 is the raw result typically from the process exit code, i.e. the native result prior to the framework's result code translations.
        /// Item3 tests whether operation execution is completing asynchronously. When true, use GetAsyncStatus, or for SFX, await on the SFX com object SendWaitAsync to be notified when execution is complete.
        /// Item1 of the result tuple is translated to HUB error codes via the function Hr2StateCode.
        /// </returns>
        Task<(uint, uint, bool)> ExecuteAsync(CancellationToken cancellationToken);

        /// <summary>
        /// For SfX based custom installs. Returns the current status of an asynchronous install in progress against the signalled event.
        /// Also gets the registry database status and execution records from the committed results to the reg db sqlite file in Hub content folder.
        /// </summary>
        /// <param name="status">Returns the framework defined result return code to be translated with Hr2ExitCode in Utilities.cs.</param>
        /// <param name="success"><c>true</c> if the execution thread has signalled that asynchronous operation has successfully completed.</param>
        /// <returns>
        /// An HRESULT or Win32-style operation return value.
        /// FAILED(value) : Failure to start async operation.
        /// ERROR_SUCCESS : Success, since ValidateStateCode succeeded.
        /// ERROR_SUCCESS_REBOOT_INITIATED : Success, and reboot in progress.
        /// </returns>
        uint GetAsyncStatus(out uint status, out bool success);

        /// <summary>
        /// Rollback operation for the current item, performed after a failure occurrence. Rebalancing the plan's transaction.
        /// Followed by a call to OnRollbackRecord, having taken advantage of the rollback opportunity 
        /// prior to removing the staged operation and staged files.
        /// </summary>
        /// <returns>Represents completion of the operation.</returns>
        Task RollbackAsync();

        /// <summary>
        /// Determines if the current item should or should not be backed out in the event of a failed commit.
        /// For some operations, like 'removal', there is no HR or Win32 success condition to determine commit, 
        /// so an item can, answering FALSE here that it does not, desire to be rolled back.
        /// </summary>
        /// <returns>True if the item needs to be backed out on a failed commit.</returns>
        bool ShouldRollBack();

        void Cancel();
    }
}
