/*
 * Returns managed apps for a user SID, wrapped in a Result, with opt-in filter flags. A product
 * code lookup returns one detail; an upgrade code lookup returns many, since several products can
 * share one upgrade code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Apps;

public interface IManagedApplicationProvider
{
    Task<Result<IList<ManagedApp>>> GetAppsAsync(
        string userSid,
        bool loadOnlyDeviceApps = false,
        bool includeNotInstalledApps = false,
        bool loadOnlyHubTargetedApps = false);

    Task<ApplicationDetail> GetAppStatusByProductCodeAsync(string id);

    Task<IEnumerable<ApplicationDetail>> GetAppStatusByUpgradeCodeAsync(string id);
}
