using System;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Settings
{
    /// <summary>
    /// Typed application settings, each stored in the settings cache under its own property name,
    /// so renaming a property orphans its stored value.
    /// </summary>
    public class AppSettings : ApplicationSettings, IAppSettings
    {
        public AppSettings(ILogger<AppSettings> vmLogger, Hub.Sdk.Settings.ISettingsCache settingCache)
            : base(vmLogger, settingCache)
        {
        }

        /// <summary>
        /// Gets or sets the api endpoints last updated time
        /// </summary>
        public DateTimeOffset ApiEndpointsLastRefreshed
        {
            // An unset value reads as the default DateTimeOffset, MinValue at offset zero.
            get => SettingsCache.Get<DateTimeOffset>(nameof(ApiEndpointsLastRefreshed));
            set => SettingsCache.Set(nameof(ApiEndpointsLastRefreshed), value);
        }

        /// <summary>
        /// Gets or sets flag to determine whether standard media type is supported or not
        /// </summary>
        public bool StandardMediaTypeSupported
        {
            get { return this.SettingsCache.Get<bool>(nameof(StandardMediaTypeSupported)); }
            set { SettingsCache.Set(nameof(StandardMediaTypeSupported), value); }
        }

        /// <summary>
        /// Gets or sets app center id
        /// </summary>
        public Guid? AppCenterId
        {
            get { return this.SettingsCache.Get<Guid?>(nameof(AppCenterId)); }
            set { this.SettingsCache.Set(nameof(AppCenterId), value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether app is in foreground or not
        /// </summary>
        public bool AppInForeground { get; set; }

        /// <summary>
        /// Gets or sets application file path
        /// </summary>
        public string ApplicationFilePath { get; set; }

        /// <summary>
        /// Gets or Sets App Version
        /// </summary>
        public Version AppVersion
        {
            get { return SettingsCache.Get<Version>(nameof(AppVersion)); }
            set { SettingsCache.Set(nameof(AppVersion), value ?? new Version(1, 0, 0, 0)); }
        }

        /// <summary>
        /// Gets authentication provider adapter
        /// </summary>
        public string AuthenticationProviderAdapter
        {
            get
            {
                // Reads through the deserialized adapter, so each call parses the stored JSON
                // again.
                return this.GreenBoxAdapter?.IdentityProvider?.AuthenticationProviderAdapter ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets authentication group
        /// </summary>
        public string AuthGroup
        {
            get { return SettingsCache.Get<string>(nameof(AuthGroup)) ?? string.Empty; }
            set { SettingsCache.Set(nameof(AuthGroup), value ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets the avatar image path of user
        /// </summary>
        public string AvatarImagePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether device is enrolled or not
        /// </summary>
        public bool IsDeviceEnrolled
        {
            get { return SettingsCache.Get<bool>(nameof(IsDeviceEnrolled)); }
            set { SettingsCache.Set(nameof(IsDeviceEnrolled), value); }
        }

        /// <summary>
        /// Gets AW server version.
        /// </summary>
        public Version AwServerVersion
        {
            get
            {
                // A missing or unparsable product version yields null.
                Version.TryParse(this.GreenBoxAdapter?.Mdm?.ProductVersion ?? string.Empty, out Version awVersion);
                return awVersion;
            }
        }

        /// <summary>
        /// Gets or sets beacon interval
        /// </summary>
        public int BeaconInternval
        {
            // The key keeps its existing name; renaming it would lose the stored interval.
            get
            {
                var value = SettingsCache.Get<int>(nameof(BeaconInternval));
                // Zero stands for "never set", so an explicit 0 cannot be kept: it reads back as
                // 300 and 300 is written to the store.
                if (value == 0)
                {
                    SettingsCache.Set(nameof(BeaconInternval), 300);
                    value = 300;
                }

                return value;
            }

            set { SettingsCache.Set(nameof(BeaconInternval), value); }
        }

        /// <summary>
        /// Gets bundle id
        /// </summary>
        public override string BundleId => "com.evteto.workspace.one";

        /// <summary>
        /// Gets Device EnrollmentStatus
        /// </summary>
        public DeviceEnrollmentStatusType DeviceEnrollmentStatus
        {
            get
            {
                DeviceEnrollmentStatusType retVal;
                // Enum values are stored as their names; a missing or unknown name parses to the
                // enum default, i.e. its zero value.
                Enum.TryParse(SettingsCache.Get<string>(nameof(DeviceEnrollmentStatus)) ?? string.Empty, out retVal);
                return retVal;
            }

            set { SettingsCache.Set(nameof(DeviceEnrollmentStatus), value.ToString() ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets device management status.
        /// </summary>
        public DeviceManagementType DeviceManagementStatus
        {
            get
            {
                DeviceManagementType retVal;
                Enum.TryParse(SettingsCache.Get<string>(nameof(DeviceManagementStatus)) ?? string.Empty, out retVal);
                return retVal;
            }

            set { SettingsCache.Set(nameof(DeviceManagementStatus), value.ToString() ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets device state
        /// </summary>
        public DeviceState DeviceState
        {
            get
            {
                DeviceState retVal;
                Enum.TryParse(SettingsCache.Get<string>(nameof(DeviceState)) ?? string.Empty, out retVal);
                return retVal;
            }

            set { SettingsCache.Set(nameof(DeviceState), value.ToString() ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets user email
        /// </summary>
        public string Email
        {
            get { return SettingsCache.Get<string>(nameof(Email)) ?? string.Empty; }
            set { SettingsCache.Set(nameof(Email), value ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets the storage directory for downloaded entitlemetn images
        /// </summary>
        public string EntitlementImageDir
        {
            get
            {
                return SettingsCache.Get<string>(nameof(EntitlementImageDir)) ?? string.Empty;
            }

            set { SettingsCache.Set(nameof(EntitlementImageDir), value ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets the entitlements last updated time
        /// </summary>
        public DateTimeOffset EntitlementsLastUpdated
        {
            get
            {
                // Stored as text via ToString in the current culture, so a culture change between
                // write and read can make parsing fail and return the default.
                DateTimeOffset.TryParse(SettingsCache.Get<string>(nameof(EntitlementsLastUpdated)), out DateTimeOffset dto);
                return dto;
            }

            set { SettingsCache.Set(nameof(EntitlementsLastUpdated), value.ToString()); }
        }

        /// <summary>
        /// Gets or sets greenbox adapter
        /// </summary>
        public AdapterDetails GreenBoxAdapter
        {
            // The adapter is kept as a JSON string inside the cache, so it is serialized twice; a
            // missing entry gives a new empty adapter, never null.
            get => JsonConvert.DeserializeObject<AdapterDetails>(this.SettingsCache.Get<string>(nameof(GreenBoxAdapter)) ?? string.Empty) ?? new AdapterDetails();

            set => this.SettingsCache.Set(nameof(GreenBoxAdapter), JsonConvert.SerializeObject(value ?? new AdapterDetails()));
        }

        /// <summary>
        /// Gets or sets a value indicating whether device is in OOBE screen or not
        /// </summary>
        public bool InOobeFlow { get; set; }

        /// <summary>
        /// Gets a value indicating whether device is connected to Internet or not
        /// </summary>
        public bool IsConnectedToInternet => NetworkAccessStatus == NetworkAccessStatus.InternetAccess;

        /// <summary>
        /// Gets or sets a value indicating whether it is a relaunch or not
        /// </summary>
        public bool IsReLaunch
        {
            get
            {
                // Stored as the text "True" or "False"; anything else, or a missing entry, reads
                // as false.
                bool.TryParse(SettingsCache.Get<string>(nameof(IsReLaunch)), out bool relaunch);
                return relaunch;
            }

            set { SettingsCache.Set(nameof(IsReLaunch), value.ToString()); }
        }

        /// <summary>
        /// Gets or sets logging level
        /// </summary>
        public string LoggingLevel
        {
            get { return SettingsCache.Get<string>(nameof(LoggingLevel)) ?? string.Empty; }
            set { SettingsCache.Set(nameof(LoggingLevel), value ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets network access status
        /// </summary>
        public NetworkAccessStatus NetworkAccessStatus { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is a new version
        /// </summary>
        public bool NewVersion { get; set; }

        /// <summary>
        /// Gets or sets tenant code
        /// </summary>
        public string TenantCode
        {
            get { return SettingsCache.Get<string>(nameof(TenantCode)) ?? string.Empty; }
            set { SettingsCache.Set(nameof(TenantCode), value ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets Last refreshed datetime
        /// </summary>
        public DateTimeOffset TenantCustomizationLastRefreshed
        {
            get => SettingsCache.Get<DateTimeOffset>(nameof(TenantCustomizationLastRefreshed));
            set => SettingsCache.Set(nameof(TenantCustomizationLastRefreshed), value);
        }

        /// <summary>
        /// Gets or sets whole response model of tenant customizations
        /// </summary>
        public FeatureCustomizationResponse TenantCustomizationResponse
        {
            // A missing entry reads as a new empty response, never null.
            get => SettingsCache.Get<FeatureCustomizationResponse>(nameof(TenantCustomizationResponse))
                 ?? new FeatureCustomizationResponse();
            set => SettingsCache.Set(nameof(TenantCustomizationResponse), value ?? new FeatureCustomizationResponse());
        }

        /// <summary>
        /// Gets or sets user info
        /// </summary>
        public UserInfo UserInfo
        {
            get { return this.SettingsCache.Get<UserInfo>(nameof(UserInfo)); }
            set { this.SettingsCache.Set(nameof(UserInfo), value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether user has logged in or not
        /// </summary>
        public bool UserLoggedIn
        {
            get { return this.SettingsCache.Get<bool>(nameof(UserLoggedIn)); }
            set { this.SettingsCache.Set(nameof(UserLoggedIn), value); }
        }

        /// <summary>
        /// Gets or sets the WNS channel expiration
        /// </summary>
        public long WnsChannelExpire
        {
            get { return SettingsCache.Get<long>(nameof(WnsChannelExpire)); }
            set { SettingsCache.Set(nameof(WnsChannelExpire), value); }
        }

        /// <summary>
        /// Gets or sets the WNS channel Url
        /// </summary>
        public string WnsChannelUrl
        {
            get { return SettingsCache.Get<string>(nameof(WnsChannelUrl)) ?? string.Empty; }
            set { SettingsCache.Set(nameof(WnsChannelUrl), value ?? string.Empty); }
        }

        /// <summary>
        /// Gets the settings Cache
        /// </summary>
        private Hub.Sdk.Settings.ISettingsCache SettingsCache { get => this.Cache; }

        public AppDisplayOrder AppDisplayOrder
        {
            get
            {
                return SettingsCache.Get<AppDisplayOrder>(nameof(AppDisplayOrder));
            }
            set
            {
                SettingsCache.Set(nameof(AppDisplayOrder), value);
            }
        }

        public AdvanceSettings AdvanceSettings
        {
            get
            {
                return SettingsCache.Get<AdvanceSettings>(nameof(AdvanceSettings));
            }
            set
            {
                SettingsCache.Set(nameof(AdvanceSettings), value);
            }
        }

        public UserData UserData
        {
            get
            {
                return SettingsCache.Get<UserData>(nameof(UserData));
            }
            set
            {
                SettingsCache.Set(nameof(UserData), value);
            }
        }

        public DeviceDetailData DeviceDetailData
        {
            get
            {
                return SettingsCache.Get<DeviceDetailData>(nameof(DeviceDetailData));
            }
            set
            {
                SettingsCache.Set(nameof(DeviceDetailData), value);
            }
        }

        public AccountDetailData.Types.SupportData SupportData
        {
            get
            {
                return SettingsCache.Get<AccountDetailData.Types.SupportData>(nameof(SupportData));
            }
            set
            {
                SettingsCache.Set(nameof(SupportData), value);
            }
        }

        public string EmployerPrivacyPolicyUrl
        {
            get
            {
                return SettingsCache.Get<string>(nameof(EmployerPrivacyPolicyUrl));
            }
            set
            {
                SettingsCache.Set(nameof(EmployerPrivacyPolicyUrl), value);
            }
        }

        public string LBUSUserName
        {
            get
            {
                return SettingsCache.Get<string>(nameof(LBUSUserName));
            }
            set
            {
                SettingsCache.Set(nameof(LBUSUserName), value);
            }
        }

        public string LBUSUserDomain
        {
            get
            {
                return SettingsCache.Get<string>(nameof(LBUSUserDomain));
            }
            set
            {
                SettingsCache.Set(nameof(LBUSUserDomain), value);
            }
        }

        /// <summary>
        /// Gets or sets a value if tenant customization is available
        /// </summary>
        public bool IsTenantCustomizationAvailable
        {
            get => SettingsCache.Get<bool>(nameof(IsTenantCustomizationAvailable));
            set => SettingsCache.Set(nameof(IsTenantCustomizationAvailable), value);
        }

        /// <summary>
        /// Gets or sets the storage directory for downloaded notifications images
        /// </summary>
        public string NotificationImageDir
        {
            get
            {
                return this.SettingsCache.Get<string>(nameof(NotificationImageDir)) ?? string.Empty;
            }

            set
            {
                this.SettingsCache.Set(nameof(NotificationImageDir), value ?? string.Empty);
            }
        }

        public bool FallbackGbEnabled
        {
            get => this.SettingsCache.Get<bool>(nameof(FallbackGbEnabled));
            set => this.SettingsCache.Set(nameof(FallbackGbEnabled), value);
        }

        public bool IsGreenboxEnabled
        {
            get => this.SettingsCache.Get<bool>(nameof(IsGreenboxEnabled));
            set => this.SettingsCache.Set(nameof(IsGreenboxEnabled), value);
        }

        public bool IsStagingUser
        {
            get => this.SettingsCache.Get<bool>(nameof(IsStagingUser));
            set => this.SettingsCache.Set(nameof(IsStagingUser), value);
        }

        public string CompanyName
        {
            get
            {
                // Read with a lower-case literal key rather than a property name, and there is no
                // setter here, so this value is written elsewhere.
                return this.SettingsCache.Get<string>("companyName");
            }
        }

        public bool CustomOnboarding
        {
            get => this.SettingsCache.Get<bool>(nameof(CustomOnboarding)); set => this.SettingsCache.Set(nameof(CustomOnboarding), value);
        }

        // enables hub services features to rebrand itself InHub with the app icon and app name
        public bool UseHubServicesFeaturesInHub
        {
            get => this.SettingsCache.Get<bool>(nameof(UseHubServicesFeaturesInHub)); set => this.SettingsCache.Set(nameof(UseHubServicesFeaturesInHub), value);
        }

        // the flag to indicate whether the peo experience dialog box showed up already
        public bool PeoAlreadyViewed
        {
            get => this.SettingsCache.Get<bool>(nameof(PeoAlreadyViewed)); set => this.SettingsCache.Set(nameof(PeoAlreadyViewed), value);
        }

        // User Security Identifier: a unique identifier associated with a Windows user account.
        public string UserSid
        {
            get
            {
                return SettingsCache.Get<string>(nameof(UserSid)) ?? string.Empty;
            }

            set
            {
                SettingsCache.Set(nameof(UserSid), value ?? string.Empty);
            }
        }

        public bool PostEnrollmentOnboardingFlow
        {
            get
            {
                // True only while custom onboarding is enabled and its dialog has not yet been
                // viewed.
                return CustomOnboarding && !PeoAlreadyViewed;
            }
        }

        /// <summary>
        /// Gets or sets the storage directory for downloaded notification attachments
        /// </summary>
        public string NotificationAttachmentsDir
        {
            get
            {
                return SettingsCache.Get<string>(nameof(NotificationAttachmentsDir)) ?? string.Empty;
            }

            set
            {
                SettingsCache.Set(nameof(NotificationAttachmentsDir), value ?? string.Empty);
            }
        }

        public bool SuspendUiClose { get; set; }

        public string SuspendUiReason
        {
            get => this.SettingsCache.Get<string>(nameof(this.SuspendUiReason)); set => this.SettingsCache.Set(nameof(this.SuspendUiReason), value);
        }

        public SortOrder FavoritesSortItem
        {
            get
            {
                return SettingsCache.Get<SortOrder>(nameof(FavoritesSortItem));
            }

            set
            {
                SettingsCache.Set(nameof(FavoritesSortItem), value);
            }
        }

        public SortOrder WebLinksSortItem
        {
            get
            {
                return SettingsCache.Get<SortOrder>(nameof(WebLinksSortItem));
            }
            set
            {
                SettingsCache.Set(nameof(WebLinksSortItem), value);
            }
        }

        public bool BookmarkOrderSet
        {
            get => this.SettingsCache.Get<bool>(nameof(this.BookmarkOrderSet)); set => this.SettingsCache.Set(nameof(this.BookmarkOrderSet), value);
        }

        /// <summary>
        /// Gets or Sets the launch source type
        /// </summary>
        public LaunchSource LaunchSource { get; set; }

        public ConditionalAccess ConditionalAccessStatus
        {
            get; set;
        }

        public string SfdVersion
        {
            get => this.SettingsCache.Get<string>(nameof(this.SfdVersion)); set => this.SettingsCache.Set(nameof(this.SfdVersion), value);
        }

        public bool IsAppVolumesEnabled { get; set; }

        public string NotificationEngagementAnalyticsUrl { get; set; }
    }
}
