/*
 * Contract for rehydrating the given resources with their creation time, for the user identified
 * by the SID.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public interface IProfileDataHydration
    {
        Task RehydrateProfilesWithCreatedTimeAsync(IEnumerable<Resource> resources, string userSid);

    }
}
