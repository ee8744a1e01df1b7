/*
 * Contract for checking profile install state for a user SID. It answers whether a profile version
 * or a DM payload version is installed, and whether any DM payload version is installed. It also
 * returns the target type found for each profile UUID.
 */
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public interface IProfileStatusProvider
    {
        Task<bool> IsProfileInstalledAsync(string profileUuid, string version, ProfileTargetType targetType, string userSid);

        Task<List<Tuple<ProfileTargetType, Guid>>> GetTargetTypeBasedOnProfileStatusAsync(IEnumerable<Guid> profileUuids, string userSid);
        Task<bool> IsDMPayloadInstalledAsync(string profileUuid, string version, string userSid);

        Task<bool> IsAnyVersionOfDMPayloadInstalledAsync(Guid profileUuid, string userSid);
    }
}
