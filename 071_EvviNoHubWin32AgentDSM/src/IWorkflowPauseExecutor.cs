/*
 * Declares a pause executor that takes resource actions, device and user UUIDs and resource
 * metadata, and asynchronously returns a collection of action results.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface IWorkflowPauseExecutor
    {
        Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata);
    }
}
