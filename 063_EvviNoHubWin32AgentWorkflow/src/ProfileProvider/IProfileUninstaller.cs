/*
 * Contract for uninstalling one agent profile for a user, or for queuing several profiles to be
 * uninstalled.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public interface IProfileUninstaller
    {
        Task<bool> UninstallAgentProfileAsync(System.Guid uuid,string userSid);

        Task<bool> QueueUninstallProfileAsync(List<System.Guid> profileUuids);
    }
}
