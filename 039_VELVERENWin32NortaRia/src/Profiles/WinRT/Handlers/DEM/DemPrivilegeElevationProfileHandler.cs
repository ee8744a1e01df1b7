/*
 * Turns a privilege elevation profile into a DemPrivilegeElevationProfileEntity and hands it to
 * the orchestrator to apply or remove. The entity is parsed either from a Characteristic or from
 * the settings stored for a profile group, which are read through profileHelper and parsed under a
 * fixed type key. Each install and uninstall path sets ProfileId from the caller's identifier and
 * ProfileUuid from the static ProfileHelper.ProfileUuid before delegating. Any exception on these
 * paths, including a failed cast of the parsed entity, becomes a Failed result. The per-user
 * process methods do no work and report Success.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.Dem.Orchestrator;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using Core.Model.Dem;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.DEM
{
    public class DemPrivilegeElevationProfileHandler : IProfileHandler
    {
        private readonly IProfileHelper profileHelper;
        private readonly IParserHelper parserHelper;
        private readonly IDemPrivilegeElevationOrchestrator orchestrator;
        private readonly ILogger<DemPrivilegeElevationProfileHandler> logger;

        public DemPrivilegeElevationProfileHandler(
            IProfileHelper profileHelper,
            IParserHelper parserHelper,
            IDemPrivilegeElevationOrchestrator orchestrator,
            ILogger<DemPrivilegeElevationProfileHandler> logger)
        {
            this.profileHelper = profileHelper;
            this.parserHelper = parserHelper;
            this.orchestrator = orchestrator;
            this.logger = logger;
        }

        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                logger.LogInformation("Installing DEM PE profile from characteristic. UUID: {Uuid}", characteristic.Uuid);
                // ParseProfileEntity returns a base type, so if the characteristic parses to
                // anything other than a DemPrivilegeElevationProfileEntity this cast throws and
                // the catch reports Failed.
                var privilegeElevationProfile = (DemPrivilegeElevationProfileEntity)parserHelper.ParseProfileEntity(characteristic);
                privilegeElevationProfile.ProfileId = characteristic.Uuid;
                // Reads whatever the static ProfileHelper.ProfileUuid holds at call time, not a
                // member of the injected profileHelper instance.
                privilegeElevationProfile.ProfileUuid = ProfileHelper.ProfileUuid;
                // The orchestrator's ExecutionResult is returned unchanged, so its status decides
                // the outcome of the install.
                return await orchestrator.ApplyProfileAsync(privilegeElevationProfile).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in InstallProfileAsync(Characteristic) for DEM PE.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                logger.LogInformation(
                    "Installing DEM PE profile from profileGroupId. : {ProfileGroupId}",
                    profileGroupId);
                // The group's settings arrive as a flat key-value map, and the parser maps them to
                // entity properties under the fixed type key passed next.
                Dictionary<string, string> profileValues = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                var privilegeElevationProfile =
                    (DemPrivilegeElevationProfileEntity)parserHelper.ParseProfileEntity(
                        "com.lanvaren.winrt.dem.privilegeelevation",
                        profileValues);
                // Here the group identifier becomes ProfileId, whereas the Characteristic
                // overloads use the characteristic's Uuid.
                privilegeElevationProfile.ProfileId = profileGroupId;
                privilegeElevationProfile.ProfileUuid = ProfileHelper.ProfileUuid;

                return await orchestrator.ApplyProfileAsync(privilegeElevationProfile).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in InstallProfileAsync(profileGroupId) for DEM PE.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        public async Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            try
            {
                logger.LogInformation("Uninstalling DEM PE profile from characteristic. UUID: {Uuid}", characteristic.Uuid);
                // Uninstall parses the characteristic exactly as install does, so the orchestrator
                // receives a fully populated entity to remove rather than just an identifier.
                var privilegeElevationProfile = (DemPrivilegeElevationProfileEntity)parserHelper.ParseProfileEntity(characteristic);
                privilegeElevationProfile.ProfileId = characteristic.Uuid;
                privilegeElevationProfile.ProfileUuid = ProfileHelper.ProfileUuid;
                return await orchestrator.UninstallProfileAsync(privilegeElevationProfile).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in UnInstallProfileAsync(Characteristic) for DEM PE.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                // Unlike the other three entry points, this one writes no information log before
                // it starts.
                Dictionary<string, string> profileValues = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                // Rebuilds the entity from the group's stored settings in the same way
                // InstallProfileAsync(string) does, including the same type key and the same cast.
                var privilegeElevationProfile = (DemPrivilegeElevationProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.dem.privilegeelevation", profileValues);
                privilegeElevationProfile.ProfileId = profileGroupId;
                privilegeElevationProfile.ProfileUuid = ProfileHelper.ProfileUuid;
                return await orchestrator.UninstallProfileAsync(privilegeElevationProfile).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception in UnInstallProfileAsync(profileGroupId) for DEM PE.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        /// <summary>
        /// Nothing runs in the user's process for this profile type, so a completed task with
        /// Success is returned at once.
        /// </summary>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(Agent.Entity.Ipc.IpcEntity ipcProfileEntity)
        {
            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });
        }

        public ExecutionResult UninstallProfileUsersProcess(Agent.Entity.Ipc.IpcEntity ipcProfileEntity)
        {
            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };
        }
    }
}
