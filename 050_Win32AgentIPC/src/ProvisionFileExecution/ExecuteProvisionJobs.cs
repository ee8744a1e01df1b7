/*
 * Serves one file-execution request over a named pipe. ExecuteAsync starts the pipe server with
 * OnMessageAsync as its handler. OnMessageAsync turns the request into execution details, picks a
 * handler by file type from the factory and returns that handler's result in the response.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Pipes;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.Agent.Entity.Ipc;
using System;

namespace Win32AgentIPC.ProvisionFileExecution
{
    /// <summary>
    /// Process for remote execution of file
    /// </summary>
    public class ExecuteProvisionJobs
    {
        private readonly IFileExecutionFactory fileExecutionFactory;
        private readonly IPipeServer pipeServer;
        private readonly ILogger<ExecuteProvisionJobs> logger;

        public ExecuteProvisionJobs(IFileExecutionFactory fileExecutionFactory,
            IPipeServer pipeServer,            
            ILogger<ExecuteProvisionJobs> logger)
        {
            Enforce.NotNull(fileExecutionFactory, nameof(fileExecutionFactory));
            Enforce.NotNull(logger, nameof(logger));

            this.fileExecutionFactory = fileExecutionFactory;
            this.pipeServer = pipeServer;
            this.logger = logger;
        }

        public async Task ExecuteAsync(string pipeName)
        {
            // Set before StartAsync so the server is configured for a single message when it
            // starts.
            pipeServer.SingleMessage = true;

            try
            {
                await pipeServer.StartAsync(pipeName, ProcessContextEnum.System, OnMessageAsync, null, default).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Pipe errors are logged and not rethrown, so the caller in Main continues to its
                // finally block.
                logger.LogError(e, "Error on child pipe communication - {pipeName}", pipeName);
            }
        }

        public async Task<IpcResponse> OnMessageAsync(IpcEntity request)
        {
            IpcResponse response = new IpcResponse();

            // A null request yields an IpcResponse whose Response was never set.
            if (request == null)
            {
                logger.LogError("Failed to obtain File Execution details.");
                return response;
            }

            // RequestObject is converted to a string and parsed as JSON; its FileType chooses the
            // handler, and the path, arguments and timeout pass straight to it.
            IpcFileExecutionDetails ipcFileExecutionDetails = JsonConvert.DeserializeObject<IpcFileExecutionDetails>(request.RequestObject?.ToString());
            IExecuteFile executionManager = fileExecutionFactory.GetHandler(ipcFileExecutionDetails.FileType);
            response.Response = await executionManager.ExecuteAsync(ipcFileExecutionDetails.FilePath, ipcFileExecutionDetails.Arugments, ipcFileExecutionDetails.TimeOut).ConfigureAwait(false);
            return response;
        }
    }
}
