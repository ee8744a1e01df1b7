using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// Represents the IC endpoint links.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Links
    {
        /// <summary>
        /// Represents the action card notifications URL.
        /// </summary>
        public ActionCardNotificationsV3 actionCardNotificationsV3 { get; set; }

        /// <summary>
        /// Represents "activate oauth token" URL.
        /// </summary>
        public ActivateOauthToken activateOauthToken { get; set; }

        /// <summary>
        /// Represents the "available adapters" URL.
        /// </summary>
        public Adapters adapters { get; set; }

        /// <summary>
        /// Represents the "available adapters and idp info" URL.
        /// </summary>
        public AdaptersAndIdpInfo adaptersAndIdpInfo { get; set; }

        /// <summary>
        /// Represents the URL for accessing Hub Administration Console (HAC).
        /// </summary>
        public AdminConsole adminConsole { get; set; }

        /// <summary>
        /// Represents the "accept administration console terms" URL.
        /// </summary>
        public AdminConsoleTerms adminConsoleTerms { get; set; }

        /// <summary>
        /// Represents the "authenticate" URL.
        /// </summary>
        public ApiAuthentication apiAuthentication { get; set; }

        /// <summary>
        /// Represents the "verify token" URL.
        /// </summary>
        public ApiAuthenticationVerify apiAuthenticationVerify { get; set; }

        /// <summary>
        /// Represents the "get authorization" URL.
        /// </summary>
        public AuthUri authUri { get; set; }

        /// <summary>
        /// Represents the "get auth tokens" URL.
        /// </summary>
        public AuthTokens authTokens { get; set; }

        /// <summary>
        /// Represents automated device management.
        /// </summary>
        public AutomatedAppInstall automatedAppInstall { get; set; }

        /// <summary>
        /// Represents the modern idp URL.
        /// </summary>
        public BootStrap bootstrap { get; set; }

        /// <summary>
        /// Represents the SaaS Branding URL.
        /// </summary>
        public Branding branding { get; set; }

        /// <summary>
        /// Represents the files extension mapping.
        /// </summary>
        public Categories categories { get; set; }

        /// <summary>
        /// Represents the "change password" URL.
        /// </summary>
        public ChangePassword changePassword { get; set; }

        /// <summary>
        /// Represents the child groups of the current user.
        /// </summary>
        public ChildGroups childGroups { get; set; }

        /// <summary>
        /// Represents the URL to get information about resolved client ip address.
        /// </summary>
        public ClientIpResolutionInfo clientIpResolutionInfo { get; set; }

        /// <summary>
        /// Represents the "get available contained managed device info" URL.
        /// </summary>
        public ContainedMangedDeviceRegistration containedMangedDeviceRegistration { get; set; }

        /// <summary>
        /// Represents the "get device mdm token" URL.
        /// </summary>
        public DeviceOneTimeMdmToken deviceOneTimeMDMToken { get; set; }

        /// <summary>
        /// Represents the "device registration details" URL.
        /// </summary>
        public DeviceRegistrationDetailsEndpoint deviceRegistrationDetails { get; set; }

        /// <summary>
        /// Represents the "unregister device" URL.
        /// </summary>
        public DeviceUnregistration deviceUnregistration { get; set; }

        /// <summary>
        /// Represents the "enroll device" URL.
        /// </summary>
        public EnrollDevice enrollDevice { get; set; }

        /// <summary>
        /// Represents the entitlements of the user.
        /// </summary>
        public Entitlements entitlements { get; set; }

        /// <summary>
        /// Represents the "entitlements latest version" API URL endpoint.
        /// </summary>
        public EntitlementsV2 entitlementsV2 { get; set; }

        /// <summary>
        /// Represents the "get environment settings of the user" URL.
        /// </summary>
        public EnvironmentSettings environmentSettings { get; set; }

        /// <summary>
        /// Represents the "events" URL.
        /// </summary>
        public Events events { get; set; }

        /// <summary>
        /// Represents the "get launch token" URL.
        /// </summary>
        public GetOauthToken getOauthToken { get; set; }

        /// <summary>
        /// Represents the "get pns token" URL.
        /// </summary>
        public GetPnsToken getPnsToken { get; set; }

        /// <summary>
        /// Represents the sso "launcher" URL.
        /// </summary>
        public LauncherUrl launcher { get; set; }

        /// <summary>
        /// Represents the "list launcher categories" URL.
        /// </summary>
        public LauncherCategories launcherCategories { get; set; }

        /// <summary>
        /// Represents the "logout" URL.
        /// </summary>
        public Logout logout { get; set; }

        /// <summary>
        /// Represents the "transfile" URL.
        /// </summary>
        public Ota ota { get; set; }

        /// <summary>
        /// Represents the "get password policy status" URL.
        /// </summary>
        public PasswordPolicy passwordPolicy { get; set; }

        /// <summary>
        /// Represents the Cryptopus password vault root URL.
        /// </summary>
        public PasswordVaultRoot passwordVaultRoot { get; set; }

        /// <summary>
        /// Represents the "xrepro" URL.
        /// </summary>
        public Redirect redirect { get; set; }

        /// <summary>
        /// Represents the "refresh cache" URL.
        /// </summary>
        public RefreshCache refreshCache { get; set; }

        /// <summary>
        /// Represents the "selfreg" URL.
        /// </summary>
        public RegisterUser registerUser { get; set; }

        /// <summary>
        /// Represents the "reorder bookmarks" URL.
        /// </summary>
        public ReorderBookmarks reorderBookmarks { get; set; }

        /// <summary>
        /// Represents the "revoke oauth token" URL.
        /// </summary>
        public RevokeAccess revokeAccess { get; set; }

        /// <summary>
        /// Represents the "save pns token" URL.
        /// </summary>
        public SavePnsToken savePnsToken { get; set; }

        /// <summary>
        /// Represents the "search" URL.
        /// </summary>
        public Search search { get; set; }

        /// <summary>
        /// Represents the "self" URL.
        /// </summary>
        public Self self { get; set; }

        /// <summary>
        /// Represents the "accept terms" URL.
        /// </summary>
        public TermsOfUse termsOfUse { get; set; }

        /// <summary>
        /// Represents the "hub configuration settings" URL.
        /// </summary>
        public Toggles toggles { get; set; }

        /// <summary>
        /// Represents the hub customization file.
        /// </summary>
        public HubUi hubUi { get; set; }

        /// <summary>
        /// Represents the "branding" URL.
        /// </summary>
        public Ui ui { get; set; }

        /// <summary>
        /// Represents the "user" URL for getting the properties of the user.
        /// </summary>
        public CatalogUser user { get; set; }

        /// <summary>
        /// Represents the "devices" URL.
        /// </summary>
        [JsonProperty(PropertyName = "user-devices")]
        public UserDevices userdevices { get; set; }

        /// <summary>
        /// Represents the "sso meatadata download" URL.
        /// </summary>
        [JsonProperty(PropertyName = "view-broker-sso")]
        public ViewBrokerSso viewbrokersso { get; set; }

        /// <summary>
        /// Represents the URL to fetch HUB tenant customization payload
        /// </summary>
        public TenantCustomization tenantCustomizations { get; set; }

        /// <summary>
        /// Represents the URL to fetch NSP contract
        /// </summary>
        public NotificationServiceContract NotificationServiceContract { get; set; }

        /// <summary>
        /// Represents the URL to fetch NSP Notification engagement analytics status
        /// </summary>
        public NotificationEngagementAnalytics NotificationEngagementAnalytics { get; set; }
    }

    /// <summary>
    /// Represents the action card notification url.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ActionCardNotificationsV3
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "activate oauth token" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ActivateOauthToken
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "available adapters" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Adapters
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "available adapters and idp info" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AdaptersAndIdpInfo
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "admin console" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AdminConsole
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "admin console terms" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AdminConsoleTerms
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "authenticate" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ApiAuthentication
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "verify token" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ApiAuthenticationVerify
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "get auth params" URl.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AuthUri
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "get auth tokens" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AuthTokens
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "application state change" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AutomatedAppInstall
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "modern idp" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BootStrap
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "SaaS Branding" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Branding
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "user properties" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CatalogUser
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "files extension mapping" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Categories
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "change password" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ChangePassword
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "child groups" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ChildGroups
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "get ip info" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ClientIpResolutionInfo
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "verify device registered" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ContainedMangedDeviceRegistration
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "device mdm token" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceOneTimeMdmToken
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "device registration details" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceRegistrationDetailsEndpoint
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "remove device" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceUnregistration
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "enroll" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EnrollDevice
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "entitlements" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Entitlements
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "entitlements version 2 API URL" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EntitlementsV2
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "get environment info" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EnvironmentSettings
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "telemetry events" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Events
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "get launch token" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GetOauthToken
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "get pns token" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GetPnsToken
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "list launcher categories" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LauncherCategories
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }


    /// <summary>
    /// Represents the "sso launcher" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LauncherUrl
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "logout" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Logout
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "ota" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Ota
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "password policy" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PasswordPolicy
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the Cryptopus password vault root URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PasswordVaultRoot
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "xrepro" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Redirect
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "refresh cache" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RefreshCache
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "register user" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RegisterUser
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "reorder bookmarks" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ReorderBookmarks
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "revoke oauth token" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RevokeAccess
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "save pns token" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SavePnsToken
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "search" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Search
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "self" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Self
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "accept terms" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TermsOfUse
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "hub configurations settings" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Toggles
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "hub customization" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HubUi
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "branding" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Ui
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "user device" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UserDevices
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "view broker sso" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ViewBrokerSso
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "tenant customizations" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TenantCustomization
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "NotificationServiceContract" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class NotificationServiceContract
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }

    /// <summary>
    /// Represents the "NotificationEngagementAnalytics" URL.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class NotificationEngagementAnalytics
    {
        /// <summary>
        /// Represents the HATEOAS URL.
        /// </summary>
        public string href { get; set; }
    }
}
