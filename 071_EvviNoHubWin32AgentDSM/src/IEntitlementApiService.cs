/*
 * Declares one asynchronous operation taking device settings, a cache flag and optional resource
 * types, and yielding a Result wrapping a ResourcesResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface IEntitlementApiService
    {
        Task<Result<ResourcesResponse>> GetEntitlementsFromApiOrCacheAsync(DeviceSettings deviceSettings, bool useCachedEntitlements, IEnumerable<ResourceType> resourceTypesToQueryForWorkflowMigration = null);
    }
}
