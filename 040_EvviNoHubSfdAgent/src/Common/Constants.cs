/*
 * Collects the string keys, file names, registry and task paths, time spans and enums that the
 * agent's settings, state stores, scheduled tasks and registry access share, grouped into nested
 * static classes by area. Most members are compile-time constants; the rest, including every
 * member of Tasks, are static readonly fields set when the type is first used. Several strings are
 * repeated with the same spelling under different nested classes, and several registry paths are
 * written out in full rather than built from their component keys. A rename therefore has to be
 * applied to each copy by hand. The enums depend on their numeric values, so their member order
 * and explicit numbers matter.
 */
using System;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class SfdConstants
    {
        /// <summary>
        /// The Global\ prefix puts the named mutex in the Windows global kernel namespace, so every
        /// session on the machine that opens this name gets the same mutex rather than a
        /// per-session one.
        /// </summary>
        public const string OperationQueueMutex    = @"Global\SfdOperationQueueMutex";
        /// <summary>
        /// Kept as a braced GUID string rather than a System.Guid so it can be a const; a caller
        /// that needs a Guid value has to parse it.
        /// </summary>
        public const string DeploymentQueueClassId = "{9373DB1D-F6CB-4A66-BD39-ABFEB3A5B523}";

        // Common file names
        public const string LanvaRenMdmFilename = "LanvaRenMdm.dll";
        public const string AwSurrogateFilename = "AWSurrogate.exe";
        public const string LegacyDeployCmdFilename = "DeployCmd.exe";
        public const string DeployCmdFileName = @"EvviNo.Hub.SfdAgent.DeployCmd.exe";

        /// <summary>
        /// Value names for deployment records. Name, Version, VersionHash, LastErrorDesc,
        /// LastErrorHRESULT and DeploymentVersionUuid are spelled the same as members of
        /// AppManifests, but they are separate constants, so renaming one does not rename the
        /// other.
        /// </summary>
        public static class Deployment
        {
            public const string InstallCount= "InstallCount";
            public const string IsInstalled = "IsInstalled";
            public const string LastDeploymentLog = "LastDeploymentLog";
            public const string LastDeploymentStatus = "LastDeploymentStatus";
            public const string LastDeploymentTime = "LastDeploymentTime";
            public const string LastErrorHRESULT = "LastErrorHRESULT";
            public const string LastErrorDesc = "LastErrorDesc";
            public const string LastOperation = "LastOperation";
            public const string LastStatusCode = "LastStatusCode";
            public const string LastParentDeploymentId = "LastParentDeploymentId";
            public const string Name = "Name";
            public const string PreviousInstallCount = "PreviousInstallCount";
            public const string ReferencedDependencies = "ReferencedDependencies";
            public const string Version = "Version";
            public const string VersionHash = "VersionHash";
            public const string DeploymentOptionsHash = "DeploymentOptionsHash";
            public const string DeploymentVersionUuid = "DeploymentVersionUuid";
            public const string LastOperationId = "LastOperationId";
            public const string RunningOperationId = "RunningOperationId";
            public const string DetectionPrefix = "detect";
            public const string DetectionSlot = "DetectionSlot";
            public const string LastOperationTime = "LastOperationTime";
            public const string AppInstallCount = "AppInstallCount";
            public const string AppUninstallCount = "AppUninstallCount";
            public const string Unmanaged = "Unmanaged";
            public const string IsPatch = "IsPatch";
            public const string NoOperationTime = "NoOperationTime";
            /// <summary>
            /// A TimeSpan cannot be const, so this field is static readonly and set at type
            /// initialization. The int below it is a step in percentage points (5), not a time
            /// value.
            /// </summary>
            public static readonly TimeSpan DownloadProgressTimespanLogInterval = TimeSpan.FromMinutes(1);
            public const int DownloadProgressPercentLogInterval = 5;

            /// <summary>
            /// A plain int count of minutes (30), unlike the TimeSpan fields in this class, so it
            /// must be converted before it is compared with a TimeSpan.
            /// </summary>
            public const int MaxAllowedMinutesForNoOperation = 30;
            /// <summary>
            /// A const expression built from two other consts, it evaluates at compile time to
            /// "detect.LastOperationId". It follows automatically if either DetectionPrefix or
            /// LastOperationId changes.
            /// </summary>
            public const string DetectLastOperationId = DetectionPrefix + "." + LastOperationId;
            public const string IsLatestDeployedVersion ="IsLatestDeployedVersion";
            public const string LastSentAppIsInstalled = "LastSentAppIsInstalled";
            public const string FailedUninstallAttempts = "FailedUninstallAttempts";
            public const string MaxUninstallAttemptsBeforeArchive = "MaxUninstallAttemptsBeforeArchive";
            public const string LastOperationStage = "LastOperationStage";

            // Backup properties
            public const string LastExecTime = "LastExecTime";
            public const string OsInstalledDate = "OsInstalledDate";

            // App deferral
            public const uint AppDeferralDefaultSuspendIntervalMilliSec = 900000; // 15 min.
            public const uint AppDeferralMinimumSuspendIntervalMilliSec = 60000;  // 1 min.
            /// <summary>
            /// Unlike the two millisecond counts above, this is a TimeSpan of 30 minutes.
            /// </summary>
            public static readonly TimeSpan AppDeferralFinalGracePeriodTimespan = TimeSpan.FromMinutes(30);
        }

        /// <summary>
        /// Registry.OperationQueueKey, CommonStoreKey and PolicyKey are built from Queue, Common
        /// and Policy here, so changing these strings changes those keys too.
        /// </summary>
        public static class StoreNames
        {
            public const string Archive = "Archive";
            public const string AppManifests = "AppManifests";
            public const string Common = "Common";
            public const string ContentManifests = "ContentManifests";
            public const string Policy = "Policy";
            /// <summary>
            /// This is static readonly, not const, because it holds the result of an AsString call
            /// on Guid.Empty made at type initialization. Its exact text depends on that extension
            /// method.
            /// </summary>
            public static readonly string Default = System.Guid.Empty.AsString();
            public const string Queue = "Queue";
        }

        public static class Tasks
        {
            /// <summary>
            /// C# runs static field initializers in textual order, so the composed paths below must
            /// stay after the fields they read. Moved above its inputs, an interpolated path would
            /// read null and get empty segments, and the horizon sum would add zero TimeSpans.
            /// </summary>
            public static readonly string LegacyTasksFolderBase = @"\EvteTo";
            public static readonly string TasksFolderBase = @"\EvviNo";
            public static readonly string TasksFolderName = "SfdAgent";
            public static readonly string LegacyTasksFolderName = "LanvaRen";
            /// <summary>
            /// TasksFolder is TasksFolderBase + "\" + TasksFolderName. Each legacy variant swaps
            /// one component: TasksFolderLegacy keeps the current base with LegacyTasksFolderName,
            /// and TasksFolderLegacy2 puts TasksFolderName under LegacyTasksFolderBase.
            /// </summary>
            public static readonly string TasksFolder = $@"{TasksFolderBase}\{TasksFolderName}";
            public static readonly string TasksFolderLegacy = $@"{TasksFolderBase}\{LegacyTasksFolderName}";
            public static readonly string TasksFolderLegacy2 = $@"{LegacyTasksFolderBase}\{TasksFolderName}";


            /// <summary>
            /// The task names contain spaces, and each one becomes the final segment of a path
            /// built below.
            /// </summary>
            public static readonly string InstallValidation = "Install Validation Task";
            public static readonly string DeploymentQueue = "Software Distribution Queue Task";
            public static readonly string RequiredAppsCheck = "Check Required Apps";

            public static readonly TimeSpan RequiredAppsCheckInterval = TimeSpan.FromMinutes(10);
            public static readonly TimeSpan RequiredAppsCheckTolerance = TimeSpan.FromMinutes(1);
            /// <summary>
            /// 10 minutes + 1 minute = 11 minutes.
            /// </summary>
            public static readonly TimeSpan RequiredAppsCheckHorizon = RequiredAppsCheckInterval + RequiredAppsCheckTolerance;

            /// <summary>
            /// Each task path is TasksFolder + "\" + task name. All three therefore move with
            /// TasksFolder when TasksFolderBase or TasksFolderName changes.
            /// </summary>
            public static readonly string InstallValidationPath = $@"{TasksFolder}\{InstallValidation}";
            public static readonly string DeploymentQueuePath = $@"{TasksFolder}\{DeploymentQueue}";
            public static readonly string RequiredAppsCheckPath = $@"{TasksFolder}\{RequiredAppsCheck}";
        }

        public static class AppManifests
        {
            public const string Architecture = "Architecture";
            public const string DeploymentManifestXML = "DeploymentManifestXML";
            public const string LastErrorDesc = "LastErrorDesc";
            public const string LastErrorHRESULT = "LastErrorHRESULT";
            public const string Name = "Name";
            public const string Publisher = "Publisher";
            public const string UpgradeCode = "UpgradeCode";
            public const string Version = "Version";
            public const string VersionHash = "VersionHash";
            public const string DeploymentVersionUuid = "DeploymentVersionUuid";
        }

        public static class Common
        {
            public const string AccountID = "AccountID";
            public const string NotificationServer = "NotificationServer";
            public const string TargetedUserSID = "TargetedUserSID";
            // Duration in sec to check for required Apps
            public const string RequiredAppsIntervalOverride = "RequiredAppsIntervalOverride";
            public const string UninstallRetrySeconds = "UninstallRetrySeconds";
            public const string UninstallTimeoutSeconds = "UninstallTimeoutSeconds";
            public const string CTMode = "CTMode";
            public const string RebootScheduled = "RebootScheduled";

            // Hub names
            public const string HubSettingsRequestId = "HubSettingsRequestId";
            /// <summary>
            /// HubClientSettingsResponse reads as HubClientSettings + ".Response", but it is a
            /// separate literal and does not follow changes to the first.
            /// </summary>
            public const string HubClientSettings = "Hub.Client.Settings";
            public const string HubClientSettingsResponse = "Hub.Client.Settings.Response";

            public const string HubAuditMessage = "LORDADEX.Hub.Audit";
            public const string NextDetectionSlot = "NextDetectionSlot";
            /// <summary>
            /// At one slot per hour, 24 slots cover 24 hours. Changing this count changes how many
            /// slots exist, not the names used to store the slot values.
            /// </summary>
            public const int TotalDetectionSlots = 24; // create 24 detect slots (1 per hour)
            /// <summary>
            /// A whole number of days as an int: 30 days is 720 hours.
            /// </summary>
            public const int MaxLogFileAgeDays = 30;
        }

        public static class ComponentTestFlags
        {
            // CT flags
            public const string ScheduleAction = "ComponentTestsScheduleAction";
            public const string ScheduleNextScenario = "ComponentTestsScheduleNextScenario";
            public const string ScheduleUserName = "ComponentTestsScheduleUserName";
            public const string ScheduleUserPwd = "ComponentTestsScheduleUserPwd";
        }

        // Constants used in different state stores
        static class Constants
        {
            /// <summary>
            /// The nested class has no access modifier, so it defaults to private and only code
            /// inside SfdConstants can reference it. The same five strings are also declared as
            /// public members of Deployment and AppManifests.
            /// </summary>
            public const string Name = "Name";
            public const string LastErrorDesc = "LastErrorDesc";
            public const string LastErrorHRESULT = "LastErrorHRESULT";
            public const string Version = "Version";
            public const string VersionHash = "VersionHash";
        }

        public static class ContentManifests
        {
            public const string CacheSize = "CacheSize";
            public const string ContentManifestXML = "ContentManifestXML";
            public const string LastErrorDesc = "LastErrorDesc";
            public const string LastErrorHRESULT = "LastErrorHRESULT";
            public const string RefreshAppDetails = "RefreshAppDetails";
        }

        public static class DataCache
        {
            /// <summary>
            /// nameof yields the identifier text, so Apps equals "Apps". Renaming any member here
            /// also changes its string value, and therefore the key it stands for.
            /// </summary>
            public const string Apps = nameof(Apps);
            public const string AppOperations = nameof(AppOperations);
            public const string AppDownload = nameof(AppDownload);
            public const string AppsV2 = nameof(AppsV2);
            public const string ExAppStatus = nameof(ExAppStatus);

            public const string TargetedSystemUpdates = nameof(TargetedSystemUpdates);
            public const string HubConfigurations = nameof(HubConfigurations);
            public const string AppExecDeferralQueryStatus = nameof(AppExecDeferralQueryStatus);

            /// <summary>
            /// IsAppsV2DataMigratedV2 and IsAppsV2DataMigrated are separate keys with their own
            /// values; neither is derived from the other.
            /// </summary>
            public const string IsAppsV2DataMigratedV2 = nameof(IsAppsV2DataMigratedV2);
            public const string IsArchiveAppsDeletedFromCache = nameof(IsArchiveAppsDeletedFromCache);
            public const string IsAppsV2DataMigrated = nameof(IsAppsV2DataMigrated);
        }

        public static class Features
        {
            /// <summary>
            /// Each name has the "Feature." prefix written into its literal. The names in
            /// HubFeatureFlags have no such prefix.
            /// </summary>
            public const string HubV1Notifications = "Feature.HubV1Notifications";
            public const string RunDetectionJobs = "Feature.RunDetectionJobs";
            public const string Sfx = "Feature.Sfx"; // Enable or disable sfx in SFD agent
            public const string DisableExtractedContentsCleanup = "Feature.DisableExtractedContentsCleanup";
        }

        public static class Flags
        {
            public const string UninstallFlag = "UninstallFlag";
            public const string UninstallAttemptedFlag = "UninstallAttemptedFlag";
            public const string UninstallDebug = "UninstallDebug";
            public const string UninstallIgnoredFlag = "UninstallIgnoredFlag";
            public const string RequiredAppsLastRun = "RequiredAppsLastRun";
            public const string ArchiveCleanupLastRun = "ArchiveCleanupLastRun";

            // Management hub flags
            public const string HubRequestSettingsPending = "HubRequestSettingsPending";
            public const string HubConnectionSucceeded = "HubConnectionSucceeded";
            public const string DisableHubAutoEnable = "DisableHubAutoEnable";
            public const string HubConnectionOwner = "HubConnectionOwner";
            public const string HubTestHostSettingsRequestFailure = "HubTestHost.SettingsRequestFailure";
            public const string HubConnectionFailure = "HubConnectionFailure";
            public const string HubSettingsLastUpdated = "HubSettingsLastUpdated";
            public const string HubIgnoreHostOffine = "HubIgnoreHostOffine";
            public const string HubTestHost = "HubTestHost";
            public const string HubTestHostRunning = "HubTestHostRunning";

            // Testing & debugging flags
            public const string RebootTimeOverride = "RebootTimeOverride";
            public const string DisableReboots = "DisableReboots";
            public const string ShortDownloadRetry = "ShortDownloadRetry";
            public const string SkipLegacyDataCleanup = "SkipLegacyDataCleanup";
            public const string PreventUninstallFlag = "PreventUninstallFlag";
            public const string DisableDeploymentQueue = "DisableDeploymentQueue";
            public const string ExternalTestHost = "ExternalTestHost";
            public const string IgnoreDebugMode = "IgnoreDebugMode";
            public const string ComponentTestsNoUninstallSfd = "ComponentTestsNoUninstallSfd";
            public const string CheckUpgradeHealth = "CheckUpgradeHealth";
        }

        /// <summary>
        /// The values are implicit and start at 0: Apps is 0, Archive is 6, AppInstallStatus is 7
        /// and Log is 15. Adding at the end keeps the existing numbers, but inserting or reordering
        /// renumbers every later member and changes any value stored or compared as a number.
        /// </summary>
        public enum Folder
        {
            Apps,
            AppDeploymentCache,
            Support,
            Temp,
            TempData,
            CMs,
            Archive,
            // Added for the SFD agent's callers (009, DeployCmd).
            AppInstallStatus,
            Cache,
            ClosureCache,
            ContentManifest,
            DX,
            RuntimeDataFolder,
            SystemCache,
            TempDeployment,
            Log,
        }

        /// <summary>
        /// SfdAppStatusAlert's stored string ends in a FeatureFlag suffix that its identifier
        /// lacks, so a search by field name will not find the literal.
        /// </summary>
        public static class HubFeatureFlags
        {
            // Out registry REG_DWORD flags are stored in this location
            public const string RegistryPath = @"SOFTWARE\LANVAREN\Feature";

            // flag to enable hub feature to send SFD deployment status to slingshot.
            public const string SfdDeploymentStatus = "SfdDeploymentStatus";

            // flag to enable hub feature to send SFD app status alert to EvviNo UEM Console through slingshot.
            public const string SfdAppStatusAlert = "SfdAppStatusAlertFeatureFlag";

            public const string EnhancedRebootToast = "EnhancedRebootToast";

            public const string HubNamedPipes = "HubNamedPipes";

            // flag to enable hub feature to enable deferral of deployment
            public const string DeploymentQueryExecDeferralFlag = "DeploymentQueryExecDeferralFlag";

            // flag to enable hub feature to trigger refresh of conten manifest
            public const string SfdRefreshContentManifest = "SfdRefreshContentManifest";

            // flag to enable hub feature to send  AppState = InstallTimeout or AppState = UninstallTimeout against AppState = InstallFailed for app deployment timeout
            public const string SfdExtendedAppStatus = "SfdExtendedAppStatus";


        }

        /// <summary>
        /// Sub-settings use dotted parent.child names, for example AppDeferrals + ".Interval"
        /// matches AppDeferralsInterval. Each one is a full literal, though, so renaming a parent
        /// such as RestartOptions leaves its children unchanged.
        /// </summary>
        public static class Policy
        {
            public const string PolicyJson = "PolicyJson";
            public const string RestartOptions = "RestartOptions";
            public const string RestartOptionsDelayAfter = "RestartOptions.DelayAfter";
            public const string RestartOptionsSystemPromptTimeout = "RestartOptions.SystemPromptTimeout";
            public const string AppDeferrals = "AppDeferrals";
            public const string AppDeferralsInterval = "AppDeferrals.Interval";
            public const string AppDeferralsExitCodes = "AppDeferrals.ExitCodes";
            public const string AppDeferralsMaxDeferralCount = "AppDeferrals.MaxDeferralCount";
            public const string AppDeferralsMaxDeferralDurationInDays = "AppDeferrals.MaxDeferralDurationInDays";
            public const string AppDeferralsUseUemDeferral = "AppDeferrals.UseUemDeferral"; // bool
            public const string AppDeferralsDeferralHeader = "AppDeferrals.DeferralHeader";
            public const string AppDeferralsDeferralMessage = "AppDeferrals.DeferralMessage";

            /// <summary>
            /// Unlike RestartOptions and AppDeferrals, the KeepApp.* names have no standalone
            /// parent constant.
            /// </summary>
            public const string KeepAppOnEnterpriseWipe = "KeepApp.KeepOnEnterpriseWipe";
            public const string KeepAppOnUnassignment = "KeepApp.KeepOnUnassignment";
            public const string Schedules = "Schedules";
        }

        /// <summary>
        /// The members are distinct powers of two, so they combine with |: KeepApps | KeepAppData
        /// is 3, and all three set gives 7. Because None is 0, Enum.HasFlag(None) returns true for
        /// any value.
        /// </summary>
        [Flags]
        public enum PolicyNames
        {
            None = 0,
            KeepApps = 0x1,
            KeepAppData = 0x2,
            UnmanageDoNotAutoRemoveApps = 0x4
        }

        public static class ProductInfo
        {
            public const string LegacyCompanyName = "EvteTo";
            public const string CompanyName = "EvviNo";
            public const string ProductName = "SfdAgent";
        }

        /// <summary>
        /// Value names for operation queue records. LastErrorDesc and LastErrorHRESULT have the
        /// same spelling as in Deployment, AppManifests and ContentManifests.
        /// </summary>
        public static class Queue
        {
            public const string ManifestId = "ManifestId";
            public const string RollbackOperationId = "RollbackOperationId";
            public const string OperationType = "OperationType";
            public const string ExecutionState = "ExecutionState";
            public const string MdmAccountId = "MdmAccountId";
            public const string UserSid = "UserSid";
            public const string NotificationFlags = "NotificationFlags";
            public const string OperationFlags = "OperationFlags";
            public const string RelatedManifestId = "RelatedManifestId";
            public const string CreationTime = "CreationTime";
            public const string Log = "Log";
            public const string StatusCode = "StatusCode";
            public const string ExecutionSerialized = "ExecutionSerialized";
            public const string PendingState = "PendingState";
            public const string PendingTime = "PendingTime";
            public const string WakeTime = "WakeTime";
            public const string DownloadFailureCount = "DownloadFailureCount";
            public const string ExecFailureCount = "ExecFailureCount";
            public const string ExecutionStartTime = "ExecutionStartTime";
            public const string ExecutionEndTime = "ExecutionEndTime";
            public const string DownloadedTime = "DownloadedTime";
            public const string DeferralCurrentCount = "DeferralCurrentCount";
            public const string DeferralCurrentCountTime = "DeferralCurrentCountTime";
            public const string DeferralLimit = "DeferralLimit";
            public const string DeferralInterval = "DeferralInterval";
            public const string DeferralUseUem = "DeferralUseUem"; // bool
            public const string DeferralHeader = "DeferralHeader";
            public const string DeferralMessage = "DeferralMessage";
            public const string DeferralDeadline = "DeferralDeadline";
            public const string ParentManifestId = "ParentManifestId";
            public const string LastErrorDesc = "LastErrorDesc";
            public const string LastErrorHRESULT = "LastErrorHRESULT";
            public const string DownloadSourceType = "DownloadSourceType";
            public const string SourceUrl = "SourceUrl";
            public const string ExReasonCode = "ExReasonCode";
            public const string ExDescription = "ExDescription";
            public const string ExTimestamp = "ExTimestamp";
            public const string ProcessExitCode = "ProcessExitCode";
            public const string DeploymentStage = "DeploymentStage";
        }

        public static class Registry
        {
            public const string LegacyProductName = "LanvaRenMDM";
            /// <summary>
            /// Every *Path member in this class ends with a backslash, so a child name can be
            /// appended directly without adding a separator.
            /// </summary>
            public const string BasePath = @"Software\LanvaRenMDM\";
            public const string AppDeploymentAgentKey = "AppDeploymentAgent";
            /// <summary>
            /// This literal equals BasePath + AppDeploymentAgentKey + "\" but is not built from
            /// them, so all three must be edited together.
            /// </summary>
            public const string AppDeploymentAgentPath = @"Software\LanvaRenMDM\AppDeploymentAgent\";
            /// <summary>
            /// OperationQueueKey and CommonStoreKey reuse StoreNames, while the matching Path
            /// literals hard-code the same segments. Changing StoreNames.Queue alters
            /// OperationQueueKey but not OperationQueuePath.
            /// </summary>
            public const string OperationQueueKey = SfdConstants.StoreNames.Queue;
            public const string OperationQueuePath = @"Software\LanvaRenMDM\AppDeploymentAgent\Queue\";
            public const string CommonStoreKey = SfdConstants.StoreNames.Common;
            public const string CommonStorePath = @"Software\LanvaRenMDM\AppDeploymentAgent\Common\{00000000-0000-0000-0000-000000000000}\";
            /// <summary>
            /// Policy + "s" gives "Policies", which is the segment PolicyPath hard-codes.
            /// </summary>
            public const string PolicyKey = SfdConstants.StoreNames.Policy + "s";
            public const string PolicyPath = @"Software\LanvaRenMDM\AppDeploymentAgent\Policies\";
            /// <summary>
            /// FlagsPath is the same string as BasePath, and FeatureFlagsPath is the same string as
            /// CommonStorePath, so the two names in each pair address the same key.
            /// </summary>
            public const string FlagsPath = @"Software\LanvaRenMDM\"; // Default store is Registry root folder (base folder)
            public const string FeatureFlagsPath = @"Software\LanvaRenMDM\AppDeploymentAgent\Common\{00000000-0000-0000-0000-000000000000}\"; // Default store is Registry product root folder (LanvaRenMDM\Common\{00000000-0000-0000-0000-000000000000})
            /// <summary>
            /// A compile-time concatenation of LegacyProductName and "Tests".
            /// </summary>
            public const string ComponentTestFlagKey = LegacyProductName + "Tests";
            /// <summary>
            /// Builds "Software\LanvaRenMDMTests\".
            /// </summary>
            public const string ComponentTestFlagPath = @"Software\" + ComponentTestFlagKey + @"\";
        }

        /// <summary>
        /// These are only property names. The units and ranges in the trailing comments describe
        /// the values read under these names.
        /// </summary>
        public static class SysPropertyNames
        {
            // System Properties
            public const string VersionNT = "VersionNT";
            public const string VersionNT64 = "VersionNT64";                             // 1 =  x64; 0 = x32
            public const string TerminalServer = "TerminalServer";
            public const string NTProductType = "NTProductType";                         // 1 = Workstation; 2 = Domain Controller; 3 = Server
            public const string WindowsBuild = "WindowsBuild";
            public const string SystemLanguageId = "SystemLanguageId";
            public const string PhysicalMemory = "PhysicalMemory";                       // MB
            public const string AvailPhysMem = "AvailPhysMem";                           // MB
            public const string DevicePowerLevel = "DevicePowerLevel";                   // 1-100, 1 = low power
            public const string System64Folder = "System64Folder";                       // Eg.: \Windows\System32. Only valid on 64-bit windows. NULL on 32-bit windows.
            public const string SystemFolder = "SystemFolder";                           // Eg.: \Windows\System32 (x64 Windows) or \Whindows\SysWOW64 (x86 Windows)
            public const string ProgramFilesFolder = "ProgramFilesFolder";               // Eg.: % Windir %\Program Files (x64 Windows) or % Windir %\Program Files (x86) (x64 windows)
            public const string ProgramFiles64Folder = "ProgramFiles64Folder";           // Eg.:  previous.  
        }

        public static class Xml
        {
            public static class DeploymentManifest
            {
                /// <summary>
                /// nameof gives upper-case strings identical to the identifiers, so each constant
                /// equals its own name; for example, CONDITION is "CONDITION".
                /// </summary>
                public const string UPGRADECODE = nameof(UPGRADECODE);
                public const string PRODUCTCODE = nameof(PRODUCTCODE);
                public const string CONDITION = nameof(CONDITION);
            }
        }
    }
}
