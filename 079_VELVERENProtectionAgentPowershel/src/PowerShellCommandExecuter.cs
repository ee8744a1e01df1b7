using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.SingleAppMode;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace VELVEREN.ProtectionAgent.PowershellExecutor
{
    /// <summary>
    /// Runs scripts in Windows PowerShell: plain scripts (output lines, error stream, exit code, time),
    /// command lines launched for the admin flows, the single app mode (assigned access) commands and
    /// product .ps1 files, whose errors go to the shared product error file.
    /// </summary>
    public class PowerShellCommandExecuter : IPowerShellCommandExecuter
    {
        private readonly IHelper helper;
        private readonly ILogger<PowerShellCommandExecuter> logger;

        public PowerShellCommandExecuter(IHelper helper, ILogger<PowerShellCommandExecuter> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }

        public async Task<PowershellExecutionResponse> ExecutePowershellScriptAsync(string script, int timeout, int processId)
        {
            var encoded = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));
            var response = await RunAsync(helper.WindowsPowershellExecutorDefaultPath,
                "-NoProfile -NonInteractive -ExecutionPolicy Bypass -EncodedCommand " + encoded, timeout, processId).ConfigureAwait(false);
            if (response.ExecutionStatus != ExecutionStatus.TimedOut && response.ErrorCode == null)
            {
                response.ExecutionStatus = response.ExitCode == 0 ? ExecutionStatus.Success : ExecutionStatus.Failure;
            }

            return response;
        }

        public async Task<PowershellExecutionResponse> ExecutePowershellScriptAdminAsync(string arguments, string userSid, int processId)
        {
            // arguments is "\"<inner executor>\" <mode> <args...>"; the inner executor prints its own response as JSON.
            var (fileName, innerArguments) = SplitCommandLine(arguments);
            logger.LogInformation("Launching {FileName} for user {UserSid} from {Id}", fileName, userSid, processId);
            var run = await RunAsync(fileName, innerArguments, 0, processId).ConfigureAwait(false);
            var json = run.Results?.LastOrDefault(line => line.TrimStart().StartsWith("{", StringComparison.Ordinal));
            var response = json == null ? null : JsonConvert.DeserializeObject<PowershellExecutionResponse>(json);
            if (response == null)
            {
                run.ExecutionStatus = ExecutionStatus.Failure;
                run.ErrorCode = run.ErrorCode ?? PowershellErrorCode.AdminContextScriptFalied;
                return run;
            }

            return response;
        }

        public async Task<PowershellExecutionResponse> ExecutePowershellScriptAdminWithUiAsync(string command, string userSid, int processId, int timeout)
        {
            // command is "<powershell.exe> -executionpolicy bypass -File <script>"; its exit code is the script's.
            var (fileName, arguments) = SplitCommandLine(command);
            logger.LogInformation("Launching PowerShell with UI for user {UserSid} from {Id}", userSid, processId);
            var response = await RunAsync(fileName, arguments, timeout, processId).ConfigureAwait(false);
            if (response.ExecutionStatus != ExecutionStatus.TimedOut && response.ErrorCode == null)
            {
                response.ExecutionStatus = ExecutionStatus.Completed;
            }

            return response;
        }

        public PowerShellCmdExecEnum ProcessPowershellCommand(string[] args)
        {
            switch (args[0])
            {
                case "SetAssignedAccess":
                    var current = ExecutePowershellScriptAsync("(Get-AssignedAccess).AppName", 300, 0).GetAwaiter().GetResult();
                    var assignedApp = current.Results?.FirstOrDefault(r => !string.IsNullOrWhiteSpace(r));
                    if (!string.IsNullOrWhiteSpace(assignedApp) && !assignedApp.Trim().Equals(args[1], StringComparison.OrdinalIgnoreCase))
                    {
                        logger.LogWarning("Assigned access is already set to {AssignedApp}", assignedApp);
                        return PowerShellCmdExecEnum.ExecutionDuplicate;
                    }

                    return ToCmdExec(ExecutePowershellScriptAsync(string.Format("Set-AssignedAccess -AppName '{0}' -UserSID '{1}'", args[1], args[2]), 300, 0).GetAwaiter().GetResult());
                case "ClearAssignedAccess":
                    return ToCmdExec(ExecutePowershellScriptAsync("Clear-AssignedAccess", 300, 0).GetAwaiter().GetResult());
                case "ProductPsScriptExecution":
                    var arguments = "-NoProfile -ExecutionPolicy Bypass -File \"" + args[1] + "\" " + string.Join(" ", args.Skip(2));
                    var response = RunAsync(helper.WindowsPowershellExecutorDefaultPath, arguments, 0, 0).GetAwaiter().GetResult();
                    if (response.ExitCode != 0 || response.ErrorCode != null || !string.IsNullOrEmpty(response.Errors))
                    {
                        File.AppendAllText(helper.TempFolderPath() + Constants.ProductPsExecutionErrorFileLocation, response.Errors);
                        return PowerShellCmdExecEnum.ExecutionFail;
                    }

                    return PowerShellCmdExecEnum.ExecutionPass;
                default:
                    logger.LogError("Unknown PowerShell executor command {Command}", args[0]);
                    return PowerShellCmdExecEnum.ProcessNotStarted;
            }
        }

        private static PowerShellCmdExecEnum ToCmdExec(PowershellExecutionResponse response) =>
            response.ExecutionStatus == ExecutionStatus.Success && string.IsNullOrEmpty(response.Errors) ? PowerShellCmdExecEnum.ExecutionPass : PowerShellCmdExecEnum.ExecutionFail;

        /// <summary>Splits "\"C:\a b\x.exe\" rest" or "C:\x.exe rest" into the program and its arguments.</summary>
        private static (string FileName, string Arguments) SplitCommandLine(string commandLine)
        {
            commandLine = commandLine.Trim();
            if (commandLine.StartsWith("\"", StringComparison.Ordinal))
            {
                var end = commandLine.IndexOf('"', 1);
                return (commandLine.Substring(1, end - 1), commandLine.Substring(end + 1).Trim());
            }

            var exe = commandLine.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            var split = exe >= 0 ? exe + 4 : commandLine.IndexOf(' ');
            return split < 0 || split >= commandLine.Length ? (commandLine, string.Empty) : (commandLine.Substring(0, split), commandLine.Substring(split).Trim());
        }

        /// <summary>Runs a process to its end (or timeout seconds, none when 0) and returns its output, errors, exit code and time.</summary>
        private async Task<PowershellExecutionResponse> RunAsync(string fileName, string arguments, int timeout, int processId)
        {
            var response = new PowershellExecutionResponse { ExecutionStatus = ExecutionStatus.Failure, ExitCode = -1, Results = new List<string>() };
            var watch = Stopwatch.StartNew();
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(fileName, arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }))
                {
                    var output = process.StandardOutput.ReadToEndAsync();
                    var errors = process.StandardError.ReadToEndAsync();
                    var finished = Task.WhenAll(output, errors);
                    if (timeout > 0 && await Task.WhenAny(finished, Task.Delay(TimeSpan.FromSeconds(timeout))).ConfigureAwait(false) != finished)
                    {
                        process.Kill();
                        logger.LogError("PowerShell did not finish within {Timeout} seconds for {Id}", timeout, processId);
                        response.ExecutionStatus = ExecutionStatus.TimedOut;
                        response.ErrorCode = PowershellErrorCode.ScriptTimedOut;
                        response.Errors = $"Script execution timed out after {timeout} seconds";
                        return response;
                    }

                    await finished.ConfigureAwait(false);
                    process.WaitForExit();
                    response.Results = output.Result.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
                    if (response.Results.Last().Length == 0)
                    {
                        response.Results.RemoveAt(response.Results.Count - 1);
                    }

                    response.Errors = errors.Result.Trim();
                    response.ExitCode = process.ExitCode;
                    response.ExecutionStatus = ExecutionStatus.Success;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Could not run {FileName} for {Id}", fileName, processId);
                response.Errors = ex.Message;
                response.ErrorCode = PowershellErrorCode.ExecutorUnableToCreateProcess;
            }
            finally
            {
                response.ExecutionTime = watch.ElapsedMilliseconds;
            }

            return response;
        }
    }
}
