/*
 * Extends TenantCustomizationResponse with feature switches and a self-service label. Each value
 * is read from the JSON key named in its JsonProperty, so renaming a property leaves the wire key
 * unchanged.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class FeatureCustomizationResponse : TenantCustomizationResponse
    {
        /// <summary>
        /// Every switch up to HubCatalogEnabled is a non-nullable bool, so a missing key reads as
        /// false.
        /// </summary>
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
        /// The only string here. It stays null when absent.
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
        /// HubCatalogEnabled is the only nullable switch. An absent or null value leaves it null
        /// instead of false, so callers can tell "not sent" apart from "disabled".
        /// </summary>
        [JsonProperty(PropertyName = "hubCatalogEnabled")]
        public bool? HubCatalogEnabled { get; set; }
    }
}
