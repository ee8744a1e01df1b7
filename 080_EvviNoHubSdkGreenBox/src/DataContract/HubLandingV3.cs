using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// Data contract for hub landing response
    /// </summary>
    [DataContract]
    public class HubLandingV3
    {
        /// <summary>
        /// Whether all entitlements are loaded
        /// </summary>
        [DataMember(Name = "areAllEntitlementsLoaded")]
        public bool allEntitlementsLoaded { get; set; }

        /// <summary>
        /// Whether all profiles are loaded
        /// </summary>
        [DataMember(Name = "allProfilesLoaded")]
        public bool allProfilesLoaded { get; set; }

        /// <summary>
        /// Whether loading from DB failed
        /// </summary>
        [DataMember(Name = "loadFromDbFailed")]
        public bool loadFromDbFailed { get; set; }

        /// <summary>
        /// Device information
        /// </summary>
        [DataMember(Name = "deviceInfo")]
        public Deviceinfo? deviceInfo { get; set; }

        /// <summary>
        /// Dictionary of entitlements keyed by entitlement identifier
        /// </summary>
        [DataMember(Name = "entitlements")]
        public Dictionary<string, Entitlement>? entitlements { get; set; }

        /// <summary>
        /// Dictionary of categories keyed by encoded category name
        /// </summary>
        [DataMember(Name = "categories")]
        public Dictionary<string, Category>? categories { get; set; }

        /// <summary>
        /// List of customizations
        /// </summary>
        [DataMember(Name = "customizations")]
        public List<Customization>? customizations { get; set; }

        /// <summary>
        /// Whether bookmark order is set
        /// </summary>
        [DataMember(Name = "bookmarkOrderSet")]
        public bool bookmarkOrderSet { get; set; }

        /// <summary>
        /// Whether user ID mismatch occurred
        /// </summary>
        [DataMember(Name = "userIdMismatch")]
        public bool userIdMismatch { get; set; }

        /// <summary>
        /// Links for API navigation
        /// </summary>
        [DataMember(Name = "_links")]
        public Links? _links { get; set; }

        /// <summary>
        /// Optional app information
        /// </summary>
        public class OptionalAppInfo
        {
            /// <summary>
            /// List of client types that this app supports
            /// </summary>
            public List<string>? clientTypes { get; set; }

            /// <summary>
            /// default client for launch
            /// </summary>
            public string? defaultLaunchClient { get; set; }

            /// <summary>
            /// Boolean flag specifying if reset is allowed for this app
            /// </summary>
            public bool? resetAllowed { get; set; }

            /// <summary>
            /// Whether this app uses a per app password
            /// </summary>
            public bool? usePerAppPassword { get; set; }

            /// <summary>
            /// Pool name for Citrix app
            /// </summary>
            public string? poolName { get; set; }

            /// <summary>
            /// Supported pool protocol for Citrix pool
            /// </summary>
            public object? supportedPoolProtocols { get; set; }

            /// <summary>
            /// List of app icons
            /// </summary>
            public List<AppIcon>? appIcons { get; set; }
        }

        /// <summary>
        /// Application icon
        /// </summary>
        public class AppIcon
        {
            /// <summary>
            /// Application ID
            /// </summary>
            public string? appId { get; set; }

            /// <summary>
            /// Icon width
            /// </summary>
            public int width { get; set; }

            /// <summary>
            /// Icon height
            /// </summary>
            public int height { get; set; }

            /// <summary>
            /// Icon hash
            /// </summary>
            public string? iconHash { get; set; }

            /// <summary>
            /// Icon URL
            /// </summary>
            public string? iconUrl { get; set; }
        }

        /// <summary>
        /// Links wrapper
        /// </summary>
        public class Links
        {
            /// <summary>
            /// Self link
            /// </summary>
            public HrefLink? self { get; set; }

            /// <summary>
            /// Launch link
            /// </summary>
            public HrefLink? launch { get; set; }

            /// <summary>
            /// Icon link
            /// </summary>
            public HrefLink? icon { get; set; }

            /// <summary>
            /// Install link
            /// </summary>
            public HrefLink? install { get; set; }

            /// <summary>
            /// Uninstall link
            /// </summary>
            public HrefLink? uninstall { get; set; }

            /// <summary>
            /// App details link
            /// </summary>
            public HrefLink? appDetails { get; set; }

            /// <summary>
            /// Apps in package link
            /// </summary>
            public HrefLink? appsInPackage { get; set; }

            /// <summary>
            /// Bulk app details link
            /// </summary>
            public HrefLink? bulkAppDetails { get; set; }

            /// <summary>
            /// App rating link
            /// </summary>
            public HrefLink? appRating { get; set; }

            /// <summary>
            /// Add/Remove favorites link
            /// </summary>
            public FavoritesLink? favorites { get; set; }

            /// <summary>
            /// View app screenshots link
            /// </summary>
            public HrefLink? screenshots { get; set; }

            /// <summary>
            /// Retrieve app launch URLs link
            /// </summary>
            public HrefLink? appLaunchUrls { get; set; }

            /// <summary>
            /// Retrieve app launch URLs (alternate API) link
            /// </summary>
            public HrefLink? appLaunchUrlsV2 { get; set; }
        }

        /// <summary>
        /// Favorites link
        /// </summary>
        public class FavoritesLink : HrefLink
        {
            /// <summary>
            /// Whether the link is templated
            /// </summary>
            public bool templated { get; set; }
        }

        /// <summary>
        /// Href link
        /// </summary>
        public class HrefLink
        {
            /// <summary>
            /// Link URL
            /// </summary>
            public string? href { get; set; }

            /// <summary>
            /// Link relation
            /// </summary>
            public string? rel { get; set; }

            /// <summary>
            /// Link title
            /// </summary>
            public string? title { get; set; }
        }

        /// <summary>
        /// Entitlement (application) information
        /// </summary>
        public class Entitlement
        {
            /// <summary>
            /// Subtype of the app
            /// </summary>
            public string? subType { get; set; }

            /// <summary>
            /// Application name
            /// </summary>
            public string? name { get; set; }

            /// <summary>
            /// Type of the app
            /// </summary>
            public string? type { get; set; }

            /// <summary>
            /// Size of the app in bytes
            /// </summary>
            public int size { get; set; }

            /// <summary>
            /// App version
            /// </summary>
            public string? version { get; set; }

            /// <summary>
            /// Whether per device activation is required
            /// </summary>
            public bool perDeviceActivationRequired { get; set; }

            /// <summary>
            /// Whether desired state management is enabled
            /// </summary>
            public bool desiredStateManagementEnabled { get; set; }

            /// <summary>
            /// Whether the app is visible
            /// </summary>
            public bool visible { get; set; }

            /// <summary>
            /// Whether MDM manages auto-deployment
            /// </summary>
            public bool mdmManagedAutoDeployed { get; set; }

            /// <summary>
            /// Application ID
            /// </summary>
            public string? appId { get; set; }

            /// <summary>
            /// Bundle ID
            /// </summary>
            public string? bundleId { get; set; }

            /// <summary>
            /// Install status
            /// </summary>
            public object? installStatus { get; set; }

            /// <summary>
            /// Whether the app is a favorite
            /// </summary>
            public bool favorite { get; set; }

            /// <summary>
            /// Launch URL
            /// </summary>
            public string? launchUrl { get; set; }

            /// <summary>
            /// Whether the app is beta
            /// </summary>
            public bool beta { get; set; }

            /// <summary>
            /// Whether approval for app is justificationRequired
            /// </summary>
            public bool justificationRequiredForAppApproval { get; set; }

            /// <summary>
            /// Optional App Info
            /// </summary>
            public OptionalAppInfo? optionalAppInfo { get; set; }

            /// <summary>
            /// Price of the app
            /// </summary>
            public string? price { get; set; }

            /// <summary>
            /// Whether approval is required
            /// </summary>
            public bool approvalRequired { get; set; }

            /// <summary>
            /// Approval message
            /// </summary>
            public string? approvalMessage { get; set; }

            /// <summary>
            /// Whether management is required
            /// </summary>
            public bool mgmtRequired { get; set; }

            /// <summary>
            /// Whether to use Lanvaren browser
            /// </summary>
            public bool useLanvarenBrowser { get; set; }

            /// <summary>
            /// Whether approval is required for MDM app
            /// </summary>
            public bool approvalRequiredForMdmApp { get; set; }

            /// <summary>
            /// True if the application is thinapp.
            /// </summary>
            public bool? thinapp { get; set; }

            /// <summary>
            /// True if the application is thinAppPackage.
            /// </summary>
            public bool? thinappPackage { get; set; }

            /// <summary>
            /// True if the application is thinapp and thinapp is disabled.
            /// If True then tile clicking is disabled.
            /// </summary>
            public bool? isDisabledThinApp { get; set; }

            /// <summary>
            /// Links for the entitlement
            /// </summary>
            public Links? _links { get; set; }
        }

        /// <summary>
        /// Category information
        /// </summary>
        public class Category
        {
            /// <summary>
            /// Category name
            /// </summary>
            public string? name { get; set; }

            /// <summary>
            /// Localized category name
            /// </summary>
            public string? localizedName { get; set; }

            /// <summary>
            /// Encoded category name
            /// </summary>
            public string? encodedName { get; set; }

            /// <summary>
            /// List of app IDs in this category
            /// </summary>
            public List<string>? appIds { get; set; }

            /// <summary>
            /// Links for the category
            /// </summary>
            public Links? _links { get; set; }
        }

        /// <summary>
        /// Customization information
        /// </summary>
        public class Customization
        {
            /// <summary>
            /// Customization name
            /// </summary>
            public string? name { get; set; }

            /// <summary>
            /// Customization description
            /// </summary>
            public string? description { get; set; }

            /// <summary>
            /// Whether this is internal
            /// </summary>
            [JsonProperty(PropertyName = "internal")]
            public bool @internal { get; set; }

            /// <summary>
            /// Customization status
            /// </summary>
            public string? customizationStatus { get; set; }

            /// <summary>
            /// List of configuration values
            /// </summary>
            public List<ConfigurationValue>? configurationValues { get; set; }

            /// <summary>
            /// List of customization values
            /// </summary>
            public List<CustomizationValue>? customizationValues { get; set; }
        }

        /// <summary>
        /// Configuration value
        /// </summary>
        public class ConfigurationValue
        {
            /// <summary>
            /// Configuration name
            /// </summary>
            public string? name { get; set; }

            /// <summary>
            /// Configuration description
            /// </summary>
            public object? description { get; set; }

            /// <summary>
            /// Configuration value
            /// </summary>
            public string? value { get; set; }
        }

        /// <summary>
        /// Customization value
        /// </summary>
        public class CustomizationValue
        {
            /// <summary>
            /// Customization entity type
            /// </summary>
            public string? customizationEntityType { get; set; }

            /// <summary>
            /// Customization identifier
            /// </summary>
            public string? identifier { get; set; }

            /// <summary>
            /// Bundle ID
            /// </summary>
            public object? bundleId { get; set; }

            /// <summary>
            /// Display alias
            /// </summary>
            public string? displayAlias { get; set; }
        }
    }
}
