using System;
using System.Threading.Tasks;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using VELVEREN.Win32.Agent.Entity.Process;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates
{
    /// <summary>
    /// Hands targeted system update jobs to the deploy command.
    /// </summary>
    public interface ITargetedSystemUpdateJobDeployer
    {
        bool CheckIfDeployCmdExists();

        Task<ProcessResult> QueueTargetedSystemUpdateInstallationAsync(TargetedSystemUpdateResponse targetedSystemUpdateResponse);

        Task<ProcessResult> RefreshTargetedSystemUpdateUrlsAsync(Requests.TargetedSystemUpdates.TargetedSystemUpdateRefreshUrlsRequest targetedSystemUpdateRefreshUrlsRequest);

        Task<ProcessResult> QueueTargetedSystemUpdateStopTrackingRequestAsync(Guid targetedSystemUpdateUuid);
    }
}
