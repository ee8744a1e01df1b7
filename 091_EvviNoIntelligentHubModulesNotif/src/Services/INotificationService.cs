using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Services
{
    /// <summary>
    /// This interface provides methods to access notification information and options.
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Gets the unactioned notifications.
        /// </summary>
        NotificationCollections UnActionedNotifications { get; }

        /// <summary>
        /// Sends the web notification channel asynchronous.
        /// </summary>
        Task SendWnsChannelAsync();

        /// <summary>
        /// Initializes the notification service.
        /// </summary>
        Task InitializeNotificationServiceAsync();

        /// <summary>
        /// Gets the history notifications.
        /// </summary>
        Task<IEnumerable<Notification>> GetHistoryNotificationsAsync();

        /// <summary>
        /// Gets the un actioned priority notifications.
        /// </summary>
        Task<string> GetUnActionedPriorityNotificationsAsync();

        /// <summary>
        /// Gets the actioned notifications.
        /// </summary>
        Task<string> GetActionedNotificationsAsync();

        /// <summary>
        /// Marks the notification as read.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <param name="actionId">Optional action Id</param>
        Task<bool> MarkNotificationAsReadAsync(string notificationId, bool status, string actionId = null);

        /// <summary>
        /// Handles the notification user action.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="url">The URL.</param>
        /// <param name="postParams">The post parameters.</param>
        Task<bool> HandleNotificationUserActionAsync(string type, string url, Dictionary<string, string> postParams = null);

        /// <summary>
        /// Updates the badge count.
        /// </summary>
        /// <param name="badgeCount">The badge count.</param>
        Task UpdateBadgeCountAsync(string badgeCount);

        /// <summary>
        /// Handles the survey user action.
        /// </summary>
        /// <param name="type">The type</param>
        /// <param name="url">The url.</param>
        /// <param name="postParams">Collection of post params to be delivered to the server.</param>
        Task<bool> HandleSurveyUserActionAsync(string type, string url, string postParams);

        /// <summary>
        /// Sends the notification engagement analytics payload to the server.
        /// </summary>
        /// <param name="notificationModel">Notification model.</param>
        /// <param name="actionType">Possible value one of the enumarations -<para><see cref="NotificationEngagementAnalyticsPayload.ActionTypeViewed"/>,</para> <para><see cref="NotificationEngagementAnalyticsPayload.ActionTypeOpened"/>,</para> <para><see cref="NotificationEngagementAnalyticsPayload.ActionTypeDismissed"/>,</para> or <para><see cref="NotificationEngagementAnalyticsPayload.ActionTypeActioned"/>.</para></param>
        /// <param name="actionLabel">Optional action label value in case action type <para><see cref="NotificationEngagementAnalyticsPayload.ActionTypeActioned"/> <i>Required*</i></para> or <para><see cref="NotificationEngagementAnalyticsPayload.ActionTypeOpened"/>.</para> <para>Optional values are <para><see cref="NotificationEngagementAnalyticsPayload.ElementTypeLink"/> </para>or<para><see cref="NotificationEngagementAnalyticsPayload.ElementTypeAttachment"/></para></param>
        /// <param name="elementType">Optional element type value in case video enumarations if action type is <para><see cref="NotificationEngagementAnalyticsPayload.ActionTypeOpened"/>.</para> Possible values are <para><see cref="NotificationEngagementAnalyticsPayload.ElementTypeLink"/> </para>or<para><see cref="NotificationEngagementAnalyticsPayload.ElementTypeAttachment"/></para></param>
        /// <param name="elementId">Optional element Id value in case element type id attachment. This value will not be used for link element type.</param>
        /// <returns></returns>
        Task<bool> SendNotificationEngagementAnalyticsAsync(Notification notificationModel, string actionType, string actionLabel = null, string elementType = null, string elementId = null);

        /// <summary>
        /// Marks the notification as read without actions.
        /// </summary>
        /// <param name="notificationId">The notification id.</param>
        /// <returns></returns>
        Task<bool> MarkNotificationAsReadWithoutActionsAsync(string notificationId);

        /// <summary>
        /// Initializes the unactioned notifications.
        /// </summary>
        Task InitializeUnactionedNotificationsAsync();
    }
}
