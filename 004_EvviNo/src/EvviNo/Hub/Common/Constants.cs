/*
 * Gathers the values the hub's other code shares: registry key paths and value names, command and
 * notification group names, server version strings, installer file names and paths, and composite
 * format strings for string.Format. Most members are const, so their values are compiled into each
 * calling assembly, and callers must be rebuilt to see a change. The static readonly fields are
 * computed once, when the class is first used. Static members inherited from CommonConstants can
 * also be reached through this class. It also nests the job log messages and the
 * BaselineSampleSource enum.
 */
namespace EvviNo.Hub.Common
{
    using System;
    using System.IO;

    public class Constants : CommonConstants
    {
        /// <summary>
        /// Static readonly rather than const because Guid.ToString() runs at run time. It yields
        /// the lower-case "D" form: 32 hex digits in five hyphen-separated groups. Ordinal
        /// comparisons against other GUID strings depend on that casing.
        /// </summary>
        public static readonly string EmptyGuidString = Guid.Empty.ToString();

        /// <summary>
        /// Gets the UUID for the tenant - A7E3F83E-AE0F-4A7E-BEB6-75C66989E987.
        /// </summary>
        public static readonly Guid TenantUuid = Guid.Parse("A7E3F83E-AE0F-4A7E-BEB6-75C66989E987");

        public const string PowerCondition = "PowerCondition";

        #region AssignedAccess/SingleAppMode

        public const string SingleAppMode = "SingleAppMode";

        public const int SingleAppModeNotificationTimeOut = 30;

        public const string SetAssignedAccessType = "SetAssignedAccess";

        public const string ClearAssignedAccessType = "ClearAssignedAccess";

        /// <summary>
        /// Holds the same value name as MdmEoboUserSid. Changing one without the other would send
        /// callers to two different registry values.
        /// </summary>
        public const string EoBoUserSecurityIdentifierRegKey = "MachineMDMEnrollmentUserSID";

        /// <summary>
        /// Composite format where {0} is the app name and {1} the user SID. For example,
        /// string.Format(SetSingleAppModeCommand, "App", "S-1-5-21-1") gives "Set-AssignedAccess
        /// -AppName App -UserSID S-1-5-21-1".
        /// </summary>
        public const string SetSingleAppModeCommand = "Set-AssignedAccess -AppName {0} -UserSID {1}";
        #endregion

        public const string SslSubjectName = "SslClientSearchCriteria";

        /// <summary>
        /// Differs from SslSubjectName only by the extra "Cert", so reading the value under the
        /// wrong name returns nothing rather than failing.
        /// </summary>
        public const string SslSubjectNameWindows10 = "SslClientCertSearchCriteria";

        public const string EnrollmentStateKey = "EnrollmentState";

        public const string EnrollmentTypeKey = "EnrollmentType";

        #region Registry Path

        public const string UPN = "UPN";

        public const string SID = "SID";

        /// <summary>
        /// Registry paths here carry no hive name, so they must be opened beneath a base key such
        /// as one from RegistryKey.OpenBaseKey.
        /// </summary>
        public const string EnrollmentKeyPathWindows10 = "SOFTWARE\\Microsoft\\Enrollments";

        /// <summary>
        /// Windows registry key names are case-insensitive, so this mixed casing opens the same key
        /// as the upper-case spelling.
        /// </summary>
        public const string EoBoUserRegPath = "SoftWare\\Policies\\MicroSoft\\Windows\\CurrentVersion\\MDM";

        public const string EnrollmentCertSubjectPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MDM\Lanvaren";
        public const string EnrollmentCertSubjectPathWindows10 = @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts";

        /// <summary>
        /// The registry path for MDM registry settings.
        /// </summary>
        public const string MdmRegistryPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MDM";

        /// <summary>
        /// The registry path for Windows Mobile version registry settings.
        /// </summary>
        public const string WindowsCurrentVersionPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// The device UDID registry key path.
        /// </summary>
        public const string DeviceUdidRegistryKeyPath = "SOFTWARE\\Microsoft\\Provisioning\\OMADM\\MDMDeviceID";

        /// <summary>
        /// The windows registry path for OS services.
        /// </summary>
        public const string WindowsServicesRegistryPath = "SYSTEM\\CurrentControlSet\\services\\";

        /// <summary>
        /// The LanvaRen service registry key path.
        /// </summary>
        public const string LanvaRenServiceKeyPath = @"SYSTEM\CurrentControlSet\services\LanvarenService";

        /// <summary>
        /// Spelled out in full rather than built from WindowsServicesRegistryPath. A change to the
        /// services root must be made in both places.
        /// </summary>
        public const string NetLogonDomainJoinRegistryPath = @"SYSTEM\CurrentControlSet\services\Netlogon\JoinDomain";
        /// <summary>
        /// The machine MDM enrollment user SID key name.
        /// </summary>
        public const string MdmEoboUserSid = "MachineMDMEnrollmentUserSID";

        /// <summary>
        /// The enrolled user SID key name.
        /// </summary>
        public const string MdmUserSid = "EnrolledUserSID";

        /// <summary>
        /// The GUID of the device.
        /// </summary>
        public const string UdidKeyName = "DeviceClientId";

        public const string CustomEnrollmentCompletePage = "CustomEnrollmentCompletePage";

        #endregion

        public const int WindowsRTDevice = 12;

        /// <summary>
        /// Kept as a string, so a caller needing a number must parse it; int.Parse gives 15000.
        /// </summary>
        public const string SystemTrayNotificationTimeOut = "15000";

        /// <summary>
        /// Joined with MicrosoftCertificateName by "=", it forms the subject component
        /// "CN=Microsoft Corporation".
        /// </summary>
        public const string MicrosoftCertificateKey = "CN";

        public const string MicrosoftCertificateName = "Microsoft Corporation";

        public const string WinAgentTrayIcon = "EvviNo Intelligent Hub";

        /// <summary>
        /// Equals WinAgentTrayIcon plus the suffix " - New Notifications". Changing the base text
        /// means changing both.
        /// </summary>
        public const string WinAgentTrayIconWithNotification = "EvviNo Intelligent Hub - New Notifications";

        public const string OldProductCode = "{E23590F8-6B72-4E0A-BD89-89CAFAFB259E}";

        public const string AdNotAvailableExcpetion = "AdNotAvailableExcpetion";

        /// <summary>
        /// Gets user handle.
        /// </summary>
        public const string UserHandle = @"User";

        public const string DirectInternet = @"DIRECT";

        public const string TriggerReassignment = "TriggerReassignment";

        #region Pin Transfer

        public const string StartupPinTransferPipe = "StartupPinTransfer";

        public const string BitlockerStartPasswordPrompt = "BitLockerStartupPassword";

        public const string BitlockerMinPinLength = "BitlockerMinPinLength";

        public const string BitlockerMinPasswordLength = "BitlockerMinPasswordLength";

        public const string BitlockerRecoveryRemoval = "BitlockerRecoveryRemoval";

        public const string BitlockerToGoPasswordPrompt = "BitlockerToGoPasswordPrompt";

        #endregion

        #region Command

        /// <summary>
        /// Command names are compared as exact strings, so any change in case or spelling must
        /// match the value the sender uses.
        /// </summary>
        public const string SyncNowCommand = @"SyncNow";

        public const string RepairDeemCommand = "RepairDeem";

        public const string BitlockerSubscribe = "BitlockerSubscribe";

        public const string I2CSubscribe = "I2CSubscribe";

        public const string BitlockerEnforce = "BitlockerEnforce";

        #endregion Command

        /// <summary>
        /// Starts with a backslash, so it is meant to be appended to a directory path that has no
        /// trailing separator. Path.Combine treats a second argument starting with "\" as rooted
        /// and drops the first part.
        /// </summary>
        public const string ProductPsExecutionErrorFileLocation = @"\producterror.txt";

        #region Registry path

        /// <summary>
        /// These feature keys end with a backslash, so a subkey name can be appended directly. For
        /// example, LanvaRenFeatureRegistry + "X" gives "SOFTWARE\LANVAREN\Feature\X".
        /// </summary>
        public const string LanvaRenProxyHostRegistry = @"SOFTWARE\LANVAREN\ProxyHost\";

        public const string LanvaRenFeatureRegistry = @"SOFTWARE\LANVAREN\Feature\";

        public const string ReapplyFeatureRegistry = @"SOFTWARE\LANVAREN\ReapplyBaseline\";

        /// <summary>
        /// Value names under ReapplyFeatureRegistry are lower case. Registry value names are
        /// case-insensitive, so a differently cased lookup still matches.
        /// </summary>
        public const string ReapplyInterval = @"interval";

        public const string ReapplyIntervalInMinutes = @"intervalminutes";

        public const string PolicyApplyOrder = @"policyapplyorder";

        /// <summary>
        /// Discover Proxy Key.
        /// </summary>
        public const string DiscoverProxyFeatureKey = "DiscoverProxy";

        public const string ReSyncTimeFeatureKey = "ReSyncTime";

        public const string UserUuidString = "UserUuid";

        public const string StatusString = "Status";

        // Registry path to check if the DDA Event Code need to be reported to DRANERIO with VendorCode
        public const string PersistenceStatusFeatureKey = "PersistenceStatusFeature";
        public const string BitsAdminFeatureKey = "BitsAdmin";

        #endregion Registry path

        #region Sample names

        public const string UnenrollCommand = @"Unenroll";

        public const string DeviceWipeCommand = @"DeviceWipe";

        public const string ComplianceFailureCommand = @"ComplianceFailure";

        /// <summary>
        /// The value is "Enroll", not "SilentEnroll", and matching uses the value.
        /// </summary>
        public const string SilentEnrollDeviceCommand = @"Enroll";

        #endregion

        #region Release Versions

        public const string Fp3ReleaseVersion = "9.2.3.0";

        public const string ServerVersion1903 = "19.3.0.0";

        public const string ServerVersion1910 = "19.10.0.0";

        public const string ServerVersion2009 = "20.09.0.0";

        public const string ServerVersion2010 = "20.10.0.0";

        public const string ServerVersion2206 = "22.06.0.0";

        public const string ServerVersion2310 = "23.10.0.0";

        public const string ServerPatchVersion2408 = "24.08.0.0";

        public const string ServerVersion2410 = "24.10.0.0";

        public const string ServerVersion2502 = "25.02.0.0";

        public const string ServerVersion2506P5 = "25.06.0.5";

        public const string ServerVersion2602 = "26.2.0.0";

        #endregion

        #region DCU

        public const string DellCommandUpdateProductName = "Dell Command | Update";

        public const string DcuPolicyXmlFile = @"policy.xml";

        /// <summary>
        /// Data path where DCU stores user ProfileId and example: ProgramData\Dell\UpdateService
        /// </summary>
        public const string DcuProgramDataPath = @"ProgramData\Dell\UpdateService";

        public const string DcuCliExeFile = "dcu-cli.exe";

        /// <summary>
        /// Both activity log paths, like DcuProgramDataPath, have no drive. They need a root in
        /// front, for example Path.Combine(Path.GetPathRoot(Environment.SystemDirectory),
        /// Dcu31ActivityLogFile).
        /// </summary>
        public const string Dcu24ActivityLogFile = @"ProgramData\Dell\CommandUpdate\ActivityLog.xml";

        public const string Dcu31ActivityLogFile = @"ProgramData\Dell\UpdateService\Log\Activity.log";

        #endregion

        #region Deem

        public const string MdmregistrationLibrary = @"mdmregistration.dll";

        /// <summary>
        /// Matches the file name at the end of DeployCommandFilePath. It does not match the one in
        /// NewDeployCommandFilePath, whose product segment differs.
        /// </summary>
        public const string DeployCmdFilename = @"EvteTo.Hub.SfdAgent.DeployCmd.exe";

        public const int UserPrincipalNameMaxLength = 200;

        public const string TempStagingEmail = @"staging@staging.example";

        #endregion

        #region BitLocker

        public const string RecoveryKeyString = "RecoveryKey";

        #endregion

        /// <summary>
        /// Both extensions include the leading dot, the same form Path.GetExtension returns.
        /// ".DEMConfig" is mixed case, so an ordinal comparison needs the same casing.
        /// </summary>
        public const string ZipFileExtension = ".zip";

        public const string DemFileExtension = ".DEMConfig";

        #region DellBiosAttestation
        public const string DellBiosAttestationUpgradeCode = @"{ABA4A047-863B-4CE0-8643-D6E4EF4ED6CA}";

        public const string DellTrustedDeviceAgentUpgradeCode = @"{0B0C1830-AEDB-481E-A54A-E473DE7DD2A3}";

        public const string SfdUpgradeCode = @"{62F84AB0-E209-4311-B1E5-57178C1F8A1E}";

        public const string RebootNotificationGroup = "RestartNot";

        public const string DellBiosAttestationExeName = "Dell.SecurityCenter.Agent.Console.exe";

        public const string DellTrustedDeviceAgentExeName = "Dell.TrustedDevice.Service.Console.exe";

        /// <summary>
        /// Format with {0} as the nonce. string.Format(DellBiosAttestationExecuteArgs, "abc") gives
        /// "-headless -noncestring abc".
        /// </summary>
        public const string DellBiosAttestationExecuteArgs = "-headless -noncestring {0}";

        public const string DellCertificateSubject = "CN=Dell Technologies Inc";

        // LTS builds contain an expired DELL subject. This constant holds the deprecated values.
        public const string LegacyDellCertificateSubject = "CN=Dell Inc";

        public const string TimeNotificationGroup = "TimeNotif";

        public const string UnknownUserId = "UnknownUserId";
        #endregion

        #region DellSed
        /// <summary>
        /// A byte const. Adding it to another byte produces an int, so storing the sum back into a
        /// byte needs a cast; 100 + 5 gives 105.
        /// </summary>
        public const byte BiosAttestationDiagnosticCodeOffset = 100;
        #endregion

        #region Deem
        public const string SfdComponentInstallerPath = "Sfd";

        public const string DeemComponentInstallerPath = "Deem";

        public const string DeemProductName = "Renvivan EvviNo Experience Management";

        public const string DeemComponentInstallerName = "Renvivan-Telemetry-Agent.exe";
        #endregion

        #region Telemetry Agent Infra
        public const string TelemetryAgentConnectionString = "vmwosqext.em";
        #endregion

        /// <summary>
        /// One of five distinct PowerShell executor command names, with PowershellExecutorCommand,
        /// PowershellExecutorStdinCommand, PowershellExecutorAdminStdinCommand and
        /// PowershellExecutorAdminCommand. A handler must match each name exactly.
        /// </summary>
        public const string PowershellExecutorAdminCommandV2 = "ExecutePowershellAdminV2";

        public const string DellBiosAttestationResultFile = "ProgramData\\Dell\\BiosVerification\\result.json";

        public const int TimeoutForDellPowerShellSript = 120;//120 seconds

        /// <summary>
        /// The two parts are joined by an underscore; string.Format(ProductsJobLogsFileNameFormat,
        /// "12", "7") gives "12_7.txt".
        /// </summary>
        public const string ProductsJobLogsFileNameFormat = "{0}_{1}.txt";

        public const string DeemSubType = "DEEM";

        public const string LoadedOnlyDeviceContext = "LoadedOnlyDeviceContext";

        /// <summary>
        /// Result texts for provisioning jobs. ErrorCheckDeviceLogs and ErrorIpcCommunicationFailed
        /// differ only in capitalization, so only an ordinal, case-sensitive comparison tells them
        /// apart.
        /// </summary>
        public class ProvisionJobLogs
        {
            public const string JobExecutedSuccessfully = "Job Executed Successfully";

            public const string ErrorCheckDeviceLogs = "Execution Failed. Please check device logs for more details.";

            public const string ErrorIpcCommunicationFailed = "Execution Failed. Please Check Device Logs for more Details.";

            public const string ErrorFileNotFound = "Execution Failed. File Not Found.";

            public const string ErrorUnableToLaunchProcess = "Failed to start the process. Please check Device Logs.";

            public const string ErrorTimeOut = "The process could not be monitored for execution status, as the max time out has been reached.";
        }

        /// <summary>
        /// Every member has an explicit value, so reordering the list leaves the numbers unchanged.
        /// The values run without gaps from 0 to 17.
        /// </summary>
        public enum BaselineSampleSource
        {
            SyncNowCommand = 0,
            BaselineQueryCommand = 1,
            ScheduledSample = 2,
            MultiUserForceReapply = 3,
            RegularApply = 4,
            Reapply = 5,
            ApplyOnlyMissingUserPolicies = 6,
            DeviceReboot = 7,
            UserLogOn = 8,
            OnPcRefreshSuccessEvent = 9,
            PrerequisiteFailure = 10,
            BackupFailedOrLgpoMissing = 11,
            ClearSync = 12,
            CruiseControl = 13,
            SignInMissingPoll = 14,
            SyncFlow = 15,
            // The sources of the pending reboot and logout updates (next free numbers: the code does not settle them).
            ApplyBaselinesPendingReboot = 16,
            /// <summary>
            /// Casting 18 or any higher int to this enum gives a value with no named member, and
            /// Enum.IsDefined returns false for it.
            /// </summary>
            ApplyBaselinesPendingLogout = 17,
        }

        /// <summary>
        /// The separator is appended to Environment.SystemDirectory before taking its root. With
        /// "C:\Windows\system32" the root is "C:\", giving "C:\Program
        /// Files\EvteTo\SfdAgent\EvteTo.Hub.SfdAgent.DeployCmd.exe".
        /// </summary>
        public static readonly string DeployCommandFilePath = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar),
            "Program Files\\EvteTo\\SfdAgent\\EvteTo.Hub.SfdAgent.DeployCmd.exe");

        /// <summary>
        /// Computed from the same drive root as DeployCommandFilePath. Only the product folder and
        /// file name differ, so the two fields point at separate install locations.
        /// </summary>
        public static readonly string NewDeployCommandFilePath = Path.Combine(
            Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar),
            "Program Files\\EvviNo\\SfdAgent\\EvviNo.Hub.SfdAgent.DeployCmd.exe");

        public const string DellDeploymentAgentRegistryKey = @"SOFTWARE\Dell\Deployment Agent\";

        public const string RegistryWorkflowStatusReportingPath = @"SOFTWARE\LanvaRen\FreeStyle";

        /// <summary>
        /// A subkey of RegistryWorkflowStatusReportingPath.
        /// string.Format(RegistryWorkflowProgressStatusReportingPath, "A") gives
        /// "SOFTWARE\LanvaRen\FreeStyle\A".
        /// </summary>
        public const string RegistryWorkflowProgressStatusReportingPath = @"SOFTWARE\LanvaRen\FreeStyle\{0}";

        public const string PersistenceStatusRegistryKey = "DDAStatus";

        /// <summary>
        /// These three AppData paths nest, each inside the next shorter one. They have no user
        /// folder in front, so a profile directory must be combined ahead of them.
        /// </summary>
        public const string GoogleJsonFileLocation = @"AppData\Local\Google\Endpoint Verification\accounts.json";

        public const string GoogleEvDirectory = @"AppData\Local\Google\Endpoint Verification";

        public const string GoogleDirectory = @"AppData\Local\Google";

        public const string GoogleEvPartnerType = "Google";

        public const string DefaultConnectionSettings = "DefaultConnectionSettings";

        public const string FinalStatusString = "FinalStatus";

        /// <summary>
        /// Given without ".exe", the form Process.GetProcessesByName expects.
        /// </summary>
        public const string WindowsExplorerProcessName = "explorer";

        public const string AppExecDeferralNotificationGroup = "AppExecDeferralNotificationGroup";

        public const string DeployCmdVersionArgument = "/version";

        public const string AppDeploymentNotificationGroup = "AppDeploymentNotif";

        public const string EncryptionStatusNotificationGroup = "EncryptionStatusNotif";

        public const string PowershellExecutorCommand = "ExecutePowershell";

        public const string PowershellExecutorStdinCommand = "ExecutePowershellStdin";

        public const string PowershellExecutorAdminStdinCommand = "ExecutePowershellAdminStdin";

        public const string PowershellExecutorAdminCommand = "ExecutePowershellAdmin";

        public const string NodeCacheRootPath = @"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP";

        /// <summary>
        /// DeviceNodeCacheBasePath plus "\{0}", where {0} is the node name; the result is a subkey
        /// of the base path.
        /// </summary>
        public const string DeviceNodeCachePath = @"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\Device\LanvaRenMDM\Nodes\{0}";

        public const string DeviceNodeCacheBasePath = @"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\Device\LanvaRenMDM\Nodes";

        /// <summary>
        /// {0} fills the segment that the device path fixes as "Device", and {1} is the node.
        /// string.Format(UserNodeCachePath, "U", "N") gives "...\CSP\U\LanvaRenMDM\Nodes\N".
        /// </summary>
        public const string UserNodeCachePath = @"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\{0}\LanvaRenMDM\Nodes\{1}";

        public const string UserNodeCacheBasePath = @"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\{0}\LanvaRenMDM\Nodes";

        public const string AppDeploymentAgentPath = @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent";

        /// <summary>
        /// Value names read under one node cache subkey built from the paths above.
        /// </summary>
        public const string NodeCacheExpectedValueKey = "ExpectedValue";

        public const string NodeCacheNodeUriKey = "NodeUri";

        public const string DependencyValueName = "ReferencedDependencies";

        /// <summary>
        /// Same string as CommonSfdRegistry, so both names refer to one registry key.
        /// </summary>
        public const string SfdFeatureFlagPath = @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\Common\{00000000-0000-0000-0000-000000000000}";

        public const string WorkflowOverideType = "Workflow";

        public const string BlockedWorkflowExecutor = "IBlockedWorkflowExecutor";

        public const string FailedWorkflowExecutor = "IFailedWorkflowExecutor";

        public const string InProgressWorkflowExecutor = "IStuckInProgressWorkflowExecutor";

        /// <summary>
        /// Custom DateTime format. "T" and "Z" are not format specifiers, so they are copied
        /// literally, and ToString does not convert the value to UTC first.
        /// </summary>
        public const string UniversalTimeFormat = "yyyy-MM-ddTHH:mm:ssZ";

        /// <summary>
        /// Uses an environment variable, so it needs Environment.ExpandEnvironmentVariables before
        /// use as a path. Windows matches variable names case-insensitively.
        /// </summary>
        public const string HubDataPath = @"%programdata%\Lanvaren\UnifiedAgent\Data";

        public const string AppResourceTag = "Windows10.InstallApplication";

        public const string ProfileResourceTag = "Windows10.InstallProfile";

        /// <summary>
        /// The removal tags start with "Windows." while the install tags start with "Windows10.". A
        /// prefix test on "Windows10." does not match removals.
        /// </summary>
        public const string AppResourceUninstallTag = "Windows.RemoveApplication";

        public const string ProfileResourceUninstallTag = "Windows.RemoveProfile";

        public const string ScriptResourceTag = "Windows10.ExecuteScript";

        public const string DomainJoinResourceTag = "Windows10.ExecuteOfflineDomainJoin";

        public const string RunSensorResourceTag = "RunSensor";

        public const string ExtendedDeviceInventoryResourceTag = "Windows10.GetExtendedDeviceInventory";

        public const string WorkflowSource = "Workflow";

        public const string BlockedByComplianceErrorMessage = "Blocked by Compliance";

        public const string DeletedWorkflowSource = "DeletedWorkflow";

        /// <summary>
        /// Same value as UserHandle.
        /// </summary>
        public const string UserContext = "User";

        /// <summary>
        /// {0} is the context and {1} the deployment id. The braces round the id are
        /// percent-encoded as %7B and %7D, so the format string needs no {{ }} escaping.
        /// string.Format(TrackedResourcePathValue, "C", "id") ends in "%7Bid%7D".
        /// </summary>
        public const string TrackedResourcePathValue = "./{0}/Vendor/EvteTo/AppDeployment/Deployments/%7B{1}%7D";

        public const string TrackedResourcePathName = "Path";

        /// <summary>
        /// The starting number paired with the "count" value name in TrackedResourceCountKey.
        /// </summary>
        public const int TrackedResourceInitialPathCount = 0;

        /// <summary>
        /// Two placeholders filled in order to give the tracked resource key ending in "default".
        /// </summary>
        public const string EnterpriseResourceManagementKey = @"SOFTWARE\Microsoft\EnterpriseResourceManager\Tracked\{0}\{1}\default";

        public const string TrackedResourceCountKey = "count";

        public const string VersionIdentifier = "version_identifier";

        public const string PackageIdentifer = "package_identifier";

        public const string ContextIdentifier = "context_identifier";

        public const string Target = "target";

        public const string Version = "version";

        public const string ResourceType = "resourceType";

        public const string ResourceIdentifierType = "resourceIdentifierType";

        public const string ResourceIdentifier = "resourceIdentifier";

        public const string CommonSfdRegistry = @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\Common\{00000000-0000-0000-0000-000000000000}";

        public const string CommonHubPolicyRegistry = @"SOFTWARE\LanvaRen\Policy";

        /// <summary>
        /// A subkey of CommonHubPolicyRegistry.
        /// </summary>
        public const string ManageResourcesRegistry = @"SOFTWARE\LanvaRen\Policy\ManageResources";

        public const string KeepProfilesRegistryValue = "KeepProfiles";

        public const string KeepHubRegistryValue = "KeepHub";

        public const string KeepBaselinesRegistryValue = "KeepBaselines";

        public const string AccountIDKey = "AccountID";

        public const string TargetedUserSIDKey = "TargetedUserSID";

        public const string DranerioRequestIdHeaderName = "x-hub-requestid";

        /// <summary>
        /// 230 minutes is 3 hours 50 minutes.
        /// </summary>
        public const int AccessTokenValidityTimeInMinutes = 230;

        /// <summary>
        /// The well-known security identifier of the LocalSystem account.
        /// </summary>
        public const string SecurityLocalSystemRid = "S-1-5-18";

        public const string DeviceReassignmentToastGroup = "DrNotif";

        /// <summary>
        /// Header names and values come in pairs: AwVersion with AwVersionValue, and UserAgent with
        /// UserAgentValue.
        /// </summary>
        public const string AwVersion = "x-aw-sdk-version";

        public const string AwVersionValue = "5.9";

        public const string UserAgent = "User-Agent";

        public const string UserAgentValue = "Lanvaren";

        public const string RehydrateNativeProfileStatus = "RehydrateNativeProfileStatus";

        /// <summary>
        /// 90000 milliseconds is 90 seconds.
        /// </summary>
        public const int DefaultDeployCmdTimeoutMilliSeconds = 90000;

        public const int DomainJoinStatusTimeout = 10; // the value of timeout is specified in minutes.

        /// <summary>
        /// In the same unit as DomainJoinStatusTimeout, so 10 / 5 gives room for two retry
        /// intervals inside one timeout.
        /// </summary>
        public const int DomainJoinRetryInterval = 5; // the value of retry interval is specified in minutes.

        /// <summary>
        /// Each short name is followed by its display text with spaces.
        /// TargetedSystemUpdateDownload has only the display form.
        /// </summary>
        public const string Application = "Application";

        public const string ApplicationStatus = "Application Status";

        public const string TargetedSystemUpdate = "TargetedSystemUpdate";

        public const string TargetedSystemUpdateStatus = "Targeted System Update Status";

        public const string StepUpEnrollment = "StepUpEnrollment";

        public const string StepUpEnrollmentStatus = "Step-Up Enrollment Status";

        public const string TargetedSystemUpdateDownload = "Targeted System Update Download";
    }
}
