using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Represents a class to handle execution of provision job files
    /// </summary>
    public class ProvisionJobFileExecutionHandler : IIpcHandlerAsync
    {
        /// <summary>
        /// Represents the instance of IIpcHelperLite
        /// </summary>
        private readonly IIpcHelperLite ipcHelperLite;

        /// <summary>
        /// Represents the instance of IHelper
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Represents the instance of awprocess helper
        /// </summary>
        private readonly IAwProcess awProcess;

        /// <summary>
        /// Represents the instance of the IFileExecutionFactory
        /// </summary>
        private readonly IFileExecutionFactory fileExecutionFactory;

        /// <summary>
        /// Represents the instance of ILogger
        /// </summary>
        private readonly ILogger<ProvisionJobFileExecutionHandler> logger;

        private IExecuteFile executionHandler;

        #region "Constructor"
        /// <summary>
        /// Initializes a new instance of the <see cref="ProvisionJobFileExecutionHandler" /> class.
        /// </summary>
        /// <param name="helper">The instance of IHelper.</param>
        /// <param name="ipcHelperLite">The instance of IIpcHelperLite</param>
        /// <param name="awProcess">The instance of awProcess</param>
        /// <param name="fileExecutionFactory">The instance of IFileExecutionFactory</param>
        /// <param name="logger">The instance of ILogger</param>
        public ProvisionJobFileExecutionHandler(IHelper helper, IIpcHelperLite ipcHelperLite, IAwProcess awProcess, IFileExecutionFactory fileExecutionFactory, ILogger<ProvisionJobFileExecutionHandler> logger)
        {
            this.helper = helper;
            this.ipcHelperLite = ipcHelperLite;
            this.awProcess = awProcess;
            this.fileExecutionFactory = fileExecutionFactory;
            this.logger = logger;
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// Process the ipc request to execute a provision job file
        /// </summary>
        /// <param name="ipcEntity">Ipc request object</param>
        /// <returns>Represents the Ipc response</returns>
        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            try
            {
                var fileExecutionDetails = JsonConvert.DeserializeObject<IpcFileExecutionDetails>(ipcEntity.RequestObject.ToString());
                ExecutionResult executionResult = null;

                if (ipcEntity.RunAsAdmin)
                {
                    string ipcPipeName = Guid.NewGuid().ToString();
                    ProcessStartInfo processStartInfo = new ProcessStartInfo()
                    {
                        FileName = Path.Combine(helper.AgentBinaryPath, "Win32AgentIPC.exe"),
                        Arguments = string.Format("{0} {1}", ipcEntity.IpcTypes, ipcPipeName),
                        Verb = "runas",
                        WindowStyle = ProcessWindowStyle.Hidden,
                    };

                    awProcess.Start(processStartInfo);

                    var response = await ipcHelperLite.SendIpcMessageAsync<IpcResponse>(ipcPipeName, ipcEntity, CancellationToken.None, 20000, true).ConfigureAwait(false);
                    if (response == null)
                    {
                        this.logger.LogError("Failed to get response for execution of the file: {filePath}", fileExecutionDetails.FilePath);
                        return new IpcResponse
                        {
                            Response = new ExecutionResult
                            {
                                ExecutionStatus = ExecutionStatus.Failed,
                                Logs = "Failed to get response for execution of the file."
                            }
                        };
                    }

                    this.logger.LogDebug("Response From IPC : {response}", response.Response);
                    executionResult = JsonConvert.DeserializeObject<ExecutionResult>(response.Response.ToString());
                }
                else
                {
                    executionHandler = this.fileExecutionFactory.GetHandler(fileExecutionDetails.FileType);
                    executionResult = await executionHandler.ExecuteAsync(fileExecutionDetails.FilePath, fileExecutionDetails.Arugments, fileExecutionDetails.TimeOut).ConfigureAwait(false);
                }

                if (executionResult.ExecutionStatus == ExecutionStatus.Failed)
                {
                    return new IpcResponse
                    {
                        Response = new ExecutionResult
                        {
                            ExecutionStatus = ExecutionStatus.Failed,
                            Logs = executionResult.Logs
                        }
                    };
                }

                return new IpcResponse
                {
                    Response = new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Success,
                        Logs = executionResult.Logs
                    }
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error executing Provision Files Job");
                return new IpcResponse
                {
                    Response = new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                        Logs = ex.Message
                    }
                };
            }
        }
        #endregion
    }
}
