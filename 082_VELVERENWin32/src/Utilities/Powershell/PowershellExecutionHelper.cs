using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management.Automation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VELVEREN.Win32.Utilities.Powershell
{
    /// <summary>
    /// Runs PowerShell for the agent: scripts through the Windows PowerShell executor, and short
    /// queries whose output objects the callers read property by property.
    /// </summary>
    public class PowershellExecutionHelper : IPowershellExecutionHelper
    {
        private readonly IWindowsPowershellExecutor windowsPowershellExecutor;
        private readonly IHelper helper;
        private readonly ILogger<PowershellExecutionHelper> logger;

        public PowershellExecutionHelper(IWindowsPowershellExecutor windowsPowershellExecutor, IHelper helper, ILogger<PowershellExecutionHelper> logger)
        {
            this.windowsPowershellExecutor = windowsPowershellExecutor;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Doubles each single quote in text put inside a single-quoted PowerShell literal, the
        /// typographic ones too: PowerShell ends such a literal at any of them.
        /// </summary>
        public static string EscapeSingleQuotes(string value) => Regex.Replace(value, "['\u2018\u2019\u201A\u201B]", "$0$0");

        public Task<PowershellExecutionResponse> ExecutePowershellCommandAsync(
            string command,
            int timeout = 300,
            ExecutionArchitecture executionArchitecture = ExecutionArchitecture.AnyArchitecture,
            ExecutionContext executionContext = ExecutionContext.User,
            bool isUserInteractive = false,
            bool isCommandEncoded = false,
            PowershellCommandData commandData = null)
        {
            var script = isCommandEncoded ? Encoding.Unicode.GetString(Convert.FromBase64String(command)) : command;
            return windowsPowershellExecutor.ExecutePowershellCommandWithUiAsync(script, timeout, executionArchitecture, executionContext, commandData);
        }

        public Task<PowershellExecutionResponse> LaunchPowershellProcessAsync(
            string encodedPowershellCommand,
            int timeout,
            ExecutionArchitecture executionArchitecture,
            bool isUserInteractive = false,
            bool runAsAdmin = false,
            PowershellCommandData commandData = null)
        {
            return LaunchPowershellProcessAsync(
                new PowershellExecutionInput
                {
                    PowershellCommand = encodedPowershellCommand,
                    TimeOut = timeout,
                    ExecutionArchitecture = executionArchitecture,
                    IsUserInteractive = isUserInteractive,
                    RunAsAdmin = runAsAdmin
                },
                commandData);
        }

        public Task<PowershellExecutionResponse> LaunchPowershellProcessAsync(
            PowershellExecutionInput powershellExecutionInput,
            PowershellCommandData commandData = null)
        {
            if (string.IsNullOrEmpty(powershellExecutionInput.ScriptFilePath))
            {
                // No script file yet: the executor writes the decoded command to one and runs it in the system context.
                return ExecutePowershellCommandAsync(powershellExecutionInput.PowershellCommand, powershellExecutionInput.TimeOut,
                    powershellExecutionInput.ExecutionArchitecture, ExecutionContext.SYSTEM, powershellExecutionInput.IsUserInteractive, true, commandData);
            }

            return windowsPowershellExecutor.LaunchWindowsPowershellExecutorAsync(powershellExecutionInput);
        }

        public async Task<PowershellExecutionResult> ExecutePowershellAsync(string powershellCommand, int timeout)
        {
            var result = new PowershellExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
            try
            {
                // Windows PowerShell's ConvertTo-Json writes an enumeration as its number: enumeration-typed properties go as their names.
                var script = "& { " + powershellCommand + " } | ForEach-Object { if ($_.PSObject.Properties | Where-Object { $_.Value -is [enum] }) { $h = [ordered]@{}; foreach ($p in $_.PSObject.Properties) { $h[$p.Name] = if ($p.Value -is [enum]) { $p.Value.ToString() } else { $p.Value } }; [pscustomobject]$h } else { $_ } } | ConvertTo-Json -Depth 2 -Compress";
                var startInfo = new ProcessStartInfo
                {
                    FileName = helper.WindowsPowershellExecutorDefaultPath,
                    Arguments = "-NoProfile -NonInteractive -ExecutionPolicy Bypass -EncodedCommand " + Convert.ToBase64String(Encoding.Unicode.GetBytes(script)),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = Process.Start(startInfo))
                {
                    var output = process.StandardOutput.ReadToEndAsync();
                    if (await Task.WhenAny(output, Task.Delay(TimeSpan.FromSeconds(timeout))).ConfigureAwait(false) != output)
                    {
                        process.Kill();
                        logger.LogError("PowerShell command did not finish within {Timeout} seconds", timeout);
                        return result;
                    }

                    var json = (await output.ConfigureAwait(false)).Trim();
                    if (json.Length > 0)
                    {
                        try
                        {
                            // PowerShell's objects hold local times; "\/Date(ms)\/" would otherwise be read as UTC.
                            var token = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local });
                            foreach (var item in token is JArray array ? (IEnumerable<JToken>)array : new[] { token })
                            {
                                result.PsObjects.Add(new PSObject(item is JObject obj ? obj.ToObject<Dictionary<string, object>>() : ((JValue)item).Value));
                            }
                        }
                        catch (JsonReaderException ex)
                        {
                            logger.LogWarning(ex, "PowerShell output is not JSON; no objects are read from it");
                        }
                    }

                    process.WaitForExit();
                    result.ExecutionStatus = process.ExitCode == 0 ? ExecutionStatus.Success : ExecutionStatus.Failure;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to run PowerShell command");
            }

            return result;
        }
    }
}
