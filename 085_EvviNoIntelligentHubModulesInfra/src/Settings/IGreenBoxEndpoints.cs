/*
 * Lists the GreenBox service URLs that Hub calls. GreenBoxUrl is the only settable member. Every
 * other endpoint is either a read-only property or a Generate method. The methods take the values
 * that change per call, such as a device udid, notification id, idp or eula revision, and return
 * the URL as a string.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Settings
{
    public interface IGreenBoxEndpoints
    {
        /// <summary>
        /// The only writable member; every other endpoint is read-only.
        /// </summary>
        string GreenBoxUrl { get; set; }

        string ActivateOauthTokenUrl { get; }

        string AdaptersAndIdpInfoUrl { get; }

        string AdaptersUrl { get; }

        string AdminConsoleTermsUrl { get; }

        string AdminConsoleUrl { get; }

        string LanvarenExternalAccessTokenExchangeUrl { get; }

        string ApiAuthenticationUrl { get; }

        string ApiUrl { get; }

        string AuthTokensUrl { get; }

        string AuthUrl { get; }

        string BootstrapUrl { get; }

        string CategoriesUrl { get; }

        string ChangePasswordUrl { get; }

        string ClientIpResolutionInfoUrl { get; }

        string ContainedMangedDeviceRegistrationUrl { get; }

        string FavoritesReorderUrl { get; }

        string DomainOgMappingUrl { get; }

        string EntitlementsUrl { get; }

        /// <summary>
        /// Versioned variants stand side by side, so callers choose a version by picking the
        /// property.
        /// </summary>
        string EntitlementsUrlV2 { get; }

        string EntitlementsUrlV3 { get; }

        string EnvironmentSettingsUrl { get; }

        string EventsUrl { get; }

        string FeatureCustomizationUrl { get; }

        string HubBrandingUrl { get; }

        string HubLandingUrlV4 { get; }

        string ResourcesLinksUrl { get; }

        string MyDevicesUrl { get; }

        string ContactInfoUrl { get; }

        /// <summary>
        /// Per-device endpoints take the device udid as a method argument instead of exposing it as
        /// a property.
        /// </summary>
        string GenerateDeviceDetailsUrl(string deviceUdid);

        string GenerateSyncDeviceUrl(string deviceUdid);

        string AllowedOwnershipTypesUrl { get; }

        string RegisterDeviceUrl { get; }

        string GenerateEnabledActionsUrl(string deviceUdid);

        string MyMfaDevicesUrl { get; }

        string GenerateChangePreferredMfaDeviceUrl(string deviceUdid);

        string GenerateGetProfilesUrl(string deviceUdid);

        string GenerateSecurityDetailsUrl(string deviceUdid);

        string GenerateActivateAppUrl(string appUdid);

        /// <summary>
        /// Takes two identifiers, device udid first and profile id second; both strings, so
        /// swapping them is not caught at compile time.
        /// </summary>
        string GenerateProfileActionUrl(string deviceUdid, string profileId);

        string LauncherCategoriesUrl { get; }

        string LauncherUrl { get; }

        string LogoutUrl { get; }

        string NotificationServiceUrl { get; }

        string OAuthTokenUrl { get; }

        string OtaUrl { get; }

        string PersonalBookmarkUrl { get; }

        string PasswordPolicyUrl { get; }

        string PasswordVaultRootUrl { get; }

        string RedirectUrl { get; }

        string RefreshCacheUrl { get; }

        string RegisterUserUrl { get; }

        string ReorderBookmarksUrl { get; }

        string RevokeAccessUrl { get; }

        string TermsOfUseUrl { get; }

        string TogglesUrl { get; }

        string UiUrl { get; }

        string HubUiUrl { get; }

        string UnactionedPriorityNotificationUrl { get; }

        string UnactionedPriorityNotificationUrlV3 { get; }

        string ActionedNotificationsUrlV3 { get; }

        string UserDevicesUrl { get; }

        string UserUrl { get; }

        string VidmExternalIdUrl { get; }

        string ViewBrokerSsoUrl { get; }

        /// <summary>
        /// The token is passed in by the caller rather than read from this interface.
        /// </summary>
        string GenerateApiAuthenticationVerifyUrl(string bramelorToken);

        /// <summary>
        /// A bool argument selects between URL forms for the same endpoint.
        /// </summary>
        string GenerateAutomatedAppInstallUrl(bool postDirectEnrollmentActionBoolean);

        string GenerateChildGroupsUrl(string parentGroupId);

        string GenerateDeviceNotificationBeaconsUrl(string deviceId);

        string GenerateDeviceRegistrationDetailsUrl(string deviceId);

        string GenerateDeviceUnregistrationUrl(string deviceId);

        string GenerateLogoutUrl(string idp);

        string GenerateManagementAndRegistrationDetailsUrl(string deviceId, string deviceType);

        /// <summary>
        /// Same signature as the V3 method below, so the version is chosen only by the method name.
        /// </summary>
        string GenerateMarkNotificationUrl(string notificationId, bool status, string actionId);

        string GenerateMarkNotificationUrlV3(string notificationId, bool status, string actionId);

        /// <summary>
        /// Takes only the status flag, with no notification or action id.
        /// </summary>
        string GenerateMarkReadNotificationUrlV3(bool status);

        /// <summary>
        /// A method with no parameters, unlike the property endpoints.
        /// </summary>
        string GenerateRenewAccessTokenUrlForNoVidm();

        string GenerateSearchUrl(string searchKey);

        string GenerateAppDetailsUrl(string appId);

        /// <summary>
        /// refreshCache is passed in per call, so one implementation can serve both cached and
        /// refreshing requests.
        /// </summary>
        string GenerateTenantCustomizationUrl(bool refreshCache);

        /// <summary>
        /// Three positional strings in the order device id, device type, idp; their types cannot
        /// catch a mix-up.
        /// </summary>
        string GenerateUserContextCookieUrl(string deviceId, string deviceType, string idp);

        string GenerateUserDetailsUrl(string userId);

        /// <summary>
        /// email is optional, so callers may pass only the device and OAuth settings.
        /// </summary>
        string GenerateVidmAuthUrl(UserDevice userDevice, VidmOAuthSettings oAuthSettings, string email = "");
        #region Eula
        /// <summary>
        /// Generate the Uri for getting the current user eula
        /// </summary>
        string GenerateGetEulaContentUrl(string deviceUdid, string eulaUuid);
        /// <summary>
        /// Get the uri for pending eula check without authentication
        /// </summary>
        string PendingEnrollmentEulaUrl { get; }
        /// <summary>
        /// Generate the Uri for getting the current enrollment eula
        /// </summary>
        string GenerateEnrollmentEulaUrl(string deviceUdid, string eulaUuid);
        /// <summary>
        /// Generate the Uri for getting the enrollment eula for a specific revision
        /// </summary>
        string GenerateEnrollmentEulaWithRevisionUrl(string deviceUdid, string eulaUuid, int revisionNumber);
        /// <summary>
        /// Generate the Uri for getting a list of all applicable enrollment eulas
        /// </summary>
        string GenerateEnrollmentEulasListUrl(string deviceUdid);
        #endregion
    }
}
