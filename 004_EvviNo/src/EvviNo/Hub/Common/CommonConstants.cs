/*
 * Defines the names and fixed settings the agent shares across its processes: Windows service,
 * process and executable names, bundle and package identifiers, registry subkey paths, database
 * and manifest file names, IPC names, launch URI schemes, retry counts and chunk sizes. Constants
 * are grouped by area, with nested static classes for component tests, configuration overrides,
 * flags, UI launch options, log upload and updates. Apart from compile-time concatenations, the
 * only value built at run time is DefaultAgentInstallPath, which picks the Program Files folder
 * that matches the process bitness.
 */
using System;
using System.IO;
using EvviNo.Hub.Shared;

namespace EvviNo.Hub.Common
{
    public class CommonConstants : CommonConstantsBase
    {
        /// <summary>
        /// Windows services are opened by this key name. The display name on the next line is only
        /// the label shown in service listings.
        /// </summary>
        public const string WindowsServiceName = "LanvarenService";
        public const string WindowsServiceDisplayName = "Lanvaren Service";
        public const string WindowsAgentName = "EvviNo Intelligent Hub Installer";
        /// <summary>
        /// Each ProcessName omits .exe, which is the form Process.GetProcessesByName takes. The
        /// matching ExecutableName adds the extension for file paths.
        /// </summary>
        public const string IpcProcessName = "JalsaTro";
        public const string IpcExecutableName = "JalsaTro.exe";
        public const string ServiceProcessName = "TaskScheduler";
        public const string ServiceExecutableName = "TaskScheduler.exe";
        public const string Win32AgentIpcProcessName = "Win32AgentIPC";
        public const string Win32AgentIpcExecutableName = "Win32AgentIPC.exe";
        public const string UpdaterProcessName = "VELVEREN.WinPC.Updater";
        public const string UpdaterExecutableName = "VELVEREN.WinPC.Updater.exe";
        /// <summary>
        /// IPC server names, which are distinct from the process names above even where they share
        /// a stem.
        /// </summary>
        public const string IpcServerName = "JalsaTroProcessor";
        public const string SystemIpcServerName = "TaskSchedulerIpcProcessor";
        public const string CertificateWinFormProcessName = "CertificateWinForm";
        public const string CertificateWinFormExecutableName = "CertificateWinForm.exe";
        public const string AWACMClientProcessName = "AWACMClient";
        public const string AWACMClientExecutableName = "AWACMClient.exe";
        public const string NativeEnrollmentProcessName = "NativeEnrollment";
        public const string NativeEnrollmentExecutableName = "NativeEnrollment.exe";
        public const string CommandProccessorProcessName = "AWProcessCommands";
        public const string CommandProccessorExeName = "AWProcessCommands.exe";
        public const string PowershellExecutor86ExeName = "VELVEREN.ProtectionAgent.PowershellExecutor86.exe";
        public const string PowershellExecutor64ExeName = "VELVEREN.ProtectionAgent.PowershellExecutor64.exe";
        /// <summary>
        /// Composite format for string.Format, where {0} is replaced by the argument; for example,
        /// "1.2.3" gives AppDeploymentAgent-1.2.3.msi.
        /// </summary>
        public const string AppDeploymentAgentMsiName = "AppDeploymentAgent-{0}.msi";
        /// <summary>
        /// Parses with Version.Parse and compares lower than any version that has a non-zero part,
        /// such as 0.0.0.1.
        /// </summary>
        public const string EmptyVersion = "0.0.0.0";
        public const string SfdInstallerFolderName = "sfd";
        public const string DeemTelemtryServiceName = "ws1etlm";
        public const string HubHealthMonitoringServiceName = "EvviNo Hub Health Monitoring Service";
        public const string HealthMonitoringProcessName = "EvviNoHubHealthMonitoring";
        public const string HealthMonitoringExeName = "EvviNoHubHealthMonitoring.exe";
        public const string HealthMonitoringDllName = "EvviNoHubHealthMonitoring.dll";
        public const string HubHealthMonitoringJobName = "EvviNoHubHealthMonitoringJob";
        public const string AppManagerProcessName = "ApplicationManagerWin32";
        public const string AppManagerExeName = "ApplicationManagerWin32.exe";
        public const string AwWin32ModernAppProcessName = "VELVEREN.Win32.ModernApp";
        public const string AwWin32ModernAppExecutableName = "VELVEREN.Win32.ModernApp.exe";
        /// <summary>
        /// "Agent" plus this suffix gives exactly AgentManifestFileName below.
        /// </summary>
        public const string DependencyManifestExtension = ".Manifest.json";
        public const string AgentManifestFileName = "Agent.Manifest.json";
        public const string Win32AgentBundleId = "com.lanvaren.windowspcagent";
        public const string ProtectionagentBundleId = "com.lanvaren.windowsprotectionagent";
        public const string EvviNoBundleId = "com.evteto.workspace.one";
        public const string WindowsAgentBundleId = "com.lanvaren.windows.agent";
        /// <summary>
        /// App package names; each is joined to HubUiPublisherHash with an underscore to form a
        /// package family name below.
        /// </summary>
        public const string HubUiAppName = "LanvaRenLLC.EvviNoIntelligentHub";
        public const string HubWinUiAppName = "LanvaRenLLC.EvviNoIntelligentHubWinUI";
        /// <summary>
        /// The registry paths from here on are relative subkeys with no hive prefix, so the hive is
        /// chosen wherever they are opened.
        /// </summary>
        public const string ConfigOverridePath = @"SOFTWARE\LANVAREN\ConfigOverride";
        /// <summary>
        /// Every Mock key that follows is MockPath plus one more segment naming a hardware or
        /// system class.
        /// </summary>
        public const string MockPath = @"SOFTWARE\LANVAREN\Mocks";
        public const string MockBattery = @"SOFTWARE\LANVAREN\Mocks\Battery";
        public const string MockBios = @"SOFTWARE\LANVAREN\Mocks\Bios";
        public const string MockComputerSystemProduct = @"SOFTWARE\LANVAREN\Mocks\ComputerSystemProduct";
        public const string MockComputerSystem = @"SOFTWARE\LANVAREN\Mocks\ComputerSystem";
        public const string MockDiskDrive = @"SOFTWARE\LANVAREN\Mocks\DiskDrive";
        public const string MockEncryptableVolume = @"SOFTWARE\LANVAREN\Mocks\EncryptableVolume";
        public const string MockNetworkAdapter = @"SOFTWARE\LANVAREN\Mocks\NetworkAdapter";
        public const string MockNetworkAdapterConfig = @"SOFTWARE\LANVAREN\Mocks\NetworkAdapterConfig";
        public const string MockOperatingSystem = @"SOFTWARE\LANVAREN\Mocks\OperatingSystem";
        public const string MockPhysicalMemory = @"SOFTWARE\LANVAREN\Mocks\PhysicalMemory";
        public const string MockProcess = @"SOFTWARE\LANVAREN\Mocks\Process";
        public const string MockProcessor = @"SOFTWARE\LANVAREN\Mocks\Processor";
        public const string MockProduct = @"SOFTWARE\LANVAREN\Mocks\Product";
        public const string MockService = @"SOFTWARE\LANVAREN\Mocks\Service";
        public const string MockTpm = @"SOFTWARE\LANVAREN\Mocks\Tpm";
        /// <summary>
        /// A folder name only; DefaultAgentInstallPath joins it to the Program Files folder.
        /// </summary>
        public const string DefaultAgentInstallFolder = @"Lanvaren";
        public const string BatchConfigPath = @"SOFTWARE\LANVAREN\BatchConfig";
        public const string DefaultAgentBinaryFolder = "AgentUI";
        public const string HubUiPublisherHash = "htcwkw4rx2gx4";
        public const string AppxInstallerExe = "EvviNo.Hub.Win32Agent.AppXInstaller.exe";
        /// <summary>
        /// Relative paths under Resources: the WinUI package sits in HubWinUi and the legacy
        /// package in HubUi.
        /// </summary>
        public const string HubUiPackageFolder = @"Resources\Hub.UI.Package\HubWinUi";
        public const string HubLegacyUiPackageFolder = @"Resources\Hub.UI.Package\HubUi";
        /// <summary>
        /// Built at compile time by concatenation, e.g.
        /// "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4". It changes automatically with
        /// HubUiAppName or HubUiPublisherHash.
        /// </summary>
        public const string HubUiPackageFamilyName = HubUiAppName + "_" + HubUiPublisherHash;
        /// <summary>
        /// Shares the publisher hash with HubUiPackageFamilyName, so changing that hash changes
        /// both family names.
        /// </summary>
        public const string HubWinUiPackageFamilyName = HubWinUiAppName + "_" + HubUiPublisherHash;
        /// <summary>
        /// URI schemes ending in a colon. Appending //host and a query forms a full URI, as
        /// ConditionalAccessUri does by concatenation at compile time.
        /// </summary>
        public const string HubUiLaunchUri = "vmwihui:";
        public const string HubWinUiLaunchUri = "ws1winhub:";
        public const string ConditionalAccessUri = HubWinUiLaunchUri + "//conditionalaccess?partner=google";
        /// <summary>
        /// Bare database file names. SqliteHubCacheDbFile is the only one with a relative Data
        /// folder in front.
        /// </summary>
        public const string LiteDbFileName = "hubagent.litedb";
        public const string SqliteDbFileName = "awWindowsAgentProviderDb_Sqlite.sqlite";
        public const string SqliteHubCacheFileName = "HubClientDb.sqlite";
        public const string LiteDbHubCacheDbFileName = "hubCacheDb.litedb";
        public const string SqliteHubCacheDbFile = @"Data\HubClientDb.sqlite";
        public const string UserIdString = "UserId";
        public const string HubTestClientPipeName = "HubTestClientPipe";
        public const string StopServiceCommand = "StopService";
        /// <summary>
        /// Retry count for app launches. The interval below is in milliseconds, so 5000 is five
        /// seconds.
        /// </summary>
        public const int AppLaunchRetryCount = 3;
        public const int AppLaunchRetryIntervalInMilliseconds = 5000;
        public const string TunnelClientPluginName = "TunnelClient";
        /// <summary>
        /// Install directories only, one legacy and one current; joining TunnelClientExeName below
        /// gives the executable path inside either.
        /// </summary>
        public const string LegacyTunnelClientExePath = @"C:\Program Files\EvteTo\EvviNo Tunnel";
        public const string TunnelClientExePath = @"C:\Program Files\Renvivan\EvviNo Tunnel";
        public const string TunnelClientExeName = "EvviNoTunnel.exe";
        public const string HmacTokenRequestName = "RequestHmac";
        public const string SfdVersionRequestName = "RequestSfdVersion";
        public const string EvtetoCertSignerName = "EvteTo, Inc.";
        /// <summary>
        /// 2 * 1024 * 1024 is folded to 2,097,152 at compile time, and five parallel requests of
        /// that size total 10,485,760.
        /// </summary>
        public const int ChunkSize = 2 * 1024 * 1024;
        public const int MaxParallelChunkRequests = 5;
        /// <summary>
        /// Its casing differs from the other keys here, which is harmless because registry key
        /// names are case-insensitive. Detail is a single relative segment with no separators.
        /// </summary>
        public const string OnboardingRegistryKey = @"SOFTWARE\LanvaRen\Onboarding";
        public const string OnboardingRegistryDetailSubKey = @"Detail";
        /// <summary>
        /// Both baseline paths end in the segment held by the Baselines constant below.
        /// </summary>
        public const string UemRegistryKey = @"SOFTWARE\EvteTo, Inc.\EvteTo UEM";
        public const string UemBaselineSourceRegistryKey = @"SOFTWARE\EvteTo, Inc.\EvteTo UEM\Baselines";
        public const string Baselines = "Baselines";
        public const string UemBaselineTargetRegistryKey = @"SOFTWARE\LANVAREN\Baselines";
        public const int MAXCopyDepth = 5;
        /// <summary>
        /// nameof yields the identifier text, so this equals "SfdAgent", and renaming the constant
        /// silently changes its value. The nameof members further down behave the same way.
        /// </summary>
        public const string SfdAgent = nameof(SfdAgent);
        public const string LegacyDirectoryName = "EvteTo";
        public const string EvviNoDirectoryName = "EvviNo";
        public const string PasswordResetSuccess = "PasswordResetSuccess";
        public const string DbRegistryKeyV1 = "awsecure";
        public const string AwmdmRegistrykey = "awmdm";
        public const string DbRegistryKeyV2 = "awsecureV2";
        public const string DbRegistryKeyV2Backup = "awsecureV2Backup";
        public const string ExecuteIntelModules = "IntelModules";
        public const string ExecuteIntelDiscoveryCheck = "IntelDiscoveryCheck";
        public const string ExecuteIntelDeactivationModule = "DeactivationIntelModule";
        public const string ExecuteIntelClientInfo = "IntelClientInfo";
        public const string SeededDatabaseKey = "<DATABASE_KEY>";
        public const string SilentEntropy = "<SILENT_ENTROPY>";
        public const string SecureSystemIpcServerName = "d53f5389-95e0-4ebf-ab09-a0d0228d227b";

        /// <summary>
        /// A 64-bit process, where IntPtr.Size is 8, gets ProgramFiles; any other process gets
        /// ProgramFilesX86. DefaultAgentInstallFolder is then appended, so a 32-bit process on
        /// 64-bit Windows uses the x86 Program Files folder. The path is recomputed on every read.
        /// </summary>
        public static string DefaultAgentInstallPath => 
            Path.Combine(IntPtr.Size == 8 
                ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) 
                : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), 
                    DefaultAgentInstallFolder);

        public static class ComponentTestRunnerFlags
        {
            public const string TestRunnerEnvName = "WINHUB_COMBINATION_SCENARIO_EXECUTION";
            /// <summary>
            /// Four of the keys below begin with this prefix, so matching on it picks them out and
            /// leaves out CombinationScenarioExecuting and the switchuser value.
            /// </summary>
            public const string FlagPrefix = "ComponentTests";
            public const string ScheduleNextScenario = "ComponentTestsScheduleNextScenario";
            public const string ScheduleAction = "ComponentTestsScheduleAction";
            public const string UserName = "ComponentTestsScheduleUserName";
            public const string UserPass = "ComponentTestsScheduleUserPwd";
            public const string SwitchUserAction = "switchuser";
            public const string CombinationScenarioExecuting = "CombinationScenarioExecuting";
        }

        /// <summary>
        /// Override setting names, each equal to its own identifier through nameof; for example,
        /// ForceUpdate holds "ForceUpdate".
        /// </summary>
        public static class ConfigOverride
        {
            public const string AutomationSync = nameof(AutomationSync);
            public const string MaxBlockUpgrades = nameof(MaxBlockUpgrades);
            public const string SendAppAlertWithoutBatching = nameof(SendAppAlertWithoutBatching);
            public const string SendTargetedUpdateAlertWithoutBatching = nameof(SendTargetedUpdateAlertWithoutBatching);
            public const string UpdateRandomDelay = nameof(UpdateRandomDelay);
            public const string UpdateRetryDelay = nameof(UpdateRetryDelay);
            public const string UpdateCheckPeriod = nameof(UpdateCheckPeriod);
            public const string ForceUpdate = nameof(ForceUpdate);
            public const string SfdDeployCmdPath = nameof(SfdDeployCmdPath);
            public const string MaxUpgradeAttempts = nameof(MaxUpgradeAttempts);
            public const string BaselineTimeout = nameof(BaselineTimeout);
            public const string DeemInstallerPath = nameof(DeemInstallerPath);
            public const string AutoDiscoveryServerName = nameof(AutoDiscoveryServerName);
            public const string SfdInstallerPath = nameof(SfdInstallerPath);
            public const string PauseBeforeSignIn = nameof(PauseBeforeSignIn);
            public const string PauseBeforeStartup = nameof(PauseBeforeStartup);
            public const string IgnoreUpdateRefreshTokenTimeIntervalCheck = nameof(IgnoreUpdateRefreshTokenTimeIntervalCheck);
            public const string CheckForUserSession = nameof(CheckForUserSession);
        }

        public static class Flags
        {
            public const string PreventUnenroll = "PreventUnenroll";
        }
        
        /// <summary>
        /// UPGRADE holds UpgradeLaunch rather than its own name. The other two match their names
        /// apart from case.
        /// </summary>
        public static class HubUILaunchConstants
        {
            public const string UPGRADE = "UpgradeLaunch";
            public const string SILENTLY = "Silently";
            public const string FULLSCREEN = "FullScreen";
        }


        /// <summary>
        /// Mixes tags, status keys and one sentence, WaitForLogsToUpload. The six nameof members
        /// equal their identifiers.
        /// </summary>
        public static class SendLogsToConsoleConstants
        {
            public const string Hub = "Hub";
            public const string Additional = "Additional";
            public const string PackageTag = "Package";
            public const string ParamsTag = "parms";
            public const string WaitForLogsToUpload = "This might take a few mins for large files.";
            public const string UploadLogs = "UploadLogs";
            public const string UploadLogsCompleted = "UploadLogsCompleted";
            public const string UploadLogsFailed = "UploadLogsFailed";
            public const string IntelligentHubPushingLogsStart = nameof(IntelligentHubPushingLogsStart);
            public const string IntelligentHubUploadLogsSuccess = nameof(IntelligentHubUploadLogsSuccess);
            public const string IntelligentHubUploadLogsFailure = nameof(IntelligentHubUploadLogsFailure);
            public const string IntelligentHubUploadLogsFileSizeError = nameof(IntelligentHubUploadLogsFileSizeError);
            public const string IntelligentHubUploadLogsInsufficientStorageError = nameof(IntelligentHubUploadLogsInsufficientStorageError);
            public const string IntelligentHubUploadLargeLogs = nameof(IntelligentHubUploadLargeLogs);
        }

        public static class UpdateParameters
        {
            public const string ImageScenario = "imagescenario";
        }

        public static class Updates
        {
            public const string PackageName = "LanvarenAgent.msi";
            /// <summary>
            /// A subkey one level below CustomUpdateValuePath.
            /// </summary>
            public const string RegistryPath = @"SOFTWARE\LANVAREN\Updates";
            public const string UpdateVersion = "UpdateVersion";
            public const string UpdateAttempts = "UpdateAttempts";
            public const string CustomUpdateValuePath = @"SOFTWARE\LANVAREN";
            public const string CustomUpdatePackageName = "InstallerName";
            public const int DefaultStateChangePeriod = 3;
            public const int DefaultUpdateCheckPeriod = 3600;
            /// <summary>
            /// 14400 and 82800 are 4 and 23 times the 3600 check period; together they make 97200,
            /// or 27 periods.
            /// </summary>
            public const int DefaultNewDownloadStartupDelay = 14400;
            public const int DefaultNewDownloadPostStartupDelay = 82800;
            public const int DefaultRetryDelay = 300;
            /// <summary>
            /// Keys for a BITS job's id and its start time.
            /// </summary>
            public const string BitsJobIdKey = "BITSJob";
            public const string BitsJobStartTimeKey = "BITSJobStartTime";
        }
    }
}
