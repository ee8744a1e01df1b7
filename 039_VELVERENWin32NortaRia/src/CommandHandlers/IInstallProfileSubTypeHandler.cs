/*
 * Contract for a profile sub-type handler with two steps: ResolveClaimedActions picks the resource
 * actions this handler accepts, and HandleAsync executes actions for a device and user UUID and
 * returns their results.
 */
using VELVEREN.Win32.Agent.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public interface IInstallProfileSubTypeHandler
    {
        IReadOnlyCollection<ResourceAction> ResolveClaimedActions(IList<ResourceAction> resourceActions);

        Task<IReadOnlyCollection<ResourceActionResult>> HandleAsync(IEnumerable<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid);
    }
}
