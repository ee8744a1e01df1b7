using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.Powershell;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Runs a PowerShell command as the logged-in user (RunPowershellOperation) through the
    /// PowerShell executor, answering its response as JSON.
    /// </summary>
    public class PowershellCommandHandler : IIpcHandlerAsync
    {
        private readonly IWindowsPowershellExecutor powershellExecutor;
        private readonly ILogger<PowershellCommandHandler> logger;

        public PowershellCommandHandler(IWindowsPowershellExecutor powershellExecutor, ILogger<PowershellCommandHandler> logger)
        {
            this.powershellExecutor = powershellExecutor;
            this.logger = logger;
        }

        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            try
            {
                var input = JsonConvert.DeserializeObject<PowershellExecutionInput>(ipcEntity.RequestObject.ToString());
                var response = await powershellExecutor.LaunchWindowsPowershellExecutorAsync(input).ConfigureAwait(false);
                return new IpcResponse { Response = JsonConvert.SerializeObject(response) };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "PowerShell execution in user session failed.");
                return new IpcResponse(true);
            }
        }
    }
}
