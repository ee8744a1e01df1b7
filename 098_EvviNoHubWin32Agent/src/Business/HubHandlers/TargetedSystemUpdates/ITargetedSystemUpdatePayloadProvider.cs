using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates
{
    /// <summary>
    /// Fetches the payload of targeted system updates from the server.
    /// </summary>
    public interface ITargetedSystemUpdatePayloadProvider
    {
        Task<Result<List<TargetedSystemUpdateDetails>>> GetTargetedSystemUpdatePayloadAsync(IList<(Guid TargetedSystemUpdateUuid, Guid DeploymentVersionUuid)> targetedSystemUpdateIdentifiers);
    }
}
