/*
 * Installs and removes the profiles the server assigns to this device or its user.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Profiles
{
    public interface IProfileHandler
    {
        Task<ExecutionResult> InstallProfileAsync(ProfilePayload profilePayload);

        Task<Dictionary<Guid, ExecutionResult>> InstallProfilesAsync(IEnumerable<ProfilePayload> profilePayloads);

        Task<ExecutionResult> UninstallProfileAsync(Guid profileUuid, string userSid);
    }
}
