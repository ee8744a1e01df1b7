/*
 * Merges the console, application, GreenBox and device settings into one interface. It adds the
 * state that modules share: enrollment and management status, login and network flags, tenant
 * customization, user and device data, sort orders and refresh timestamps. Most members are
 * read-write. IsConnectedToInternet, CompanyName and PostEnrollmentOnboardingFlow have getters
 * only, so callers of this interface cannot assign them. IDeviceSettings is also inherited through
 * IGreenBoxSettings, so listing it again adds no members.
 */
using System;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.Hub.HubApi;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;


namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Settings
{
    /// <summary>
    /// The set of properties necessary for booting up greenbox and establishing the authentication state
    /// </summary>
    public interface IAppSettings :
        EvviNo.Hub.Sdk.Console.Settings.IConsoleSettings,
        IApplicationSettings,
        IGreenBoxSettings,
        EvviNo.Hub.Sdk.Settings.IDeviceSettings
    {

        /// <summary>
        /// Timestamp of the last endpoint refresh, stored with its offset so comparisons across
        /// time zones stay exact.
        /// </summary>
        DateTimeOffset ApiEndpointsLastRefreshed { get; set; }
        bool StandardMediaTypeSupported { get; set; }

        /// <summary>
        /// Nullable, so an unset id is null rather than some Guid value.
        /// </summary>
        Guid? AppCenterId { get; set; }

        bool AppInForeground { get; set; }

        string ApplicationFilePath { get; set; }

        Version AppVersion { get; set; }

        string AuthGroup { get; set; }

        string AvatarImagePath { get; set; }

        int BeaconInternval { get; set; }

        DeviceEnrollmentStatusType DeviceEnrollmentStatus { get; set; }

        DeviceManagementType DeviceManagementStatus { get; set; }

        DeviceState DeviceState { get; set; }

        string Email { get; set; }

        string EntitlementImageDir { get; set; }

        /// <summary>
        /// Entitlement and tenant customization refreshes each keep their own DateTimeOffset,
        /// separate from ApiEndpointsLastRefreshed.
        /// </summary>
        DateTimeOffset EntitlementsLastUpdated { get; set; }

        AdapterDetails GreenBoxAdapter { get; set; }

        bool InOobeFlow { get; set; }

        /// <summary>
        /// Getter only, so the value can be read through this interface but never assigned.
        /// </summary>
        bool IsConnectedToInternet { get; }

        bool IsReLaunch { get; set; }

        string LoggingLevel { get; set; }

        NetworkAccessStatus NetworkAccessStatus { get; set; }

        bool NewVersion { get; set; }

        string NotificationImageDir { get; set; }

        string NotificationAttachmentsDir { get; set; }

        string TenantCode { get; set; }

        DateTimeOffset TenantCustomizationLastRefreshed { get; set; }

        /// <summary>
        /// Holds the cached customization payload; TenantCustomizationLastRefreshed and
        /// IsTenantCustomizationAvailable sit beside it as separate members.
        /// </summary>
        FeatureCustomizationResponse TenantCustomizationResponse { get; set; }

        UserInfo UserInfo { get; set; }

        bool UserLoggedIn { get; set; }

        long WnsChannelExpire { get; set; }

        string WnsChannelUrl { get; set; }

        bool IsDeviceEnrolled { get; set; }

        #region Advance Settings
        AdvanceSettings AdvanceSettings { get; set; }
        #endregion
        /// <summary>
        /// The explicit public modifiers here and below are the interface default and change
        /// nothing.
        /// </summary>
        public UserData UserData { get; set; }

        public DeviceDetailData DeviceDetailData { get; set; }

        /// <summary>
        /// The nested Types segment follows the Google.Protobuf C# convention for messages declared
        /// inside another message.
        /// </summary>
        public AccountDetailData.Types.SupportData SupportData { get; set; }

        public string EmployerPrivacyPolicyUrl { get; set; }
        public string LBUSUserName { get; set; }
        public string LBUSUserDomain { get; set; }

        public bool IsTenantCustomizationAvailable { get; set; }

        /// <summary>
        /// FallbackGbEnabled and IsGreenboxEnabled are independent flags; neither is derived from
        /// the other here.
        /// </summary>
        public bool FallbackGbEnabled { get; set; }

        bool IsGreenboxEnabled { get; set; }

        bool IsStagingUser { get; set; }

        /// <summary>
        /// Read-only, like PostEnrollmentOnboardingFlow below.
        /// </summary>
        string CompanyName { get; }

        bool CustomOnboarding { get; set; }

        bool UseHubServicesFeaturesInHub { get; set; }

        bool PeoAlreadyViewed { get; set; }

        string UserSid { get; set; }

        bool PostEnrollmentOnboardingFlow { get; }

        /// <summary>
        /// A flag paired with SuspendUiReason, a free-text reason string.
        /// </summary>
        public bool SuspendUiClose { get; set; }

        public string SuspendUiReason { get; set; }
        public LaunchSource LaunchSource { get; set; }

        public ConditionalAccess ConditionalAccessStatus { get; set; }

        /// <summary>
        /// FavoritesSortItem to store Type of sorting the user has selected
        /// </summary>
        SortOrder FavoritesSortItem { get; set; }

        /// <summary>
        /// WebLinksSortItem to store Type of sorting the user has selected
        /// </summary>
        SortOrder WebLinksSortItem { get; set; }

        AppDisplayOrder AppDisplayOrder { get; set; }

        bool BookmarkOrderSet { get; set; }
        string SfdVersion { get; set; }
        bool IsAppVolumesEnabled { get; set; }
        string NotificationEngagementAnalyticsUrl { get; set; }
    }
}
