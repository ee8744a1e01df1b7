/*
 * Holds registry key paths, value names and format strings as compile-time string constants. No
 * path carries a hive prefix, so the caller chooses the root key when opening one. Many paths nest
 * under SOFTWARE\LANVAREN, so deleting that key with its subtree also removes them. Entries
 * containing {0} or {1} are composite format strings, and they name a real key or value only after
 * string.Format fills every placeholder.
 */
namespace EvviNo.Hub.Common
{
    /// <summary>
    /// Every member is const, so C# copies each value into the assemblies that reference it at
    /// compile time; a changed string reaches them only after they are rebuilt.
    /// </summary>
    public class RegistryConstant
    {
        /// <summary>
        /// Root of the agent's own keys; registry names ignore case, so SOFTWARE here and Software
        /// in other constants reach the same key.
        /// </summary>
        public const string LanvaRenSubKeyRegistryPath = @"SOFTWARE\LANVAREN";

        /// <summary>
        /// This is a sibling of SOFTWARE\LANVAREN rather than a child, so removing the LANVAREN
        /// subtree leaves this key in place.
        /// </summary>
        public const string LanvaRenSubKeyTempRegistryPath = @"SOFTWARE\LANVAREN_TEMP";

        /// <summary>
        /// Child of LanvaRenSubKeyRegistryPath, as is SystemEncryption below; both disappear when
        /// that parent is deleted with its subtree.
        /// </summary>
        public const string LanvaRenEncryptionSubKeyRegistryPath = @"SOFTWARE\LANVAREN\Encryption";

        public const string LanvaRenSystemEncryptionSubKeyRegistryPath = @"SOFTWARE\LANVAREN\SystemEncryption";

        /// <summary>
        /// This is the Run key: Windows starts the command line stored in each of its values when a
        /// user logs on.
        /// </summary>
        public const string StartUpRegistry = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Wow6432Node branch, where 64-bit Windows keeps the 32-bit registry view of the same Run
        /// key.
        /// </summary>
        public const string StartUpRegistryWow6432Node = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The BitLocker Express value names below are ones Windows reads from this FVE policy key.
        /// </summary>
        public const string BitlockerGroupPolicyRegistryKeys = @"SOFTWARE\Policies\Microsoft\Fve";

        /// <summary>
        /// Same policy value names under CurrentControlSet; this is a separate key from
        /// BitlockerGroupPolicyRegistryKeys, so a value written to one is not visible through the
        /// other.
        /// </summary>
        public const string BitlockerCurrentControlPolicyRegistryKeys = @"SYSTEM\CurrentControlSet\Policies\Microsoft\FVE";

        /// <summary>
        /// Image File Execution Options subkeys are named by executable file name, and Windows
        /// consults the matching subkey each time that executable starts; this one matches
        /// fveprompt.exe and the next matches fvenotify.exe.
        /// </summary>
        public const string BitlockerToGoDisablePromptRegistryKeys =
            @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options\fveprompt.exe";

        public const string BitlockerToGoDisableNotifyRegistryKeys =
            @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Image File Execution Options\fvenotify.exe";

        /// <summary>
        /// Native uninstall key: each subkey describes one installed program with value names such
        /// as DisplayName and DisplayVersion, listed in SamplingConstant.
        /// </summary>
        public const string Uninstall32RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Wow6432Node copy holding programs registered through the 32-bit view; listing installed
        /// programs on 64-bit Windows needs both this key and Uninstall32RegistryKey.
        /// </summary>
        public const string Uninstall64RegistryKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        public const string DcuV24RegistryPath = @"SOFTWARE\Dell\CommandUpdate";

        /// <summary>
        /// A bare name with no backslash, like many entries below; it only identifies a value or
        /// subkey relative to a key the caller already has open.
        /// </summary>
        public const string MessagingRegistryKey = "Messaging";

        public const string DcuV31RegistryPath = @"SOFTWARE\Dell\UpdateService\Clients\CommandUpdate\Preferences\Settings";

        /// <summary>
        /// Independent of DeviceReassignmentStateTrackingPath further down; the two are different
        /// keys under LANVAREN.
        /// </summary>
        public const string ReassignmentKey = @"SOFTWARE\LANVAREN\Reassignment";

        public const string DeviceCheckoutHistory = @"SOFTWARE\LANVAREN\DeviceCheckoutHistory";

        /// <summary>
        /// No backslash follows LANVAREN, so this names a key LANVARENLastAttempt directly under
        /// SOFTWARE, outside the LANVAREN subtree; Status below is built the same way.
        /// </summary>
        public const string LastAttempt = @"SOFTWARE\LANVARENLastAttempt";

        public const string Status = @"SOFTWARE\LANVARENStatus";

        // MDM
        public const string MdmDeviceIdRegistryPath = @"SOFTWARE\Microsoft\Provisioning\OMADM\MDMDeviceID";

        /// <summary>
        /// DeviceClientId and the HubDeviceClientId of AgentDeviceIdRegistryKey are distinct value
        /// names, so a value stored under one is never read through the other.
        /// </summary>
        public const string MdmDeviceIdRegistryKey = "DeviceClientId";

        public const string AgentDeviceIdRegistryKey = "HubDeviceClientId";

        public const string BackupUdidKey = "OMADM";

        // Refresh and re-initialize keys

        public const string RefreshRegistryKey = "Refresh";

        public const string ReinitializeRegistryKey = "Reinitialize";

        public const string EnrollmentStatusKey = @"SOFTWARE\LANVAREN\EnrollmentStatus";

        public const string EnrollmentStatusValueName = "Status";

        public const string SelectiveProfileStatusKey = @"SOFTWARE\LANVAREN\SelectiveProfileStatus";

        // Device Condition Sensors

        public const string SensorSubKeyRegistryPath = @"SOFTWARE\LANVAREN\Sensor";

        /// <summary>
        /// Format string with one placeholder: string.Format with argument 42 yields
        /// AllSensorsUnassignedForUser-42, and each distinct argument gives a distinct name.
        /// </summary>
        public const string AllSensorsUnassignedForUserRegistryKey = @"AllSensorsUnassignedForUser-{0}";

        // BITS Download
        public const string BITSDownloadJobsKey = @"SOFTWARE\LANVAREN\BITSDownloadJobs";

        /// <summary>
        /// {0} fills one path segment under OMADM\Accounts: argument A gives
        /// ...\Accounts\A\Protected\AddrInfo, and OmdmAccountConnInfoKey below takes the same
        /// segment to reach the sibling ConnInfo key.
        /// </summary>
        public const string OmdmAccountAddrInfoKey = @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts\{0}\Protected\AddrInfo";

        public const string OmdmAccountConnInfoKey = @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts\{0}\Protected\ConnInfo";

        /// <summary>
        /// Identical string to EnrollmentsKey; {0} selects one subkey of
        /// SOFTWARE\Microsoft\Enrollments.
        /// </summary>
        public const string UPNKey = @"SOFTWARE\Microsoft\Enrollments\{0}";

        // UEM Baselines
        public const string UemRegistryKey = @"SOFTWARE\LANVAREN\Baselines";

        public const string MigratedProfileStatusKey = @"SOFTWARE\LANVAREN\ProfilesMigration";

        public const string BaselineSampleHash = "SampleHash";

        public const string RebootResourcesRegistryPath = @"SOFTWARE\LANVAREN\Applications";

        public const string RebootDeadline = "Deadline";

        // Secure Launcher
        public const string EvviNoInstallRegistryPath = @"ActivatableClasses\Package";

        /// <summary>
        /// AppModelUnlock is the Windows key whose AllowAllTrustedApps value, set to 1, permits
        /// installing trusted app packages outside the Store.
        /// </summary>
        public const string SideLoadingRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\AppModelUnlock";

        public const string AllowAllTrustedApps = "AllowAllTrustedApps";

        // Bits Administrator
        public const string BitsAdminProxyKey = @"SOFTWARE\LANVAREN\BitsProxies";

        /// <summary>
        /// BitsAdminProxyKey is the parent of ManualProxyKey, AutoScriptProxyKey and
        /// AutoDetectProxyKey, and ManualProxyKey is the parent of this key, so deleting a parent
        /// with its subtree removes the keys nested in it.
        /// </summary>
        public const string AgentSettingsManualProxyKey = @"SOFTWARE\LANVAREN\BitsProxies\ManualProxy\AgentSettingsProxy";

        public const string ManualProxyKey = @"SOFTWARE\LANVAREN\BitsProxies\ManualProxy";

        public const string AutoScriptProxyKey = @"SOFTWARE\LANVAREN\BitsProxies\AutoScriptProxy";

        public const string AutoDetectProxyKey = @"SOFTWARE\LANVAREN\BitsProxies\AutoDetectProxy";

        public const string InetConnectionsKey =
            @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections";

        public const string InetSettingKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        // Offline Domain Join
        public const string OfflineDomainJoin = @"OfflineDomainJoin";

        public const string HasDomainJoinConfiguration = @"HasDomainJoinConfiguration";

        public const string DomainJoinTypeRegEntry = @"DomainJoinType";

        public const string DomainJoinConfigName = @"DomainJoinConfigName";

        public const string WorkGroup = @"WorkGroup";

        public const string EnableAdminRights = @"EnableAdminRights";

        public const string LocalUsername = @"LocalUsername";

        public const string DomainName = @"DomainName";

        public const string MachineNameFormat = @"MachineNameFormat";

        public const string OrganizationUnit = @"OrganizationUnit";

        public const string DomainJoinBlobGenerationRequestStatus = @"DomainJoinBlobGenerationRequestStatus";

        // Google EV Cache
        public const string GoogleEvCache = @"SOFTWARE\LANVAREN\GoogleEv";

        public const string ResourceIds = @"ResourceIds";

        // Windows OS Info
        public const string WindowsNTCurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public const string ProductName = "ProductName";

        public const string DisplayVersion = "DisplayVersion";

        public const string CurrentBuild = "CurrentBuild";

        public const string InstallationType = "InstallationType";

        /// <summary>
        /// UBR is the value under WindowsNTCurrentVersionKey holding the update build revision, the
        /// number after CurrentBuild: CurrentBuild 100 with UBR 5 forms build 100.5.
        /// </summary>
        public const string BuildVersion = "UBR";

        /// <summary>
        /// Relative path with no SOFTWARE prefix; it names an existing key only after being
        /// appended to a parent path, and RebootRequired below is the same.
        /// </summary>
        public const string RebootPending = @"Component Based Servicing\RebootPending";

        public const string RebootRequired = @"WindowsUpdate\Auto Update\RebootRequired";

        public const string SessionManager = @"SYSTEM\CurrentControlSet\Control\Session Manager";

        /// <summary>
        /// Multi-string value under SessionManager listing file renames and deletions that Windows
        /// carries out at the next restart.
        /// </summary>
        public const string PendingFileRenameOperations = "PendingFileRenameOperations";

        public const string SoftwarePolicyWindowsUpdate = @"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate";

        public const string SoftwarePolicyManagerDeviceUpdate = @"SOFTWARE\Microsoft\PolicyManager\current\device\Update";

        public const string WindowsUpdateServer = "WUServer";

        public const string UpdateServiceUrl = "UpdateServiceUrl";

        public const string BiosKey = @"HARDWARE\DESCRIPTION\System\BIOS";

        public const string SystemProductName = "SystemProductName";

        public const string AppxUserCurrentVersionKey = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages";

        // AppxService
        public const string DmDesktopAppsKey = @"SOFTWARE\Microsoft\EnterpriseDesktopAppManagement";

        // Always on VPN
        public const string EnterpriseResourceManagerKey = @"SOFTWARE\Microsoft\EnterpriseResourceManager\Tracked\{0}\{1}\default";

        public const string EvteToSfdAgentName = @"EvteTo SfdAgent";

        public const string EvviNoSfdAgentName = @"EvviNo SfdAgent";

        // Dsm
        public const string DsmRootPath = @"SOFTWARE\LANVAREN\DSM";

        public const string DsmLastSyncTimeValue = "LastSyncTime";

        public const string ConflictResolutionLastClearTimeValue = "ConflictResolutionLastClearTime";

        public const string DsmSupportedTypes = "DsmSupportedTypes";

        public const string DsmServerSupportedTypes = "DsmServerSupportedTypes";

        public const string DsmActionChangeEventReportingInterval = "DsmActionChangeEventReportingInterval";
        public const string DsmDRLEventReportingInterval = "DsmDRLEventReportingInterval";
        public const string DsmEventLogReportingInterval = "DsmEventLogReportingInterval";
        public const string DsmProfileBackoffTime = "DsmProfileBackoffTime";
        public const string DsmAppBackoffTime = "DsmAppBackoffTime";
        public const string DsmWfOverridesScheduledMigrationTimeForApps = "DsmWfOverridesScheduledMigrationTimeForApps";
        public const string DsmWfOverridesScheduledMigrationTimeForProfiles = "DsmWfOverridesScheduledMigrationTimeForProfiles";

        // Seeded Resource Cache
        public const string SeededResourcesCachePath = @"SOFTWARE\LANVAREN\DSM\SeededResources";

        // Entilements Cache
        public const string SeededResourcesValue = "SeededResources";

        public const string EnrollmentsKey = @"SOFTWARE\Microsoft\Enrollments\{0}";

        /// <summary>
        /// Child of DsmRootPath, like SeededResourcesCachePath and WorkflowMigrationStatus, so all
        /// three go when the DSM key is deleted with its subtree.
        /// </summary>
        public const string EntitledResourcesCachePath = @"SOFTWARE\LANVAREN\DSM\Entitlements";

        public const string EntitledResources = "EntitledResources";

        public const string LastUpdatedTime = "LastUpdatedTime";

        public const string RebootTimeOverride = "RebootTimeOverride";

        // App Deployment Agent (ADA)
        public const string AppManifestKey = @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\AppManifests\{0}";

        /// <summary>
        /// Rooted at SOFTWARE\LanvaRenMDM, a different key from SOFTWARE\LANVAREN, as is
        /// AppManifestKey above; {0} picks one manifest subkey in each.
        /// </summary>
        public const string ContentManifestKey = @"SOFTWARE\LanvaRenMDM\AppDeploymentAgent\ContentManifests\{0}";

        public const string OfficeAppKey = @"SOFTWARE\Microsoft\OfficeCSP";

        // Seeded user silent path
        public const string UserProfileListKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";

        /// <summary>
        /// Under each per-profile subkey of UserProfileListKey this value holds the profile folder;
        /// NTUSER.DAT in that folder is the file containing that user's registry hive.
        /// </summary>
        public const string UserProfileImagePath = @"ProfileImagePath";

        public const string UserRegDataFileName = @"NTUSER.DAT";

        // Workflow migration status
        public const string WorkflowMigrationStatus = @"SOFTWARE\LANVAREN\DSM\WorkflowMigration";

        /// <summary>
        /// Equals the last segment of WorkflowMigrationStatus.
        /// </summary>
        public const string WorkflowMigrationStatusKeyName = "WorkflowMigration";

        public const string AppsMigrationStatus = @"AppsMigrationStatus";

        public const string ProfilesMigrationStatus = @"ProfilesMigrationStatus";

        public const string AppsMigrationStatusUpdatedAt = @"AppsMigrationStatusUpdatedAt";

        /// <summary>
        /// The string is ProfilessMigrationStatusUpdatedAt, with a doubled s, unlike
        /// ProfilesMigrationStatus; any value written through this constant carries that exact
        /// name, so altering the string leaves earlier values unread.
        /// </summary>
        public const string ProfilesMigrationStatusUpdatedAt = @"ProfilessMigrationStatusUpdatedAt";

        // AW SYSTEM ENCRYPTION
        public const string LanvaRenSystemInstallerSubKeyRegistryPath = @"SOFTWARE\LANVAREN\Installer";

        public const string LastServiceStartupTime = @"LastServiceStartupTime";

        public const string IsServiceStartingAfterOsRestarted = @"IsServiceStartingAfterOsRestarted";

        // Tunnel related registries
        public const string LegacyTunnelClient = @"Software\EvteTo, Inc.\EvteTo Tunnel\HubCommunication";

        public const string TunnelClient = @"Software\EvviNo Tunnel\Tunnel\HubCommunication";

        public const string ClientSettingsForTunnel = @"HubClientSettings";

        // Win64 Setup/Update Scheduled Task
        public const string IsIntelDeviceProvisioned = @"IsIntelDeviceProvisioned";

        /// <summary>
        /// The last segment of this key and the IsIntelDeviceProvisioned value name are the same
        /// string.
        /// </summary>
        public const string IntelDeviceProvisionedRegistryPath = @"SOFTWARE\LANVAREN\IsIntelDeviceProvisioned";

        // Cellular GroupPolicy
        public const string WcmGroupPolicy = @"SOFTWARE\Policies\Microsoft\Windows\WcmSvc\GroupPolicy";

        public const string RoamingBlocked = @"fRoamingBlocked";

        public const string RoamingPolicyForPhone = @"SOFTWARE\Microsoft\WwanSvc\RoamingPolicyForPhone\{0}";

        public const string InternetAlwaysOn = @"InternetAlwaysOn";

        public const string DeployCmdTimeoutMilliSecondsRegistryKey = @"DeployCmdTimeoutMilliSeconds";

        public const string DeviceEventLogReportingInterval = @"DeviceEventLogReportingInterval";

        public const string DeviceEventLogReportingCount = @"DeviceEventLogReportingCount";

        // DeviceReassignment
        public const string DeviceReassignmentStateTrackingPath = @"SOFTWARE\LANVAREN\DeviceReassignment";
        public const string DeviceReassignmentStateKey = @"DeviceReassignmentState";
        public const string ForceDeviceReassignmentStateValue = @"ForceDeviceReassignment";

        //SafeFlush Message key
        public const string BaselinesResourcesUnassignedKey = "Baselines";

        #region BitLocker Express

        /// <summary>
        /// Under an Image File Execution Options subkey, Windows treats a Debugger value as the
        /// command to launch in place of that executable.
        /// </summary>
        public const string Debugger = @"Debugger";

        public const string EnableBDEWithNoTPM = @"EnableBDEWithNoTPM";

        /// <summary>
        /// The OS, FDV and RDV prefixes follow BitLocker's policy names for the operating-system
        /// drive, fixed data drives and removable data drives.
        /// </summary>
        public const string FDVEncryptionType = @"FDVEncryptionType";

        public const string FDVEnforcePassphrase = @"FDVEnforcePassphrase";

        public const string FDVPassphrase = @"FDVPassphrase";

        public const string FDVPassphraseComplexity = @"FDVPassphraseComplexity";

        public const string FDVPassphraseLength = @"FDVPassphraseLength";

        public const string MinimumPIN = @"MinimumPIN";

        public const string OSEnablePrebootInputProtectorsOnSlates = @"OSEnablePrebootInputProtectorsOnSlates";

        public const string OSEncryptionType = @"OSEncryptionType";

        public const string OSPassphrase = "OSPassphrase";

        public const string OSPassphraseASCIIOnly = @"OSPassphraseASCIIOnly";

        public const string OSPassphraseComplexity = @"OSPassphraseComplexity";

        public const string OSPassphraseLength = @"OSPassphraseLength";

        public const string RDVAllowBDE = @"RDVAllowBDE";

        public const string RDVAllowUserCert = @"RDVAllowUserCert";

        public const string RDVConfigureBDE = @"RDVConfigureBDE";

        public const string RDVDenyWriteAccess = @"RDVDenyWriteAccess";

        public const string RDVEncryptionType = @"RDVEncryptionType";

        public const string RDVEnforcePassphrase = @"RDVEnforcePassphrase";

        public const string RDVPassphrase = @"RDVPassphrase";

        public const string RDVPassphraseComplexity = @"RDVPassphraseComplexity";

        public const string RDVPassphraseLength = @"RDVPassphraseLength";

        public const string RDVRecovery = @"RDVRecovery";

        public const string RDVRecoveryKey = @"RDVRecoveryKey";

        public const string RDVRecoveryPassword = @"RDVRecoveryPassword";

        public const string RecoveryKeyMessage = @"RecoveryKeyMessage";

        public const string RecoveryKeyMessageSource = @"RecoveryKeyMessageSource";

        public const string RecoveryKeyURL = @"RecoveryKeyURL";

        public const string UseAdvancedStartup = @"UseAdvancedStartup";

        public const string UseEnhancedPin = @"UseEnhancedPin";

        public const string UseTPM = @"UseTPM";

        public const string UseTPMKey = @"UseTPMKey";

        public const string UseTPMKeyPin = @"UseTPMKeyPin";

        public const string UseTPMPIN = @"UseTPMPIN";

        /// <summary>
        /// {0} comes before Software and the format adds no hive, so the result is a full path only
        /// when {0} names a key holding its own Software subtree; TouchSubKeyFormat works the same
        /// way.
        /// </summary>
        public const string SystemPolicySubKeyFormat = @"{0}\Software\Microsoft\Windows\CurrentVersion\Policies\System";
        public const string TouchSubKeyFormat = @"{0}\Software\Microsoft\Wisp\Touch";
        #endregion
    }
}
