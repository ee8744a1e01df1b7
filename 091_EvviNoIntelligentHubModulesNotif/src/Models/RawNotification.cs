using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Contains Raw Notification related properties.
    /// </summary>
    public class RawNotification
    {
        /// <summary>
        /// Gets or sets the notification id.
        /// </summary>
        [JsonProperty(PropertyName = "notification_id")]
        public string NotificationId { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [JsonProperty(PropertyName = "notification_type")]
        public string NotificationType { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the whether silent or not.
        /// </summary>
        [JsonProperty(PropertyName = "silent")]
        public bool Silent { get; set; }

        /// <summary>
        /// Gets or sets the badge.
        /// </summary>
        [JsonProperty(PropertyName = "badge")]
        public int Badge { get; set; }
    }
}
