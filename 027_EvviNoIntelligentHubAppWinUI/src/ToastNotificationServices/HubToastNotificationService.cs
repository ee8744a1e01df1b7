namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices
{
    using Microsoft.Toolkit.Uwp.Notifications;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Windows.UI.Notifications;

    /// <summary>
    /// Hub Toast Notification Service
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HubToastNotificationService : IHubToastNotificationService
    {
        private readonly ILogger<HubToastNotificationService> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubToastNotificationService"/> class.
        /// </summary>
        /// <param name="logger">logger instance</param>
        public HubToastNotificationService(ILogger<HubToastNotificationService> logger)
        {
            Hub.Sdk.Validation.Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
        }

        /// <summary>
        /// Get the toasts for a matching group
        /// </summary>
        /// <param name="groupID">The group ID value used to find the associated Windows ToastNotification</param>
        /// <returns>A list of ToastNotification items for the associated group id</returns>
        public IEnumerable<ToastNotification> GetAllToastByGroupdID(string groupID)
        {
            try
            {
                // The filter is applied inside the retried function, but Where is lazy, so only
                // the GetHistory call is covered by the retry; a COMException while enumerating
                // escapes both the retry and this catch.
                return RetryOnComDisconnect(() => ToastNotificationManagerCompat.History.GetHistory().Where(obj => string.Compare(obj.Group, groupID) == 0));
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(GetAllToastByGroupdID));
            }

            // An empty sequence is returned on any failure, so callers cannot tell "no toasts"
            // from "lookup failed".
            return Enumerable.Empty<ToastNotification>();
        }

        /// <summary>
        /// Get Notification
        /// </summary>
        /// <param name="tagID">The ToastNotification tag value</param>
        /// <returns>The found ToastNotification</returns>
        public IEnumerable<ToastNotification> GetToastNotification(string tagID)
        {
            try
            {
                // This match is case-sensitive, unlike GetToastNotifications, which ignores case
                // for both tag and group.
                return RetryOnComDisconnect(() => ToastNotificationManagerCompat.History.GetHistory().Where(obj => string.Compare(obj.Tag, tagID) == 0));
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(GetToastNotification));
            }

            return Enumerable.Empty<ToastNotification>();
        }

        /// <summary>
        /// Gdt the specific toas for a group and a notification tag
        /// </summary>
        /// <param name="groupID">The group ID value used to find the associated Windows ToastNotification</param>
        /// <param name="tagID">The ToastNotification tag value</param>
        /// <returns>The found ToastNotification</returns>
        public IEnumerable<ToastNotification> GetToastNotifications(string groupID, string tagID)
        {
            try
            {
                // A toast matches only when both group and tag are equal, ignoring case.
                return RetryOnComDisconnect(() => ToastNotificationManagerCompat.History.GetHistory().Where(obj => string.Compare(obj.Group, groupID, StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(obj.Tag, tagID, StringComparison.OrdinalIgnoreCase) == 0));
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(GetToastNotifications));
            }

            return Enumerable.Empty<ToastNotification>();
        }

        /// <summary>
        /// Hides ToastNotificationq
        /// </summary>
        /// <param name="notification">notification instance</param>
        public void HideToastNotification(ToastNotification notification)
        {
            try
            {
                // Hide, Show and Update are not retried on a COMException; they are only logged.
                ToastNotificationManagerCompat.CreateToastNotifier().Hide(notification);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(HideToastNotification));
            }
        }

        /// <summary>
        /// Remove all ToastNotification
        /// </summary>
        public void RemoveAllNotification()
        {
            try
            {
                RetryOnComDisconnect(() => ToastNotificationManagerCompat.History.Clear());
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(RemoveAllNotification));
            }
        }

        /// <summary>
        /// Remove the specific notification
        /// </summary>
        /// <param name="tagID">The ToastNotification Tag id </param>
        public void RemoveToastNotification(string tagID)
        {
            try
            {
                RetryOnComDisconnect(() => ToastNotificationManagerCompat.History.Remove(tagID));
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(RemoveToastNotification));
            }
        }

        /// <summary>
        /// Remove the specific notification
        /// </summary>
        /// <param name="tagID">The ToastNotification Tag id </param>
        /// <param name="groupID">The ToastNotification Group id </param>
        public void RemoveToastNotification(string tagID, string groupID)
        {
            try
            {
                RetryOnComDisconnect(() => ToastNotificationManagerCompat.History.Remove(tagID, groupID));
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(RemoveToastNotification));
            }
        }

        /// <summary>
        /// Remove all ToastNotifications for a specified group
        /// </summary>
        /// <param name="groupID">The ToastNotification Group id </param>
        public void RemoveToastNotificationGroup(string groupID)
        {
            try
            {
                RetryOnComDisconnect(() => ToastNotificationManagerCompat.History.RemoveGroup(groupID));
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(RemoveToastNotificationGroup));
            }
        }

        /// <summary>
        /// Shows ToastNotification
        /// </summary>
        /// <param name="notification">notification instance</param>
        public void ShowToastNotification(ToastNotification notification)
        {
            try
            {
                ToastNotificationManagerCompat.CreateToastNotifier().Show(notification);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ShowToastNotification));
            }
        }

        /// <summary>
        /// Updates the ToastNotification
        /// </summary>
        /// <param name="tagID">The ToastNotification Tag id </param>
        /// <param name="groupID">The ToastNotification Group id </param>
        /// <param name="data">Notification data instance</param>
        public void UpdateToastNotification(string tagID, string groupID, NotificationData data)
        {
            try
            {
                ToastNotificationManagerCompat.CreateToastNotifier().Update(data, tagID, groupID);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(UpdateToastNotification));
            }
        }

        /// <summary>
        /// Updates the ToastNotification
        /// </summary>
        /// <param name="tagID">The ToastNotification Tag id </param>
        /// <param name="groupID">The ToastNotification Group id </param>
        /// <param name="updateValues">The update values</param>
        /// <param name="sequenceNumber">The sequence number. This relates to the order of the data items shown on the toast.</param>
        public void UpdateToastNotification(string tagID, string groupID, Dictionary<string, string> updateValues, uint? sequenceNumber = null)
        {
            // Without a sequence number the data carries no ordering, so any update is applied;
            // with one, the number orders the updates.
            NotificationData data;
            if (sequenceNumber.HasValue)
            {
                data = new NotificationData(updateValues, sequenceNumber.Value);
            }
            else
            {
                data = new NotificationData(updateValues);
            }

            UpdateToastNotification(tagID, groupID, data);
        }

        /// <summary>
        /// Retries an action when the underlying COM service is disconnected.
        /// </summary>
        /// <param name="action">Action to execute.</param>
        private void RetryOnComDisconnect(Action action)
        {
            // Adapts a void action to the generic retry by returning null as a dummy result.
            this.RetryOnComDisconnect<object>(() =>
            {
                action.Invoke();
                return null;
            });
        }

        /// <summary>
        /// Retries a function once when the underlying COM service is disconnected.
        /// </summary>
        /// <typeparam name="T">The type of object to return</typeparam>
        /// <param name="func">Func to execute.</param>
        /// <returns>Instance of type T</returns>
        private T RetryOnComDisconnect<T>(Func<T> func)
        {
            // Only COMException is retried, and only once; any other exception goes straight to
            // the caller.
            try
            {
                return func.Invoke();
            }
            catch (COMException e)
            {
                this.logger.LogWarning(e, "COMException occured. Retrying operation.");
                try
                {
                    return func.Invoke();
                }
                catch (COMException comException)
                {
                    // The second COMException is wrapped so callers see one exception type for a
                    // failure that persisted after the retry.
                    throw new InvalidOperationException("Toast notification operation failed permanently after retry.", comException);
                }
            }
        }
    }
}
