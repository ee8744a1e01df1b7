/*
 * Contract for executing a read-only batch of resource actions for a device and user UUID and
 * returning their results.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{

    public interface IProfileSubTypeHandler
    {
        Task<IReadOnlyCollection<ResourceActionResult>> HandleAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid);
    }
}
