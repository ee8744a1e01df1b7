using System;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Tracks install and launch status of entitlements. It is disposable.
    /// </summary>
    public interface IEntitlementStatusService : IDisposable
    {
        /// <summary>
        /// Refresh database with Entitlements data.
        /// </summary>
        void RefreshEntitlements();

        /// <summary>
        /// Remove entitlements from status update.
        /// </summary>
        Task RemoveEntitlementsFromHistoryAsync(IEnumerable<Entitlement> entitlements);

        /// <summary>
        /// Has no Async suffix but returns a Task, so it must be awaited like the other
        /// asynchronous members.
        /// </summary>
        Task UpdateApplicationStatus(Entitlement entitlement);
    }
}
