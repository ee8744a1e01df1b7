/*
 * Holds the string keys that name localized UI text, grouped into nested static classes by feature
 * or screen, with the remaining keys declared directly on the outer class. Every member is a
 * public const string, so C# copies each value into any assembly compiled against it, and a
 * changed value reaches callers only after they are rebuilt. The value, not the member name, is
 * what must match an entry in the localized resources, and many members differ from their values
 * (for example DevicesNeedAction holds ActionNeededOnDevice/Text). Most values end in a suffix
 * such as /Text, /Content or /PlaceholderText while others have none, so a caller must pass each
 * string exactly as declared.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    /// <summary>
    /// A key in a nested group is reached through both class names, for example
    /// LocalizedResourceKeys.Navigation.Home gives NavHome/Content.
    /// </summary>
    public static class LocalizedResourceKeys
    {
        /// <summary>
        /// Two tooltip keys for the hub log and additional log sending actions, both /Text entries.
        /// </summary>
        public static class AccountTroubleshootingKeys
        {
            public const string SendHubLogsTooltip = "SendHubLogsTooltip/Text";
            public const string SendAdditionalLogsTooltip = "SendAdditionalLogsTooltip/Text";
        }

        /// <summary>
        /// Keys for the device support area; several values name a different resource than the
        /// member does, so when editing resources go by the value, not the member name.
        /// </summary>
        public static class DeviceSupportKeys
        {
            /// <summary>
            /// Holds the generic Support/Text entry, so rewording that resource also changes any
            /// other use of the same entry.
            /// </summary>
            public const string DefaultSelfServiceLabel = "Support/Text";
            public const string AddNewDeviceInstructionStep1 = "AddDeviceInstructionStep1/Text";
            public const string DevicesNeedAction = "ActionNeededOnDevice/Text";
            /// <summary>
            /// The four placeholder keys carry PlaceholderText in the entry name but are plain
            /// /Text entries, unlike Optional further down, which ends in /PlaceholderText.
            /// </summary>
            public const string PlaceholderTextEmail = "PlaceholderTextEmail/Text";
            public const string PlaceholderTextPhone = "PlaceholderTextPhone/Text";
            public const string PlaceholderTextFindDevice = "PlaceholderTextFindDevice/Text";
            public const string PlaceholderTextNewPasscode = "PlaceholderTextNewPasscode/Text";
            public const string PlaceholderTextConfirmPasscode = "PlaceholderTextConfirmPasscode/Text";
            public const string EmailRegisterDeviceErrorText = "EmailRegisterDeviceErrorText/Text";
            public const string TextMessageRegisterDeviceErrorText = "TextMessageRegisterDeviceErrorText/Text";
            /// <summary>
            /// The member says status message, but the value names a device registration success
            /// entry.
            /// </summary>
            public const string RegistrationStatusMessage = "DeviceRegistrationSuccessMessage/Text";
            public const string ValidationTimeoutErrorText = "ValidationTimeoutErrorText/Text";
            /// <summary>
            /// These four keys carry no slash suffix, unlike the other device support keys around
            /// them.
            /// </summary>
            public const string ContactInfoEmailLabel = "ContactInfo_Email";
            public const string ContactInfoPhoneLabel = "ContactInfo_Phone";
            public const string DeviceEncrypted = "DeviceEncrypted";
            public const string DeviceNotEncrypted = "DeviceNotEncrypted";
            public const string DisabledSyncDeviceButtonMessage = "DisabledSyncDeviceButtonMessage/Text";
        }
        /// <summary>
        /// Three search result keys, all without a suffix.
        /// </summary>
        public static class SearchResults
        {
            public const string TotalResults = "TotalResults";
            public const string ResultsInAppNameAndDescription = "ResultsInAppNameAndDescription";
            public const string ResultsInCategories = "ResultsInCategories";
        }

        /// <summary>
        /// Seven navigation keys, each Nav plus the page name plus /Content.
        /// </summary>
        public static class Navigation
        {
            public const string Home = "NavHome/Content";
            public const string AppCatalog = "NavAppCatalog/Content";
            public const string People = "NavPeople/Content";
            public const string Favorites = "NavFavorites/Content";
            public const string Notifications = "NavNotifications/Content";
            public const string ForYou = "NavForYou/Content";
            public const string Support = "NavSupport/Content";
        }

        /// <summary>
        /// Error message keys for favorites and weblinks actions; the first five end in /Text.
        /// </summary>
        public static class FavoritesServerErrors
        {
            public const string ErrorSaveFavoritesReorderMessage = "ErrorSaveFavoritesReorderMessage/Text";

            public const string ErrorSaveWeblinksReorderMessage = "ErrorSaveWeblinksReorderMessage/Text";

            public const string ErrorAddWeblinksMessage = "ErrorAddWeblinksMessage/Text";

            public const string ErrorUpdateWeblinksMessage = "ErrorUpdateWeblinksMessage/Text";

            public const string ErrorDeleteWeblinksMessage = "ErrorDeleteWeblinksMessage/Text";

            /// <summary>
            /// This key and ErrorLoadEntitlements have no /Text suffix, and ErrorLoadEntitlements
            /// holds a value ending in Message although its member name does not.
            /// </summary>
            public const string ErrorGetWeblinksMessage = "ErrorGetWeblinksMessage";

            public const string ErrorLoadEntitlements = "ErrorLoadEntitlementsMessage";
        }

        /// <summary>
        /// Paired install and uninstall failure keys; the value keeps the UnInstall capitalisation
        /// of the member name.
        /// </summary>
        public static class InstallServerErrors
        {
            public const string ErrorInstallAppMessage = "ErrorInstallAppMessage/Text";
            public const string ErrorUnInstallAppMessage = "ErrorUnInstallAppMessage/Text";
        }

        /// <summary>
        /// Each label key is ProfileActionLabel_ followed by the action, so ReinstallLabel gives
        /// ProfileActionLabel_Reinstall.
        /// </summary>
        public static class ProfileActionLabelKeys
        {
            public const string ReinstallLabel = "ProfileActionLabel_Reinstall";
            public const string UpdateLabel = "ProfileActionLabel_Update";
            public const string InstallLabel = "ProfileActionLabel_Install";
            public const string RemoveLabel = "ProfileActionLabel_Remove";
        }

        /// <summary>
        /// One success and one failure key, both /Text entries.
        /// </summary>
        public static class ProfileActionStatusMessageKeys
        {
            public const string Success = "ProfileActionStatusMessageSuccess/Text";
            public const string Failure = "ProfileActionStatusMessageFailure/Text";
        }

        /// <summary>
        /// Keys for the virtual app launch error prompt; CloseButtonContent points at the generic
        /// Close/Content entry rather than a launch-specific one.
        /// </summary>
        public static class VirtualAppLaunch
        {
            public const string ErrorLaunchTitle = "ErrorLaunchTitle/Text";
            public const string ErrorLaunchGenericMessage = "ErrorLaunchGenericMessage/Text";
            public const string CloseButtonContent = "Close/Content";
        }

        /// <summary>
        /// Each value adds to its member name: the add and remove keys hold WithAppName where the
        /// members say WithName, and ToggleFavoriteError holds an entry ending in ErrorMessage.
        /// </summary>
        public static class FavoritesAddOrRemove
        {
            public const string AddToFavoritesWithName = "AddToFavoritesWithAppName/Text";
            public const string RemoveFromFavoritesWithName = "RemoveFromFavoritesWithAppName/Text";
            public const string ToggleFavoriteError = "ToggleFavoriteErrorMessage/Text";
        }
        /// <summary>
        /// Nine status label keys, each ProfileStatus_ followed by an upper-case status token; for
        /// example PendingInstallLabel gives ProfileStatus_PENDING_INSTALL and UnknownLabel gives
        /// ProfileStatus_UNKNOWN.
        /// </summary>
        public static class ProfileStatusLabelKeys
        {
            public const string PendingInstallLabel = "ProfileStatus_PENDING_INSTALL";
            public const string NotInstallLabel = "ProfileStatus_NOT_INSTALL";
            public const string UnconfirmedInstallLabel = "ProfileStatus_UNCONFIRMED_INSTALL";
            public const string ConfirmedInstallLabel = "ProfileStatus_CONFIRMED_INSTALL";
            public const string PendingRemovalLabel = "ProfileStatus_PENDING_REMOVAL";
            public const string UnconfirmedRemovalLabel = "ProfileStatus_UNCONFIRMED_REMOVAL";
            public const string ConfirmedRemovalLabel = "ProfileStatus_CONFIRMED_REMOVAL";
            public const string OutOfDateLabel = "ProfileStatus_OUT_OF_DATE";
            public const string UnknownLabel = "ProfileStatus_UNKNOWN";
        }

        /// <summary>
        /// Twelve keys, a Success and a Failure entry for each of six device actions (lock, find,
        /// enterprise wipe, delete, clear passcode, change passcode), each built as
        /// ActionStatusMessage_ plus action plus outcome plus /Text.
        /// </summary>
        public static class DeviceActionStatusMessage
        {
            public const string LockDeviceSuccess = "ActionStatusMessage_LockDeviceSuccess/Text";
            public const string LockDeviceFailure = "ActionStatusMessage_LockDeviceFailure/Text";
            public const string FindDeviceSuccess = "ActionStatusMessage_FindDeviceSuccess/Text";
            public const string FindDeviceFailure = "ActionStatusMessage_FindDeviceFailure/Text";
            public const string EnterpriseWipeSuccess = "ActionStatusMessage_EnterpriseWipeSuccess/Text";
            public const string EnterpriseWipeFailure = "ActionStatusMessage_EnterpriseWipeFailure/Text";
            public const string DeleteDeviceSuccess = "ActionStatusMessage_DeleteDeviceSuccess/Text";
            public const string DeleteDeviceFailure = "ActionStatusMessage_DeleteDeviceFailure/Text";
            public const string ClearDevicePasscodeSuccess = "ActionStatusMessage_ClearDevicePasscodeSuccess/Text";
            public const string ClearDevicePasscodeFailure = "ActionStatusMessage_ClearDevicePasscodeFailure/Text";
            public const string ChangeDevicePasscodeSuccess = "ActionStatusMessage_ChangeDevicePasscodeSuccess/Text";
            public const string ChangeDevicePasscodeFailure = "ActionStatusMessage_ChangeDevicePasscodeFailure/Text";
        }

        /// <summary>
        /// Six description keys, one per device action; this set has MakeNoise where the status
        /// messages above have FindDevice, so the two classes do not pair up one to one.
        /// </summary>
        public static class CriticalAndNonCriticalActionKeys
        {
            public const string DeviceActionDesc_ClearDevicePasscode = "DeviceActionDesc_ClearDevicePasscode/Text";
            public const string DeviceActionDesc_ChangeDevicePasscode = "DeviceActionDesc_ChangeDevicePasscode/Text";
            public const string DeviceActionDesc_MakeNoise = "DeviceActionDesc_MakeNoise/Text";
            public const string DeviceActionDesc_LockDevice = "DeviceActionDesc_LockDevice/Text";
            public const string DeviceActionDesc_DeleteDevice = "DeviceActionDesc_DeleteDevice/Text";
            public const string DeviceActionDesc_EnterpriseWipe = "DeviceActionDesc_EnterpriseWipe/Text";
        }

        /// <summary>
        /// Sorting label keys, all /Text entries; SortBy holds SortingLabelSort/Text, without the
        /// By of the member name.
        /// </summary>
        public static class Sorting
        {
            public const string Asc = "SortingLabelAsc/Text";
            public const string Desc = "SortingLabelDesc/Text";
            public const string Custom = "SortingLabelCustom/Text";
            public const string SortBy = "SortingLabelSort/Text";
            public const string Size = "SortingLabelSize/Text";
            public const string RecentlyAdded = "SortingLabelRecentlyAdded/Text";
        }

        /// <summary>
        /// Four app type label keys, each AppType plus the type name plus /Text.
        /// </summary>
        public static class AppType
        {
            public const string Website = "AppTypeWebsite/Text";
            public const string ThinappPackage = "AppTypeThinappPackage/Text";
            public const string Windows = "AppTypeWindows/Text";
            public const string AppVolumes = "AppTypeAppVolumes/Text";
        }
        /// <summary>
        /// Keys for declining the enrollment terms of use; DeclineAndUnenroll is a /Content entry
        /// while the other two are /Text entries.
        /// </summary>
        public static class EnrollmentEulaActionKeys
        {
            public const string DeclineTermsOfUse = "DeclineTermsOfUseContent/Text";
            public const string DeclineAndUnenroll = "DeclineAndUnenroll/Content";
            public const string DeclineTermsOfUseTitle = "DeclineTermsOfUseTitle/Text";
        }
        /// <summary>
        /// Keys for app EULA prompts and their error alerts; DeclineEula has no suffix, unlike its
        /// neighbours, and the two decline content keys split the single and multiple EULA cases.
        /// </summary>
        public static class AppEulaActionKeys
        {
            public const string Review = "Review/Content";
            public const string NotNow = "NotNow/Content";
            public const string Decline = "Decline/Content";
            public const string DeclineEula = "DeclineEula";
            public const string DeclineSingleEulaContent = "DeclineSingleEulaContent/Content";
            public const string DeclineMultipleEulaContent = "DeclineMultipleEulaContent/Content";
            public const string VersionLabel = "VersionLabel/Text";
            public const string ErrorAppEulaAlertAcceptTitle = "ErrorAppEulaAlertAcceptTitle/Text";
            public const string ErrorAppEulaAlertDeclineTitle = "ErrorAppEulaAlertDeclineTitle/Text";
            public const string ErrorAppEulaAlertContent = "ErrorAppEulaAlertContent/Text";
        }

        /// <summary>
        /// Keys from here on sit directly on the outer class; the account page status keys come in
        /// pairs: connected and not connected, encrypted and unencrypted, enrolled and unenrolled.
        /// </summary>
        public const string AccountPageConnected = "AccountPageConnected/Text";

        public const string AccountPageEncrypted = "AccountPageEncrypted/Text";

        public const string AccountPageEnrolled = "AccountPageEnrolled/Text";

        public const string AccountPageNotConnected = "AccountPageNotConnected/Text";

        public const string AccountPageUnEncrypted = "AccountPageUnEncrypted/Text";

        public const string AccountPageUnEnrolled = "AccountPageUnEnrolled/Text";

        /// <summary>
        /// Reuses the NavAccount entry, whose name follows the navigation keys but ends in /Text
        /// rather than /Content.
        /// </summary>
        public const string AccountDefaultDisplayText = "NavAccount/Text";

        /// <summary>
        /// The agent connection keys have no suffix, and the title member's value ends in Title
        /// while the member name does not.
        /// </summary>
        public const string AgentConnectionFail = "AgentConnFailedTitle";

        public const string AgentConnectionFailText = "AgentConnFailText";

        public const string AppVersion = "AppVersion/Text";

        /// <summary>
        /// BitLocker keys cover three secret kinds, password, PIN and enhanced PIN, each with a
        /// label, a type and a complexity text, plus confirm keys for password and PIN.
        /// </summary>
        public const string BitLockerConfirmPassword = "BitLockerConfirmPassword/Text";

        public const string BitLockerConfirmPin = "BitLockerConfirmPin/Text";

        /// <summary>
        /// Holds the generic Password/Text entry, with no BitLocker prefix in the value.
        /// </summary>
        public const string BitLockerPassword = "Password/Text";

        public const string BitLockerPasswordType = "BitLockerPasswordType/Text";

        public const string BitLockerPasswordTypeComplexityText = "BitLockerPasswordTypeComplexity/Text";

        public const string BitLockerPin = "BitLockerPin/Text";

        public const string BitLockerPinType = "BitLockerPinType/Text";

        public const string BitLockerPinTypeComplexityText = "BitLockerPinTypeComplexity/Text";

        public const string BitLockerEnhancedPinType = "BitLockerEnhancedPinType/Text";

        public const string BitLockerEnhancedPinTypeComplexityText = "BitLockerEnhancedPinTypeComplexity/Text";

        /// <summary>
        /// Both blacklist keys are /Text entries; the content member's value is
        /// BlacklistedDeviceContent.
        /// </summary>
        public const string BlacklistedDeviceContent = "BlacklistedDeviceContent/Text";

        public const string BlacklistHeading = "BlacklistHeading/Text";

        public const string CannotBeDetermined = "CannotBeDetermined";

        public const string Compliant = "Compliant";

        /// <summary>
        /// Connect is a /Content entry and Connecting a /Text entry, so the two point at
        /// differently suffixed resources.
        /// </summary>
        public const string Connect = "Connect/Content";

        public const string Connecting = "Connecting/Text";

        public const string ConnectionFailed = "ConnectionFailed";

        /// <summary>
        /// DeclineTerms and DeclineTermsContent have no suffix, unlike the DeclineTermsOfUse keys
        /// in EnrollmentEulaActionKeys.
        /// </summary>
        public const string DeclineTerms = "DeclineTerms";

        public const string DeclineTermsContent = "DeclineTermsContent";

        public const string DeviceEnterpriseWipe = "DeviceEnterpriseWipe/Text";

        public const string DismissButton = "Dismiss/Content";

        /// <summary>
        /// The four enrollment notification keys differ in suffix: the OK key is /Content and the
        /// other three are /Text.
        /// </summary>
        public const string EnrollmentNotficiationContent = "EnrollmentNotificationContent/Text";

        public const string EnrollmentNotificationHeading = "EnrollmentNotificationHeading/Text";

        public const string EnrollmentNotificationOK = "EnrollmentNotificationOK/Content";

        public const string EnrollmentNotificationTitle = "EnrollmentNotificationTitle/Text";

        /// <summary>
        /// These three login prompt keys have no suffix.
        /// </summary>
        public const string EnterPassword = "EnterPassword";

        public const string EnterServerAddressAndPort = "EnterServerAddressAndPort";

        public const string EnterUsername = "EnterUsername";

        public const string GotItButton = "GotIt/Content";

        /// <summary>
        /// The two HMAC authentication button keys hold Submit and Cancel values, so Button1 is the
        /// submit key and Button2 the cancel key.
        /// </summary>
        public const string HMACAuthenticationButton1Text = "HMACAuthenticationSubmit";

        public const string HMACAuthenticationButton2Text = "HMACAuthenticationCancel";

        /// <summary>
        /// InfoText holds just Info, with no Text in the value.
        /// </summary>
        public const string InfoText = "Info";

        public const string InternalServerError = "InternalServerError/Text";

        public const string InvalidEmail = "InvalidEmail";

        public const string AssetNumber = "AssetNumber/Text";

        public const string EmailUserAddress = "EmailUserAddress/Text";

        /// <summary>
        /// Optional is the only key here ending in /PlaceholderText.
        /// </summary>
        public const string Optional = "Optional/PlaceholderText";

        public const string EmailUsername = "EmailUsername/Text";

        /// <summary>
        /// InvalidGBUrl and InvalidMdmGroup are /Text entries, while InvalidGroupError and
        /// InvalidPortUri have no suffix.
        /// </summary>
        public const string InvalidGBUrl = "InvalidGBUrl/Text";

        public const string InvalidGroupError = "InvalidGroupError";

        public const string InvalidMdmGroup = "InvalidMdmGroup/Text";

        public const string InvalidPortUri = "InvalidPortUri";

        public const string IntelligentHubText = "IntelligentHub/Text";

        public const string LastSync = "LastSync/Text";

        public const string LoginError = "LoginError/Text";

        /// <summary>
        /// LostConnectionDescription holds InternetConnectionLost/Text, a name unlike the member's.
        /// </summary>
        public const string LostConnectionDescription = "InternetConnectionLost/Text";

        public const string LostConnectionTitle = "LostConnection/Text";

        /// <summary>
        /// The two password length keys and the digit and match keys below have no suffix.
        /// </summary>
        public const string MinimumPasswordLengthRequired = "MinimumPasswordLengthRequired";

        public const string MinimumPasswordLengthText = "MinimumPasswordLengthText";

        public const string MismatchedMdmServers = "MismatchedMdmServers/Text";

        /// <summary>
        /// No, and Yes further down, are bare words with no suffix.
        /// </summary>
        public const string No = "No";

        /// <summary>
        /// These two values contain hyphens, unlike the camel-case keys around them.
        /// </summary>
        public const string NoComplianceSet = "No-compliance-set";

        public const string NonCompliant = "Non-compliant";

        /// <summary>
        /// NoPasscodeSet drops Set in its value, NoPasscode/Text.
        /// </summary>
        public const string NoPasscodeSet = "NoPasscode/Text";

        /// <summary>
        /// OkayButton and OkayText both hold Okay/Content, so they resolve to the same entry and
        /// cannot be worded apart without changing one value.
        /// </summary>
        public const string OkayButton = "Okay/Content";

        public const string OkayText = "Okay/Content";

        public const string OpenSourceHeader = "OpenSourceHeader/Text";

        public const string PasscodeResume = "PasscodeResume/Text";

        public const string PasswordContainDigits = "PasswordContainDigits";

        public const string PasswordsDontMatch = "PasswordsDontMatch";

        public const string Pending = "Pending";

        public const string PrivacyDetailsText = "PrivacyDetails/Text";

        public const string PrivacyHeader = "PrivacyHeader/Text";

        public const string RefreshTokenExpired = "RefreshTokenExpired/Text";

        public const string RefreshTokenExpiredTitle = "RefreshTokenExpiredTitle/Text";

        public const string RegisteredUnderAnotherGroup = "RegisteredUnderAnotherGroup/Text";

        public const string RegistrationFailedError = "RegistrationFailedError/Text";

        public const string RegistrationFailedTitle = "RegistrationFailedTitle/Text";

        /// <summary>
        /// RequestFailed and RequestFailedTitle both hold Failed/Text, while
        /// RequestFailedDescription holds RequestFailed/Text, so the member named RequestFailed
        /// does not point at the RequestFailed entry.
        /// </summary>
        public const string RequestFailed = "Failed/Text";

        public const string RequestFailedDescription = "RequestFailed/Text";

        public const string RequestFailedTitle = "Failed/Text";

        public const string RestrictedDomainError = "RestrictedDomainError/Text";

        public const string Retry = "Retry/Content";

        /// <summary>
        /// SAMLError has no suffix while SSLError is a /Text entry.
        /// </summary>
        public const string SAMLError = "SAMLError";

        public const string SSLError = "SSLError/Text";

        /// <summary>
        /// Staged holds Staging/Text, a different word from the member name.
        /// </summary>
        public const string Staged = "Staging/Text";

        /// <summary>
        /// The three sync state keys have no suffix.
        /// </summary>
        public const string SyncInProgress = "SyncInProgress";

        public const string SyncCompleted = "SyncCompleted";

        public const string SyncTimedOut = "SyncTimedOut";

        public const string TestSucccessful = "TestSuccessful";

        /// <summary>
        /// UEM console keys come as title and description pairs for login failure and login
        /// validation failure, named like the UEMConsoleLoginFailed and
        /// UEMConsoleLoginValidationFailed codes in AuthenticationRegistrationErrorCodes.
        /// </summary>
        public const string UEMConsoleLoginFailedDesc = "UEMConsoleLoginFailedDesc/Text";

        public const string UEMConsoleLoginFailedTitle = "UEMConsoleLoginFailedTitle/Text";

        public const string UEMConsoleLoginValidationFailedDesc = "UEMConsoleLoginValidationFailedDesc/Text";

        public const string UEMConsoleLoginValidationFailedTitle = "UEMConsoleLoginValidationFailedTitle/Text";

        /// <summary>
        /// Button1 holds UEMLogin and Button2 UEMCancel, the same submit-then-cancel order as the
        /// HMAC button keys.
        /// </summary>
        public const string UEMLoginButton1Text = "UEMLogin";

        public const string UEMLoginButton2Text = "UEMCancel";

        public const string UnknownTitle = "UnknownTitle/Text";

        public const string UnmatchedEmailDomain = "UnmatchedEmailDomain/Text";

        public const string UserMismatchError = "UserMismatchError/Text";

        public const string UserSessionExpired = "UserSessionExpired/Text";

        public const string UserSessionExpiredTitle = "UserSessionExpiredTitle/Text";

        public const string WelcomeText = "Welcome/Text";

        public const string WrongUser = "WrongUser/Text";

        public const string Yes = "Yes";

        /// <summary>
        /// Shared and Dedicated are bare words with no suffix.
        /// </summary>
        public const string Shared = "Shared";

        public const string Dedicated = "Dedicated";

        /// <summary>
        /// Toast keys have no suffix; they cover install and uninstall complete and failed titles,
        /// the configuration summary and the progress toast.
        /// </summary>
        public const string AppInstallToastCompleteTitle = "AppInstallToastCompleteTitle";

        public const string AppUninstallToastCompleteTitle = "AppUninstallToastCompleteTitle";

        public const string AppUninstallToastFailedTitle = "AppUninstallToastFailedTitle";

        public const string AppInstallToastFailedTitle = "AppInstallToastFailedTitle";

        /// <summary>
        /// Three first-line variants for the configuration complete body, for success, a single
        /// failure and multiple failures; the second line has one key.
        /// </summary>
        public const string AppInstallToastConfigCompleteBodyLn1_Success = "AppInstallToastConfigCompleteBodyLn1_Success";

        public const string AppInstallToastConfigCompleteBodyLn1_SingleFail = "AppInstallToastConfigCompleteBodyLn1_SingleFail";

        public const string AppInstallToastConfigCompleteBodyLn1_MultipleFail = "AppInstallToastConfigCompleteBodyLn1_MultipleFail";

        public const string AppInstallToastConfigCompleteTitle = "AppInstallToastConfigCompleteTitle";

        public const string AppInstallToastConfigCompleteBodyLn2 = "AppInstallToastConfigCompleteBodyLn2";

        public const string AppInstallToastProgressTitle = "AppInstallToastProgressTitle";

        public const string AppInstallToastProgressValueString = "AppInstallToastProgressValueString";

        /// <summary>
        /// HubConfigFailed, the close-for-upgrade pair and the loading, enrolling and logging texts
        /// below are /Text entries.
        /// </summary>
        public const string HubConfigFailed = "HubConfigFailed/Text";

        public const string CloseAppForUpgradeContent = "CloseAppForUpgradeContent/Text";

        public const string CloseAppForUpgradeTitle = "CloseAppForUpgradeTitle/Text";

        public const string CheckoutLoadingMessageText = "CheckoutLoadingMessage/Text";

        public const string EnrollingInProgressText = "EnrollingInProgress/Text";

        public const string HubLoggingText = "HubLogging/Text";

        /// <summary>
        /// Relative-time keys: JustNowText, then a singular and a plural key per unit from seconds
        /// through years, six pairs in all; OnedayAgoText has a lower-case d in both member and
        /// value.
        /// </summary>
        public const string JustNowText = "JustNowText";

        public const string OneSecondAgoText = "OneSecondAgoText";

        public const string SecondsAgoText = "SecondsAgoText";

        public const string OneMinuteAgoText = "OneMinuteAgoText";

        public const string MinutesAgoText = "MinutesAgoText";

        public const string OneHourAgoText = "OneHourAgoText";

        public const string HoursAgoText = "HoursAgoText";

        public const string OnedayAgoText = "OnedayAgoText";

        public const string DaysAgoText = "DaysAgoText";

        public const string OneMonthAgoText = "OneMonthAgoText";

        public const string MonthsAgoText = "MonthsAgoText";

        public const string OneYearAgoText = "OneYearAgoText";

        public const string YearsAgoText = "YearsAgoText";

        /// <summary>
        /// The welcome page, focused mode and focused enrollment keys have no suffix.
        /// </summary>
        public const string WelcomePageGreeting = "WelcomePageGreeting";

        public const string WelcomeCompany = "WelcomeCompany";

        public const string AMInProgress = "AMInProgress";

        public const string GetStartedDisabledFocusedModeToolTip = "GetStartedDisabledFocusedModeToolTip";

        /// <summary>
        /// Six focused enrollment keys for the PIN dialog: prompt, incorrect PIN, continue, title,
        /// cancel and placeholder.
        /// </summary>
        public const string FocusedEnrollmentPinPrompt = "FocusedEnrollmentPinPrompt";

        public const string FocusedEnrollmentPinIncorrect = "FocusedEnrollmentPinIncorrect";

        public const string FocusedEnrollmentContinue = "FocusedEnrollmentContinue";

        public const string FocusedEnrollmentPinTitle = "FocusedEnrollmentPinTitle";

        public const string FocusedEnrollmentCancel = "FocusedEnrollmentCancel";

        public const string FocusedEnrollmentPinPlaceholder = "FocusedEnrollmentPinPlaceholder";

        /// <summary>
        /// Unlike its neighbours, this value is a markup-like literal, not a resource name.
        /// </summary>
        public const string LineBreak = "<LineBreak/>";

        /// <summary>
        /// Four app installation progress keys, none with a suffix.
        /// </summary>
        public const string AppInstallationCompletedWithErrors = "AppInstallationCompletedWithErrors";
        public const string AppInstallationCompleted = "AppInstallationCompleted";
        public const string AppInstallationInProgress = "AppInstallationInProgress";
        public const string PreparingForAppInstall = "PreparingForAppInstall";

        /// <summary>
        /// Onboarding and notification attachment keys have no suffix.
        /// </summary>
        public const string OnboardingCompletedSteps = "OnboardingCompletedSteps";

        public const string OnboardingInProgress = "OnboardingInProgress";

        public const string NotificationAttachments = "NotificationAttachments";

        public const string AttachmentPreparingDownload = "AttachmentPreparingDownload";

        public const string AttachmentDownloadedStatus = "AttachmentDownloadedStatus";

        public const string AttachmentDownloadError = "AttachmentDownloadError";

        /// <summary>
        /// Two BitLocker validation keys without suffix, separate from the BitLocker label keys
        /// above.
        /// </summary>
        public const string InvalidBitLockerPin = "InvalidBitLockerPin";
        public const string InvalidBitLockerPassword = "InvalidBitLockerPassword";

        /// <summary>
        /// These values use SuspendUiClose as a shared prefix with the secret kind after the slash,
        /// instead of a Text or Content suffix.
        /// </summary>
        public const string HubUiCloseSuspendMessageBitlockerPin = "SuspendUiClose/BitlockerPin";
        public const string HubUiCloseSuspendMessageBitlockerPassword = "SuspendUiClose/BitlockerPassword";

        public const string AppDisplayName = "AppDisplayName";

        /// <summary>
        /// The Google sync values drop the Message of their member names.
        /// </summary>
        public const string GoogleSyncSuccessMessage = "GoogleSyncSuccess";

        public const string GoogleSyncFailureMessage = "GoogleSyncFailure";

        /// <summary>
        /// Install, Uninstall and Cancel are /Content entries.
        /// </summary>
        public const string Install = "Install/Content";

        public const string Uninstall = "Uninstall/Content";

        public const string Cancel = "Cancel/Content";

        /// <summary>
        /// Send holds Submit/Content, a different word from the member name.
        /// </summary>
        public const string Send = "Submit/Content";

        /// <summary>
        /// Accept is a bare word with no suffix.
        /// </summary>
        public const string Accept = "Accept";

        /// <summary>
        /// Three installation state keys, all /Text entries.
        /// </summary>
        public const string InstallationInProgress = "InstallationInProgress/Text";
        public const string InstallationCompleted = "InstallationCompleted/Text";
        public const string InstallationFailed = "InstallationFailed/Text";

        public const string Confirm = "Confirm/Text";
        /// <summary>
        /// The notification confirmation values have two slashes, so the entry name itself contains
        /// a slash before the /Text suffix.
        /// </summary>
        public const string NotificationConfirmationTitle = "Notification/ConfirmationTitle/Text";
        public const string NotificationConfirmationContent = "Notification/ConfirmationContent/Text";
        /// <summary>
        /// CompletedContent is a /Content entry among /Text ones.
        /// </summary>
        public const string CompletedContent = "Completed/Content";
        public const string NotificationActionErrorContent = "NotificationActionErrorContent/Text";
        public const string NotificationActionErrorHeader = "NotificationActionErrorHeader/Text";
        public const string ActionDoneForNotification = "ActionDoneForNotification/Text";
    }
}
