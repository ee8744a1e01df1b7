using System.Collections.Generic;
using Windows.UI.Notifications;

namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices
{
    /// <summary>
    /// IHubToastNotificationService helps to defined the toast notification.
    /// </summary>
    public interface IHubToastNotificationService
    {
        /// <summary>
        /// ShowToastNotification mainly show toast.
        /// </summary>
        /// <param name="notification">ToastNotification.</param>
        void ShowToastNotification(ToastNotification notification);

        /// <summary>
        /// Remove toast notification group.
        /// </summary>
        /// <param name="groupID">Group Identifier.</param>
        void RemoveToastNotificationGroup(string groupID);

        /// <summary>
        /// Remove toast notification.
        /// </summary>
        /// <param name="tagID">Tag Identifier.</param>
        void RemoveToastNotification(string tagID);

        /// <summary>
        /// Remove toast notification.
        /// </summary>
        /// <param name="tagID">Tag Identifier.</param>
        /// <param name="groupID">Group Identifier.</param>
        void RemoveToastNotification(string tagID, string groupID);

        /// <summary>
        /// Remove all notification.
        /// </summary>
        void RemoveAllNotification();

        /// <summary>
        /// Hide toast notification.
        /// </summary>
        /// <param name="notification">ToastNotification.</param>
        void HideToastNotification(ToastNotification notification);

        /// <summary>
        /// Update toast notification.
        /// </summary>
        /// <param name="tagID">Tag Identifier.</param>
        /// <param name="groupID">Group Identifier.</param>
        /// <param name="data">Notification Data.</param>
        void UpdateToastNotification(string tagID, string groupID, NotificationData data);

        /// <summary>
        /// Update toast notification.
        /// </summary>
        /// <param name="tagID">Tag Identifier.</param>
        /// <param name="groupID">Group Identifier.</param>
        /// <param name="updateValues">Update Values.</param>
        /// <param name="sequenceNumber">Sequence Number.</param>
        void UpdateToastNotification(string tagID, string groupID, Dictionary<string, string> updateValues, uint? sequenceNumber = null);

        /// <summary>
        /// Get toast notification identifier.
        /// </summary>
        /// <param name="tagID">Tag Identifier.</param>
        /// <returns>List of toast notification.</returns>
        IEnumerable<ToastNotification> GetToastNotification(string tagID);

        /// <summary>
        /// Get all toast notification by group identifier.
        /// </summary>
        /// <param name="groupID">Group Identifier.</param>
        /// <returns>List of toast notification.</returns>
        IEnumerable<ToastNotification> GetAllToastByGroupdID(string groupID);

        /// <summary>
        /// Get toast notification by tag and group identifier.
        /// </summary>
        /// <param name="groupID">Group Identifier.</param>
        /// <param name="tagID">Tag Identifier.</param>
        /// <returns>List of toast notification.</returns>
        IEnumerable<ToastNotification> GetToastNotifications(string groupID, string tagID);
    }
}
