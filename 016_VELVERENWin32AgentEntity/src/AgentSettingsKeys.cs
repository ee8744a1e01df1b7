/*
 * Extends the base key list with more setting names, all public const strings, and inherits every
 * key of AgentSettingKeys, so both old and new names are reachable through this one type. Each
 * constant's text is the name a value is stored and found under, so that text, with its exact
 * casing, is what must stay stable; the identifier may differ from it. Since these are const,
 * their text is copied into each calling assembly at build time, so a changed value reaches only
 * callers that are rebuilt.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    /// <summary>
    /// Used for settings used by Worksapcer One 8.x continued to use in EvviNo 9.x as well
    /// Added for SSO support in EvviNo 19.  
    /// </summary>
    public class AgentSettingsKeys : AgentSettingKeys
    {
        //do not add AgentSettingKeys settings, please add them to base class.

        /// <summary>
        /// For Agent settings need to rename to something rather, save in db so make sure are backward compatible. 
        /// </summary>
        public const string IsObjectGuidPresent = "isObjectGuidPresent";
        public const string EnabledFeatureFlags = "EnabledFeatureFlags";
        public const string IsUserInfoRequestPending = "isUserInfoRequestPending";

        public const string InitialReassignmentCount = "InitialReassignmentCount";

        public const string IsSharedDeviceSettingsFetched = "IsSharedDeviceSettingsFetched";

        public const string IsAgentSettingsPending = "IsAgentSettingsPending";

        public const string InitialReassignmentAttemptDateTimeStamp = "InitialReassignmentAttemptDateTimeStamp";
        
        /// <summary>
        /// Keys come in pairs, a collect flag followed by a registry-path key, and each pair shares
        /// a prefix in its text.
        /// </summary>
        public const string ShouldCollectCrowdStrikeIdentifierInfo = "ShouldCollectCrowdStrikeIdentifierInfo";
        public const string CrowdStrikeRegistryPath = "CrowdStrikeRegistryPath";
        public const string ShouldCollectTenableIdentifierInfo = "ShouldCollectTenableIdentifierInfo";
        public const string TenableRegistryPath = "TenableRegistryPath";
        public const string ShouldCollectMicrosoftDefenderIdentifierInfo = "ShouldCollectMicrosoftDefenderIdentifierInfo";
        public const string MicrosoftDefenderRegistryPath = "MicrosoftDefenderRegistryPath";
        public const string ReassignmentSecondPhaseAlertCount = "ReassignmentSecondPhaseAlertCount";

        /// <summary>
        /// The stored text is AwServerVersion, while the base class's AwServerVersion constant has
        /// the text ServerVersion, so the two identifiers cross over and name different entries.
        /// </summary>
        public const string ServerVersion = "AwServerVersion";
        /// <summary>
        /// The sample keys drop the Key suffix in their text, so DiskEncryptionSampleKey is stored
        /// under DiskEncryptionSample; they are separate from the interval keys in the base class.
        /// </summary>
        public const string DiskEncryptionSampleKey = "DiskEncryptionSample";
        public const string BiosSampleKey = "BiosSample";
        public const string BaselineReportSampleKey = "BaselineReportSample";
        public const string CustomAttributeSampleKey = "CustomAttributeSample";
        public const string ScriptSampleKey = "ScriptSample";
        public const string OEMUpdateSampleKey = "OEMUpdateSample";
        public const string UnmanagedAppListSampleKey = "UnmanagedAppListSample";

        public const string DmEnrollmentToken = "DmEnrollmentToken";

        /// <summary>
        /// The four reboot keys carry a dotted RebootManagement. prefix in their text, so for
        /// example RebootManagementSnoozeTime is stored under RebootManagement.Snooze, not under
        /// its identifier.
        /// </summary>
        public const string RebootManagementDeadline = "RebootManagement.Deadline";
        public const string RebootManagementSnoozeTime = "RebootManagement.Snooze";
        public const string RebootManagementIsRebootFired = "RebootManagement.IsRebootFired";
        public const string RebootManagementTimeout = "RebootManagement.Timeout";

        /// <summary>
        /// IsPrivacyAccepted and IsCollectAnalyticsAllowed are keys of their own, apart from the
        /// base class's ShowPrivacyScreen and CollectAnalytics entries.
        /// </summary>
        public const string IsEvviNoInstalled = "IsEvviNoInstalled";
        public const string IsPrivacyAccepted = "IsPrivacyAccepted";
        public const string IsCollectAnalyticsAllowed = "IsCollectAnalyticsAllowed";

        /// <summary>
        /// For Compliance aware conditional access enable ssl
        /// </summary>
        public const string ComplianceConditionalAccessReporting = "ComplianceConditionalAccessReportingUrl";
        /// <summary>
        /// Both conditional access keys end in Url in their text while their identifiers do not.
        /// </summary>
        public const string ComplianceConditionalAccessConfiguration = "ComplianceConditionalAccessConfigurationUrl";
        /// <summary>
        /// The text starts with a lower-case v followed by capitals, and that exact casing is the
        /// key.
        /// </summary>
        public const string VidmServerUrl = "vIDMServerUrl";
        public const string GbServerUrl = "GBServerUrl";
        public const string IsVidmConfigured = "IsVidmConfigured";
        public const string IsGreenBoxCatalogEnabled = "IsGreenBoxCatalogEnabled";
        public const string UseHubServicesFeaturesInHub = "UseHubServicesFeaturesInHub";        
        public const string IsProfileStatusMigrationRequired = "IsProfileStatusMigrationRequired";
        public const string IsUserStatusMigrated = "IsUserStatusMigrated";

        /// <summary>
        /// This setting is used along with SidMapping to fetch Enrollment mode
        /// </summary>
        public const string CustomSampleForEnrollmentModeFetch = "CustomSampleForEnrollmentModeFetch";

        /// <summary>
        /// For Rest API SSO token acquisition
        /// </summary>
        public const string LookUpValueFetch = "LookUpValueFetch";

        /// <summary>
        /// AutoDetectProxy plus four keys that line up by name with the four string properties of
        /// ProxySettings, where the port is kept as a string in PortNumber.
        /// </summary>
        public const string AutoDetectProxy = "AutoDetectProxy";
        public const string ProxyServerAddress = "ProxyServerAddress";
        public const string ProxyPort = "ProxyPort";
        public const string ProxyUsername = "ProxyUsername";
        public const string ProxyPassword = "ProxyPassword";
        /// <summary>
        /// The text is isWindows8ImageScenario and holds no Windows 10 part, unlike the identifier.
        /// </summary>
        public const string IsWindows8orWindows10ImageScenario = "isWindows8ImageScenario";
        public const string AgentBehaviour = "AgentBehaviour";
        public const string AgentHostType = "AgentHostType";
        public const string AgentVersion = "AgentVersion";
        /// <summary>
        /// Several keys start their text with a lower-case is, such as isContainerMode and
        /// isStagingEnabled, so the casing must be copied exactly.
        /// </summary>
        public const string IsContainerMode = "isContainerMode";

        #region Supervised Mode

        public const string IsStagingEnabled = "isStagingEnabled";
        public const string IsWindowsAutoStepUpEnabled = "IsWindowsAutoStepUpEnabled";
        public const string StagingMode = "StagingMode";
        public const string IsEnrollmentUserIdentified = "isEnrollmentUserIdentified";
        /// <summary>
        /// The text is stagingUserSid, with a lower-case first letter.
        /// </summary>
        public const string StagingUserSid = "stagingUserSid";
        public const string PromptGroupCodeForSharedDevice = "promptGroupCodeForSharedDevice";
        public const string IsEnrollmentThroughAgent = "isEnrollmentThroughAgent";
        public const string IsCustomOnboardingExperienceEnabled = "IsCustomOnboardingExperienceEnabled";
        public const string CustomOnboardingUserName = "CustomOnboardingUserName";
        public const string CustomOnboardingWelcomeText = "CustomOnboardingWelcomeText";
        public const string CustomOnboardingMessage = "CustomOnboardingMessage";
        /// <summary>
        /// Two completion markers, one for apps and one for profiles, kept as separate entries.
        /// </summary>
        public const string DsmWfMigrationForAppsComplete = "DsmWfMigrationForAppsComplete";
        public const string DsmWfMigrationForProfilesComplete = "DsmWfMigrationForProfilesComplete";
        public const string DomainUserUniqueAttribute = "DomainUserUniqueAttribute";
        public const string ExcludeTempAccountFromCheckout = "ExcludeTempAccountFromCheckout";

        /// <summary>
        /// Resource signing configuration settings
        /// </summary>
        public const string ResourceSigningEnabled = "ResourceSigningEnabled";
        /// <summary>
        /// JwksCacheTtlSeconds gives its unit, seconds, only in its name.
        /// </summary>
        public const string SignedResourceTypes = "SignedResourceTypes";
        public const string JwksUrls = "JwksUrls";
        public const string JwksCacheTtlSeconds = "JwksCacheTtlSeconds";

        #endregion

        #region Focused Mode

        /// <summary>
        /// Setting to expose status for Get Started of focused mode. Values are True or False
        /// </summary>
        public const string WinRTFocusedEnrollmentGetStartedEnabled = "WinRTFocusedEnrollmentGetStartedEnabled";

        /// <summary>
        /// Admin pin for authentication for full priv application within device in focused mode
        /// </summary>
        public const string WinRTFocusedModeEnrollmentPin = "WinRTFocusedModeEnrollmentPin";

        /// <summary>
        /// Keystrokes to enable Full priv mode. Set to Ctrl+E as default.
        /// </summary>
        public const string WinRTFocusedEnrollmentExitKeyStroke = "WinRTFocusedEnrollmentExitKeyStroke";

        #endregion

    }
}
