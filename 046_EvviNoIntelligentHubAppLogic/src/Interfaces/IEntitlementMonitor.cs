/*
 * Declares a disposable background monitor whose refresh can be forced and can run without raising
 * events.
 */
using System;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IEntitlementMonitor : EvviNo.IntelligentHub.Modules.Infra.Contract.Services.IBackgroundMonitorService, IDisposable
    {
        /// <summary>
        /// By default the refresh is not forced and events are raised.
        /// </summary>
        Task RefreshEntitlementsAsync(bool force = false, bool raiseEvents = true);
    }
}
