using System;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Services
{
    /// <summary>
    /// <para>Handles push notifications and performs transformation</para>
    /// <para>from <em><see cref="RawNotification"/></em> To <em><see cref="Notification"/></em></para>
    /// </summary>
    public interface INotificationHandler : IDisposable
    {
        /// <summary>
        /// Initializes the notification.
        /// </summary>
        void InitializeNotification();

        /// <summary>
        /// WNS the PUSH subscription timer.
        /// </summary>
        void WnsPushSubscriptionTimer();

        /// <summary>
        /// Handles the received raw notification asynchronous.
        /// </summary>
        /// <param name="rawNotification">The raw notification.</param>
        Task HandleRawNotificationAsync(RawNotification rawNotification);

        /// <summary>
        /// Registers the PUSH notification channel asynchronous.
        /// </summary>
        Task RegisterPushNotificationChannelAsync();
    }
}
