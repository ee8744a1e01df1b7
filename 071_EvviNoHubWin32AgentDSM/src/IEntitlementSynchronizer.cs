/*
 * Declares an entitlement sync taking SyncOptions and returning a Result-wrapped
 * ResourcesResponse, plus a parameterless asynchronous token-refresh operation.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.DSM.Entities;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface IEntitlementSynchronizer
    {
        Task<Result<ResourcesResponse>> SyncEntitlementAsync(SyncOptions syncOptions);

        Task RefreshAccessTokenIfRequiredAsync();
    }
}
