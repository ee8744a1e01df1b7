/*
 * Configures Windows BranchCache from a P2P BranchCache profile by filling a PowerShell script
 * template and running it. Both install overloads turn their input into a
 * P2PBranchCacheProfileEntity: one uses stored group settings and the other a server
 * characteristic. InstallProfileFromEntityAsync then builds one cmdlet line for the mode, adds
 * optional cache size and age lines, and puts the text into the template's {bc_command}
 * placeholder. If that run does not succeed, the same commands are tried again inside a fallback
 * script. Uninstall parses the entity only so its mode can be logged, then runs a reset.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Utilities.Powershell;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// This profile handler is responsible for installing and uninstalling P2PBranchCache Profile.
    /// </summary>
    public partial class P2PBranchCacheProfileHandler : Agent.Entity.Profiles.IProfileHandler
    {
        /// <summary>
        /// Runs each assembled script, always with 60 as its limit argument.
        /// </summary>
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        /// <summary>
        /// Turns a profile group id into the stored key/value settings that the group-id overloads
        /// parse.
        /// </summary>
        private readonly IProfileHelper profileHelper;
        private readonly IParserHelper parserHelper;
        private readonly ILogger<P2PBranchCacheProfileHandler> logger;

        /// <summary>
        /// Constructor to initialize required dependencies.
        /// </summary>
        public P2PBranchCacheProfileHandler(
            IPowershellExecutionHelper powershellExecutionHelper,
            IProfileHelper profileHelper,
            IParserHelper parserHelper,
            ILogger<P2PBranchCacheProfileHandler> logger)
        {
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.profileHelper = profileHelper;
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Installs the profile with the given profile Group ID.
        /// </summary>
        /// <param name="profileGroupId">Profile Group Identifier, received from the command to install or updated the profile.</param>
        /// <param name="isLocalEnforcement">Identifier to determine whether the current profile install execution is triggered from the device with local enforcement enabled</param>
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                // Settings are loaded by group id and parsed under the fixed BranchCache profile
                // type. A helper exception or a cast to the wrong entity type lands in the catch
                // and yields Failed.
                Dictionary<string, string> profileSettings
                    = await profileHelper.GetProfileGroupSettingsAsync(profileGroupId).ConfigureAwait(false);
                var request = (P2PBranchCacheProfileEntity)parserHelper.ParseProfileEntity(
                    "com.lanvaren.windowsdesktop.p2p.branchcache",
                    profileSettings);
                return await InstallProfileFromEntityAsync(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to install P2P BranchCache profile. ID: {profileGroupId}", profileGroupId);
            }

            return new ExecutionResult()
            {
                ExecutionStatus = ExecutionStatus.Failed
            };
        }

        /// <summary>
        /// Installs the profile from the given characteristic.
        /// </summary>
        /// <param name="characteristic">Profile characteristic, received from the command to install or updated the profile.</param>
        /// <param name="isLocalEnforcement">Identifier to determine whether the current profile install execution is triggered from the device with local enforcement enabled</param>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            // This overload is not async, so the try guards only parsing and the cast. A failure
            // inside InstallProfileFromEntityAsync surfaces through the returned task, not through
            // this catch.
            try
            {
                var request = (P2PBranchCacheProfileEntity)parserHelper.GetProfileEntity(
                    characteristic);
                return InstallProfileFromEntityAsync(request);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to install P2P BranchCache Profile. UUID: {Uuid}", characteristic.Uuid);
            }

            return Task.FromResult(new ExecutionResult()
            {
                ExecutionStatus = ExecutionStatus.Failed
            });
        }

        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        /// <summary>
        /// Uninstalls the P2P Branch cache profile with the given profile Id.
        /// </summary>
        /// <param name="profileGroupId">Profile Group Identifier</param>
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                // The entity is needed only for its mode in the log line, since the reset does not
                // depend on any setting. A parse failure still returns Failed without resetting
                // anything.
                Dictionary<string, string> profileSettings
                    = await profileHelper.GetProfileGroupSettingsAsync(profileGroupId).ConfigureAwait(false);
                var request = (P2PBranchCacheProfileEntity)parserHelper.ParseProfileEntity(
                    "com.lanvaren.windowsdesktop.p2p.branchcache",
                    profileSettings);
                return await UninstallBranchCacheProfileAsync(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to uninstall P2P BranchCache Profile. ID: {profileGroupId}", profileGroupId);
            }

            return new ExecutionResult()
            {
                ExecutionStatus = ExecutionStatus.Failed
            };
        }

        /// <summary>
        /// Uninstalls the P2P Branch cache profile described by the given characteristic.
        /// </summary>
        /// <param name="characteristic">Profile characteristic</param>
        public async Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            try
            {
                // Parsing here serves only the log line as well, and a failure skips the reset.
                var request = (P2PBranchCacheProfileEntity)parserHelper.GetProfileEntity(
                        characteristic);
                return await UninstallBranchCacheProfileAsync(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to uninstall P2P BranchCache Profile. UUID: {Uuid}", characteristic.Uuid);
            }

            return new ExecutionResult()
            {
                ExecutionStatus = ExecutionStatus.Failed
            };
        }

        /// <summary>
        /// Wraps the value in single quotes after running it through EscapeSingleQuotes, so each
        /// server name reaches the cmdlet as one literal argument. Null becomes an empty quoted
        /// string. For example, srv1 becomes 'srv1'.
        /// </summary>
        private static string QuoteForPowerShell(string value)
        {
            return "'" + PowershellExecutionHelper.EscapeSingleQuotes(value ?? string.Empty) + "'";
        }

        private async Task<ExecutionResult> InstallProfileFromEntityAsync(P2PBranchCacheProfileEntity p2pProfileEntity)
        {
            logger.LogDebug("Configuring BranchCache in '{mode}' mode", p2pProfileEntity.Mode);

            string branchCacheScriptToExecute = ProfileResources.BranchCacheScript;
            string branchCacheCommand = string.Empty;

            // A mode outside these four cases leaves the command empty, so only the optional cache
            // lines and the trailing newline are substituted.
            switch (p2pProfileEntity.Mode)
            {
                case BranchCacheMode.Disabled:
                    branchCacheCommand = "Disable-BC -Force";
                    break;
                case BranchCacheMode.Distributed:
                    branchCacheCommand = "Enable-BCDistributed -Force";
                    break;
                case BranchCacheMode.Hosted:
                    // Hosted mode needs at least one server. A null or empty list fails before any
                    // script runs, including the fallback.
                    if (p2pProfileEntity.HostedCacheServersList == null || p2pProfileEntity.HostedCacheServersList.Length < 1)
                    {
                        logger.LogError("Unable to configure BranchCache Hosted Cache mode. Empty or missing hosted cache server list.");
                        return new ExecutionResult()
                        {
                            ExecutionStatus = ExecutionStatus.Failed
                        };
                    }

                    // Example: the servers a and b give 'a','b', so the line reads
                    // Enable-BCHostedClient -ServerNames 'a','b' -UseVersion Windows8 -Force.
                    string serverList = string.Join(",", p2pProfileEntity.HostedCacheServersList.Select(QuoteForPowerShell));
                    branchCacheCommand = $"Enable-BCHostedClient -ServerNames {serverList} -UseVersion Windows8 -Force";
                    break;
                case BranchCacheMode.Local:
                    branchCacheCommand = "Enable-BCLocal -Force";
                    break;
            }

            // Cache size is added only for modes other than Disabled and only for values from 1 to
            // 100. For example, 25 adds a line piping Get-BCDataCache into Set-BCCache -Percentage
            // 25, while 0 or 101 add nothing. The skip is logged as an invalid setting even when
            // Disabled mode is the reason.
            if (p2pProfileEntity.Mode != BranchCacheMode.Disabled && p2pProfileEntity.CacheDiskSpacePercent >= 1 && p2pProfileEntity.CacheDiskSpacePercent <= 100)
            {
                logger.LogDebug("Configuring BranchCache cache size to '{percent}' percent of disk space", p2pProfileEntity.CacheDiskSpacePercent);
                branchCacheCommand = $"{branchCacheCommand}{Environment.NewLine}Get-BCDataCache | Set-BCCache -Percentage {p2pProfileEntity.CacheDiskSpacePercent} -Force";
            }
            else
            {
                logger.LogDebug("Invalid cache size setting. Cache size setting will not be set.");
            }

            // The same rule applies to segment age, with a range of 1 to 9999 days. For example,
            // Local mode with size 25 and age 30 gives three lines: Enable-BCLocal -Force, then
            // the Set-BCCache line, then Set-BCDataCacheEntryMaxAge -TimeDays 30.
            if (p2pProfileEntity.Mode != BranchCacheMode.Disabled && p2pProfileEntity.CacheAgeDays >= 1 && p2pProfileEntity.CacheAgeDays <= 9999)
            {
                logger.LogDebug("Configuring BranchCache cache segment expiry to '{days}' days", p2pProfileEntity.CacheAgeDays);
                branchCacheCommand = $"{branchCacheCommand}{Environment.NewLine}Set-BCDataCacheEntryMaxAge -TimeDays {p2pProfileEntity.CacheAgeDays}";
            }
            else
            {
                logger.LogDebug("Invalid cache age setting. Cache age setting will not be set.");
            }

            // The last cmdlet line ends with a line break before the text goes into the template.
            branchCacheCommand = $"{branchCacheCommand}{Environment.NewLine}";

            var initialExecutionResult = await ExecuteBranchCacheScriptAsync(
                branchCacheScriptToExecute,
                branchCacheCommand).ConfigureAwait(false);

            // Only a status other than Succeeded leads to the fallback. The command text is reused
            // unchanged, and only the surrounding script differs.
            if (initialExecutionResult.ExecutionStatus == ExecutionStatus.Succeeded)
            {
                return initialExecutionResult;
            }

            logger.LogWarning("Primary BranchCache installation failed. Trying fallback script(includes installing branchCache Module)...");

            var fallbackBranchCacheScript = ProfileResources.FallbackBranchCacheScript;
            // The fallback's status is returned as it is; there is no further retry.
            return await ExecuteBranchCacheScriptAsync(fallbackBranchCacheScript, branchCacheCommand).ConfigureAwait(false);
        }

        private async Task<ExecutionResult> ExecuteBranchCacheScriptAsync(string powerShellScript, string branchCacheCommand)
        {
            // Every occurrence of {bc_command} is replaced. A template without the placeholder
            // runs unchanged, with the command text dropped.
            powerShellScript = powerShellScript.Replace("{bc_command}", branchCacheCommand);

            var executionResult = await powershellExecutionHelper.ExecutePowershellAsync(powerShellScript, 60).ConfigureAwait(false);
            logger.LogDebug("PowerShell execution result: {executionStatus}", executionResult.ExecutionStatus);

            // Only the execution status is copied into a new result.
            return new ExecutionResult
            {
                ExecutionStatus = executionResult.ExecutionStatus
            };
        }

        /// <summary>
        /// This path neither uses ExecuteBranchCacheScriptAsync nor falls back to the fallback
        /// script, so a failed reset is returned as Failed without a retry.
        /// </summary>
        private async Task<ExecutionResult> UninstallBranchCacheProfileAsync(P2PBranchCacheProfileEntity p2pProfileEntity)
        {
            logger.LogDebug("Uninstalling BranchCache profile with mode '{mode}'. Resetting BranchCache to default configuration.", p2pProfileEntity.Mode);

            var branchCacheScript = ProfileResources.BranchCacheScript;

            // The reset takes no arguments from the profile, so no mode-specific lines or cache
            // settings are built for removal.
            const string popCmd = "Reset-BC -Force";
            branchCacheScript = branchCacheScript.Replace("{bc_command}", popCmd);

            var executionResult = await powershellExecutionHelper.ExecutePowershellAsync(branchCacheScript, 60).ConfigureAwait(false);

            return new ExecutionResult()
            {
                ExecutionStatus = executionResult.ExecutionStatus
            };
        }
    }
}
