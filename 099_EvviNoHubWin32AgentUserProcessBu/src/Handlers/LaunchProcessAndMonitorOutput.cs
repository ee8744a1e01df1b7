using System;
using System.Diagnostics;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Runs a program in the user's session and waits for it (ProcessLaunchCapturingOutput): the
    /// answer is an ExecutionResult, Pass on exit code 0, with the program's output as its logs.
    /// </summary>
    public class LaunchProcessAndMonitorOutput : IIpcHandlerAsync
    {
        private readonly ILogger<LaunchProcessAndMonitorOutput> logger;

        public LaunchProcessAndMonitorOutput(ILogger<LaunchProcessAndMonitorOutput> logger)
        {
            this.logger = logger;
        }

        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            var result = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
            try
            {
                var request = JsonConvert.DeserializeObject<IpcLaunchProcessAndMonitorOutputObject>(ipcEntity.RequestObject.ToString());
                using (var process = Process.Start(new ProcessStartInfo(request.PathToExe, request.Arguments ?? string.Empty)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                }))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    result.Logs = await process.StandardOutput.ReadToEndAsync().ConfigureAwait(false) + await error.ConfigureAwait(false);
                    process.WaitForExit();
                    logger.LogDebug("{path} exited with {exitCode}", request.PathToExe, process.ExitCode);
                    result.ExecutionStatus = process.ExitCode == 0 ? ExecutionStatus.Pass : ExecutionStatus.Failure;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to run the process in the user session.");
                result.Logs = ex.Message;
            }

            return new IpcResponse { Response = JsonConvert.SerializeObject(result) };
        }
    }
}
