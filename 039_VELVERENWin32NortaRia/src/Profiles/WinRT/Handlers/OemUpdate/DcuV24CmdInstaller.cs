/*
 * Runs the policy import for a DCU 2.4 installation by launching its command-line tool through
 * cmd.exe with the create-process-as-user wrapper, and reports the outcome as an ExecutionResult.
 * The version is read once from the helper at construction and, together with the helper's install
 * path, locates both the policy file and the CLI. Only the import does any work: lock and restore
 * report Completed without running anything, and the BIOS password request reports NotSupported.
 * Every method returns an already-completed task.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public class DcuV24CmdInstaller : IDcuCmdInstaller
    {
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;
        private readonly ILogger<DcuV24CmdInstaller> logger;
        private IDcuHelper DcuHelper { get; }
        private Version DcuVersion { get; }

        public DcuV24CmdInstaller(IDcuHelper dcuHelper, ICreateProcessAsUserWrapper createProcessAsUserWrapper, ILogger<DcuV24CmdInstaller> logger)
        {
            this.logger = logger;
            DcuVersion = dcuHelper.GetVersionOfDcu();
            DcuHelper = dcuHelper;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
        }

        public Task<ExecutionResult> ImportSettingsAsync()
        {
            try
            {
                var dcuInstallPath = DcuHelper.GetInstallPathOfDcu();
                logger.LogDebug("dcuInstallPath: {dcuInstallPath}", dcuInstallPath);
                var policyXmlPath = DcuHelper.GetDcuPolicyFilePath(DcuVersion, dcuInstallPath);

                var dcuCliPath = DcuHelper.GetDcuCliPath(DcuVersion, dcuInstallPath);
                // For a CLI path C:\D\dcu-cli.exe and policy C:\P\p.xml this gives /c
                // ""C:\D\dcu-cli.exe" /import /policy "C:\P\p.xml"". cmd.exe strips the outermost
                // pair of quotes after /c, so the doubled quotes at each end keep both inner paths
                // quoted when they contain spaces.
                var arguments = "/c \"\"" + dcuCliPath + "\" /import /policy \"" + policyXmlPath + "\"\"";
                logger.LogDebug("Calling dcu-cli.exe through cmd.exe with arguments: {arguments}", arguments);
                // The install directory is passed as the working directory, and the boolean result
                // is the only signal kept: true maps to Completed, false to Failed.
                var executionStatus = createProcessAsUserWrapper.ExecuteCommand("cmd.exe", dcuInstallPath, arguments);
                logger.LogDebug("Executed DCU-CLI as user process. Result: {result}", executionStatus);

                return Task.FromResult(new ExecutionResult
                {
                    ExecutionStatus = executionStatus ? ExecutionStatus.Completed : ExecutionStatus.Failed,
                    Logs = $"User context execution: {executionStatus}"
                });
            }
            catch (Exception e)
            {
                // Any exception from the helper lookups or the process launch is turned into a
                // Failed result with generic log text instead of a faulted task, so callers only
                // need to check ExecutionStatus.
                logger.LogError(e, "Dell Command Update Import Policy failed.");
                return Task.FromResult(new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Failed,
                    Logs = "Execution Failed. Please check device logs for more details."
                });
            }
        }

        /// <summary>
        /// The enable flag is ignored and success is reported either way, so a caller cannot tell
        /// from the result whether anything was locked.
        /// </summary>
        public Task<ExecutionResult> LockSettingsAsync(bool enable)
        {
            return Task.FromResult(new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.Completed,
                Logs = string.Empty
            });
        }

        public Task<ExecutionResult> RestoreDefaultSettingsAsync()
        {
            return Task.FromResult(new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.Completed,
                Logs = string.Empty
            });
        }

        public Task<ExecutionResult> SetBiosPasswordAsync(string password)
        {
            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.NotSupported, Logs = "bios password update is not supported in DCU version 2.4" });
        }
    }
}
