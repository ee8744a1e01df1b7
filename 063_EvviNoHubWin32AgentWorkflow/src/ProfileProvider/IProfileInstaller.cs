using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using DeviceResources = EvviNo.Hub.DeviceManagementResources.Profiles.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public interface IProfileInstaller
    {
        /// <summary>
        /// Install profile based on profile payload.
        /// </summary>
        /// <param name="payload">Payload associated with profile.</param>
        /// <param name="userSid">Sid Associated with the user</param>
        /// <returns>The result of the profile installation.</returns>
        Task<ProfileResult> InstallProfileAsync(DeviceResources.ProfilePayload payload, string userSid);

        /// <summary>
        /// Gets the Profile payload anf return 
        /// </summary>
        /// <param name="profileUuids">List of profile uuids</param>
        /// <param name="target">Target name</param>
        Task<List<DeviceResources.ProfilePayload>> GetProfilePayload(List<Guid> profileUuids, string target = "com.lanvaren.windowsprotectionagent");


        /// <summary>
        /// Activate The profile
        /// </summary>
        /// <param name="profileUuids">Profile Id</param>
        Task<ProfileResult> ActivateProfile(List<Guid> profileUuids);

        /// <summary>
        /// Install Profile related payload for agent configuration and commands.
        /// </summary>
        Task<ProfileResult> InstallAgentPayloadAsync(DeviceResources.ProfilePayload profilePayload, string userSid);

        /// <summary>
        /// Install multiple Agent Payloads
        /// </summary>
        Task<List<ProfileResult>> InstallAgentPayloadsAsync(IEnumerable<DeviceResources.ProfilePayload> dduiProfilePayloads);
    }
}
