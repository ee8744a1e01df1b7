using System;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Toast notification Handler
    /// </summary>
    public interface IToastNotificationHandler : IDisposable
    {
        /// <summary>
        /// Processes the toast notification content.
        /// </summary>
        /// <param name="notificationContent">REst Api + String Arg</param>
        void ProcessNotification(string notificationContent);
    }
}
