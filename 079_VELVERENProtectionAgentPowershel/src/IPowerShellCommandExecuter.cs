using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.SingleAppMode;

namespace VELVEREN.ProtectionAgent.PowershellExecutor
{
    /// <summary>
    /// Runs the PowerShell work the executor's command line asks for.
    /// </summary>
    public interface IPowerShellCommandExecuter
    {
        Task<PowershellExecutionResponse> ExecutePowershellScriptAsync(string script, int timeout, int processId);

        Task<PowershellExecutionResponse> ExecutePowershellScriptAdminAsync(string arguments, string userSid, int processId);

        Task<PowershellExecutionResponse> ExecutePowershellScriptAdminWithUiAsync(string command, string userSid, int processId, int timeout);

        PowerShellCmdExecEnum ProcessPowershellCommand(string[] args);
    }
}
