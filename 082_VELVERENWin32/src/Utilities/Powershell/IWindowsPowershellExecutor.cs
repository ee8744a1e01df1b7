using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.Powershell
{
    public interface IWindowsPowershellExecutor
    {
        /// <summary>
        ///   Executes powershell commands using powershell process
        /// </summary>
        /// <param name="command">The command which needs to be run.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="architecture">
        ///   The architecture <see cref="DeviceSensors.ExecutionArchitecture" />
        /// </param>
        /// <param name="context">
        ///   The context <see cref="DeviceSensors.ExecutionContext" />
        /// </param>
        /// <param name="commandData">the command data</param>
        /// <returns>
        ///   <see cref="PowershellExecutionResponse" />
        /// </returns>
        Task<PowershellExecutionResponse> ExecutePowershellCommandWithUiAsync(
            string command, int timeout, ExecutionArchitecture architecture, ExecutionContext context, PowershellCommandData commandData = null);

        /// <summary>
        /// Launches Powershell based on ExecutionArchitecture and elevates privileges to admin.
        /// </summary>
        /// <param name="powershellInput">
        /// Encoded Powershell Command, Execution timeout, Execution Architecture and boolean indicating
        /// whether it is a user interactive or not
        /// </param>
        /// <returns>
        ///   <see cref="PowershellExecutionResponse" />
        /// </returns>
        Task<PowershellExecutionResponse> LaunchWindowsPowershellExecutorAsync(PowershellExecutionInput powershellInput);
    }
}
