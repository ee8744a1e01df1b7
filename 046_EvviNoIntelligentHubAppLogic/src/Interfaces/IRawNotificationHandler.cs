using System;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Raw notification handler. <para> The service to process the raw notification from the server.</para>
    /// </summary>
    public interface IRawNotificationHandler : IDisposable
    {
        /// <summary>
        /// Processes a raw notification.
        /// </summary>
        /// <param name="rawNotification">Raw notification from server</param>
        void ProcessNotification(RawNotification rawNotification);
    }
}
