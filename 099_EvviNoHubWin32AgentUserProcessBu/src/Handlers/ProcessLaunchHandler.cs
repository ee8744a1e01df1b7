using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Represents a handler to launch user defined process
    /// </summary>
    public class ProcessLaunchHandler : IIpcHandlerAsync
    {
        private readonly ILogger<ProcessLaunchHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessLaunchHandler" /> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        public ProcessLaunchHandler(ILogger<ProcessLaunchHandler> logger)
        {
            this.logger = logger;
        }

        #region "Public Methods"
        /// <summary>
        /// Process the Ipc Request
        /// </summary>
        /// <param name="ipcEntity">Ipc request entity</param>
        /// <returns>Returns Ipc response</returns>
        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            try
            {
                var command = JsonConvert.DeserializeObject<IpcUiDetails>(ipcEntity.RequestObject.ToString());

                this.logger.LogDebug("Command : {CommandString}", command.CommandString);
                this.logger.LogDebug("Path : {PathToExe}", command.PathToExe);
                this.logger.LogDebug("RunAsAdmin: {RunAsAdmin}", command.RunAsAdmin);
                this.logger.LogDebug("Wait : {WaitForExit}", command.WaitForExit);
                Process appProcess = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    WindowStyle = command.IsProcessVisible ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden,
                    FileName = string.IsNullOrEmpty(command.PathToExe)
                                ? "cmd.exe"
                                : command.PathToExe,
                    Arguments = command.CommandString
                };
                if (command.RunAsAdmin)
                {
                    startInfo.Verb = "runas";
                }

                appProcess.StartInfo = startInfo;

                if (!appProcess.Start())
                {
                    this.logger.LogError("Could not launch process.");
                    return new IpcResponse
                    {
                        Response = new ExecutionResult
                        {
                            ExecutionStatus = ExecutionStatus.Failed,
                            Logs = "Unable to launch process."
                        }
                    };
                }

                if (command.WaitForExit)
                {
                    await appProcess.WaitForExitAsync().ConfigureAwait(false);
                    this.logger.LogDebug("Process Exit Code : {ExitCode}", appProcess.ExitCode);
                    if (appProcess.ExitCode == 3)
                    {
                        return new IpcResponse
                        {
                            Response = new ExecutionResult
                            {
                                ExecutionStatus = ExecutionStatus.Failed,
                                Logs = string.Empty
                            }
                        };
                    }
                }
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Exception");
                return new IpcResponse
                {
                    Response = new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                        Logs = ex.Message
                    }
                };
            }

            return new IpcResponse
            {
                Response = new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Success
                }
            };
        }
        #endregion
    }
}
