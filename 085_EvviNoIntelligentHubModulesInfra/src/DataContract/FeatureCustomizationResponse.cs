/*
 * Feature switches for a tenant, added on top of the fields of TenantCustomizationResponse. There
 * are flags for virtual apps on mobile, telemetry opt-out, ratings, approval notifications,
 * chatbot, self-service, device registration, profile push, favorites, passport and the for-you
 * flag, plus a self-service label.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class FeatureCustomizationResponse : TenantCustomizationResponse
    {
        [JsonProperty(PropertyName = "hideVirtualAppsOnMobile")]
        public bool HideVirtualAppsOnMobile { get; set; }

        [JsonProperty(PropertyName = "orgTelemetryOptOut")]
        public bool OrgTelemetryOptOut { get; set; }

        [JsonProperty(PropertyName = "appRatingEnabled")]
        public bool AppRatingEnabled { get; set; }

        [JsonProperty(PropertyName = "approvalNotificationsEnabled")]
        public bool ApprovalNotificationsEnabled { get; set; }

        [JsonProperty(PropertyName = "chatbotEnabled")]
        public bool ChatbotEnabled { get; set; }

        [JsonProperty(PropertyName = "selfServiceEnabled")]
        public bool SelfServiceEnabled { get; set; }

        [JsonProperty(PropertyName = "registerDeviceEnabled")]
        public bool RegisterDeviceEnabled { get; set; }

        [JsonProperty(PropertyName = "pushProfileEnabled")]
        public bool PushProfileEnabled { get; set; }

        /// <summary>
        /// The one string setting among the flags.
        /// </summary>
        [JsonProperty(PropertyName = "selfServiceLabel")]
        public string SelfServiceLabel { get; set; }

        [JsonProperty(PropertyName = "favoritesEnabled")]
        public bool FavoritesEnabled { get; set; }

        [JsonProperty(PropertyName = "passportEnabled")]
        public bool PassportEnabled { get; set; }

        [JsonProperty(PropertyName = "forYouFlagEnabled")]
        public bool ForYouFlagEnabled { get; set; }

        /// <summary>
        /// The only nullable flag: a missing or null hubCatalogEnabled stays null, so callers can
        /// tell an unset value from false, while every other bool falls back to false.
        /// </summary>
        [JsonProperty(PropertyName = "hubCatalogEnabled")]
        public bool? HubCatalogEnabled { get; set; }
    }
}
