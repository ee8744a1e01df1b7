/*
 * Declares preparing entitlements for a sync for one device and user. It returns the entitlements
 * as a tuple together with a workflow-engine device context.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface IEntitlementsPreparer 
    {
        Task<(ResourcesResponse entitlements, LanvaRen.UEM.WorkflowEngine.Enums.DeviceContext deviceContext)> PrepareForSyncOperationAsync(ResourcesResponse entitlements, Guid deviceUuid, Guid userUuid);
    }
}
