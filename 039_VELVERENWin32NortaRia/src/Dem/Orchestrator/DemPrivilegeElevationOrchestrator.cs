/*
 * Applies and removes privilege elevation profiles by keeping three things in step: profile
 * records held through the policy provider, per-profile XML configuration written by the writer,
 * and FlexEngine, which is told to reload. Applying first deletes the profiles the new one
 * supersedes, then upserts and re-reads the profile, writes its XML, ensures the tool is installed
 * and triggers a refresh. Uninstalling removes the XML, then the record, then refreshes. The
 * refresh step catches its own exceptions, and its outcome never changes either method's result.
 */
using VELVEREN.Win32.NortaRia.Dem.Provider;
using VELVEREN.Win32.NortaRia.Dem.Writer;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.Dem;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Powershell;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Model.Dem;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Dem.Orchestrator
{
    public class DemPrivilegeElevationOrchestrator : IDemPrivilegeElevationOrchestrator
    {
        /// <summary>
        /// Upgrade code passed to GetPathOfInstalledSoftware to find the tool's install directory,
        /// which must contain FlexEngine.exe.
        /// </summary>
        private const string DemToolUpgradeCode = "{205A19F0-B194-43A2-A3DE-B635379738EB}";

        private readonly IDemPrivilegeElevationPolicyProvider provider;
        private readonly IDemPrivilegeElevationXmlWriter writer;
        private readonly ILogger<DemPrivilegeElevationOrchestrator> logger;
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        private readonly IHelper helper;
        private readonly IDemInstallService demInstallService;
        private readonly IRegistryManager registryManager;

        public DemPrivilegeElevationOrchestrator(
            IDemPrivilegeElevationPolicyProvider provider,
            IDemPrivilegeElevationXmlWriter xmlWriter,
            IPowershellExecutionHelper powershellExecutionHelper,
            IHelper helper,
            IDemInstallService demInstallService,
            IRegistryManager registryManager,
            ILogger<DemPrivilegeElevationOrchestrator> logger)
        {
            this.provider = provider;
            this.writer = xmlWriter;
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.helper = helper;
            this.demInstallService = demInstallService;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Unlike UninstallProfileAsync, this method has no catch, so exceptions from the provider,
        /// writer or installer reach the caller.
        /// </summary>
        public async Task<ExecutionResult> ApplyProfileAsync(DemPrivilegeElevationProfileEntity profile)
        {
            if (profile == null)
            {
                logger.LogError("ApplyProfileAsync called with null profile.");
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.FAILED,
                    ConditionStatus = ConditionResultStatus.SatisfyNot,
                    Logs = "ApplyProfileAsync called with null profile."
                };
            }

            // Clean up superseded profiles first (same profile with different version, or prior
            // default profile when a new default arrives).
            await CleanupSupersededProfilesAsync(profile).ConfigureAwait(false);

            // Persist latest profile metadata (version, ProfileUuid, elevation type, etc.)
            await provider.UpsertAsync(profile).ConfigureAwait(false);

            // Re-read from DB so the profile is fully populated
            var persisted = await provider.GetProfileByIdAsync(profile.ProfileId).ConfigureAwait(false);
            // A false from the writer returns FAILED with no Logs after the record has already
            // been upserted and superseded profiles deleted; install and refresh are skipped.
            if (!writer.WriteConfiguration(persisted))
            {
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.FAILED
                };
            }

            // Installation is ensured after the XML exists and before the refresh, since the
            // refresh looks for FlexEngine.exe in the installed directory and returns with only a
            // warning when it is absent.
            await demInstallService.EnsureInstalledAsync().ConfigureAwait(false);

            await RefreshPrivilegeElevationAsync().ConfigureAwait(false);

            // SUCCEEDED here does not mean the refresh ran; a pending reboot or a missing
            // executable is only logged.
            return new ExecutionResult
            {
                ExecutionStatus = ExecutionStatus.SUCCEEDED
            };
        }

        /// <summary>
        /// Exceptions from the writer or provider are caught and reported as FAILED.
        /// </summary>
        public async Task<ExecutionResult> UninstallProfileAsync(DemPrivilegeElevationProfileEntity profile)
        {
            if (profile == null)
            {
                logger.LogError("UninstallProfileAsync called with null profile.");
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.FAILED,
                    ConditionStatus = ConditionResultStatus.SatisfyNot,
                    Logs = "UninstallProfileAsync called with null profile."
                };
            }

            try
            {
                // The XML is removed before the record, so if removal fails the record stays and a
                // later uninstall can try again.
                if (!writer.RemoveConfiguration(profile.ProfileId))
                {
                    logger.LogWarning("Failed to remove DEM PE configuration files.");
                    return new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.FAILED
                    };
                }

                await provider.DeleteProfileAsync(profile.ProfileId).ConfigureAwait(false);

                // Runs only after both removals succeeded, so the reload no longer includes the
                // removed profile.
                await RefreshPrivilegeElevationAsync().ConfigureAwait(false);

                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.SUCCEEDED
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in UninstallProfileAsync for DEM PE.");
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.FAILED
                };
            }
        }

        /// <summary>
        /// Ask DEM FlexEngine to reload all configured profiles to apply latest changes without reboot.
        /// </summary>
        private async Task RefreshPrivilegeElevationAsync()
        {
            // The inner catch covers the PowerShell run and logs a warning; this outer catch
            // covers the reboot check, the path lookup and the file check and logs an error;
            // neither rethrows.
            try
            {
                // While the install state reads as pending reboot, the method returns without
                // locating or running FlexEngine.
                if (DemInstallStateStore.IsPendingReboot(registryManager, helper, logger))
                {
                    logger.LogInformation("DEM install state is PendingReboot; skipping FlexEngine refresh until reboot/logon completes.");
                    return;
                }

                string installPath = helper.GetPathOfInstalledSoftware(DemToolUpgradeCode);
                if (string.IsNullOrWhiteSpace(installPath))
                {
                    logger.LogWarning("DEM install path not found for upgrade code {UpgradeCode}, skipping FlexEngine refresh.", DemToolUpgradeCode);
                    return;
                }

                // Example: an install path of C:\Tools\Dem gives C:\Tools\Dem\FlexEngine.exe.
                string flexEnginePath = Path.Combine(installPath, "FlexEngine.exe");
                if (!File.Exists(flexEnginePath))
                {
                    logger.LogWarning("FlexEngine executable not found at {Path}, skipping FlexEngine refresh.", flexEnginePath);
                    return;
                }

                try
                {
                    // The path is wrapped in single quotes after its own single quotes are
                    // escaped, so spaces in the install path stay inside one PowerShell string
                    // literal.
                    string quotedPath = "'" + PowershellExecutionHelper.EscapeSingleQuotes(flexEnginePath) + "'";
                    // The call operator & runs the quoted path as a command, and exit
                    // $LASTEXITCODE makes FlexEngine's exit code the script's own exit code; for
                    // C:\Tools\Dem\FlexEngine.exe the command is & 'C:\Tools\Dem\FlexEngine.exe'
                    // -UemRefreshPrivilegeElevation; exit $LASTEXITCODE.
                    string refreshCommand = $"& {quotedPath} -UemRefreshPrivilegeElevation; exit $LASTEXITCODE";
                    var pwshResult = await powershellExecutionHelper
                        .ExecutePowershellCommandAsync(refreshCommand)
                        .ConfigureAwait(false);

                    // A null result counts as failure, and the null-conditional reads in the
                    // warning keep that case from throwing.
                    if (pwshResult != null && pwshResult.ExecutionStatus == ExecutionStatus.SUCCEEDED)
                    {
                        logger.LogInformation("FlexEngine.exe RefreshPrivilegeElevation finished. ExitCode={ExitCode}", pwshResult.ExitCode);
                    }
                    else
                    {
                        logger.LogWarning(
                            "FlexEngine.exe refresh skipped or failed. Status={Status}, ErrorCode={ErrorCode}.",
                            pwshResult?.ExecutionStatus,
                            pwshResult?.ErrorCode);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "FlexEngine.exe refresh attempt failed.");
                    return;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to refresh DEM Privilege Elevation configuration.");
            }
        }

        /// <summary>
        /// Removes previously stored profiles that are superseded by the newly applied profile.
        /// 
        /// 1) Same ProfileUuid + same ProfileElevationType + different ProfileId
        ///    → new version of the same logical profile → remove old one.
        /// 
        /// 2) New profile has Default elevation → all existing Default profiles are superseded → remove them.
        /// 
        /// We delete from:
        ///   - Local DB via provider.DeleteProfileAsync
        ///   - Local XML config via writer.RemoveConfiguration
        /// 
        /// No DEM registry writes happen here (by design).
        /// </summary>
        private async Task CleanupSupersededProfilesAsync(DemPrivilegeElevationProfileEntity profile)
        {
            // The list is read before the new profile is upserted, and both passes exclude the new
            // profile's own ProfileId, so reapplying a profile never deletes that profile.
            var allProfiles = await provider.GetAllProfilesAsync().ConfigureAwait(false);
            if (allProfiles == null)
            {
                return;
            }

            // 1) Same UUID + same elevation type + different ProfileId → new version of same logical profile
            var sameUuidDifferentVersion = allProfiles
                .Where(p =>
                    p != null &&
                    !string.IsNullOrWhiteSpace(p.ProfileId) &&
                    p.ProfileId != profile.ProfileId &&
                    !string.IsNullOrWhiteSpace(p.ProfileUuid) &&
                    p.ProfileUuid == profile.ProfileUuid &&
                    p.ProfileElevationType == profile.ProfileElevationType &&
                    p.ProfileElevationType != DemPrivilegeElevationType.Default);

            // Example: a stored {Id A, Uuid U, type T} and a new {Id B, Uuid U, type T}, with T
            // not Default, removes A. Default types are left to the second pass, and a stored
            // profile with a blank Uuid never matches here.
            foreach (var old in sameUuidDifferentVersion.Select(p => p.ProfileId))
            {
                // Remove XML + DB
                writer.RemoveConfiguration(old);
                // The writer's result is ignored here, so the record is deleted even when its XML
                // removal fails.
                await provider.DeleteProfileAsync(old).ConfigureAwait(false);
            }

            // 2) If new profile is DEFAULT → all other existing DEFAULT profiles are superseded
            if (profile.ProfileElevationType == DemPrivilegeElevationType.Default)
            {
                // Example: stored defaults D0 and D1 with a new default D1 removes only D0,
                // keeping the record that is about to be upserted.
                var otherDefaults = allProfiles
                    .Where(p =>
                        p != null &&
                        p.ProfileElevationType == DemPrivilegeElevationType.Default &&
                        !string.IsNullOrWhiteSpace(p.ProfileId) &&
                        p.ProfileId != profile.ProfileId);

                foreach (var oldDefault in otherDefaults.Select(p => p.ProfileId))
                {
                    // DEM semantics: default is enterprise-wide; new default replaces the old one.
                    writer.RemoveConfiguration(oldDefault);
                    await provider.DeleteProfileAsync(oldDefault).ConfigureAwait(false);
                }
            }
        }
    }
}
