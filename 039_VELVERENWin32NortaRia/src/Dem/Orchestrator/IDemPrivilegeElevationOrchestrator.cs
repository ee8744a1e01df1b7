/*
 * Contract for applying and uninstalling a DEM privilege elevation profile, each taking the full
 * profile entity and returning an ExecutionResult.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model.Dem;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.Dem.Orchestrator
{
    public interface IDemPrivilegeElevationOrchestrator
    {
        Task<ExecutionResult> ApplyProfileAsync(DemPrivilegeElevationProfileEntity profile);

        Task<ExecutionResult> UninstallProfileAsync(DemPrivilegeElevationProfileEntity profile);
    }
}
