/*
 * Handles the workflow sync command by delegating it over IPC to the system process and mapping
 * that reply to an execution result.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class SyncWorkflowsCommandHandler : ICommandHandler
    {
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<SyncWorkflowsCommandHandler> logger;

        public SyncWorkflowsCommandHandler(IIpcHelper ipcHelper, ILogger<SyncWorkflowsCommandHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // Starts as Failed so that the early exit and any swallowed exception return Failed
            // unless the IPC reply proves success.
            var result = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            try
            {
                if (commandDetails.CommandType != DeviceQueueCommandType.SyncWorkflows)
                {
                    // The mismatch is recorded in Logs on the returned result rather than through
                    // the logger.
                    result.Logs = $"Invalid command type: {commandDetails.CommandType}";
                    return result;
                }

                var response = await ipcHelper.DelegateToSystemProcessIpcAsync(
                    new IpcEntity { IpcTypes = IpcTypes.SyncWorkflowsCommand }).ConfigureAwait(false);
                // Completed requires a non-null reply that is neither failed nor cancelled, so a
                // null reply leaves the result Failed.
                if (response != null && !response.IsFailed && !response.IsCancelled)
                {
                    result.ExecutionStatus = ExecutionStatus.Completed;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Sync workflows command failed.");
            }

            return result;
        }
    }
}
