/*
 * Declares asynchronous generation of an offline domain join blob from a single desired resource.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface IOfflineDomainJoinBlobGenerator
    {
        Task GenerateOfflineDomainJoinBlobAsync(DesiredResource domainJoinDesiredResource);
    }
}
