using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// POCO Class for Notification Engagement Analytics.
    /// </summary>
    public class NotificationEngagementAnalyticsPayload
    {
        /// <summary>
        /// Action Type for viewed
        /// </summary>
        public const string ActionTypeViewed = "viewed";

        /// <summary>
        /// Action Type for opened
        /// </summary>
        public const string ActionTypeOpened = "opened";

        /// <summary>
        /// Action Type for dismissed
        /// </summary>
        public const string ActionTypeDismissed = "dismissed";

        /// <summary>
        /// Action Type for actioned
        /// </summary>
        public const string ActionTypeActioned = "actioned";

        /// <summary>
        /// Element Type for link
        /// </summary>
        public const string ElementTypeLink = "link";

        /// <summary>
        /// Element Type for attachment
        /// </summary>
        public const string ElementTypeAttachment = "attachment";

        /// <summary>
        /// Gets or sets the action type. Possible value one of the enumarations - viewed, opened, dismissed, actioned.
        /// </summary>
        [JsonProperty(PropertyName = "action_type")]
        public string ActionType { get; set; }

        /// <summary>
        /// Gets or sets the epoch timestamp in seconds.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the notification correlation id.
        /// </summary>
        [JsonProperty(PropertyName = "ntf_correlation_id")]
        public string NotificationCorrelationId { get; set; }

        /// <summary>
        /// Gets or sets the notification name.
        /// </summary>
        [JsonProperty(PropertyName = "notification_name")]
        public string NotificationName { get; set; }

        /// <summary>
        /// Gets or sets the created source.
        /// </summary>
        [JsonProperty(PropertyName = "created_source")]
        public string CreatedSource { get; set; }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        [JsonProperty(PropertyName = "platform")]
        public string Platform { get; set; }

        /// <summary>
        /// Gets or sets the analytic action when the action type is actioned or opened. Otherwise it will be empty.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "action")]
        public NotificationEngagementAnalyticsAction Action { get; set; }
    }

    /// <summary>
    /// POCO Class for Notification Engagement Analytic Action.
    /// </summary>
    public class NotificationEngagementAnalyticsAction
    {
        /// <summary>
        /// Gets or sets the engagement analytics actioned payload.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "actioned")]
        public NotificationEngagementIntelligenceActioned Actioned { get; set; }

        /// <summary>
        /// Gets or sets the engagement analyticss opened payload.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "opened")]
        public NotificationEngagementAnalyticsOpened Opened { get; set; }
    }

    /// <summary>
    /// POCO Class for Notification Engagement Intelligence Actioned Analytics.
    /// </summary>
    public class NotificationEngagementIntelligenceActioned
    {
        /// <summary>
        /// Gets or sets the action label.
        /// </summary>
        [JsonProperty(PropertyName = "action_label")]
        public string ActionLabel { get; set; }
    }

    /// <summary>
    /// POCO Class for Notification Engagement Analytics Opened.
    /// </summary>
    public class NotificationEngagementAnalyticsOpened
    {
        /// <summary>
        /// Gets or sets the element type either link or attachment.
        /// </summary>
        [JsonProperty(PropertyName = "element_type")]
        public string ElementType { get; set; }

        /// <summary>
        /// Gets or sets a unique identifier, the intelligencehub will create an identifier for attachment.
        /// </summary>
        [JsonProperty(PropertyName = "element_id")]
        public string ElementId { get; set; }
    }
}
