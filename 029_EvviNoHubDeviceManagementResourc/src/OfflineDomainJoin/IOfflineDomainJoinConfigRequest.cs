using System;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin.Entities;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin
{
    /// <summary>
    /// Requests an offline domain join configuration from the server.
    /// </summary>
    public interface IOfflineDomainJoinConfigRequest
    {
        Task<Result<DomainJoinConfig>> RequestDomainJoinConfig(Guid domainConfigIdentifier);
    }
}
