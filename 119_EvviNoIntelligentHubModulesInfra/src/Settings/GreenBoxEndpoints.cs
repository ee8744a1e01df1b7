/*
 * Builds full request addresses for a remote service by joining one base address, held in a shared
 * settings cache, to fixed paths and query strings. The base is stored and read through
 * GreenBoxUrl under GreenBoxUrlKey, so it must be put in the cache before any address property or
 * Generate method is used. It may be stored by this instance or by any other holder of the same
 * cache. Each read fetches the base again, so a new base takes effect on the next call with
 * nothing to rebuild. Most members check the base and then interpolate it; Generate methods first
 * check their own arguments, and some are built on other properties (LogoutUrl, UserDevicesUrl,
 * AuthTokensUrl, ApiAuthenticationUrl, EntitlementsUrlV3, RegisterUserUrl) and rely on those
 * properties' base check.
 */
using System;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;
using Newtonsoft.Json;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Settings
{
    public class GreenBoxEndpoints : IGreenBoxEndpoints
    {
        #region Private Members
        /// <summary>
        /// Cache key under which the base address is stored; internal visibility lets other types
        /// in the same assembly read or write the same entry.
        /// </summary>
        internal const string GreenBoxUrlKey = "GBUrl";
        /// <summary>
        /// Assigned only in the constructor; it is the sole source of the base address, so every
        /// address below reflects whatever the cache currently holds.
        /// </summary>
        private ISettingsCache Cache { get; set; }
        #endregion
        #region Public Members

        /// <summary>
        /// The cache is checked before it is stored, because every later member reads the base
        /// through it and none checks it again.
        /// </summary>
        public GreenBoxEndpoints(ISettingsCache cache)
        {
            Validator.ValidateObject(cache, "cache");
            Cache = cache;
        }

        /// <summary>
        /// Each fixed-address property works the same way: it reads the base from the cache twice,
        /// once for the check and once for interpolation, then appends a literal path. With a base
        /// B this gives B/SAAS/API/1.0/REST/oauth2/activate. The base is used exactly as stored, so
        /// a trailing slash on it produces a double slash.
        /// </summary>
        public string ActivateOauthTokenUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/API/1.0/REST/oauth2/activate";
            }
        }

        /// <summary>
        /// Differs from AdaptersUrl only by the missing user segment:
        /// B/catalog-portal/services/api/adapters, against
        /// B/catalog-portal/services/api/user/adapters.
        /// </summary>
        public string AdaptersAndIdpInfoUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/adapters"; 
            }
        }

        public string AdaptersUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/user/adapters";
            }
        }

        /// <summary>
        /// Extends the AdminConsoleUrl path with /terms, but it repeats the literal prefix and does
        /// not read AdminConsoleUrl, so editing one path does not move the other.
        /// </summary>
        public string AdminConsoleTermsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/admin/terms";
            }
        }

        public string AdminConsoleUrl
        {
            get 
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/admin";
            }

        }

        /// <summary>
        /// Lives under the SAAS/jersey/manager root, like DomainOgMappingUrl, RevokeAccessUrl and
        /// VidmExternalIdUrl, not under catalog-portal.
        /// </summary>
        public string LanvarenExternalAccessTokenExchangeUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/jersey/manager/api/externalaccesstoken/login/lanvaren";
            }

        }

        /// <summary>
        /// Also serves as the prefix for GenerateUserContextCookieUrl.
        /// GenerateApiAuthenticationVerifyUrl repeats the same literal path with a token appended,
        /// so a change here needs the same change there.
        /// </summary>
        public string ApiAuthenticationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/auth/bramelorTokens"; 
            }
        }

        /// <summary>
        /// This is the common prefix of most catalog-portal API addresses in this class, yet none
        /// of them is built from it. Each one repeats the literal path, so changing this value
        /// affects only callers of ApiUrl.
        /// </summary>
        public string ApiUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api";
            }
        }

        /// <summary>
        /// GenerateRenewAccessTokenUrlForNoVidm builds on this property, so its base check also
        /// covers that method.
        /// </summary>
        public string AuthTokensUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/authTokens"; 
            }
        }

        public string AuthUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/authUri"; 
            }
        }

        public string BootstrapUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/bootstrap"; 
            }
        }

        public string CategoriesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/categories"; 
            }
        }

        public string ChangePasswordUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/user/password";
            }
        }

        public string ClientIpResolutionInfoUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/clientipresolutioninfo"; 
            }
        }

        /// <summary>
        /// The literal path is devices/register, not the support/devices/registration path that
        /// RegisterDeviceUrl returns.
        /// </summary>
        public string ContainedMangedDeviceRegistrationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/devices/register"; 
            }
        }
        /// <summary>
        /// Points at the v3 favorites path; ReorderBookmarksUrl points at the unversioned favorites
        /// path. The two are separate addresses.
        /// </summary>
        public string FavoritesReorderUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/v3/favorites";
            }
        }

        public string DomainOgMappingUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/jersey/manager/api/domainogmapping";
            }
        }

        /// <summary>
        /// Unversioned entitlements. EntitlementsUrlV2 and EntitlementsUrlV3 insert v2 or v3 after
        /// api/, and only V3 feeds GenerateSearchUrl.
        /// </summary>
        public string EntitlementsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/entitlements"; 
            }
        }

        public string EntitlementsUrlV2
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/v2/entitlements";
            }
        }

        public string EntitlementsUrlV3
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/v3/entitlements";
            }
        }

        public string EnvironmentSettingsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/environmentSettings"; 
            }
        }

        public string EventsUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/events";
            }
        }

        public string FeatureCustomizationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/featureCustomizations"; 
            }
        }

        /// <summary>
        /// The single accessor for the shared base. Neither accessor checks the value, so a null or
        /// blank base is stored as given. It is only caught when some other member later validates
        /// it. What an absent key yields depends on the cache's Get.
        /// </summary>
        public string GreenBoxUrl
        {
            get => Cache.Get<string>(GreenBoxUrlKey);
            set => Cache.Set(GreenBoxUrlKey, value);
        }

        public string HubBrandingUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/resources/hub-branding";
            }
        }

        public string HubLandingUrlV4
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/v4/hubLanding";
            }
        }

        public string ResourcesLinksUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/support/resourcesLinks";
            }
        }

        public string MyDevicesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/support/myDevices";
            }
        }

        public string ContactInfoUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/support/v2/contactInfo";
            }
        }

        /// <summary>
        /// The device-scoped builders follow one pattern: check the identifier, then the base, then
        /// insert the identifier verbatim as a path segment. A udid D gives
        /// B/catalog-portal/services/api/support/devices/D/deviceDetails. The identifier is not
        /// escaped, so it must already be valid inside a path.
        /// </summary>
        public string GenerateDeviceDetailsUrl(string deviceUdid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/support/devices/{deviceUdid}/deviceDetails";
        }

        public string MyMfaDevicesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/support/myMfaDevices";
            }
        }

        /// <summary>
        /// Here the udid is the final segment rather than sitting between devices/ and an action:
        /// B/.../support/changePreferredMfaDevice/D.
        /// </summary>
        public string GenerateChangePreferredMfaDeviceUrl(string deviceUdid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/support/changePreferredMfaDevice/{deviceUdid}";
        }

        /// <summary>
        /// Same shape as GenerateDeviceDetailsUrl with syncDevice as the last segment.
        /// </summary>
        public string GenerateSyncDeviceUrl(string deviceUdid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/support/devices/{deviceUdid}/syncDevice";
        }

        public string AllowedOwnershipTypesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/support/allowedOwnershipTypes";
            }
        }

        /// <summary>
        /// A fixed address with no device segment: registration happens before a udid-scoped path
        /// applies.
        /// </summary>
        public string RegisterDeviceUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/support/devices/registration";
            }
        }

        public string GenerateEnabledActionsUrl(string deviceUdid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/support/devices/{deviceUdid}/actions";
        }

        public string GenerateGetProfilesUrl(string deviceUdid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/support/devices/{deviceUdid}/getProfiles";
        }

        /// <summary>
        /// Both identifiers become path segments in order: device D and profile P give
        /// B/.../support/devices/D/profiles/P.
        /// </summary>
        public string GenerateProfileActionUrl(string deviceUdid, string profileId)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/support/devices/{deviceUdid}/profiles/{profileId}";
        }

        public string GenerateSecurityDetailsUrl(string deviceUdid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/support/devices/{deviceUdid}/securityDetails";
        }

        /// <summary>
        /// The app identifier follows activate/. GenerateAutomatedAppInstallUrl uses the same
        /// activate path with a query string instead of a segment.
        /// </summary>
        public string GenerateActivateAppUrl(string appUdid)
        {
            Validator.ValidateString(appUdid, "appUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/activate/{appUdid}"; 
        }

        /// <summary>
        /// HubUiUrl and UiUrl sit directly under catalog-portal rather than under services/api.
        /// They are user-interface roots, not API calls.
        /// </summary>
        public string HubUiUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/hub-ui"; 
            }
        }

        public string LauncherCategoriesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/launcherCategories"; 
            }
        }

        public string LauncherUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/launcher"; 
            }
        }

        /// <summary>
        /// GenerateLogoutUrl builds on this property by adding an idp query parameter.
        /// </summary>
        public string LogoutUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/auth/logout";
            }
        }

        /// <summary>
        /// Rooted at ws1notifications instead of catalog-portal.
        /// GenerateDeviceNotificationBeaconsUrl shares this root but uses a devices path.
        /// </summary>
        public string NotificationServiceUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/ws1notifications/api/v1/client_devices"; 
            }
        }

        /// <summary>
        /// Sits under the SAAS root, separate from the catalog-portal authTokens and bramelorTokens
        /// addresses.
        /// </summary>
        public string OAuthTokenUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/auth/oauthtoken"; 
            }
        }

        public string OtaUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/ota";
            }
        }

        public string PersonalBookmarkUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/personalBookmarks";
            }
        }

        public string PasswordPolicyUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/user/passwordpolicies"; 
            }
        }

        /// <summary>
        /// A separate pwvault/resources/api root; callers append their own resource paths to it.
        /// </summary>
        public string PasswordVaultRootUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/pwvault/resources/api";
            }
        }

        public string RedirectUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/redirect";
            }
        }

        public string RefreshCacheUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/refresh"; 
            }
        }

        /// <summary>
        /// Also the prefix for GenerateVidmAuthUrl, which checks that this value is present before
        /// appending its query.
        /// </summary>
        public string RegisterUserUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/API/1.0/GET/user/devices/register";
            }
        }

        public string ReorderBookmarksUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/favorites";
            }
        }

        public string RevokeAccessUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/jersey/manager/api/user/devices";
            }
        }

        public string TermsOfUseUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/termsofuse";
            }
        }

        public string TogglesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/toggles";
            }
        }

        public string UiUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/ui"; 
            }
        }
        /// <summary>
        /// This address already carries a query string with three filters, so a caller adding
        /// parameters must join them with an ampersand, not a question mark.
        /// </summary>
        public string UnactionedPriorityNotificationUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/actioncards/notifications?readState=UNREAD&actionedState=UNACTIONED&priority=URGENT";
            }
        }


        /// <summary>
        /// The V3 unactioned and actioned addresses differ only in the actionedState value. Unlike
        /// the unversioned form, neither filters by read state or priority.
        /// </summary>
        public string UnactionedPriorityNotificationUrlV3
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/v3/actioncards/notifications?actionedState=UNACTIONED";
            }
        }

        public string ActionedNotificationsUrlV3
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/v3/actioncards/notifications?actionedState=ACTIONED";
            }
        }

        public string UserDevicesUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/user/devices";
            }
        }

        public string UserUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/users/current"; 
            }
        }
        
        /// <summary>
        /// Carries a fixed query that limits the returned attributes to externalId.
        /// </summary>
        public string VidmExternalIdUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/SAAS/jersey/manager/api/scim/Me?attributes=externalId"; 
            }
        }

        public string ViewBrokerSsoUrl
        {
            get
            {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/view-broker-sso";
            }
        }

        /// <summary>
        /// The token is checked and then placed as the last path segment under the same path as
        /// ApiAuthenticationUrl, unescaped: token T gives
        /// B/catalog-portal/services/auth/bramelorTokens/T.
        /// </summary>
        public string GenerateApiAuthenticationVerifyUrl(string bramelorToken)
        {
            Validator.ValidateString(bramelorToken, "bramelorToken");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/auth/bramelorTokens/{bramelorToken}"; 
        }

        /// <summary>
        /// C# formats a bool as True or False, so false gives
        /// activate?postDirectEnrollmentAction=False, with a capital letter.
        /// </summary>
        public string GenerateAutomatedAppInstallUrl(bool postDirectEnrollmentActionBoolean)
        {
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/activate?postDirectEnrollmentAction={postDirectEnrollmentActionBoolean}";
        }

        /// <summary>
        /// The group identifier goes into the groupId query parameter; only the base is checked
        /// here.
        /// </summary>
        public string GenerateChildGroupsUrl(string parentGroupId)
        {
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/user/devices/childGroups?groupId={parentGroupId}";
        }

        public string GenerateDeviceNotificationBeaconsUrl(string deviceId)
        {
            Validator.ValidateString(deviceId, "deviceId");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/ws1notifications/api/v1/devices/{deviceId}/beacon"; 
        }

        /// <summary>
        /// Same path as GenerateDeviceUnregistrationUrl with registDetails=true added. The query
        /// string is the only difference between the two addresses.
        /// </summary>
        public string GenerateDeviceRegistrationDetailsUrl(string deviceId)
        {
            Validator.ValidateString(deviceId, "deviceId");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/user/devices/{deviceId}?registDetails=true"; 
        }

        public string GenerateDeviceUnregistrationUrl(string deviceId)
        {
            Validator.ValidateString(deviceId, "deviceId");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/user/devices/{deviceId}"; 
        }

        /// <summary>
        /// The base check happens inside LogoutUrl; this method checks only the idp. Identity
        /// provider X gives B/catalog-portal/services/auth/logout?idp=X.
        /// </summary>
        public string GenerateLogoutUrl(string idp)
        {
            Validator.ValidateString(idp, "idp");
            return $"{LogoutUrl}?idp={idp}";
        }

        /// <summary>
        /// Built on UserDevicesUrl, which performs the base check: device D and type T give
        /// B/catalog-portal/services/api/user/devices/D/deviceTypes/T.
        /// </summary>
        public string GenerateManagementAndRegistrationDetailsUrl(string deviceId, string deviceType)
        {
            Validator.ValidateString(deviceId, "deviceId");
            Validator.ValidateString(deviceType, "deviceType");
            return $"{UserDevicesUrl}/{deviceId}/deviceTypes/{deviceType}"; 
        }

        /// <summary>
        /// The action identifier is optional. When it is null or empty, the actionId parameter is
        /// dropped entirely rather than sent blank. Notification N, status true and action A give
        /// .../actioncards/notifications/N?read=True&amp;actionId=A; with no action the result is
        /// .../notifications/N?read=True.
        /// </summary>
        public string GenerateMarkNotificationUrl(string notificationId, bool status, string actionId)
        {
            Validator.ValidateString(notificationId, "notificationId");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            if (!string.IsNullOrEmpty(actionId))
            {
                return $"{GreenBoxUrl}/catalog-portal/services/api/actioncards/notifications/{notificationId}?read={status}&actionId={actionId}";
            }

            return $"{GreenBoxUrl}/catalog-portal/services/api/actioncards/notifications/{notificationId}?read={status}"; 
        }

        /// <summary>
        /// Same branching as GenerateMarkNotificationUrl, with v3 inserted after api/.
        /// </summary>
        public string GenerateMarkNotificationUrlV3(string notificationId, bool status, string actionId)
        {
            Validator.ValidateString(notificationId, "notificationId");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            if (!string.IsNullOrEmpty(actionId))
            {
                return $"{GreenBoxUrl}/catalog-portal/services/api/v3/actioncards/notifications/{notificationId}?read={status}&actionId={actionId}";
            }

            return $"{GreenBoxUrl}/catalog-portal/services/api/v3/actioncards/notifications/{notificationId}?read={status}";
        }

        /// <summary>
        /// No notification identifier, so the read flag applies to the notifications collection
        /// path itself, for example ...?read=False.
        /// </summary>
        public string GenerateMarkReadNotificationUrlV3(bool status)
        {
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/v3/actioncards/notifications?read={status}";
        }

        /// <summary>
        /// Performs no check of its own; reading AuthTokensUrl validates the base, and the result
        /// ends in authTokens?grant_type=refresh_token.
        /// </summary>
        public string GenerateRenewAccessTokenUrlForNoVidm()
        {
            return $"{AuthTokensUrl}?grant_type=refresh_token";
        }

        /// <summary>
        /// The entitlement search address, with the search key escaped into the query.
        /// </summary>
        public string GenerateSearchUrl(string searchKey)
        {
            Validator.ValidateString(searchKey, "searchKey");
            // EntitlementsUrlV3 checks the base again while building the prefix.
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            // EscapeDataString percent-encodes reserved characters, so the key a b&c becomes
            // q=a%20b%26c and cannot split the query.
            return $"{EntitlementsUrlV3}?q={Uri.EscapeDataString(searchKey)}";
        }

        public string GenerateAppDetailsUrl(string appId)
        {
            Validator.ValidateString(appId, "appId");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/apps/{appId}";
        }

        /// <summary>
        /// The flag appears as True or False in the refreshCache parameter.
        /// </summary>
        public string GenerateTenantCustomizationUrl(bool refreshCache)
        {
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/tenantCustomizations?refreshCache={refreshCache}";
        }

        /// <summary>
        /// The base check happens inside ApiAuthenticationUrl. The query order is fixed as idp,
        /// deviceUdid, deviceType and then a constant multihub=true, with each value inserted
        /// unescaped.
        /// </summary>
        public string GenerateUserContextCookieUrl(string deviceId, string deviceType, string idp)
        {
            Validator.ValidateString(deviceId, "deviceId");
            Validator.ValidateString(deviceType, "deviceType");
            Validator.ValidateString(idp, "idp");

            return $"{ApiAuthenticationUrl}?idp={idp}&deviceUdid={deviceId}&deviceType={deviceType}&multihub=true";
        }

        /// <summary>
        /// The user identifier becomes the last segment under users/, next to the fixed
        /// users/current address in UserUrl.
        /// </summary>
        public string GenerateUserDetailsUrl(string userId)
        {
            Validator.ValidateString(userId, "userId");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/users/{userId}";
        }
        /// <summary>
        /// Builds the device registration address from RegisterUserUrl. Reading RegisterUserUrl
        /// also checks the base, then the result is tested by ValidateEndpointIsNotMissing. Both
        /// argument objects are checked before their fields are read, and every field used in the
        /// query is checked next.
        /// </summary>
        public string GenerateVidmAuthUrl(UserDevice userDevice, VidmOAuthSettings oAuthSettings, string email = "")
        {
            Validator.ValidateEndpointIsNotMissing(RegisterUserUrl, "RegisterUserUrl");
            Validator.ValidateObject(oAuthSettings, "oAuthSettings");
            Validator.ValidateObject(userDevice, "userDevice");
            Validator.ValidateString(userDevice.DeviceId, "DeviceId");
            Validator.ValidateString(userDevice.OSName, "OSName");
            Validator.ValidateString(userDevice.OSFamily, "OSFamily");
            Validator.ValidateString(userDevice.OSVersion, "OSVersion");
            Validator.ValidateString(userDevice.MachineName, "MachineName");
            Validator.ValidateString(oAuthSettings.ApplicationProductId, "ApplicationProductId");
            Validator.ValidateString(oAuthSettings.RedirectUri, "RedirectUri");
            Validator.ValidateString(oAuthSettings.ResponseType, "ResponseType");
            Validator.ValidateString(oAuthSettings.Type, "Type");
            Validator.ValidateString(oAuthSettings.State, "State");
            // Newtonsoft serializes the whole device object, with all of its public members, not
            // only the fields checked above.
            string userDeviceJson = JsonConvert.SerializeObject(userDevice);
            // Only the device JSON goes through EscapeDataString, since its braces and quotes
            // would otherwise break the query. The OAuth settings and machine name are inserted as
            // they are.
            return $"{RegisterUserUrl}?user_device={Uri.EscapeDataString(userDeviceJson)}&app_product_id={oAuthSettings.ApplicationProductId}&response_type={oAuthSettings.ResponseType}&redirect_uri={oAuthSettings.RedirectUri}&type={oAuthSettings.Type}&state={oAuthSettings.State}&device_name={userDevice?.MachineName}";
        }
        #endregion

        #region EULA endpoints
        /// <summary>
        /// Delegates to the shared helper, so it returns the same address as
        /// GenerateEnrollmentEulaUrl.
        /// </summary>
        public string GenerateGetEulaContentUrl(string deviceUdid, string eulaUuid)
        {
            return GenerateEulaUrlInternal(deviceUdid, eulaUuid);
        }

        /// <summary>
        /// A fixed address that takes no device or EULA identifier.
        /// </summary>
        public string PendingEnrollmentEulaUrl
        {
            get {
                Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
                return $"{GreenBoxUrl}/catalog-portal/services/api/pending-enrollment-eula";
            }
        }

        /// <summary>
        /// Same path as the helper's EULA address plus a revision query: device D, EULA E and
        /// revision 3 give B/.../devices/D/eulas/E?revisionNumber=3.
        /// </summary>
        public string GenerateEnrollmentEulaWithRevisionUrl(string deviceUdid, string eulaUuid, int revisionNumber)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(eulaUuid, "eulaUuid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/devices/{deviceUdid}/eulas/{eulaUuid}?revisionNumber={revisionNumber}";
        }

        /// <summary>
        /// Lists the enrollment EULAs for one device under its devices/D path.
        /// </summary>
        public string GenerateEnrollmentEulasListUrl(string deviceUdid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/devices/{deviceUdid}/enrollment-eulas";
        }

        /// <summary>
        /// Checks both identifiers before calling the helper, which checks them again along with
        /// the base; the resulting address matches GenerateGetEulaContentUrl.
        /// </summary>
        public string GenerateEnrollmentEulaUrl(string deviceUdid, string eulaUuid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(eulaUuid, "eulaUuid");
            return GenerateEulaUrlInternal(deviceUdid, eulaUuid);
        }

        /// <summary>
        /// Shared builder for the two public EULA-content methods. Device D and EULA E give
        /// B/catalog-portal/services/api/devices/D/eulas/E.
        /// </summary>
        private string GenerateEulaUrlInternal(string deviceUdid, string eulaUuid)
        {
            Validator.ValidateString(deviceUdid, "deviceUdid");
            Validator.ValidateString(eulaUuid, "eulaUuid");
            Validator.ValidateString(GreenBoxUrl, "GreenBoxUrl");
            return $"{GreenBoxUrl}/catalog-portal/services/api/devices/{deviceUdid}/eulas/{eulaUuid}";
        }


        #endregion
    }
}
