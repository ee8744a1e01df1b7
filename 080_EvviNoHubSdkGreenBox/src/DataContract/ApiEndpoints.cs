using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    /// <summary>
    /// The endpoint list comes back from the service as JSON, with the links nested under "_links".
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ApiEndpoints
    {
        /// <summary>
        /// Endpoint Protocol Version
        /// </summary>
        [JsonProperty(PropertyName = "protocolVersion")]
        public string ProtocolVersion { get; set; }

        /// <summary>
        /// List of Api Endpoints
        /// </summary>
        [JsonProperty(PropertyName = "_links")]
        public Links EndpointLinks { get; set; }
    }

    /// <summary>
    /// Properties without a JsonProperty attribute are matched to JSON keys by their exact names,
    /// and Json.NET's default matching ignores case; only the names containing hyphens need an
    /// explicit attribute.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Links
    {
        /// <summary>
        /// ActionCardNotificationsV3 Url
        /// </summary>
        public ActionCardNotificationsV3 actionCardNotificationsV3 { get; set; }

        /// <summary>
        /// ActivateOauthToken Url
        /// </summary>
        public ActivateOauthToken activateOauthToken { get; set; }

        /// <summary>
        /// Adapter Url
        /// </summary>
        public Adapters adapters { get; set; }

        /// <summary>
        /// AdaptersAndIdpInfo Url
        /// </summary>
        public AdaptersAndIdpInfo adaptersAndIdpInfo { get; set; }

        /// <summary>
        /// Admin Console Url
        /// </summary>
        public AdminConsole adminConsole { get; set; }

        /// <summary>
        /// Admin Console Terms Url
        /// </summary>
        public AdminConsoleTerms adminConsoleTerms { get; set; }

        /// <summary>
        /// AuthenticateChannelUsername Url
        /// </summary>
        public ApiAuthentication apiAuthentication { get; set; }

        /// <summary>
        /// Channel Authentication / Verify Url
        /// </summary>
        public ApiAuthenticationVerify apiAuthenticationVerify { get; set; }

        /// <summary>
        /// Authorization URI Url
        /// </summary>
        public AuthUri authUri { get; set; }

        /// <summary>
        /// Auth Tokens Url
        /// </summary>
        public AuthTokens authTokens { get; set; }

        /// <summary>
        /// Automated App Install Url
        /// </summary>
        public AutomatedAppInstall automatedAppInstall { get; set; }

        /// <summary>
        /// GetBootstrapUrl Url
        /// </summary>
        public BootStrap bootstrap { get; set; }

        /// <summary>
        /// Branding Url
        /// </summary>
        public Branding branding { get; set; }

        /// <summary>
        /// ApiCategoryBranding Url
        /// </summary>
        public Categories categories { get; set; }

        /// <summary>
        /// ChangePassword Url
        /// </summary>
        public ChangePassword changePassword { get; set; }

        /// <summary>
        /// ApiChildGroups Url
        /// </summary>
        public ChildGroups childGroups { get; set; }

        /// <summary>
        /// Client IP Resolution Info Url
        /// </summary>
        public ClientIpResolutionInfo clientIpResolutionInfo { get; set; }

        /// <summary>
        /// Contained Managed Device Registration Url
        /// </summary>
        public ContainedMangedDeviceRegistration containedMangedDeviceRegistration { get; set; }

        /// <summary>
        /// Device MDM Registration Token Url
        /// </summary>
        public DeviceOneTimeMdmToken deviceOneTimeMDMToken { get; set; }

        /// <summary>
        /// Device Registration Details Endpoint
        /// </summary>
        public DeviceRegistrationDetailsEndpoint deviceRegistrationDetails { get; set; }

        /// <summary>
        /// Device Unregistration Endpoint
        /// </summary>
        public DeviceUnregistration deviceUnregistration { get; set; }

        /// <summary>
        /// Enroll Device Endpoint
        /// </summary>
        public EnrollDevice enrollDevice { get; set; }

        /// <summary>
        /// Entitlements Url
        /// </summary>
        public Entitlements entitlements { get; set; }

        /// <summary>
        /// Entitlements V2 Url
        /// </summary>
        public EntitlementsV2 entitlementsV2 { get; set; }

        /// <summary>
        /// Environment Settings Url
        /// </summary>
        public EnvironmentSettings environmentSettings { get; set; }

        /// <summary>
        /// Events Url
        /// </summary>
        public Events events { get; set; }

        /// <summary>
        /// PostCredentialTokenWithAccessTokenUrl Url
        /// </summary>
        public GetOauthToken getOauthToken { get; set; }

        /// <summary>
        /// Get Push Notification Service Token Url
        /// </summary>
        public GetPnsToken getPnsToken { get; set; }

        /// <summary>
        /// Launcher Url
        /// </summary>
        public LauncherUrl launcher { get; set; }

        /// <summary>
        /// InitialApplicationsGetUrl Url
        /// </summary>
        public LauncherCategories launcherCategories { get; set; }

        /// <summary>
        /// Logout Url
        /// </summary>
        public Logout logout { get; set; }

        /// <summary>
        /// ApiOtaEnrollment Url
        /// </summary>
        public Ota ota { get; set; }

        /// <summary>
        /// PasswordPolicy Url
        /// </summary>
        public PasswordPolicy passwordPolicy { get; set; }

        /// <summary>
        /// PasswordVaultRootUrl Url
        /// </summary>
        public PasswordVaultRoot passwordVaultRoot { get; set; }

        /// <summary>
        /// Redirect Url
        /// </summary>
        public Redirect redirect { get; set; }

        /// <summary>
        /// RefreshCache Url
        /// </summary>
        public RefreshCache refreshCache { get; set; }

        /// <summary>
        /// RegisterUser Url
        /// </summary>
        public RegisterUser registerUser { get; set; }

        /// <summary>
        /// ReorderBookmarksEndpoint
        /// </summary>
        public ReorderBookmarks reorderBookmarks { get; set; }

        /// <summary>
        /// RevokeAccess Url
        /// </summary>
        public RevokeAccess revokeAccess { get; set; }

        /// <summary>
        /// SavePushNotificationServiceToken Url
        /// </summary>
        public SavePnsToken savePnsToken { get; set; }

        /// <summary>
        /// LauncherSearchPath Url
        /// </summary>
        public Search search { get; set; }

        /// <summary>
        /// GetCurrentUser Url
        /// </summary>
        public Self self { get; set; }

        /// <summary>
        /// TermsOfUse Url
        /// </summary>
        public TermsOfUse termsOfUse { get; set; }

        /// <summary>
        /// HandleToggleAppSettingUrl Url
        /// </summary>
        public Toggles toggles { get; set; }

        /// <summary>
        /// Hub UI Url
        /// </summary>
        public HubUi hubUi { get; set; }

        /// <summary>
        /// UI Url
        /// </summary>
        public Ui ui { get; set; }

        /// <summary>
        /// User Url
        /// </summary>
        public CatalogUser user { get; set; }

        /// <summary>
        /// User Devices Url
        /// </summary>
        [JsonProperty(PropertyName = "user-devices")]
        public UserDevices userdevices { get; set; }

        /// <summary>
        /// User View Broker SSO Url
        /// </summary>
        [JsonProperty(PropertyName = "view-broker-sso")]
        public ViewBrokerSso viewbrokersso { get; set; }

        /// <summary>
        /// Tenant Customization Url
        /// </summary>
        public TenantCustomization tenantCustomizations { get; set; }

        /// <summary>
        /// NotificationService Url
        /// </summary>
        public NotificationService notificationService { get; set; }
    }

    /// <summary>
    /// Each link type holds only the href of a single endpoint; a link the service does not return
    /// stays null.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ActionCardNotificationsV3
    {
        /// <summary>
        /// Url of the end point
        /// </summary>
        public string href { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class ActivateOauthToken
    {
        /// <summary>
        /// Url of the end point
        /// </summary>
        public string href { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class Adapters
    {
        /// <summary>
        /// Url of the end point
        /// </summary>
        public string href { get; set; }
    }
}
