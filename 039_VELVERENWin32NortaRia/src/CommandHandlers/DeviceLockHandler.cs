/*
 * Locks the device by sending a ConsoleLockSetAndMute request over IPC. The command counts as done
 * only when the IPC response text is exactly "True". Any other answer, a missing result or
 * response, or an exception yields an ExecutionResult with no status assigned, after the failure
 * has been logged.
 */
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// The device lock handler class
    /// </summary>
    /// <seealso cref="AW.Win32.NortaRia.CommandHandlers.ICommandHandler" />
    public class DeviceLockHandler : ICommandHandler
    {
        /// <summary>
        /// The ipc helper
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<DeviceLockHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLockHandler"/> class.
        /// </summary>
        public DeviceLockHandler(IIpcHelper ipcHelper, ILogger<DeviceLockHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="commandDetails">The command details.</param>
        /// <returns>
        /// Execution result
        /// </returns>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // Null-conditional access turns a null IPC result or a null Response into false.
                // Equals on strings is ordinal and case-sensitive, so a response of "true" or
                // "TRUE" is treated as not locked.
                bool locked = (await this.ipcHelper.DelegateToIpcAsync(new IpcEntity { IpcTypes = IpcTypes.ConsoleLockSetAndMute }).ConfigureAwait(false))?.Response?.ToString().Equals("True") == true;
                string logString = string.Format("{0}", locked ? "Invoked LockDevice via IPC successfully" : "Error in invoking LockDevice via IPC");
                // The outcome message is logged at debug level in both cases. On failure the same
                // message is logged again as an error just below.
                this.logger.LogDebug("{result}", logString);
                if (!locked)
                {
                    this.logger.LogError("{result}", logString);
                    // No ExecutionStatus is assigned here, so the caller sees the type's default
                    // status rather than Successful. The catch block below returns the same kind
                    // of result.
                    return new ExecutionResult();
                }

                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Successful
                };
            }
            catch (System.Exception exception)
            {
                this.logger.LogError(exception, "Exception");
                return new ExecutionResult();
            }
        }
    }
}
