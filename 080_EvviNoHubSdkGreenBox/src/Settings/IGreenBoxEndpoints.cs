using System;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Enums;
using EvviNo.Hub.Sdk.GreenBox.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Settings
{
    /// <summary>
    /// Abstraction to the endpoints configured per instance for the Service host provider logic
    /// </summary>
    public interface IGreenBoxEndpoints
    {
        /// <summary>
        /// The activation oauth token URL
        /// </summary>
        string ActivateOauthTokenUrl { get; }

        /// <summary>
        /// The adapters and idp URL
        /// </summary>
        string AdaptersAndIdpInfoUrl { get; }

        /// <summary>
        /// The adapters URL
        /// </summary>
        string AdaptersUrl { get; }

        /// <summary>
        /// The admin console terms URL
        /// </summary>
        string AdminConsoleTermsUrl { get; }

        /// <summary>
        /// The admin console URL
        /// </summary>
        string AdminConsoleUrl { get; }

        /// <summary>
        /// The lanvaren external access token exchange URL
        /// </summary>
        string LanvarenExternalAccessTokenExchangeUrl { get; }

        /// <summary>
        /// The API authentication URL
        /// </summary>
        string ApiAuthenticationUrl { get; }

        /// <summary>
        /// The API URL
        /// </summary>
        string ApiUrl { get; }

        /// <summary>
        /// The authentication tokens URL
        /// </summary>
        string AuthTokensUrl { get; }

        /// <summary>
        /// The authentication URL
        /// </summary>
        string AuthUrl { get; }

        /// <summary>
        /// The bootstrap URL
        /// </summary>
        string BootstrapUrl { get; }

        /// <summary>
        /// The categories URL
        /// </summary>
        string CategoriesUrl { get; }

        /// <summary>
        /// The change password URL
        /// </summary>
        string ChangePasswordUrl { get; }

        /// <summary>
        /// The client ip resolution information url
        /// </summary>
        string ClientIpResolutionInfoUrl { get; }

        /// <summary>
        /// The contained managed device registration URL
        /// </summary>
        string ContainedMangedDeviceRegistrationUrl { get; }

        /// <summary>
        /// The domain og mapping URL
        /// </summary>
        string DomainOgMappingUrl { get; }

        /// <summary>
        /// The entitlements URL
        /// </summary>
        string EntitlementsUrl { get; }

        /// <summary>
        /// The version 2 entitlements URL
        /// </summary>
        string EntitlementsUrlV2 { get; }

        /// <summary>
        /// The environment settings URL
        /// </summary>
        string EnvironmentSettingsUrl { get; }

        /// <summary>
        /// The events URL
        /// </summary>
        string EventsUrl { get; }

        /// <summary>
        /// The feature customization URL
        /// </summary>
        string FeatureCustomizationUrl { get; }

        /// <summary>
        /// The green box URL
        /// </summary>
        string GreenBoxUrl { get; set; }

        /// <summary>
        /// The hub branding URL
        /// </summary>
        string HubBrandingUrl { get; }

        /// <summary>
        /// The hub landing URL V3
        /// </summary>
        string HubLandingUrlV3 { get; }

        /// <summary>
        /// The launcher categories URL
        /// </summary>
        string LauncherCategoriesUrl { get; }

        /// <summary>
        /// The launcher URL
        /// </summary>
        string LauncherUrl { get; }

        /// <summary>
        /// The logout URL
        /// </summary>
        string LogoutUrl { get; }

        /// <summary>
        /// The notification service URL
        /// </summary>
        string NotificationServiceUrl { get; }

        /// <summary>
        /// The o auth token URL
        /// </summary>
        string OAuthTokenUrl { get; }

        /// <summary>
        /// The ota URL
        /// </summary>
        string OtaUrl { get; }

        /// <summary>
        /// The password policy URL
        /// </summary>
        string PasswordPolicyUrl { get; }

        /// <summary>
        /// The password vault root URL
        /// </summary>
        string PasswordVaultRootUrl { get; }

        /// <summary>
        /// The redirect URL
        /// </summary>
        string RedirectUrl { get; }

        /// <summary>
        /// Gets the refresh cache URL.
        /// </summary>
        /// <value>
        /// The refresh cache URL.
        /// </value>
        string RefreshCacheUrl { get; }

        /// <summary>
        /// The register user URL
        /// </summary>
        string RegisterUserUrl { get; }

        /// <summary>
        /// The reorder bookmarks URL
        /// </summary>
        string ReorderBookmarksUrl { get; }

        /// <summary>
        /// The revoke access URL
        /// </summary>
        string RevokeAccessUrl { get; }

        /// <summary>
        /// The terms of use URL
        /// </summary>
        string TermsOfUseUrl { get; }

        /// <summary>
        /// The toggles URL
        /// </summary>
        string TogglesUrl { get; }

        /// <summary>
        /// The iu URL
        /// </summary>
        string UiUrl { get; }

        /// <summary>
        /// The hub ui URL
        /// </summary>
        string HubUiUrl { get; }

        /// <summary>
        /// The unactioned priority notification URL
        /// </summary>
        string UnactionedPriorityNotificationUrl { get; }

        /// <summary>
        /// The version3 unactioned priority notification URL
        /// </summary>
        string UnactionedPriorityNotificationUrlV3 { get; }

        /// <summary>
        /// The user devices URL
        /// </summary>
        string UserDevicesUrl { get; }

        /// <summary>
        /// The user URL
        /// </summary>
        string UserUrl { get; }

        /// <summary>
        /// The vidm external identifier URL
        /// </summary>
        string VidmExternalIdUrl { get; }

        /// <summary>
        /// The Url to obtain the VIDM SSO token to open in VDI session
        /// </summary>
        string ViewBrokerSsoUrl { get; }

        /// <summary>
        /// Generates the api authentication verify URL.
        /// </summary>
        /// <param name="bramelorToken">The bramelor token.</param>
        /// <returns></returns>
        string GenerateApiAuthenticationVerifyUrl(string bramelorToken);

        /// <summary>
        /// Generates the automated application install URL.
        /// </summary>
        /// <param name="postDirectEnrollmentActionBoolean">if set to <c>true</c> [post direct enrollment action boolean].</param>
        /// <returns></returns>
        string GenerateAutomatedAppInstallUrl(bool postDirectEnrollmentActionBoolean);

        /// <summary>
        /// Generates the child groups URL.
        /// </summary>
        /// <param name="parentGroupId">The parent group identifier.</param>
        /// <returns></returns>
        string GenerateChildGroupsUrl(string parentGroupId);

        /// <summary>
        /// Generates the device notification beacons URL.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        string GenerateDeviceNotificationBeaconsUrl(string deviceId);

        /// <summary>
        /// Generates the device registration details URL.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        string GenerateDeviceRegistrationDetailsUrl(string deviceId);

        /// <summary>
        /// Generates the device unregistration URL.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns></returns>
        string GenerateDeviceUnregistrationUrl(string deviceId);

        /// <summary>
        /// Generates the logout URL.
        /// </summary>
        /// <param name="idp">The identifier provider.</param>
        /// <returns></returns>
        string GenerateLogoutUrl(string idp);

        /// <summary>
        /// Generates the management and registration details URL.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="deviceType">The device type.</param>
        /// <returns></returns>
        string GenerateManagementAndRegistrationDetailsUrl(string deviceId, string deviceType);

        /// <summary>
        /// Generates the mark notification URL.
        /// </summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <param name="actionId">The action identifier.</param>
        /// <returns></returns>
        string GenerateMarkNotificationUrl(string notificationId, bool status, string actionId);

        /// <summary>
        /// Generates the mark notification URL.
        /// </summary>
        /// <param name="notificationId">The notification identifier.</param>
        /// <param name="status">if set to <c>true</c> [status].</param>
        /// <param name="actionId">The action identifier.</param>
        /// <returns></returns>
        string GenerateMarkNotificationUrlV3(string notificationId, bool status, string actionId);

        /// <summary>
        /// Generates the renew access token URL for no vidm.
        /// </summary>
        /// <returns></returns>
        string GenerateRenewAccessTokenUrlForNoVidm();

        /// <summary>
        /// Generates the search URL.
        /// </summary>
        /// <param name="searchKey">The search key.</param>
        /// <returns></returns> 
        string GenerateSearchUrl(string searchKey);

        /// <summary>
        /// Generates the tenant customization URL.
        /// </summary>
        string GenerateTenantCustomizationUrl(bool refreshCache);

        /// <summary>
        /// Generates the user context cookie URL.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="deviceType">Type of the device.</param>
        /// <param name="idp">The identifier provider.</param>
        /// <returns></returns>
        string GenerateUserContextCookieUrl(String deviceId, String deviceType, string idp);
        /// <summary>
        /// Generates the user details URL.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        string GenerateUserDetailsUrl(string userId);

        /// <summary>
        /// Generates the vidm authentication URL.
        /// </summary>
        /// <param name="userDevice">The user device.</param>
        /// <param name="oAuthSettings">The o auth settings.</param>
        /// <param name="email">The email.</param>
        /// <returns></returns>
        string GenerateVidmAuthUrl(UserDevice userDevice, VidmOAuthSettings oAuthSettings, string email = "");
    }
}
