/*
 * Declares ways to run PowerShell. One runs a command with timeout, architecture, context and
 * interactivity options. Two launch a process, from an encoded command or a prepared input object.
 * A simpler call takes a command and timeout and returns a result type instead of a response.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using EvviNo.Hub.Common;
namespace VELVEREN.Win32.Utilities.Powershell
{
    public interface IPowershellExecutionHelper
    {
        /// <summary>
        /// Defaults give a timeout of 300, any architecture, the user context, non-interactive mode
        /// and a plain command; isCommandEncoded says whether the command is already encoded.
        /// </summary>
        Task<PowershellExecutionResponse> ExecutePowershellCommandAsync(
            string command,
            int timeout = 300,
            ExecutionArchitecture executionArchitecture = ExecutionArchitecture.AnyArchitecture,
            ExecutionContext executionContext = ExecutionContext.User,
            bool isUserInteractive = false,
            bool isCommandEncoded = false,
            PowershellCommandData commandData = null);
        
        /// <summary>
        /// Takes an already encoded command with no context parameter; runAsAdmin and
        /// isUserInteractive both default to false.
        /// </summary>
        Task<PowershellExecutionResponse> LaunchPowershellProcessAsync(
            string encodedPowershellCommand,
            int timeout,
            ExecutionArchitecture executionArchitecture,
            bool isUserInteractive = false,
            bool runAsAdmin = false,
            PowershellCommandData commandData = null);
        
        Task<PowershellExecutionResponse> LaunchPowershellProcessAsync(
            PowershellExecutionInput powershellExecutionInput,
            PowershellCommandData commandData = null);
        
        // Executes powershell commands
        Task<PowershellExecutionResult> ExecutePowershellAsync(string powershellCommand, int timeout = 300);
    }
}
