/*
 * Declares a disposable monitor that reads processed application statuses as DTOs. It removes or
 * updates those statuses one status at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IAppInstallMonitorService : IDisposable
    {
        Task<IEnumerable<ProcessedApplicationStatusDto>> GetProcessedAppStatusAsync();

        Task RemoveProcessedApplicationStatusAsync(ProcessedApplicationStatus appStatus);

        Task UpdateProcessedApplicationStatusAsync(ProcessedApplicationStatus appStatus);
    }
}
