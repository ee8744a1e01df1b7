using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.Enums;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// A Data Contract for the tenant customization response
    /// </summary>
    public class TenantCustomizationResponse
    {
        /// <summary>
        /// Gets or sets the bookmark recommended apps.
        /// </summary>
        /// <value>The bookmark recommended apps.</value>
        [JsonProperty(PropertyName = "bookmarkRecommendedApps")]
        public bool BookmarkRecommendedApps { get; set; }

        /// <summary>
        /// Gets or sets the custom tab label.
        /// </summary>
        /// <value>The custom tab label.</value>
        [JsonProperty(PropertyName = "customTabLabel")]
        public string? CustomTabLabel { get; set; }

        /// <summary>
        /// Gets or sets the position of the custom tab.
        /// </summary>
        /// <value>The position of the custom tab.</value>
        [JsonProperty(PropertyName = "customTabPosition", NullValueHandling = NullValueHandling.Ignore)]
        public CustomTabPosition CustomTabPosition { get; set; }

        /// <summary>
        /// Gets or sets the custom tab URL.
        /// </summary>
        /// <value>The custom tab URL.</value>
        [JsonProperty(PropertyName = "customTabUrl")]
        public string? CustomTabUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide bookmarks tab].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide bookmarks tab]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "hideBookmarksTab")]
        public bool HideBookmarksTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide catalog tab].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide catalog tab]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "hideCatalogTab")]
        public bool HideCatalogTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide custom tab].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide custom tab]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "hideCustomTab")]
        public bool HideCustomTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide people tab].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide people tab]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "hidePeopleTab")]
        public bool HidePeopleTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide support tab].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide support tab]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "hideSupportTab")]
        public bool HideSupportTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is native nav enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is native nav enabled; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "nativenavEnabled")]
        public bool NativeNavEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [notifications enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [notifications enabled]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "notificationsEnabled")]
        public bool NotificationsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [people search enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [people search enabled]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "peopleSearchEnabled")]
        public bool PeopleSearchEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [terms of use applicable].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [terms of use applicable]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "termsOfUseApplicable")]
        public bool TermsOfUseApplicable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use non NPAPI for citrix launch].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use non NPAPI for citrix launch]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(PropertyName = "useNonNPAPIForCitrixLaunch")]
        public bool UseNonNPAPIForCitrixLaunch { get; set; }
    }
}
