using System.Collections.ObjectModel;
using System.Linq;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Notification's Collection
    /// </summary>
    public class NotificationCollections
    {
        /// <summary>
        /// Gets or sets the informational notifications.
        /// </summary>
        public ObservableCollection<Notification> InformationalNotifications { get; set; } = new();

        /// <summary>
        /// Gets or sets the actionable notifications.
        /// </summary>
        public ObservableCollection<Notification> ActionableNotifications { get; set; } = new();

        /// <summary>
        /// Gets or sets the priority notifications.
        /// </summary>
        public ObservableCollection<Notification> PriorityNotifications { get; set; } = new();

        /// <summary>
        /// Function to remove a notification by it's notification id.
        /// </summary>
        /// <param name="notificationId">Notification Id</param>
        /// <returns></returns>
        public bool RemoveNotificationById(string notificationId)
        {
            // Collections are searched in a fixed order: informational, then actionable, then
            // priority. Only the first match is removed, so a duplicate id in a later collection
            // stays.
            foreach (var ntfCollection in new[] { InformationalNotifications, ActionableNotifications, PriorityNotifications })
            {
                // The setters accept null, so a null collection is skipped rather than searched.
                if (ntfCollection != null)
                {
                    // Plain string equality, so a null id matches a notification whose id is also
                    // null.
                    var notification = ntfCollection.FirstOrDefault(n => n.NotificationId == notificationId);
                    if (notification != null)
                    {
                        ntfCollection.Remove(notification);
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
