using Newtonsoft.Json;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Tenant customization of the tabs and features; a missing flag reads as false.
    /// </summary>
    public class TenantCustomizationResponse
    {
        [JsonProperty(PropertyName = "customTabLabel")]
        public string CustomTabLabel { get; set; }

        [JsonProperty(PropertyName = "customTabPosition", NullValueHandling = NullValueHandling.Ignore)]
        public CustomTabPosition CustomTabPosition { get; set; }

        [JsonProperty(PropertyName = "customTabUrl")]
        public string CustomTabUrl { get; set; }

        [JsonProperty(PropertyName = "hideCustomTab")]
        public bool HideCustomTab { get; set; }

        [JsonProperty(PropertyName = "hidePeopleTab")]
        public bool HidePeopleTab { get; set; }

        [JsonProperty(PropertyName = "notificationsEnabled")]
        public bool NotificationsEnabled { get; set; }

        [JsonProperty(PropertyName = "personalBookmarksEnabled")]
        public bool PersonalBookmarksEnabled { get; set; }

        [JsonProperty(PropertyName = "encryptionKeyRecoveryEnabled")]
        public bool EncryptionKeyRecoveryEnabled { get; set; }

        [JsonProperty(PropertyName = "useNonNPAPIForCitrixLaunch")]
        public bool UseNonNPAPIForCitrixLaunch { get; set; }
    }
}
