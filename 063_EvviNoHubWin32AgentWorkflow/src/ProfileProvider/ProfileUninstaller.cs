/*
 * Removes profiles in one of two ways. UninstallAgentProfileAsync has the profile handler
 * uninstall one agent profile immediately; it answers true only for ExecutionStatus.Success, and
 * logs any exception and answers false. QueueUninstallProfileAsync instead records one REMOVE
 * action of resource type PROFILE per UUID through the device resource action helper and returns
 * that call's IsSuccess.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
using EvviNo.Hub.DeviceManagementResources.DeviceResourceAction;
using EvviNo.Hub.DeviceManagementResources.Profiles;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public class ProfileUninstaller : IProfileUninstaller
    {
        private readonly IProfileHandler profileHandler;
        private readonly ILogger<ProfileUninstaller> logger;
        private readonly IDeviceResourceActionHelper deviceResourceActionHelper;

        public ProfileUninstaller(
            IProfileHandler profileHandler,
            ILogger<ProfileUninstaller> logger,
            IDeviceResourceActionHelper deviceResourceActionHelper)
        {
            this.profileHandler = profileHandler;
            this.logger = logger;
            this.deviceResourceActionHelper = deviceResourceActionHelper;
        }

        public async Task<bool> UninstallAgentProfileAsync(Guid uuid, string userSid)
        {
            try
            {
                // There is no ConfigureAwait here, unlike the queueing path, so the rest of the
                // method resumes on the captured context when one exists.
                var uninstallResult = await this.profileHandler.UninstallProfileAsync(uuid, userSid);
                return uninstallResult.ExecutionStatus == ExecutionStatus.Success;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error while uninstalling agent profile : {profileUuid} ", uuid);
            }
            return false;
        }

        public async Task<bool> QueueUninstallProfileAsync(List<Guid> profileUuids)
        {
            // The projection is lazy; ToList below runs it once, so every UUID, duplicates
            // included, becomes its own action within a single AddDeviceResourceAction call.
            var addDeviceResourceActionModels = profileUuids.Select(x => new DeviceResourceActionModel()
            {
                ResourceUuid = x,
                Action = "REMOVE",
                ResourceType = "PROFILE"
            });
            var result = await this.deviceResourceActionHelper.AddDeviceResourceAction(addDeviceResourceActionModels.ToList()).ConfigureAwait(false);
            return result.IsSuccess;
        }
    }
}
