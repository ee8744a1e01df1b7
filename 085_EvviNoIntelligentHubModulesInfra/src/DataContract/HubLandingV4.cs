/*
 * Landing data for the hub in one object. Entitlements and categories are keyed dictionaries and
 * customizations a list, alongside load-state flags, device info and top-level links. The outer
 * class is a DataContract whose DataMember names set the keys, so areAllEntitlementsLoaded is the
 * key behind allEntitlementsLoaded. The nested classes carry no contract attributes, so their
 * lowercase property names are the keys themselves. Links, HrefLink and FavoritesLink describe the
 * links shared by entitlements, categories and the root.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    [DataContract]
    public class HubLandingV4
    {
        /// <summary>
        /// App options nested in each entitlement. The nullable flags stay null when absent, and
        /// supportedPoolProtocols is an object whose shape is not fixed.
        /// </summary>
        public class OptionalAppInfo
        {
            public List<string> clientTypes { get; set; }
            public string defaultLaunchClient { get; set; }
            public bool? resetAllowed { get; set; }
            public bool? usePerAppPassword { get; set; }
            public string poolName { get; set; }
            public object supportedPoolProtocols { get; set; }
            public List<AppIcon> appIcons { get; set; }
        }

        /// <summary>
        /// One icon variant of an app, sized by width and height, with a hash and a URL.
        /// </summary>
        public class AppIcon
        {
            public string appId { get; set; }
            public int width { get; set; }
            public int height { get; set; }
            public string iconHash { get; set; }
            public string iconUrl { get; set; }
        }

        /// <summary>
        /// Named links an entitlement, category or the root may carry; any missing link stays null,
        /// so check it before reading href.
        /// </summary>
        public class Links
        {
            public HrefLink self { get; set; }
            public HrefLink launch { get; set; }
            public HrefLink icon { get; set; }
            public HrefLink install { get; set; }
            public HrefLink uninstall { get; set; }
            public HrefLink appDetails { get; set; }
            public HrefLink appsInPackage { get; set; }
            public HrefLink bulkAppDetails { get; set; }
            public HrefLink appRating { get; set; }
            public FavoritesLink favorites { get; set; }
            public HrefLink screenshots { get; set; }
            public HrefLink appLaunchUrls { get; set; }
            public HrefLink appLaunchUrlsV2 { get; set; }
            public HrefLink horizonMultiCloudAppLaunchUrls { get; set; }
            public HrefLink titanAppLaunchUrls { get; set; }
        }

        /// <summary>
        /// Adds the templated flag to a plain link and serves only as the type of the favorites
        /// entry.
        /// </summary>
        public class FavoritesLink : HrefLink
        {
            public bool templated { get; set; }
        }

        public class HrefLink
        {
            public string href { get; set; }
            public string rel { get; set; }
            public string title { get; set; }
        }

        /// <summary>
        /// One entitlement in the landing data. installStatus is an object, so its shape is not
        /// fixed, and thinapp, thinappPackage and isDisabledThinApp stay null when absent.
        /// </summary>
        public class Entitlement
        {
            public string subType { get; set; }
            public string name { get; set; }
            public string type { get; set; }
            public int size { get; set; }
            public string version { get; set; }
            public bool perDeviceActivationRequired { get; set; }
            public bool desiredStateManagementEnabled { get; set; }
            public bool visible { get; set; }
            public bool mdmManagedAutoDeployed { get; set; }
            public string appId { get; set; }
            public string bundleId { get; set; }
            public object installStatus { get; set; }
            public bool favorite { get; set; }
            public string launchUrl { get; set; }
            public bool beta { get; set; }
            public bool justificationRequiredForAppApproval { get; set; }
            public OptionalAppInfo optionalAppInfo { get; set; }
            public string price { get; set; }
            public bool approvalRequired { get; set; }
            public string approvalMessage { get; set; }
            public bool mgmtRequired { get; set; }
            public bool useLanvarenBrowser { get; set; }
            public bool approvalRequiredForMdmApp { get; set; }
            public bool? thinapp { get; set; }
            public bool? thinappPackage { get; set; }
            public bool? isDisabledThinApp { get; set; }
            public Links _links { get; set; }
            /// <summary>
            /// Extra data as name-to-object pairs; the entries are not typed here.
            /// </summary>
            public Dictionary<string,object> mdmAdditionalInfo { get; set; }
        }

        /// <summary>
        /// A category of apps, with display and localized names, an encoded name and the ids of the
        /// apps it groups.
        /// </summary>
        public class Category
        {
            public string name { get; set; }
            public string localizedName { get; set; }
            public string encodedName { get; set; }
            public List<string> appIds { get; set; }
            public Links _links { get; set; }
        }

        /// <summary>
        /// A named customization with a status and two value lists: configuration name-value pairs,
        /// and entries naming the entities that are customized.
        /// </summary>
        public class Customization
        {
            public string name { get; set; }
            public string description { get; set; }

            /// <summary>
            /// The @ prefix lets the C# keyword internal serve as the property name, and
            /// JsonProperty pins the JSON key to internal as well.
            /// </summary>
            [JsonProperty(PropertyName = "internal")]
            public bool @internal { get; set; }
            public string customizationStatus { get; set; }
            public List<ConfigurationValue> configurationValues { get; set; }
            public List<CustomizationValue> customizationValues { get; set; }
        }

        public class ConfigurationValue
        {
            public string name { get; set; }
            /// <summary>
            /// Typed as object, so a null or non-string description can be held.
            /// </summary>
            public object description { get; set; }
            public string value { get; set; }
        }

        public class CustomizationValue
        {
            public string customizationEntityType { get; set; }
            public string identifier { get; set; }
            /// <summary>
            /// Typed as object, so its JSON value need not be a string.
            /// </summary>
            public object bundleId { get; set; }
            public string displayAlias { get; set; }
        }

        [DataMember(Name = "areAllEntitlementsLoaded")]
        public bool allEntitlementsLoaded { get; set; }
        [DataMember(Name = "allProfilesLoaded")]
        public bool allProfilesLoaded { get; set; }
        [DataMember(Name = "loadFromDbFailed")]
        public bool loadFromDbFailed { get; set; }
        [DataMember(Name = "deviceInfo")]
        public DeviceInfo deviceInfo { get; set; }
        [DataMember(Name = "entitlements")]
        public Dictionary<string, Entitlement> entitlements { get; set; }
        [DataMember(Name = "categories")]
        public Dictionary<string, Category> categories { get; set; }
        [DataMember(Name = "customizations")]
        public List<Customization> customizations { get; set; }
        [DataMember(Name = "bookmarkOrderSet")]
        public bool bookmarkOrderSet { get; set; }
        [DataMember(Name = "userIdMismatch")]
        public bool userIdMismatch { get; set; }
        [DataMember(Name = "_links")]
        public Links _links { get; set; }
    }
}
