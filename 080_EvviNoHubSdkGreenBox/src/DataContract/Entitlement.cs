using Newtonsoft.Json;
using System.Runtime.Serialization;
using EvviNo.Hub.Sdk.Http.HttpResource;

#pragma warning disable IDE1006
namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class Entitlement : IHttpResource
    {
        public string appId { get; set; }

        public string approvalMessage { get; set; }

        public bool approvalRequired { get; set; }

        public bool approvalRequiredForMdmApp { get; set; }

        public bool beta { get; set; }

        public string bundleId { get; set; }

        public bool favorite { get; set; }

        public string installMessage { get; set; }

        public string installStatus { get; set; }

        public bool justificationRequiredForAppApproval { get; set; }

        public bool mdmManagedAutoDeployed { get; set; }

        public bool mgmtRequired { get; set; }

        public string name { get; set; }

        public Optionalappinfo optionalAppInfo { get; set; }

        public bool perDeviceActivationRequired { get; set; }

        /// <summary>
        /// Typed as object, so any JSON value can land here and callers must check its runtime type
        /// before use.
        /// </summary>
        public object price { get; set; }

        /// <summary>
        /// A long, so sizes beyond the int range fit. It is 0 when absent.
        /// </summary>
        public long size { get; set; }

        public string subType { get; set; }

        public bool thinapp { get; set; }

        public bool thinappPackage { get; set; }

        public string type { get; set; }

        public bool useLanvarenBrowser { get; set; }

        public bool visible { get; set; }

        public string version { get; set; }

        public string versionHash { get; set; }

        public string packageFamilyName { get; set; }

        /// <summary>
        /// When reading, Newtonsoft.Json matches property names to keys without regard to case, so
        /// these PascalCase names can still bind lowercase keys.
        /// </summary>
        public bool UserInstalled { get; set; }

        public bool AssumeManaged { get; set; }

        [DataMember(Name = "Links")]
        public Links2 _links { get; set; }
    }

    /// <summary>
    /// Top-level object. Every load flag is a non-nullable bool and defaults to false when its key
    /// is absent.
    /// </summary>
    public class EntitlementRootobject
    {
        [DataMember(Name = "deviceInfo")]
        public Deviceinfo deviceInfo { get; set; }

        [DataMember(Name = "_embedded")]
        public Embedded _embedded { get; set; }

        [DataMember(Name = "_links")]
        public Links1 _links { get; set; }

        public bool allEntitlementsLoaded { get; set; }

        public bool allProfilesLoaded { get; set; }

        public bool allWorkflowsLoaded { get; set; }

        public bool bookmarkOrderSet { get; set; }

        public bool loadFromDbFailed { get; set; }

        public bool userIdMismatch { get; set; }
    }

    public class Deviceinfo
    {
        public string deviceStatus { get; set; }
    }

    /// <summary>
    /// Bookmarks and entitlements share the Entitlement type. Categories hold further entitlement
    /// arrays through AppCategory. Each array stays null if its key is absent.
    /// </summary>
    public class Embedded
    {
        public Entitlement[] bookmarks { get; set; }

        public Entitlement[] entitlements { get; set; }

        public AppCategory[] categories { get; set; }
    }

    /// <summary>
    /// Launch details for an entitlement. resetAllowed and supportedPoolProtocols are strings,
    /// while usePerAppPassword is a bool.
    /// </summary>
    public class Optionalappinfo
    {
        public string[] clientTypes { get; set; }

        public string defaultLaunchClient { get; set; }

        public string poolName { get; set; }

        public string resetAllowed { get; set; }

        public string supportedPoolProtocols { get; set; }

        public bool usePerAppPassword { get; set; }
    }

    /// <summary>
    /// Each action link is a LinkHref with one href. A link missing from the payload stays null, so
    /// check it before reading href.
    /// </summary>
    [Newtonsoft.Json.JsonObject("Links")]
    public class Links2
    {
        public LinkHref icon { get; set; }

        public LinkHref favorites { get; set; }

        public LinkHref appRating { get; set; }

        public LinkHref launch { get; set; }

        public LinkHref appsInPackage { get; set; }

        public LinkHref install { get; set; }

        public LinkHref appDetails { get; set; }

        public LinkHref appVisibility { get; set; }

        public LinkHref appLaunchUrls { get; set; }

        public LinkHref appLaunchUrlsV2 { get; set; }

        public LinkHref uninstall { get; set; }
    }

    public class LinkHref
    {
        public string href { get; set; }
    }

    /// <summary>
    /// Has no members, so whatever appears under the root links key is dropped during
    /// deserialization.
    /// </summary>
    public class Links1
    {
    }
}
#pragma warning restore IDE1006
