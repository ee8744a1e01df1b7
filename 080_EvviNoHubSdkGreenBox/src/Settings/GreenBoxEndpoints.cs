/*
 * Builds the absolute URLs a client needs for the GreenBox service by appending fixed paths, and
 * sometimes query strings, to one base URL. The base URL is not held in this object: it lives in
 * an injected ISettingsCache under a single key, and every getter and Generate method reads it
 * back from there on each call. Setting GreenBoxUrl therefore changes every derived URL at once,
 * and the base must be stored before any other member is used. Each member passes the base, and
 * any caller-supplied pieces, through Validator before concatenating them.
 */
using System;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Models;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Settings
{
    public class GreenBoxEndpoints : IGreenBoxEndpoints
    {
        // cache key
        internal const string GreenBoxUrlKey = "GBUrl";

        /// <summary>
        /// The cache is the only state this class depends on. It is checked with
        /// Validator.ValidateObject before being stored, so every later member can read from it
        /// without a separate null test.
        /// </summary>
        public GreenBoxEndpoints(ISettingsCache cache)
        {
            Validator.ValidateObject(cache, nameof(cache));
            Cache = cache;
        }

        /// <summary>
        /// Every fixed-path getter has the same two steps: validate the cached base, then append a
        /// literal path. Nothing inserts or trims a separator, so the base is expected without a
        /// trailing slash. A base "B" gives "B/SAAS/API/1.0/REST/oauth2/activate", while "B/" would
        /// give a doubled slash.
        /// </summary>
        public string ActivateOauthTokenUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/API/1.0/REST/oauth2/activate";
            }
        }

        public string AdaptersAndIdpInfoUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/adapters";
            }
        }

        public string AdaptersUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/user/adapters";
            }
        }

        public string AdminConsoleTermsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/admin/terms";
            }
        }

        public string AdminConsoleUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/admin";
            }
        }

        public string LanvarenExternalAccessTokenExchangeUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/jersey/manager/api/externalaccesstoken/login/lanvaren";
            }
        }

        public string ApiAuthenticationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/auth/bramelorTokens";
            }
        }

        /// <summary>
        /// ApiUrl is the common "/catalog-portal/services/api" prefix that most getters here repeat
        /// as a literal rather than build from this property. Changing this path does not move the
        /// others.
        /// </summary>
        public string ApiUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api";
            }
        }

        public string AuthTokensUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/authTokens";
            }
        }

        public string AuthUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/authUri";
            }
        }

        public string BootstrapUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/bootstrap";
            }
        }

        public string CategoriesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/categories";
            }
        }

        public string ChangePasswordUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/user/password";
            }
        }

        public string ClientIpResolutionInfoUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/clientipresolutioninfo";
            }
        }

        /// <summary>
        /// The member name is used exactly as declared, because callers bind to it through
        /// IGreenBoxEndpoints. Renaming it means changing the interface as well.
        /// </summary>
        public string ContainedMangedDeviceRegistrationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/devices/register";
            }
        }

        /// <summary>
        /// This path and the other "/SAAS/jersey/manager/api" paths sit under a different root from
        /// the "/catalog-portal" endpoints, although they share the same base URL.
        /// </summary>
        public string DomainOgMappingUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/jersey/manager/api/domainogmapping";
            }
        }

        public string EntitlementsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/entitlements";
            }
        }

        public string EntitlementsUrlV2
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/v2/entitlements";
            }
        }

        public string EnvironmentSettingsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/environmentSettings";
            }
        }

        public string EventsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/events";
            }
        }

        public string FeatureCustomizationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/featureCustomizations";
            }
        }

        /// <summary>
        /// GreenBoxUrl is the single source for every URL in this class. The getter reads the cache
        /// with Get&lt;string&gt; on each access, so a value written by another holder of the same
        /// cache is picked up without reconstructing this object. The setter writes straight
        /// through to the cache without validation; an empty or null value is only rejected later
        /// by the getters that validate it.
        /// </summary>
        public string GreenBoxUrl
        {
            get
            {
                return Cache.Get<string>(GreenBoxUrlKey);
            }
            set
            {
                Cache.Set(GreenBoxUrlKey, value);
            }
        }

        public string HubBrandingUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/resources/hub-branding";
            }
        }

        public string HubLandingUrlV3
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/v3/hubLanding";
            }
        }

        public string HubUiUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/hub-ui";
            }
        }

        public string LauncherCategoriesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/launcherCategories";
            }
        }

        public string LauncherUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/launcher";
            }
        }

        public string LogoutUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/auth/logout";
            }
        }

        /// <summary>
        /// Unlike most endpoints, this one lives under "/ws1notifications" instead of
        /// "/catalog-portal". GenerateDeviceNotificationBeaconsUrl uses that same root for
        /// per-device paths.
        /// </summary>
        public string NotificationServiceUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/ws1notifications/api/v1/client_devices";
            }
        }

        public string OAuthTokenUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/auth/oauthtoken";
            }
        }

        public string OtaUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/ota";
            }
        }

        public string PasswordPolicyUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/user/passwordpolicies";
            }
        }

        /// <summary>
        /// This root ends at "/api" with no resource segment, so callers add the rest of the path
        /// themselves.
        /// </summary>
        public string PasswordVaultRootUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/pwvault/resources/api";
            }
        }

        public string RedirectUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/redirect";
            }
        }

        public string RefreshCacheUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/refresh";
            }
        }

        /// <summary>
        /// The path contains "GET" as a literal segment. GenerateVidmAuthUrl uses this URL as the
        /// base for its long query string and checks it first with ValidateEndpointIsNotMissing.
        /// </summary>
        public string RegisterUserUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/API/1.0/GET/user/devices/register";
            }
        }

        public string ReorderBookmarksUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/favorites";
            }
        }

        public string RevokeAccessUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/jersey/manager/api/user/devices";
            }
        }

        public string TermsOfUseUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/termsofuse";
            }
        }

        public string TogglesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/toggles";
            }
        }

        public string UiUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/ui";
            }
        }

        /// <summary>
        /// The query string is fixed, so this URL always asks for unread, unactioned, urgent
        /// notifications. The V3 variant below differs in both the "v3" segment and the lack of a
        /// priority filter.
        /// </summary>
        public string UnactionedPriorityNotificationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/actioncards/notifications?readState=UNREAD&actionedState=UNACTIONED&priority=URGENT";
            }
        }

        public string UnactionedPriorityNotificationUrlV3
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/v3/actioncards/notifications?readState=UNREAD&actionedState=UNACTIONED";
            }
        }

        public string UserDevicesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/user/devices";
            }
        }

        public string UserUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/users/current";
            }
        }

        /// <summary>
        /// The query string is part of the constant, so a caller that appends its own parameters
        /// must start with "&amp;", not "?".
        /// </summary>
        public string VidmExternalIdUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/SAAS/jersey/manager/api/scim/Me?attributes=externalId";
            }
        }

        public string ViewBrokerSsoUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
                return GreenBoxUrl + "/catalog-portal/services/api/view-broker-sso";
            }
        }

        /// <summary>
        /// The cache is assigned only in the constructor. The private setter keeps outside code
        /// from swapping it, so every member reads the same store.
        /// </summary>
        private ISettingsCache Cache { get; set; }

        /// <summary>
        /// The token is validated before the base. It is then appended as a final path segment
        /// under the same "bramelorTokens" path that ApiAuthenticationUrl returns, with no escaping
        /// applied.
        /// </summary>
        public string GenerateApiAuthenticationVerifyUrl(string bramelorToken)
        {
            Validator.ValidateString(bramelorToken, nameof(bramelorToken));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return GreenBoxUrl + "/catalog-portal/services/auth/bramelorTokens/" + bramelorToken;
        }

        /// <summary>
        /// The bool is formatted by string interpolation, which uses bool.ToString. A value of true
        /// yields "...activate?postDirectEnrollmentAction=True" with a capital T, and false yields
        /// "=False".
        /// </summary>
        public string GenerateAutomatedAppInstallUrl(bool postDirectEnrollmentActionBoolean)
        {
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return $@"{GreenBoxUrl}/catalog-portal/services/api/activate?postDirectEnrollmentAction={postDirectEnrollmentActionBoolean}";
        }

        /// <summary>
        /// Only the base is validated here. The group id is appended unchanged after "groupId=", so
        /// a null id produces a query that ends in "groupId=".
        /// </summary>
        public string GenerateChildGroupsUrl(string parentGroupId)
        {
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return GreenBoxUrl + "/catalog-portal/services/api/user/devices/childGroups?groupId=" + parentGroupId;
        }

        /// <summary>
        /// The device id becomes a middle path segment between "devices/" and "/beacon". For
        /// example, id "d1" gives "B/ws1notifications/api/v1/devices/d1/beacon".
        /// </summary>
        public string GenerateDeviceNotificationBeaconsUrl(string deviceId)
        {
            Validator.ValidateString(deviceId, nameof(deviceId));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return GreenBoxUrl + "/ws1notifications/api/v1/devices/" + deviceId + "/beacon";
        }

        /// <summary>
        /// This produces the same device path as GenerateDeviceUnregistrationUrl plus the fixed
        /// "?registDetails=true" flag, so the two URLs differ only in that query string.
        /// </summary>
        public string GenerateDeviceRegistrationDetailsUrl(string deviceId)
        {
            Validator.ValidateString(deviceId, nameof(deviceId));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return GreenBoxUrl + "/catalog-portal/services/api/user/devices/" + deviceId + "?registDetails=true";
        }

        public string GenerateDeviceUnregistrationUrl(string deviceId)
        {
            Validator.ValidateString(deviceId, nameof(deviceId));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return GreenBoxUrl + "/catalog-portal/services/api/user/devices/" + deviceId;
        }

        /// <summary>
        /// There is no direct check of the base here, because the LogoutUrl getter validates it
        /// before returning. The idp value is appended unescaped, so "x" gives
        /// "B/catalog-portal/services/auth/logout?idp=x".
        /// </summary>
        public string GenerateLogoutUrl(string idp)
        {
            Validator.ValidateString(idp, nameof(idp));

            return LogoutUrl + "?idp=" + idp;
        }

        /// <summary>
        /// This URL is built on top of UserDevicesUrl, whose getter validates the base. For
        /// example, id "d1" and type "t" give
        /// "B/catalog-portal/services/api/user/devices/d1/deviceTypes/t".
        /// </summary>
        public string GenerateManagementAndRegistrationDetailsUrl(string deviceId, string deviceType)
        {
            Validator.ValidateString(deviceId, nameof(deviceId));
            Validator.ValidateString(deviceType, nameof(deviceType));

            return $@"{UserDevicesUrl}/{deviceId}/deviceTypes/{deviceType}";
        }

        /// <summary>
        /// The actionId parameter selects between two forms. Null or empty leaves out the actionId
        /// parameter entirely, so there is never an empty "actionId=". For example, ("n1", false,
        /// null) gives ".../notifications/n1?read=False", and ("n1", true, "a") gives
        /// ".../notifications/n1?read=True&amp;actionId=a".
        /// </summary>
        public string GenerateMarkNotificationUrl(string notificationId, bool status, string actionId)
        {
            Validator.ValidateString(notificationId, nameof(notificationId));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            if (!string.IsNullOrEmpty(actionId))
            {
                return $@"{GreenBoxUrl}/catalog-portal/services/api/actioncards/notifications/{notificationId}?read={status}&actionId={actionId}";
            }

            return $"{GreenBoxUrl}/catalog-portal/services/api/actioncards/notifications/{notificationId}?read={status}";
        }

        /// <summary>
        /// This follows the same branching as GenerateMarkNotificationUrl, with a "v3" segment
        /// inserted after "api". Keep the two in step when changing either one.
        /// </summary>
        public string GenerateMarkNotificationUrlV3(string notificationId, bool status, string actionId)
        {
            Validator.ValidateString(notificationId, nameof(notificationId));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            if (!string.IsNullOrEmpty(actionId))
            {
                return $@"{GreenBoxUrl}/catalog-portal/services/api/v3/actioncards/notifications/{notificationId}?read={status}&actionId={actionId}";
            }

            return $"{GreenBoxUrl}/catalog-portal/services/api/v3/actioncards/notifications/{notificationId}?read={status}";
        }

        /// <summary>
        /// This method takes no input and checks nothing itself; the AuthTokensUrl getter performs
        /// the base validation. The result is always that URL followed by
        /// "?grant_type=refresh_token".
        /// </summary>
        public string GenerateRenewAccessTokenUrlForNoVidm()
        {
            return AuthTokensUrl + "?grant_type=refresh_token";
        }

        /// <summary>
        /// This is the only Generate method that escapes its input. Uri.EscapeDataString
        /// percent-encodes the key so that spaces and reserved characters cannot break the query;
        /// "a b&amp;c" becomes "q=a%20b%26c".
        /// </summary>
        public string GenerateSearchUrl(string searchKey)
        {
            Validator.ValidateString(searchKey, nameof(searchKey));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));
            return GreenBoxUrl + "/catalog-portal/services/api/entitlements?q=" + Uri.EscapeDataString(searchKey);
        }

        /// <summary>
        /// As with the other bool parameters, the flag is rendered as "True" or "False" by
        /// interpolation.
        /// </summary>
        public string GenerateTenantCustomizationUrl(bool refreshCache)
        {
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return $@"{GreenBoxUrl}/catalog-portal/services/api/tenantCustomizations?refreshCache={refreshCache}";
        }

        /// <summary>
        /// Three parameters are validated, but the base is not checked directly here, because the
        /// ApiAuthenticationUrl getter does that. Note that deviceId is sent as "deviceUdid", and
        /// "multihub=true" is a fixed lowercase literal, unlike the capitalised bool values
        /// produced elsewhere.
        /// </summary>
        public string GenerateUserContextCookieUrl(string deviceId, string deviceType, string idp)
        {
            Validator.ValidateString(deviceId, nameof(deviceId));
            Validator.ValidateString(deviceType, nameof(deviceType));
            Validator.ValidateString(idp, nameof(idp));

            return $@"{ApiAuthenticationUrl}?idp={idp}&deviceUdid={deviceId}&deviceType={deviceType}&multihub=true";
        }

        /// <summary>
        /// The user id becomes the last path segment under "users/". This sits beside the fixed
        /// "users/current" path returned by UserUrl.
        /// </summary>
        public string GenerateUserDetailsUrl(string userId)
        {
            Validator.ValidateString(userId, nameof(userId));
            Validator.ValidateString(GreenBoxUrl, nameof(GreenBoxUrl));

            return GreenBoxUrl + "/catalog-portal/services/api/users/" + userId;
        }

        /// <summary>
        /// All checks run before any string is built. These cover the register endpoint, both
        /// objects and each device and OAuth field that later reaches the URL. The email parameter
        /// is accepted but not used in the result.
        /// </summary>
        public string GenerateVidmAuthUrl(UserDevice userDevice, VidmOAuthSettings oAuthSettings, string email = "")
        {
            Validator.ValidateEndpointIsNotMissing(RegisterUserUrl, nameof(RegisterUserUrl));
            Validator.ValidateObject(oAuthSettings, nameof(oAuthSettings));
            Validator.ValidateObject(userDevice, nameof(userDevice));
            Validator.ValidateString(userDevice.DeviceId, nameof(userDevice.DeviceId));
            Validator.ValidateString(userDevice.OSName, nameof(userDevice.OSName));
            Validator.ValidateString(userDevice.OSFamily, nameof(userDevice.OSFamily));
            Validator.ValidateString(userDevice.OSVersion, nameof(userDevice.OSVersion));
            Validator.ValidateString(userDevice.MachineName, nameof(userDevice.MachineName));
            Validator.ValidateString(oAuthSettings.ApplicationProductId, nameof(oAuthSettings.ApplicationProductId));
            Validator.ValidateString(oAuthSettings.RedirectUri, nameof(oAuthSettings.RedirectUri));
            Validator.ValidateString(oAuthSettings.ResponseType, nameof(oAuthSettings.ResponseType));
            Validator.ValidateString(oAuthSettings.Type, nameof(oAuthSettings.Type));
            Validator.ValidateString(oAuthSettings.State, nameof(oAuthSettings.State));

            // The whole UserDevice is serialized with Newtonsoft.Json, so every serialized
            // property of the model, not only the validated ones, ends up in the query. Escaping
            // the JSON with Uri.EscapeDataString keeps its braces, quotes and commas from breaking
            // the query string.
            var json = JsonConvert.SerializeObject(userDevice);
            var escapedDeviceInfo = Uri.EscapeDataString(json);

            // Only the user_device value is escaped. The OAuth fields and the machine name are
            // interpolated as they are, so a redirect URI containing "?" or "&" passes into the
            // query unencoded. The parameter order is fixed: user_device, app_product_id,
            // response_type, redirect_uri, type, state, device_name.
            return RegisterUserUrl + "?user_device=" + escapedDeviceInfo + $"&app_product_id={oAuthSettings.ApplicationProductId}&response_type={oAuthSettings.ResponseType}&redirect_uri={oAuthSettings.RedirectUri}&type={oAuthSettings.Type}&state={oAuthSettings.State}&device_name={userDevice?.MachineName}";
        }
    }
}
