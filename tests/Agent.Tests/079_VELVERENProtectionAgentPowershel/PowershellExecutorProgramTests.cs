using System;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using VELVEREN.ProtectionAgent.PowershellExecutor;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Xunit;

namespace Agent.Tests.PowershellExecutor
{
    /// <summary>
    /// Runs the executor program with mono as the agent launches it: mode and arguments on the command
    /// line, the script on stdin for the stdin mode, one JSON response on stdout and a status as exit code.
    /// The program is taken from where the tests were built (CodeBase), beside its dependencies, not from a shadow copy.
    /// </summary>
    public class PowershellExecutorProgramTests
    {
        private static (int ExitCode, string Output) Run(string arguments, string stdin = null)
        {
            var startInfo = new ProcessStartInfo("mono", "\"" + new Uri(typeof(Program).Assembly.CodeBase).LocalPath + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            };
            using (var process = Process.Start(startInfo))
            {
                if (stdin != null)
                {
                    process.StandardInput.Write(stdin);
                }

                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output.Trim());
            }
        }

        [Fact]
        public void StdinScriptIsDecodedAndRunInWindowsPowerShell()
        {
            var (exitCode, output) = Run("ExecutePowershellStdin 30", Convert.ToBase64String(Encoding.UTF8.GetBytes("Write-Output hi")));

            // Windows PowerShell is not on this machine: the run is reported, not thrown.
            var response = JsonConvert.DeserializeObject<PowershellExecutionResponse>(output);
            Assert.Equal(ExecutionStatus.Failure, response.ExecutionStatus);
            Assert.Equal(PowershellErrorCode.ExecutorUnableToCreateProcess, response.ErrorCode);
            Assert.Contains("powershell.exe", response.Errors);
            Assert.Equal((int)ExecutionStatus.Failure, exitCode);
        }

        [Theory]
        [InlineData("ExecutePowershell QQ= 30")]
        [InlineData("ExecutePowershell Q=QQ 30")]
        public void ScriptThatIsNotBase64IsRejected(string arguments)
        {
            var (exitCode, output) = Run(arguments);

            var response = JsonConvert.DeserializeObject<PowershellExecutionResponse>(output);
            Assert.Equal(ExecutionStatus.ProcessCommandLineInValid, response.ExecutionStatus);
            Assert.Equal("Input is not a proper command", response.Errors);
            Assert.Equal(5, exitCode);
        }

        [Fact]
        public void NoArgumentsAndUnknownModeEndWithProcessNotStarted()
        {
            Assert.Equal((5, string.Empty), Run(string.Empty));
            Assert.Equal((5, string.Empty), Run("UnknownMode"));
        }

        [Fact]
        public void MissingArgumentEndsInTheGenericErrorResponse()
        {
            var (exitCode, output) = Run("ExecutePowershellAdmin");

            var response = JsonConvert.DeserializeObject<PowershellExecutionResponse>(output);
            Assert.Equal(ExecutionStatus.ProcessCommandLineInValid, response.ExecutionStatus);
            Assert.Equal(-1, response.ExitCode);
            Assert.Equal(5, exitCode);
        }
    }
}
