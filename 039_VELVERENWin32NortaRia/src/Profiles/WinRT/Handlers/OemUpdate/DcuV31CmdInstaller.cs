/*
 * Runs command-line configuration commands for the installed DCU tool: importing a policy file,
 * locking or unlocking settings, passing a BIOS password and restoring defaults. Each public
 * method builds a "/configure ..." argument string and hands it to RunDcuCommandAsync. That method
 * resolves the CLI path and launches it through cmd.exe via IProcessWrapper. It turns the exit
 * code into an ExecutionResult. Every public method catches its own exceptions and returns a
 * Failed result instead of throwing. On success, two methods replace the result with a fresh
 * Success, while ImportSettingsAsync and RestoreDefaultSettingsAsync pass it through unchanged.
 */
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public class DcuV31CmdInstaller : IDcuCmdInstaller
    {
        /// <summary>
        /// Passed as the timeOut of every ProcessStartInformation built in RunDcuCommandAsync, so
        /// all commands share one limit.
        /// </summary>
        private const int Timeout = 60000;

        private const string CmdExe = "cmd.exe";

        /// <summary>
        /// This is int.MinValue. It stands in for the exit code when the process wrapper returns a
        /// null result; because it is non-zero, that case counts as a failure.
        /// </summary>
        private const int DefaultExitCode = -2147483648;

        private const string Enable = "enable";

        private const string Disable = "disable";

        private readonly ILogger<DcuV31CmdInstaller> logger;

        /// <summary>
        /// The DCU version is read once here and reused for every CLI path lookup. The install
        /// path, by contrast, is fetched again on each call.
        /// </summary>
        public DcuV31CmdInstaller(IDcuHelper dcuHelper, IProcessWrapper processWrapper, ILogger<DcuV31CmdInstaller> logger)
        {
            DcuVersion = dcuHelper.GetVersionOfDcu();
            DcuHelper = dcuHelper;
            ProcessWrapper = processWrapper;
            this.logger = logger;
        }

        private Version DcuVersion { get; }

        private IDcuHelper DcuHelper { get; }

        private IProcessWrapper ProcessWrapper { get; }

        /// <summary>
        /// Builds "/configure -importSettings=&lt;policy path&gt;" and runs it. Fails early if no
        /// install path is found, and returns the command's result as is, whether it succeeded or
        /// failed.
        /// </summary>
        public async Task<ExecutionResult> ImportSettingsAsync()
        {
            try
            {
                var dcuInstallPath = DcuHelper.GetInstallPathOfDcu();
                if (string.IsNullOrEmpty(dcuInstallPath))
                {
                    logger.LogError("dcuInstallPath is empty. Dell Command Update Import Policy failed.");
                    return ExecutionFailure();
                }
                logger.LogDebug("dcuInstallPath: {dcuInstallPath}", dcuInstallPath);

                // Get policy xml path
                var policyFilePath = DcuHelper.GetDcuPolicyFilePath(new Version("3.1.0"), dcuInstallPath);
                // The policy path is resolved with a fixed 3.1.0 version rather than DcuVersion.
                // With a path of P, the final argument is "/configure -importSettings=P".
                const string argument = "/configure -importSettings=";
                string argumentParameter = argument + policyFilePath;
                ExecutionResult result = await RunDcuCommandAsync(argumentParameter).ConfigureAwait(false);
                if (result.ExecutionStatus == ExecutionStatus.Success)
                {
                    logger.LogDebug("Dell Command Update Import Policy successful");
                    return result;
                }
                else
                {
                    logger.LogError("Dell Command Update Import Policy failed.");
                    return result;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Dell Command Update Import Policy failed.");
                return ExecutionFailure();
            }
        }

        public async Task<ExecutionResult> LockSettingsAsync(bool enable)
        {
            try
            {
                // Maps true to "enable" and false to "disable", giving for example "/configure
                // -lockSettings=enable".
                string status = enable switch
                {
                    true => Enable,
                    false => Disable
                };
                const string argument = "/configure -lockSettings=";
                string argumentParameter = argument + status;
                ExecutionResult res = await RunDcuCommandAsync(argumentParameter).ConfigureAwait(false);
                if (res.ExecutionStatus == ExecutionStatus.Success)
                {
                    logger.LogDebug("Dell Command Update lockSettings command successful");
                    // On success, a new result with empty Logs replaces the one from
                    // RunDcuCommandAsync. On failure, that result is returned unchanged.
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success, Logs = string.Empty };
                }
                else
                {
                    logger.LogError("Dell Command Update lockSettings command failed.");
                    return res;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Dell Command Update lockSettings command failed.");
                return ExecutionFailure();
            }
        }

        public async Task<ExecutionResult> SetBiosPasswordAsync(string password)
        {
            try
            {
                // The password is placed inside double quotes on the command line, so a value
                // containing a double quote is refused before anything runs. A null password
                // passes this check and is written as an empty string, giving -biosPassword="".
                if (password != null && password.IndexOf('"') >= 0)
                {
                    logger.LogError("Dell Command Update biosPassword command failed. The password contains unsupported characters.");
                    return ExecutionFailure();
                }
                const string argument = "/configure -biosPassword=";
                string argumentParameter = argument + $"\"{password}\"";
                ExecutionResult res = await RunDcuCommandAsync(argumentParameter).ConfigureAwait(false);
                if (res.ExecutionStatus == ExecutionStatus.Success)
                {
                    logger.LogDebug("Dell Command Update biosPassword command successful");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success, Logs = string.Empty };
                }
                else
                {
                    logger.LogError("Dell Command Update biosPassword command failed.");
                    return res;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Dell Command Update biosPassword command failed.");
                return ExecutionFailure();
            }
        }

        public async Task<ExecutionResult> RestoreDefaultSettingsAsync()
        {
            try
            {
                // One invocation both restores defaults and turns the settings lock off.
                const string argumentParameter = "/configure -restoreDefaults -lockSettings=disable";

                ExecutionResult res = await RunDcuCommandAsync(argumentParameter).ConfigureAwait(false);
                if (res.ExecutionStatus == ExecutionStatus.Success)
                {
                    logger.LogDebug("Dell Command Update restoreDefaults command successful");
                    return res;
                }
                else
                {
                    logger.LogError("Dell Command Update restoreDefaults command failed.");
                    return res;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Dell Command Update lockSettings command failed.");
                return ExecutionFailure();
            }
        }

        /// <summary>
        /// Builds a new Failed result with a generic message on each call. Every failure path in
        /// this class uses it, so callers never see the specific cause.
        /// </summary>
        private ExecutionResult ExecutionFailure()
        {
            return new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.Failed,
                Logs = "Execution Failed. Please check device logs for more details.",
            };
        }

        /// <summary>
        /// Runs the CLI with the given arguments and returns Success only when the exit code is 0.
        /// Missing paths, non-zero codes and exceptions all map to the generic failure.
        /// </summary>
        private async Task<ExecutionResult> RunDcuCommandAsync(string commandArguments)
        {
            // This check throws outside the try block, so the exception reaches the calling
            // method's catch. Callers in this class always pass a constant prefix, so they never
            // send an empty string.
            if (string.IsNullOrEmpty(commandArguments))
            {
                logger.LogError("commandArguments are empty. RunDcuCommand failed.");

                throw new ArgumentNullException(nameof(commandArguments));
            }

            try
            {
                var dcuInstallPath = DcuHelper.GetInstallPathOfDcu();

                if (string.IsNullOrEmpty(dcuInstallPath))
                {
                    logger.LogDebug("dcuInstallPath is empty");
                    logger.LogError("RunDcuCommand failed.");
                    return ExecutionFailure();
                }

                logger.LogDebug("dcuInstallPath: {dcuInstallPath}", dcuInstallPath);

                var dcuCliPath = DcuHelper.GetDcuCliPath(DcuVersion, dcuInstallPath);

                if (string.IsNullOrEmpty(dcuCliPath))
                {
                    logger.LogDebug("dcuCliFilePath is empty");
                    logger.LogError("RunDcuCommand failed.");
                    return ExecutionFailure();
                }

                // When using .Net process to start a cmd process, we need to triple-quotes the actual file path.
                string argument = $"/c \"\"{dcuCliPath}\" " + commandArguments + "\"";
                // On 64-bit Windows, SpecialFolder.SystemX86 resolves to the 32-bit system folder,
                // so that folder's cmd.exe is launched.
                string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), CmdExe);
                string verb = "runas";
                // Use ProcessWrapper to ensure that the framework to ensure that
                // a job doesn't stuck execution forever at any point
                ProcessStartInformation psi = new(
                    fileName,
                    dcuInstallPath,
                    argument,
                    redirectStandardOutput: false,
                    redirectStandardError: true,
                    windowStyle: ProcessWindowStyle.Hidden,
                    timeOut: Timeout,
                    verb: verb)
                    ;

                ProcessResult result = await ProcessWrapper.StartProcessAsync(psi).ConfigureAwait(false);

                // A null ProcessResult becomes int.MinValue, so it falls into the failure branch
                // below.
                var exitCode = result?.ExitCode ?? DefaultExitCode;

                logger.LogDebug("ExitCode: {exitCode}", exitCode);

                // Only exit code 0 counts as success. Any other code, including the int.MinValue
                // fallback, ends in the same generic failure; the actual code appears only in the
                // debug log above.
                if (exitCode == 0)
                {
                    logger.LogDebug("RunDcuCommand successful");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success, Logs = string.Empty };
                }
                else
                {
                    logger.LogError("RunDcuCommand failed.");
                    return ExecutionFailure();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "RunDcuCommand failed.");
                return ExecutionFailure();
            }
        }
    }
}
