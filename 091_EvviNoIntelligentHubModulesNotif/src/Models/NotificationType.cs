using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Notification type
    /// </summary>
    public class NotificationType
    {
        /// <summary>
        /// Gets or sets the notifications by type.
        /// </summary>
        [JsonProperty(PropertyName = "notificationsByType")]
        public NotificationsByType NotificationsByType { get; set; }
    }

    /// <summary>
    /// Contains category related properties.
    /// </summary>
    public class NotificationsByType
    {
        /// <summary>
        /// Gets or sets the informational.
        /// </summary>
        [JsonProperty(PropertyName = "INFORMATIONAL")]
        public IList<Notification> Informational { get; set; }

        /// <summary>
        /// Gets or sets the actionable.
        /// </summary>
        [JsonProperty(PropertyName = "ACTIONABLE")]
        public IList<Notification> Actionable { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        [JsonProperty(PropertyName = "PRIORITY")]
        public IList<Notification> Priority { get; set; }
    }
}
