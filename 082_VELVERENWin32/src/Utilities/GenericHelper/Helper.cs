/*
 * Gathers the agent's shared Windows helpers in one place. It resolves install, binary, data, log
 * and tool paths from the registry and the running process, and reads uninstall, enrollment and
 * profile data from the registry. It also starts or delegates processes and answers user questions
 * over IPC or through impersonation. Paths are resolved lazily and cached in private fields, and
 * the InstallPath getter also fills the binary folder that most other paths build on. The SQLite
 * database key is read from the registry and unprotected, or generated and stored when missing,
 * and ConnectionString is built on it. Most methods log failures and return an empty, null or
 * false result instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.OverrideConfig;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using VELVEREN.Win32.Utilities.Platforms.Windows.FileLockUtils;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.RegistryManager;
using IHubLogging = EvviNo.Hub.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using static EvviNo.Hub.Common.Extensions.CommonExtensions;
using File = System.IO.File;
using Timer = System.Threading.Timer;
using DI = VELVEREN.Win32.Utilities.DI;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Implements four helper interfaces in one class, so callers through any of them share the
    /// same cached paths, database key and admin flag held in the private fields below.
    /// </summary>
    public class Helper : IHelper, ISystemHelper, IPathHelper, IAgentHelper
    {
        /// <summary>
        /// Registry key whose Server value GetServerName reads through registryHelper;
        /// GetDeviceGatewayEventLogUrl uses that value as the host name.
        /// </summary>
        private const string SubkeyConsoleSettings = @"SOFTWARE\LANVAREN\BEACON\CONSOLE SETTINGS";

        /// <summary>
        /// Value names read from each product subkey under the Uninstall keys: DisplayName selects
        /// the product and DisplayVersion gives its version.
        /// </summary>
        private const string APPLICATION_VERSION = "DisplayVersion";
        private const string APPLICATION_NAME = "DisplayName";
        /// <summary>
        /// Returned by GetDeviceIdAlgorithm when the registry has no DeviceIdAlgorithm value or the
        /// value is empty.
        /// </summary>
        public const string DefaultDeviceIdAlgorithm = "3";

        /// <summary>
        /// Compared as text with EnrollmentState and EnrollmentType under
        /// SOFTWARE\Microsoft\Enrollments\{guid}. IsValidUserSessionAsync also compares
        /// OobeEnrollmentType with the enrollment type from dmEnrollmentHandler.
        /// </summary>
        private const string EnrollmentStatus = "1";
        private const string MdmEnrollmentType = "0";
        private const string OobeEnrollmentType = "6";

        /// <summary>
        /// Agent root key under HKLM. It holds INSTALLDIR, DeviceIdAlgorithm, the protected
        /// database key values and RebootTimeOverride.
        /// </summary>
        private const string AgentRegistryKeyPath = @"SOFTWARE\LANVAREN";
        /// <summary>
        /// Uninstall display name used to find the agent's own version, and to choose the
        /// direct-start branch in UninstallProgram.
        /// </summary>
        private const string HubInstallerProductName = "EvviNo Intelligent Hub Installer";
        /// <summary>
        /// Appears only in the log text of WaitDeleteDirectoryAsync; the loop there writes its
        /// bound as a literal.
        /// </summary>
        private const int MaxDeleteDirectoryAttempts = 5;
        /// <summary>
        /// Win32_OperatingSystem ProductType values that IsWindowsServer treats as server editions;
        /// workstation, value 1, is not among them.
        /// </summary>
        private const uint ProductTypeDomainController = 2;
        private const uint ProductTypeServer = 3;
        /// <summary>
        /// A product id equal to this makes IsWindowsServer report false, even on a server
        /// ProductType.
        /// </summary>
        private const int DataCenterEvaluationSkuProductId = 175;

        // The separator keeps the root defined where the runtime has no system directory (Mono gives "").
        public static readonly string SystemDrive = Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar);
        /// <summary>
        /// A 4-byte IntPtr means a 32-bit process, which gets the Program Files (x86) folder; a
        /// 64-bit process gets Program Files.
        /// </summary>
        public static readonly string DefaultInstallationFilePath = IntPtr.Size == 4 ? SystemDrive + @"\Program Files (x86)\LanvaRen" : SystemDrive + @"\Program Files\LanvaRen";

        private readonly IRegistryManager registryManager;
        private readonly IRegistryHelper registryHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IIpcHelper ipcHelper;
        private readonly IProtectedDataWrapper protectedDataWrapper;
        private readonly IDeviceInformationHelper deviceInformationHelper;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IFileLockUtils fileLockUtils;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IEnvironmentWrapper environmentWrapper;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IDllImports dllImports;
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;
        private readonly IHelperInternal helperInternal;
        private readonly IOverrideConfig configOverride;
        private readonly ISidHelper sidHelper;
        private readonly ILsaHelper lsaHelper;
        private readonly IProcessHelper processHelper;
        private readonly ILogger<Helper> logger;

        /// <summary>
        /// Cache for IsAdminUser. It is null until the first read, then holds the IsAdmin result
        /// for this instance's lifetime.
        /// </summary>
        private bool? isAdminUser;

        /// <summary>
        /// Values run from 0 to 3 in declared order, with SlGenStateIsGenuine set explicitly to 0.
        /// </summary>
        public enum SlGenuineState
        {
            SlGenStateIsGenuine = 0,
            SlGenStateInvalidLicense,
            SlGenStateTampered,
            SlGenStateLast,
        }

        /// <summary>
        /// Lazy caches filled by the matching properties. The InstallPath getter sets both
        /// installPath and agentBinPath; the others are built from them on first use.
        /// </summary>
        private string installPath;
        private string agentBinPath;
        private string sfdBinaryPath;
        private string sfdUpdateFilePath;
        private string agentVersion;
        /// <summary>
        /// Plain database key bytes shared by every GetDecryptedDatabaseKey call, whatever key name
        /// it passes. A successful unprotect or GenerateOrStoreAndProtectDatabaseKey sets it.
        /// </summary>
        private byte[] decryptedDatabaseKey;
        private string agentLogsPath;


        /// <summary>
        /// Provider passed to the constructor; when it is null, the ServiceProvider property fills
        /// it from the global DI handle on first use.
        /// </summary>
        private IServiceProvider serviceProviderInternal;

        /// <summary>
        /// Only stores its dependencies; nothing is read from the registry or disk until a property
        /// or method needs it.
        /// </summary>
        public Helper(
            IServiceProvider serviceProvider,
            IFileSystemWrapper fileSystemWrapper,
            IRegistryManager registryManager,
            IRegistryHelper registryHelper,
            IIpcHelper ipcHelper,
            IProtectedDataWrapper protectedDataWrapper,
            IDeviceInformationHelper deviceInformationHelper,
            IDeviceManagementProvider deviceManagementProvider,
            IFileLockUtils fileLockUtils,
            IDateTimeProvider dateTimeProvider,
            IEnvironmentWrapper environmentWrapper,
            IDmEnrollmentHandler dmEnrollmentHandler,
            IDllImports dllImports,
            ICreateProcessAsUserWrapper createProcessAsUserWrapper,
            IHelperInternal helperInternal,
            IOverrideConfig configOverride,
            ISidHelper sidHelper,
            ILsaHelper lsaHelper,
            IProcessHelper processHelper,
            ILogger<Helper> logger)
        {
            serviceProviderInternal = serviceProvider;
            this.fileSystemWrapper = fileSystemWrapper;
            this.registryManager = registryManager;
            this.registryHelper = registryHelper;
            this.ipcHelper = ipcHelper;
            this.protectedDataWrapper = protectedDataWrapper;
            this.deviceInformationHelper = deviceInformationHelper;
            this.deviceManagementProvider = deviceManagementProvider;
            this.fileLockUtils = fileLockUtils;
            this.dateTimeProvider = dateTimeProvider;
            this.environmentWrapper = environmentWrapper;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.dllImports = dllImports;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.helperInternal = helperInternal;
            this.configOverride = configOverride;
            this.sidHelper = sidHelper;
            this.lsaHelper = lsaHelper;
            this.processHelper = processHelper;
            this.logger = logger;
        }


        public IServiceProvider ServiceProvider
        {
            get
            {
                // A null constructor argument falls back to the process-wide provider, and the
                // result is kept so later reads skip the lookup.
                if (serviceProviderInternal == null)
                {
                    serviceProviderInternal = DI.ServiceProviderHandle.ServiceProvider;
                }

                return serviceProviderInternal;
            }
        }

        private string connectionString;
        public string ConnectionString
        {
            get
            {
                // Built once from SqliteDbFilePath and the decrypted key. While no key can be
                // obtained the property returns null and tries again on the next read.
                if (connectionString == null)
                {
                    var dbKey = GetDecryptedDatabaseKey();
                    if (dbKey != null)
                    {
                        connectionString = CreateSqliteConnectionString(SqliteDbFilePath, dbKey);
                    }
                }

                return connectionString;
            }
        }

        public static string CreateSqliteConnectionString(string path, string password)
        {
            // Example: path "a.sqlite" with password "k" gives data
            // source=|DataDirectory|\a.sqlite;password=k. Neither value is quoted or escaped.
            return $@"data source=|DataDirectory|\{path};password={password}";
        }

        public string OutlookProfilePath
        {
            get { return Path.Combine(AgentBinaryPath, @"Resources\OutlookProfileTemplate.txt"); }
        }

        /// <summary>
        /// Both context flags come from dllImports.IsSystemContext; a process is in user context
        /// exactly when it is not in system context.
        /// </summary>
        public bool IsUserContext => !IsSystemContext;

        public bool IsSystemContext => dllImports.IsSystemContext;

        public bool IsMultipleUserSessionActive => helperInternal.IsMultipleUserSessionActive();

        /// <summary>
        /// The null-coalescing assignment runs IsAdmin only on the first read; later reads return
        /// the stored value.
        /// </summary>
        public bool IsAdminUser => (isAdminUser ?? (isAdminUser = IsAdmin())).Value;

        public string AgentVersion
        {
            get
            {
                // Read once through GetCurrentAgentVersion. An empty string from a failed lookup
                // is cached as well, because only null triggers a new read.
                if (agentVersion == null)
                {
                    agentVersion = GetCurrentAgentVersion();
                }

                return agentVersion;
            }
        }

        /// <summary>
        /// The returned SafeAccessTokenHandle owns the token and closes it on dispose, so the
        /// caller must dispose it. InvalidHandle comes back when no logged-in session token is
        /// found.
        /// </summary>
        public SafeAccessTokenHandle GetLoggedInUserToken()
        {
            IntPtr userToken = IntPtr.Zero;

            if (helperInternal.TryGetLoggedInSessionAndUserToken(out _, ref userToken))
            {
                return new Microsoft.Win32.SafeHandles.SafeAccessTokenHandle(userToken);
            }

            return SafeAccessTokenHandle.InvalidHandle;
        }

        public Task LaunchUiAsync(string[] args)
        {
            logger.LogInformation("Launching User Interface.");
            // Each argument is wrapped in double quotes and followed by a space: ["a", "b c"]
            // becomes "a" "b c" with a trailing space. Quotes inside an argument are not escaped.
            var commandToRun = args.Aggregate(string.Empty, (current, t) => current + '"' + t + "\" ");
            logger.LogInformation("Command : {commandToRun}", commandToRun);
            // The UI executable is taken from the net462 folder when that build is present. The
            // request goes over IPC; no process is started here.
            IpcUiDetails uiRequestDetails = new IpcUiDetails
            {
                CommandString = commandToRun,
                IsProcessVisible = true,
                PathToExe = Path.Combine(AgentBinaryNet462Path, "VELVEREN.Win32.ModernApp.exe"),
            };

            IpcEntity ipcEntity = new IpcEntity { IpcTypes = IpcTypes.UI, RequestObject = uiRequestDetails };

            return ipcHelper.DelegateToIpcAsync(ipcEntity);
        }

        /// <summary>
        /// Check if the HubWinUiExists or not
        /// </summary>
        public bool HubWinUiAvailable =>
            fileSystemWrapper.IsDirectoryExists(Path.Combine(AgentBinaryPath, @"Resources\Hub.UI.Package\HubWinUi"))
            || !fileSystemWrapper.IsDirectoryExists(Path.Combine(AgentBinaryPath, @"Resources\Hub.UI.Package\HubUi"));

        /// <summary>
        /// Start a process.
        /// </summary>
        /// <param name="startInfo"></param>
        /// <returns></returns>
        public IAwProcess StartProcess(ProcessStartInfo startInfo)
        {
            // Throws before a process object is requested, so a null start info never reaches
            // IAwProcess.Start.
            if (startInfo == null)
            {
                throw new ArgumentException(nameof(startInfo));
            }

            // Get the process requested and try and start it
            var process = ServiceProvider.GetService<IAwProcess>();
            // The process wrapper is resolved from the service provider on each call; a missing
            // registration surfaces as MissingMethodException.
            if (process == null)
            {
                throw new MissingMethodException("Failed to get IAWProcess instance.");
            }

            try
            {
                logger.LogInformation("Starting process: {executablePath} {arguments}", startInfo.FileName, startInfo.Arguments);
                var started = process.Start(startInfo);
                logger.LogInformation("Process ({processId}) has been started. Path : {executablePath} {arguments}", process.Id, startInfo.FileName, startInfo.Arguments);
                // A false return from Start gives null, so callers see the same result for a
                // process that did not start and for one that threw.
                return started ? process : null;
            }
            catch(Exception ex)
            {
                // Exceptions from Start are logged together with any redirected standard error
                // text, then swallowed; the method then returns null.
                logger.LogError(ex, "Exception. Standard error out: {standardError}", process.StandardError?.ReadToEnd());
            }

            return null;
        }

        /// <summary>
        /// Helper function to support starting hidden processes.
        /// </summary>
        /// <param name="executablePath">Path to the executable or batch script.</param>
        /// <param name="arguments">Optional arguments.</param>
        /// <param name="admin">Optional specification to start the process as administrator.</param>
        /// <returns></returns>
        public IAwProcess StartProcessHidden(string executablePath, string arguments = null, bool admin = false)
        {
            // All three streams are redirected, which requires UseShellExecute false. Callers must
            // drain StandardOutput and StandardError, as StartProcessWithOutputAsync does, or a
            // child that writes a lot can block on a full pipe.
            var startInfo = new ProcessStartInfo
            {
                FileName = executablePath,
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            // Admin requests only add the runas verb to the same start info; every other setting
            // stays the same.
            if (admin)
            {
                startInfo.Verb = "runas";
            }

            return StartProcess(startInfo);
        }

        /// <summary>
        /// Logs each line at debug level until the end of the stream. A read failure is logged as a
        /// warning and ends the loop instead of throwing.
        /// </summary>
        public async Task LogStreamOutputAsync(int processId, StreamReader streamReader, string label)
        {
            try
            {
                while (!streamReader.EndOfStream)
                {
                    logger.LogDebug("Process {processId} {label} output: {errorOut}", processId, label, await streamReader.ReadLineAsync());
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Error stream {label} (ignore error)", label);
            }
        }

        /// <summary>
        /// Helper function to support starting hidden processes and wait for completion.
        /// Handles logging process standard and error output.
        /// </summary>
        /// <param name="executablePath">Path to the executable or batch script.</param>
        /// <param name="arguments">Optional arguments.</param>
        /// <param name="timeout">Optional timeout to wait before timing out.</param>
        /// <param name="admin">Optional specification to start the process as administrator.</param>
        /// <returns>Exit code. 0 for success. Null if there was a timeout or exception waiting for the process to complete.</returns>
        public async Task<int?> StartProcessWithOutputAsync(string executablePath, string arguments = null, int timeout = 60000, bool admin = false)
        {
            // exitCodeLocal is written inside the wait task and copied out only after that task
            // reports success, so a timeout never returns a code.
            int exitCode = -1;
            int exitCodeLocal = -1;

            try
            {
                // A null process means Start failed or threw inside StartProcess; the method
                // reports that as null, the same as a timeout.
                var process = StartProcessHidden(executablePath, arguments, admin);
                if (process == null)
                {
                    return null;
                }

                logger.LogInformation("Started process ({processId}): {executablePath} {arguments}", process.Id, executablePath, arguments);

                // Both readers start before the wait, so the child's output pipes are drained
                // while it runs. Otherwise the child could block writing and the wait would time
                // out.
                var stdOut = Task.Run(() => LogStreamOutputAsync(process.Id, process.StandardOutput, "standard"));
                var stdErr = Task.Run(() => LogStreamOutputAsync(process.Id, process.StandardError, "error"));
                var executionTask = Task.Run(async () =>
                {
                    logger.LogDebug("Waiting for command to complete with timeout {timeout} milliseconds", timeout);
                    // Example: with the default 60000, a child still running after one minute is
                    // killed and the method returns null; a child that finishes sooner returns its
                    // exit code.
                    if (await process.WaitForExitAsync(timeout).ConfigureAwait(false))
                    {
                        logger.LogInformation("Completed process ({processId}) with exit code: {exitCode}, {executablePath} {arguments}", process.Id, process.ExitCode, executablePath, arguments);
                        exitCodeLocal = process.ExitCode;
                        return true;
                    }
                    process.Kill();
                    return false;
                });

                // Awaiting the readers first still completes: the execution task runs on its own
                // and kills a child that overruns, which ends its streams.
                await Task.WhenAll(stdOut, stdErr).ConfigureAwait(false);
                var succeeded = await executionTask;
                if (!succeeded)
                {
                    logger.LogInformation("Timed out running ({processId}): {executablePath} {arguments}", process.Id, executablePath, arguments);
                    return null;
                }

                exitCode = exitCodeLocal;
                return exitCode;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception starting process");
                return null;
            }
        }

        /// <summary>
        /// Returns whether debug level logging is enabled
        /// </summary>
        /// <returns></returns>
        public bool IsDebugLoggingEnabled()
        {
            return logger.IsEnabled(LogLevel.Debug);
        }

        /// <summary>
        /// Returns the console Server value as stored; GetDeviceGatewayEventLogUrl inserts it
        /// directly into a URL host.
        /// </summary>
        public string GetServerName()
        {
            return registryHelper.GetValueFromRegistry(SubkeyConsoleSettings, "Server");
        }

        /// <summary>
        /// Uninstalls given product.
        /// Reason for using command promt to start uninstaller is (As msiExec skip removing this in certain condition)
        /// </summary>
        /// <param name="programName"> Product name that need to uninstall </param>
        public void UninstallProgram(string programName)
        {
            // Looks in the native Uninstall key first, then under Wow6432Node; the result already
            // has /I switched to /X.
            string uninstallString = GetUninstallCommand32Or64(programName);
            // The log name keeps the product name, with spaces turned into underscores, plus a UTC
            // ddMMyyyy_HHmmss stamp, so each run writes a new file under AgentLogsPath.
            string uninstallerLogFilePath = Path.Combine(AgentLogsPath, $"UnInstallerLog_{programName.Replace(' ', '_')}_{dateTimeProvider.UtcNow:ddMMyyyy_HHmmss}.log");
            // cmd /c runs the uninstall command with quiet and verbose-logging switches; for an
            // msiexec command, /l*v writes a full verbose log to the given path.
            const string ArgumentsFormat = "/c {0} /quiet /l*v {1}";
            var arguments = string.Format(ArgumentsFormat, uninstallString, uninstallerLogFilePath);
            logger.LogInformation("Uninstall command for {programName}: {uninstallCmd} {arguments}",
                programName,
                uninstallString,
                arguments);

            // In user context, or for the Hub installer itself, cmd.exe is started directly from
            // the system directory. In system context every other product runs through
            // createProcessAsUserWrapper.
            if (IsUserContext || programName == HubInstallerProductName)
            {
                var process = ServiceProvider.GetService<IAwProcess>();
                var startInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = Path.Combine(GetSystemDirectoryPath(), "cmd.exe"),
                    Arguments = arguments,
                };

                // Start's result is only logged; the method neither waits for the uninstall nor
                // checks its exit code.
                var started = process.Start(startInfo);
                logger.LogInformation("Process ({processId}): Started: {started}, Args: {arguments}", process.Id, started, arguments);
                return;
            }

            logger.LogInformation("Executing in user session");
            this.createProcessAsUserWrapper.ExecuteCommand("cmd.exe", null, arguments);
        }

        public string GetUninstallCommand32Or64(string productDisplayName)
        {
            // The native key is searched first. The Wow6432Node key lists 32-bit products on a
            // 64-bit system and is read only when the first search finds nothing.
            string uninstallString = GetUninstallCommand(productDisplayName, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            if (string.IsNullOrEmpty(uninstallString))
            {
                uninstallString = GetUninstallCommand(productDisplayName, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");
            }

            return uninstallString;
        }

        public string GetUninstallCommand(string productDisplayName, string keyPath)
        {
            // Returns from the first subkey whose DisplayName matches case-insensitively, and
            // returns an empty string when the key is missing or nothing matches.
            using (var key = this.registryManager.OpenSubKey(keyPath, false))
            {
                if (key != null)
                {
                    foreach (var subKeyName in this.registryManager.GetSubKeyNames(key))
                    {
                        using (var subkey = this.registryManager.OpenSubKey(key, subKeyName))
                        {
                            if (this.registryManager.GetValue<string>(subkey, APPLICATION_NAME, null)?.Equals(productDisplayName, StringComparison.OrdinalIgnoreCase) == true)
                            {
                                var maybeQuotedString = this.registryManager.GetValue<string>(subkey, @"UninstallString", null);
                                // Turns an msiexec install switch into uninstall: MsiExec.exe
                                // /I{code} becomes MsiExec.exe /X{code}. Every /I or /i in the
                                // string is replaced, not only the switch.
                                return maybeQuotedString.Replace("/I", "/X").Replace("/i", "/X");
                            }
                        }
                    }
                }

                return string.Empty;
            }
        }

        public async Task<string> GetServerVersionAsync()
        {
            var agentSetting = await ServiceProvider.GetService<IAgentSettingBusiness>().GetSettingsAsync("ServerVersion").ConfigureAwait(false);
            // A missing ServerVersion setting gives an empty string rather than null.
            return agentSetting == null ? string.Empty : agentSetting.Value;
        }

        /// <summary>
        /// Stores server version in cache and notifies SFD if value is changed.
        /// </summary>
        /// <param name="serverVersion">The retrieved server version</param>
        /// <returns>Task</returns>
        public async Task StoreServerVersionAsync(string serverVersion)
        {
            var agentSettingBusiness = ServiceProvider.GetService<IAgentSettingBusiness>();
            // The old value is read before the save, so the change test below compares against
            // what was stored before this call.
            var oldSetting = await agentSettingBusiness.GetSettingsAsync("ServerVersion").ConfigureAwait(false);
            var newSetting = new AgentSettingModel
            {
                Key = "ServerVersion",
                Value = serverVersion
            };

            await agentSettingBusiness.SaveAgentSettingAsync(newSetting).ConfigureAwait(false);

            // A first store or a changed value sends a snapshot of old and new settings to the
            // system process; an unchanged value sends nothing. The old list is empty when there
            // was no previous setting.
            if (oldSetting == null || oldSetting.Value != newSetting.Value)
            {
                var ipcRequestObject = new AgentSettingsTracker.AgentSettingsSnapShot(
                    oldSetting != null ? new List<AgentSettingModel> { oldSetting } : new List<AgentSettingModel>(),
                    new List<AgentSettingModel> { newSetting });

                await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.AgentSettingsSnapShot,
                    RequestObject = ipcRequestObject
                }).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// To remove existing enrollment shortcuts (Lanvaren & EvtetoLanvaren directory)
        /// </summary>
        public void ReplaceNativeEnrollmentShortcut()
        {
            // One try covers all four deletions, so the first failure skips the rest; the error is
            // logged and not rethrown.
            try
            {
                if (fileSystemWrapper.IsFileExists(AgentConstants.LanvarenShortcutPath))
                {
                    fileSystemWrapper.DeleteFile(AgentConstants.LanvarenShortcutPath);
                }

                if (fileSystemWrapper.IsFileExists(AgentConstants.NotificationShortcutFileName))
                {
                    fileSystemWrapper.DeleteFile(AgentConstants.NotificationShortcutFileName);
                }

                if (fileSystemWrapper.IsFileExists(AgentConstants.EvtetoLanvarenShortcutWrongPathWithName))
                {
                    fileSystemWrapper.DeleteFile(AgentConstants.EvtetoLanvarenShortcutWrongPathWithName);
                }

                if (fileSystemWrapper.IsDirectoryExists(AgentConstants.EvtetoLanvarenShortcutPath))
                {
                    fileSystemWrapper.DeleteDirectory(AgentConstants.EvtetoLanvarenShortcutPath, true);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to Replace Native Enrollment Shortcut.");
                logger.LogError(ex, "Exception");
            }
        }

        /// <summary>
        /// To get Windows 10 ReleaseId.
        /// </summary>
        /// <returns>Release Id</returns>
        public int GetWindowsReleaseId()
        {
            try
            {
                // Parses the ReleaseId text, so "2004" gives 2004. A missing or non-numeric value
                // throws, which is logged and turned into 0.
                return int.Parse(registryHelper.GetValueFromRegistry(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId"));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Could not fetch Windows 10 Release ID.");
                return 0;
            }
        }
        /// <summary>
        /// To check if feature is supported on server version
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsFeatureSupportedOnServer(string serverVersion, string supportedVersion)
        {
            // Ordinal comparison works character by character, not by version number. "9.0" ranks
            // above "10.0" because '9' sorts after '1', while "10.1" against "10.0" compares as
            // expected.
            var isSupported = string.CompareOrdinal(serverVersion, supportedVersion) >= 0;
            return isSupported;
        }

        /// <summary>
        /// Returns whether a logged-in session and token were found; the token is fetched only so
        /// it can be closed in finally.
        /// </summary>
        public bool IsLoggedOn()
        {
            IntPtr pToken = IntPtr.Zero;
            try
            {
                return helperInternal.TryGetLoggedInSessionAndUserToken(out _, ref pToken);
            }
            finally
            {
                this.dllImports.CloseHandleWrapper(pToken);
            }
        }

        public bool CheckForActiveSesion()
        {
            IntPtr pToken = IntPtr.Zero;
            try
            {
                // Same lookup as IsLoggedOn, with true as the extra argument. Exceptions are
                // logged and give false, and the token handle is closed either way.
                return helperInternal.TryGetLoggedInSessionAndUserToken(out _, ref pToken, true);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Exception while getting logged in user session");
                return false;
            }
            finally
            {
                this.dllImports.CloseHandleWrapper(pToken);
            }
        }
        /// <summary>
        /// To get DeviceIdAlgorithm
        /// </summary>
        /// <returns>algorithm saved in registry</returns>
        public string GetDeviceIdAlgorithm()
        {
            string deviceIdAlogorithm = string.Empty;
            try
            {
                string algorithm = null;
                // Reads the 64-bit registry view, so a 32-bit process sees the same value as a
                // 64-bit one.
                using (var localMachineKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var softwareKey = registryManager.OpenSubKey(localMachineKey, @"SOFTWARE\LANVAREN"))
                {
                    if (registryManager.GetValue(softwareKey, "DeviceIdAlgorithm") != null)
                    {
                        algorithm = registryManager.GetValue(softwareKey, "DeviceIdAlgorithm").ToString();
                    }

                    // A missing or empty value falls back to "3". The initial empty string is
                    // returned only when the registry read throws.
                    deviceIdAlogorithm = string.IsNullOrEmpty(algorithm) ? DefaultDeviceIdAlgorithm : algorithm;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }

            return deviceIdAlogorithm;
        }


        /// <summary>
        /// Get current operating system bit.
        /// </summary>
        /// <returns>True if OS is 64-bit.</returns>
        public bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Get current procees bit.
        /// </summary>
        /// <returns>True if process bit is 64-bit.</returns>
        public bool Is64BitProcess()
        {
            return Environment.Is64BitProcess;
        }

        /// <summary>
        /// Get current windows major version
        /// </summary>
        /// <returns></returns>
        public int GetOsVersionMajor()
        {
            return Environment.OSVersion.Version.Major;
        }
        
        public string InstallPath
        {
            get
            {
                // Cached after the first successful resolution; until then every read repeats the
                // registry lookup.
                if (!installPath.IsNullOrEmpty())
                {
                    return installPath;
                }

                try
                {
                    // Resolution order: INSTALLDIR under the agent key, then
                    // CommonConstants.DefaultAgentInstallPath if that folder exists, then the
                    // parent of this executable's folder.
                    using (RegistryKey localKey = registryManager.OpenBaseKey())
                    {
                        using (var lanvaRenKey = registryManager.OpenSubKey(localKey, AgentRegistryKeyPath))
                        {
                            if (lanvaRenKey != null)
                            {
                                // A key without INSTALLDIR leaves installPath null and falls
                                // through to the defaults below, just like a missing key.
                                installPath = registryManager.GetValue(lanvaRenKey, "INSTALLDIR")?.ToString();
                            }
                            else
                            {
                                logger.LogWarning("InstallDir registry key not found. Defaulting to current exe location.");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error retrieving install location. Defaulting to current exe location.");
                }

                if (installPath.IsNullOrEmpty())
                {
                    // Default locations for Updater to determine install location ex. C:\Program Files\LanvaRen\
                    installPath = CommonConstants.DefaultAgentInstallPath;

                    if (!fileSystemWrapper.IsDirectoryExists(installPath))
                    {
                        // Example: a base directory of C:\Agent\AgentUI\ combined with .\..
                        // resolves to C:\Agent, the folder above the running executable.
                        installPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @".\.."));
                    }
                }

                // AgentBinaryPath relies on this side effect. The binary folder is set here,
                // preferring installPath\AgentUI when it exists and the running executable's
                // folder otherwise. It happens only on a call that reaches this point, one that
                // had to resolve installPath.
                if (agentBinPath.IsNullOrEmpty())
                {
                    var agentUiPath = Path.Combine(installPath, "AgentUI");
                    if (fileSystemWrapper.IsDirectoryExists(agentUiPath))
                    {
                        agentBinPath = agentUiPath;
                    }
                    else
                    {
                        agentBinPath = AppDomain.CurrentDomain.BaseDirectory;
                    }
                }

                return installPath;
            }
        }

        public string AgentBinaryPath
        {
            get
            {
                if (!agentBinPath.IsNullOrEmpty())
                {
                    return agentBinPath;
                }

                // InstallPath is read only for its side effect of filling agentBinPath; the
                // discard leaves the install path itself unused here.
                _ = InstallPath;
                return agentBinPath;
            }

            // A non-empty value set here takes precedence over the InstallPath-derived folder for
            // every path built on AgentBinaryPath.
            set => agentBinPath = value;
        }

        public string SfdBinaryPath
        {
            get
            {
                if (!sfdBinaryPath.IsNullOrEmpty())
                {
                    return sfdBinaryPath;
                }

                // Cached on first read as InstallPath\sfd.
                sfdBinaryPath = Path.Combine(InstallPath, "sfd");
                return sfdBinaryPath;
            }
        }

        public string SfdUpdateFilePath
        {
            get
            {
                if (!sfdUpdateFilePath.IsNullOrEmpty())
                {
                    return sfdUpdateFilePath;
                }

                // OSArchitecture names such as X64 or Arm64 are lowercased, giving a file name
                // like AppDeploymentAgent-x64.msi inside SfdBinaryPath\Update. The format string
                // has no placeholders, so string.Format returns it unchanged.
                var osarch = RuntimeInformation.OSArchitecture.ToString().ToLower();
                sfdUpdateFilePath = Path.Combine(SfdUpdatesFolder, string.Format("AppDeploymentAgent-" + osarch + ".msi"));

                return sfdUpdateFilePath;
            }
        }

        public string AgentBinaryNet462Path
        {
            get
            {
                // Checked on every read, not cached: the net462 subfolder is used only while it
                // contains JalsaTro.exe, and the binary folder itself otherwise.
                string net462Path = Path.Combine(AgentBinaryPath, "net462", "JalsaTro.exe");
                return fileSystemWrapper.IsFileExists(net462Path) ? Path.Combine(AgentBinaryPath, "net462") : AgentBinaryPath;
            }
        }


        public string HealthMonitorBinaryPath => Path.Combine(InstallPath, "HealthMonitoring");

        public string ServicePath => Path.Combine(AgentBinaryPath, "TaskScheduler.exe");


        /// <summary>
        /// To Get Temp Folder Path.
        /// </summary>
        public string TempPath => Path.Combine(AgentDataPath, "Temp");

        public string AgentLogsPath
        {
            get
            {
                if (agentLogsPath == null)
                {
                    // Context is sampled once. System context logs under
                    // CommonApplicationData\LanvaRen\UnifiedAgent\Logs, user context under the
                    // user's LocalApplicationData\EvviNo\IntelligentHub\Logs.
                    agentLogsPath = IsSystemContext ? Path.Combine(AgentCommonDataPath, "Logs") : Path.Combine(UserDataPath, "Logs");
                }

                return agentLogsPath;
            }
        }

        /// <summary>
        /// To Get Data path of Agent.
        /// </summary>
        public string AgentDataPath => Path.Combine(AgentCommonDataPath, "Data");


        /// <summary>
        /// To Get User Data path of Agent.
        /// </summary>
        public string UserDataPath => Path.Combine(this.environmentWrapper.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvviNo", "IntelligentHub");

        /// <summary>
        /// Base of AgentCommonDataPath and LGPOPath, and through them of the data and temp paths
        /// and of the system-context log path.
        /// </summary>
        public string CommonDataPath => Path.Combine(this.environmentWrapper.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LanvaRen");

        /// <summary>
        /// To Get Agent Common Data path.
        /// </summary>
        public string AgentCommonDataPath => Path.Combine(CommonDataPath, "UnifiedAgent");

        public string ResourcesPath => Path.Combine(AgentBinaryPath, "Resources");

        /// <summary>
        /// Follows HubWinUiAvailable, which is true when the HubWinUi folder exists or the HubUi
        /// folder is absent. HubUi is chosen only when it exists and HubWinUi does not.
        /// </summary>
        public string HubUiPackagePath => !HubWinUiAvailable ? Path.Combine(AgentBinaryPath, @"Resources\Hub.UI.Package\HubUi") : Path.Combine(AgentBinaryPath, @"Resources\Hub.UI.Package\HubWinUi");

        /// <summary>
        /// To Get Folder path to save Agent Version update.
        /// </summary>
        public string AgentUpdatesPath => Path.Combine(AgentBinaryPath, @"Update");

        /// <summary>
        /// To Get Folder path to save SFD Version update
        /// </summary>
        public string SfdUpdatesFolder => Path.Combine(SfdBinaryPath, @"Update");

        /// <summary>
        /// To get the path of the Updater directory
        /// </summary>
        public string AgentUpdaterPath => Path.Combine(ResourcesPath, "VELVEREN.WinPC.Updater");

        /// <summary>
        /// To get Updater Exe Path
        /// </summary>
        public string AgentUpdaterExePath => Path.Combine(AgentUpdaterPath, "VELVEREN.WinPC.Updater.exe");

        /// <summary>
        /// To Get Folder path to save Powershell Scripts for Execution
        /// </summary>
        public string PowershellExecutionTempSciptDirectory => Path.Combine(AgentCommonDataPath, "TempScriptStorage");

        /// <summary>
        /// To Get Path of PowershellExecutor64 .exe
        /// </summary>
        public string PowershellExecutor64ExePath => Path.Combine(AgentBinaryPath, "VELVEREN.ProtectionAgent.PowershellExecutor64.exe");

        /// <summary>
        /// To Get Path of PowershellExecutor86 .exe
        /// </summary>
        public string PowershellExecutor86ExePath => Path.Combine(AgentBinaryPath, "VELVEREN.ProtectionAgent.PowershellExecutor86.exe");

        /// <summary>
        /// To Get Path of Powershell Executor.exe
        /// </summary>
        public string ExecutorFullPath => !Environment.Is64BitOperatingSystem ? PowershellExecutor86ExePath : PowershellExecutor64ExePath;

        /// <summary>
        /// To Get Path of of Windows Powershell Executor
        /// </summary>
        public string WindowsPowershellExecutorDefaultPath => Path.Combine(this.environmentWrapper.GetFolderPath(Environment.SpecialFolder.Windows), @"System32\WindowsPowerShell\v1.0\powershell.exe");

        /// <summary>
        ///  To Get Path of of Windows Powershell Executor Sysnative if Agent is 32-bit and OS is 64-bit
        /// </summary>
        public string WindowsPowershellExecutor64bitPathFor32bitProcessPath => Path.Combine(this.environmentWrapper.GetFolderPath(Environment.SpecialFolder.Windows), @"sysnative\WindowsPowerShell\v1.0\powershell.exe");

        /// <summary>
        /// To Get Path of ComSpec Cmd.Exe.
        /// </summary>
        public string NativeComSpecPath => Path.Combine(this.environmentWrapper.GetFolderPath(Environment.SpecialFolder.Windows), Is64BitProcess() || !Is64BitOperatingSystem() ? "System32" : "Sysnative", "cmd.exe");

        /// <summary>
        /// Both executables live in the net462 folder when it is present, following
        /// AgentBinaryNet462Path.
        /// </summary>
        public string IpcExecutablePath => Path.Combine(AgentBinaryNet462Path, "JalsaTro.exe");

        public string NativeEnrollmentExecutablePath => Path.Combine(AgentBinaryNet462Path, "NativeEnrollment.exe");

        public string CacheFolderPath => Path.Combine(AgentBinaryPath, "Cache");

        /// <summary>
        /// Database file used by ConnectionString. The litedb files below sit in the same Data
        /// folder that DeleteDataFolderAsync removes.
        /// </summary>
        public string SqliteDbFilePath => Path.Combine(AgentDataPath, "awWindowsAgentProviderDb_Sqlite.sqlite");

        public string DbFilePath => Path.Combine(AgentDataPath, "hubagent.litedb");

        public string HubDbFilePath => Path.Combine(AgentDataPath, "hubCacheDb.litedb");

        /// <summary>
        /// To get the path for all Job Logs.
        /// </summary>
        public string ProductsJobLogsPath => Path.Combine(AgentLogsPath, "JobLogs");

        public string BaselineLogsPath => Path.Combine(AgentLogsPath, "BaselineLogs");

        public string TelemetryComponentProgramDataDirectory => Path.Combine(environmentWrapper.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "VMWOSQEXT");

        public string GetAppManagerPath()
        {
            return Path.Combine(AgentBinaryPath, "ApplicationManagerWin32.exe");
        }

        public string GetCommandProcesserPath()
        {
            return Path.Combine(AgentBinaryPath, "AWProcessCommands.exe");
        }

        /// <summary>
        /// Get registry path for registering redistributables.
        /// </summary>
        /// <param name="fileName">exe name of the process whose path will be fetched</param>
        /// <returns></returns>
        public string GetPathForInstalledSoftware(string fileName)
        {
            // Looks up the App Paths entry for the executable name, such as "name.exe"; the key's
            // default value, read with an empty value name, holds the full path.
            using (var regkeyAppRoot = this.registryManager.OpenSubKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + fileName))
            {
                object installedpath = null;

                if (regkeyAppRoot != null)
                {
                    installedpath = this.registryManager.GetValue(regkeyAppRoot, string.Empty);
                }

                regkeyAppRoot?.Close();

                // Null when the App Paths key is missing or has no default value.
                return (string)installedpath;
            }
        }

        /// <summary>
        /// Get executable file path of the installed software.
        /// </summary>
        /// <param name="upgradeCode">upgrade code of the product whose installed path will be fetched</param>
        /// <returns></returns>
        public string GetPathOfInstalledSoftware(string upgradeCode)
        {
            // Index 0 takes the first product related to the upgrade code. A product found without
            // an InstallLocation also gives null.
            string productCode = GetProductCode(upgradeCode, 0);

            //// Product was found
            if (!string.IsNullOrWhiteSpace(productCode))
            {
                var installLocation = GetInstallLocation(productCode);

                if (!string.IsNullOrWhiteSpace(installLocation))
                {
                    return installLocation;
                }
            }

            return null;
        }

        /// <summary>
        /// Get product code of the installed software.
        /// </summary>
        /// <param name="upgradeCode">upgrade code of the product whose product code will be fetched</param>
        /// <returns></returns>
        public string GetProductCodeByUpgradeCode(string upgradeCode)
        {
            // Same first-product lookup as above, with an empty or blank result mapped to null.
            string productCode = GetProductCode(upgradeCode, 0);

            if (!string.IsNullOrWhiteSpace(productCode))
            {
                return productCode;
            }

            return null;
        }

        /// <summary>
        /// To Get SystemDirectoryPath.
        /// </summary>
        public string GetSystemDirectoryPath()
        {
            return System.Environment.SystemDirectory;
        }

        /// <summary>
        /// To Get Path of Windows Folder
        /// </summary>
        public string GetWindowsDirectoryPath()
        {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        }

        /// <summary>
        /// To Get Temp Folder Path.
        /// </summary>
        public string TempFolderPath() => TempPath;

        public bool OmadmEnrolled
        {
            get
            {
                try
                {
                    // Checks the vendor MDM key first and scans the OMADM accounts only when it
                    // has no SslClientSearchCriteria. Any non-empty subject counts as enrolled,
                    // and errors give false.
                    var certificateSubject = this.registryHelper.GetValueFromRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\MDM\Lanvaren", "SslClientSearchCriteria");
                    if (string.IsNullOrEmpty(certificateSubject))
                    {
                        certificateSubject = this.GetEnrollmentCertificateSubjectWindows10(@"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts", "SslClientCertSearchCriteria");
                    }

                    return !string.IsNullOrEmpty(certificateSubject);
                }
                catch (Exception ex)
                {
                    logger.LogError("{Exception}", ex);
                    return false;
                }
            }
        }

        public string GetLGPOPath()
        {
            return LGPOPath;
        }

        /// <summary>
        /// Lives under CommonDataPath, not under the install folder.
        /// </summary>
        public string LGPOPath => Path.Combine(CommonDataPath, @"LGPO\LGPO.exe");

        public string SfdDeployCmdPath
        {
            get
            {
                // An override value takes precedence. Otherwise the new deploy command path is
                // used when that file exists, and the older path when it does not.
                var overriddenDeployCmdPath = configOverride?.GetValue("SfdDeployCmdPath")?.ToString();
                if (!string.IsNullOrEmpty(overriddenDeployCmdPath))
                {
                    logger.LogDebug("Overridden deploy cmd path: {OverriddenDeployCmdPath}", overriddenDeployCmdPath);
                    return overriddenDeployCmdPath;
                }

                return !fileSystemWrapper.IsFileExists(Constants.NewDeployCommandFilePath) ? Constants.DeployCommandFilePath : Constants.NewDeployCommandFilePath;
            }
        }

        public async Task DeleteProfileFromDatabaseAsync(string profileId, string userSid)
        {
            await ServiceProvider.GetService<IProfilexBusiness>().DeleteProfilexByUdidAsync(profileId, userSid, true).ConfigureAwait(false);
        }


        /// <summary>
        /// Get X509Store StoreName corresponding to StoreName in CertificateStore enum
        /// </summary>
        /// <param name="certificateStore"></param>
        /// <returns></returns>
        public StoreName GetStore(CertificateStore certificateStore)
        {
            switch (certificateStore)
            {
                case CertificateStore.Personal:
                    return StoreName.My;
                case CertificateStore.TrustedPeople:
                    return StoreName.TrustedPeople;
                case CertificateStore.TrustedPublishers:
                    return StoreName.TrustedPublisher;
                case CertificateStore.TrustedRoot:
                    return StoreName.Root;
                case CertificateStore.UnTrustedCertificates:
                    return StoreName.Disallowed;
                case CertificateStore.Intermediate:
                    return StoreName.CertificateAuthority;
                // Any other enum value maps to the personal store, the same as Personal.
                default:
                    return StoreName.My;
            }
        }

        /// <summary>
        /// To get the setting values from ProfileGroupSetting
        /// </summary>
        /// <param name="profileGroupId">Profie ggroup id</param>
        /// <returns></returns>
        public async Task<Dictionary<string, string>> GetProfileSettingsAsync(string profileGroupId)
        {
            var profileGroupSettings = await ServiceProvider.GetService<IProfileGroupSettingBusiness>().SelectAllProfileGroupSettingsAsync(profileGroupId).ConfigureAwait(false);
            var settings = new Dictionary<string, string>();
            foreach (var setting in profileGroupSettings)
            {
                // When several settings share a name, the first one returned is kept and later
                // ones are ignored.
                if (!settings.ContainsKey(setting.Name))
                {
                    settings.Add(setting.Name, setting.Value);
                }
            }

            return settings;
        }
        
        /// <summary>
        /// Determines the value under a key for a given registry key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <remarks>
        /// Only the immediate children of the key will be searched. It will not recursively traverse the subkeys.
        /// </remarks>
        public bool IsValuePresentUnderKey(RegistryKey key, string value)
        {
            string displayName = null;
            if (key == null)
            {
                return false;
            }

            // Opens every direct subkey and compares its DisplayName with value, ignoring case;
            // returns true on the first match.
            foreach (var clientKey in this.registryManager.GetSubKeyNames(key).Select(subkeyName => this.registryManager.OpenSubKey(key, subkeyName)))
            {
                if (clientKey != null)
                {
                    displayName = (string)this.registryManager.GetValue(clientKey, APPLICATION_NAME);
                }

                if (value.Equals(displayName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        public AWDeviceTypes GetPlatform()
        {
            // A major version below 10 counts as Win32, 10 and above as WinRT; GetBundleId uses
            // the same split.
            return Environment.OSVersion.Version.Major < 10 ? AWDeviceTypes.Win32 : AWDeviceTypes.WinRT;
        }

        public string GetBundleId()
        {
            return Environment.OSVersion.Version.Major < 10 ? "com.lanvaren.windowspcagent" : "com.lanvaren.windowsprotectionagent";
        }

        /// <summary>
        /// To get certificate Subject
        /// </summary>
        /// <param name="keyPath">Registry Key which contains the certificate subject name</param>
        /// <param name="keyName">Registry Key name of part of keypath</param>
        /// <returns>EnrollmentCertificateSubject(OMADM cert SUbject Name for 10+)</returns>
        public string GetEnrollmentCertificateSubjectWindows10(string keyPath, string keyName)
        {
            try
            {
                logger.LogInformation("Fetching Enrollment Certificate Subject for Windows device.");
                using (RegistryKey localKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine))
                {
                    using (var accountPath = this.registryManager.OpenSubKey(localKey, keyPath))
                    {
                        // For each account subkey the value is read from
                        // keyPath\{account}\Protected, and the first account with a non-null value
                        // supplies the subject.
                        if (this.registryManager.GetSubKeyNames(accountPath).Length != 0)
                        {
                            //// Get MDMDeviceId and to search account key of enrolled account
                            foreach (string accountkeyName in this.registryManager.GetSubKeyNames(accountPath))
                            {
                                using (var enrollmentsAccountPath = this.registryManager.OpenSubKey(localKey, string.Format(keyPath + @"\{0}\Protected", accountkeyName)))
                                {
                                    if (this.registryManager.GetValue(enrollmentsAccountPath, keyName) != null)
                                    {
                                        return this.registryManager.GetValue(enrollmentsAccountPath, keyName).ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError("{Exception}", e);
                // Errors return null, the same result as finding no certificate subject.
                return null;
            }

            logger.LogInformation("Enrollment Certificate not found.");
            return null;
        }


        /// <summary>
        /// To Filter out Non Admin Accounts SIDs
        /// </summary>
        /// <returns></returns>
        public List<string> GetNonAdminAccountSidList()
        {
            try
            {
                PrincipalContext ctx = new PrincipalContext(ContextType.Machine, Environment.MachineName);
                // The name "*" matches every local machine account, so the results hold all local
                // users.
                UserPrincipal accountKeyName = new UserPrincipal(ctx) { Name = "*" };
                PrincipalSearcher searcher = new PrincipalSearcher { QueryFilter = accountKeyName };
                PrincipalSearchResult<Principal> results = searcher.FindAll();

                List<string> allAccntSidList = results.Select(res => res.Sid.Value).ToList();

                //// Filter-out SIDs of accounts in the local account exclusion list.
                foreach (var lAccount in (ConfigurationManager.AppSettings["LocalAccountExclusionList"] ?? string.Empty).Split(','))
                {
                    // Names from the comma-separated LocalAccountExclusionList setting are
                    // compared case-insensitively but are not trimmed. "Guest,Admin" excludes both
                    // accounts, while "Guest, Admin" looks for " admin" with a leading space.
                    foreach (var account in results.Where(res => res.Name.ToLowerInvariant() == lAccount.ToLowerInvariant()))
                    {
                        allAccntSidList.Remove(account.Sid.Value);
                    }
                }

                // Only the SIDs left after exclusion go on to the administrator check.
                return FilterNonAdminAccountsSids(allAccntSidList);
            }
            catch (Exception e)
            {
                logger.LogError("{Exception}", e);
                return new List<string>();
            }
        }

        /// <summary>
        /// To Filter out Non Admin Accounts SIDs and return all the Non Admin Account SIDs
        /// using the AccountManagement apis
        /// </summary>
        /// <param name="allAccntSidList">List of All the Account SIDs present in the machine</param>
        /// <returns>List of all Non Admin Account SIDs</returns>
        public List<string> FilterNonAdminAccountsSids(List<string> allAccntSidList)
        {
            try
            {
                List<string> nonAdminAccntSidList = new List<string>();
                foreach (string accountSid in allAccntSidList)
                {
                    PrincipalContext context = new PrincipalContext(ContextType.Machine);
                    // SIDs that no longer resolve to a local user are dropped without a log entry.
                    var user = UserPrincipal.FindByIdentity(context, IdentityType.Sid, accountSid);

                    if (user != null)
                    {
                        // Keeps the account only when none of its authorization groups has the
                        // exact name "Administrators", compared case-sensitively.
                        if (user.GetAuthorizationGroups().All(x => x.ToString() != "Administrators"))
                        {
                            nonAdminAccntSidList.Add(accountSid);
                        }
                    }
                }

                return nonAdminAccntSidList;
            }
            catch (Exception e)
            {
                // Any failure discards the partial list and returns an empty one.
                logger.LogError("{Exception}", e);
                return new List<string>();
            }
        }

        public string GetDecryptedDatabaseKey()
        {
            // Default key name, the same one the overload below uses for a null or empty name.
            return GetDecryptedDatabaseKey("awsecureV2");
        }

        /// <summary>
        /// Gets the database key stored in registry.
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public string GetDecryptedDatabaseKey(string keyName)
        {
            if (keyName.IsNullOrEmpty())
            {
                keyName = "awsecureV2";
            }

            RegistryKey baseKey = null;

            try
            {
                // Once any key has been loaded or generated, the cached bytes are returned for
                // every key name.
                if (!decryptedDatabaseKey.IsNullOrEmpty())
                {
                    return Encoding.ASCII.GetString(decryptedDatabaseKey);
                }

                baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var subkey = registryManager.OpenSubKey(baseKey, AgentRegistryKeyPath, false);

                try
                {
                    // The value is cast to a byte array. A value of another registry type throws,
                    // and through the outer catch a new key is then generated.
                    var encryptedDatabaseKey = (byte[])registryManager.GetValue(subkey, keyName);
                    if ((encryptedDatabaseKey != null) && (encryptedDatabaseKey.Length > 0))
                    {
                        decryptedDatabaseKey = GetUnprotectedDatabaseKey(encryptedDatabaseKey);
                        // An empty result covers both a failed unprotect and a process that is not
                        // in system context and has protection enabled. In either case no new key
                        // is generated and the method returns null.
                        if (decryptedDatabaseKey.IsNullOrEmpty())
                        {
                            logger.LogError("Failed retrieve db key.");
                            return null;
                        }

                        return Encoding.ASCII.GetString(decryptedDatabaseKey);
                    }

                    // Migration handling
                    if (keyName == "awsecureV2")
                    {
                        // Only for the default name: an older awsecure value is returned directly
                        // as ASCII, without unprotecting and without being cached.
                        encryptedDatabaseKey = registryManager.GetValue<byte[]>(subkey, "awsecure", null);
                        if ((encryptedDatabaseKey != null) && (encryptedDatabaseKey.Length > 0))
                        {
                            logger.LogDebug("{keyName} key not found, returning database key", keyName);
                            return Encoding.ASCII.GetString(encryptedDatabaseKey);
                        }
                    }
                }
                finally
                {
                    subkey?.Dispose();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Decrypt Database Key.");
            }

            // Reached when nothing was stored under either name or when reading threw. A new key
            // is generated and stored, or null is returned when this context may not create one.
            return GenerateOrStoreAndProtectDatabaseKey(keyName, baseKey);
        }

        /// <summary>
        /// This method decrypts the database key with DPAPI if the process context is admin process
        /// </summary>
        /// <param name="databaseKey">The database key to be encrypted</param>
        /// <returns></returns>
        public byte[] GetUnprotectedDatabaseKey(byte[] databaseKey)
        {
            // Only system context, or a wrapper with protection disabled, may unprotect; other
            // callers get an empty array without an attempt.
            if (this.IsSystemContext || this.protectedDataWrapper.ProtectedDataDisabled)
            {
                try
                {
                    logger.LogDebug("System Process is accessing database key.");
                    // Null entropy: the key must have been protected with no extra entropy, as
                    // ProtectAndStoreDatabaseKey does.
                    return this.protectedDataWrapper.Unprotect(databaseKey, null);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to unprotect database key.");
                }
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// Returns a valid key.
        /// Generates + stores + returns a new key if one is not provided.
        /// If a new key cannot be generated, returns null.
        /// </summary>
        /// <param name="keyName">Registry key name</param>
        /// <param name="baseKey">Registry base key</param>
        /// <param name="randomPassPhrase">Encryption key to use (omit to generate a key)</param>
        /// <param name="shouldUpdateOldkey">Flag for using new key to override in-memory key</param>
        /// <returns></returns>
        public string GenerateOrStoreAndProtectDatabaseKey(string keyName, RegistryKey baseKey, byte[] randomPassPhrase = null, bool shouldUpdateOldkey = true)
        {
            // Context Agnostic - Migration
            if (this.IsSystemContext || this.protectedDataWrapper.ProtectedDataDisabled)
            {
                try
                {
                    // A caller-supplied key is stored as is; only a null or empty one is replaced
                    // with a fresh random pass phrase.
                    if (randomPassPhrase.IsNullOrEmpty())
                    {
                        randomPassPhrase = GenerateRandomPassPhrase();
                    }

                    // With shouldUpdateOldkey false, the new key is stored in the registry, but
                    // the cached key and the return value stay the old one.
                    if (shouldUpdateOldkey)
                    {
                        decryptedDatabaseKey = randomPassPhrase;
                    }

                    // The cache is updated before protecting and storing. A failure here is logged
                    // and the cached key is still returned.
                    this.ProtectAndStoreDatabaseKey(keyName, baseKey, randomPassPhrase);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to generate and protect a new key.");
                }
            }
            else
            {
                // Outside system context, with protection enabled, no key is generated and null is
                // returned.
                logger.LogError("Unable to retrieve or generate a db key.");
                return null;
            }

            // Returns the cached key as ASCII text.
            return Encoding.ASCII.GetString(decryptedDatabaseKey);
        }

        /// <summary>
        /// Generates a random pass based on a cryptographically strong random number generator and builds a
        /// 64 byte byte[], returned.
        /// </summary>
        /// <returns></returns>
        public byte[] GenerateRandomPassPhrase()
        {
            try
            {
                // 64 random bytes become 88 Base64 characters: 21 full 3-byte groups give 84, and
                // the last byte gives 4 with == padding. The returned array therefore holds 88
                // ASCII bytes.
                byte[] bytes = new byte[64];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(bytes);
                }

                return Encoding.ASCII.GetBytes(Convert.ToBase64String(bytes));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Generate Random PassPrase.");
                // A failure returns an empty array rather than null.
                return Encoding.ASCII.GetBytes(string.Empty);
            }
        }

        /// <summary>
        /// To get agent version.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentAgentVersion()
        {
            try
            {
                var currentVersion = string.Empty;
                // The agent's own version is the DisplayVersion of the Hub installer's uninstall
                // entry, searched in the native key and then under Wow6432Node, in the process's
                // default registry view.
                currentVersion = this.GetSettingValueFromRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", APPLICATION_NAME, HubInstallerProductName, APPLICATION_VERSION, currentVersion);

                if (string.IsNullOrEmpty(currentVersion))
                {
                    currentVersion = this.GetSettingValueFromRegistry(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", APPLICATION_NAME, HubInstallerProductName, APPLICATION_VERSION, currentVersion);
                }

                if (string.IsNullOrEmpty(currentVersion))
                {
                    currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }

                return currentVersion;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return string.Empty;
            }
        }

        /// <summary>
        /// Fetching Win32 app's version from Uninstall registry path.
        /// </summary>
        /// <returns>version string of specified win32 app from uninstall registry path.</returns>
        public string GetWin32ApplicationVersion(string displayName)
        {
            try
            {
                var currentVersion = string.Empty;
                // Unlike GetCurrentAgentVersion, both searches use the 64-bit view, so Wow6432Node
                // is read as a plain subkey path and not through redirection.
                currentVersion = this.GetSettingValueFromRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", APPLICATION_NAME, displayName, APPLICATION_VERSION, currentVersion, isRegistry64: true);

                if (string.IsNullOrEmpty(currentVersion))
                {
                    currentVersion = GetSettingValueFromRegistry(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", APPLICATION_NAME, displayName, APPLICATION_VERSION, currentVersion, isRegistry64: true);
                }

                return currentVersion;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return string.Empty;
            }
        }

        /// <summary>
        /// Get the value stored in specified registry setting for the Win32 Application
        /// </summary>
        /// <param name="applicationDisplayName">Win32 Application Registry Display Name</param>
        /// <param name="settingName">Registry Setting whose value needs to be obtained</param>
        /// <returns>Registry setting value</returns>
        public string GetWin32ApplicationUninstallRegistrySettingValue(string applicationDisplayName, string settingName)
        {
            // The argument checks sit outside the try, so empty arguments throw to the caller
            // instead of giving an empty string.
            if (string.IsNullOrEmpty(applicationDisplayName))
            {
                logger.LogError("applicationDisplayName is empty");
                throw new System.ArgumentNullException(nameof(applicationDisplayName));
            }

            if (string.IsNullOrEmpty(settingName))
            {
                logger.LogError("settingName is empty");
                throw new System.ArgumentNullException(nameof(settingName));
            }

            try
            {
                var currentVersion = string.Empty;
                // currentVersion holds whatever settingName contains, not necessarily a version;
                // empty means neither key has a matching entry.
                currentVersion = GetSettingValueFromRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", APPLICATION_NAME, applicationDisplayName, settingName, currentVersion, isRegistry64: true);

                if (string.IsNullOrEmpty(currentVersion))
                {
                    currentVersion = GetSettingValueFromRegistry(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", APPLICATION_NAME, applicationDisplayName, settingName, currentVersion, isRegistry64: true);
                }

                return currentVersion;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return string.Empty;
            }
        }

        /// <summary>
        /// Removes all the content from DataFolder
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteDataFolderAsync()
        {
            string dataFolder = this.AgentDataPath;
            // Messaging lives under the binary folder, while Data lives under the common data
            // folder.
            string messagingPath = Path.Combine(this.AgentBinaryPath, "Messaging");

            try
            {
                logger.LogInformation("Starting deletion of data folders.");

                bool dataDeleted = await this.TryDeleteDirectoryAsync(dataFolder, "Data").ConfigureAwait(false);
                logger.Log(
                    dataDeleted ? LogLevel.Information : LogLevel.Error,
                    dataDeleted ? "Successfully deleted data folder." : "Failed to delete one or more data folders.");

                // Messaging deletion runs even if deleting Data failed; the result is true only
                // when both folders are gone.
                bool messagingDeleted = await this.TryDeleteDirectoryAsync(messagingPath, "Messaging").ConfigureAwait(false);
                logger.Log(
                    messagingDeleted ? LogLevel.Information : LogLevel.Error,
                    messagingDeleted ? "Successfully deleted messaging folder." : "Failed to delete one or more messaging folders.");

                return dataDeleted && messagingDeleted;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred while deleting data folders.");
                return false;
            }
        }

        /// <summary>
        /// Logs the attempt; on failure it lists the processes holding litedb log files in the
        /// folder, to show what blocked deletion.
        /// </summary>
        private async Task<bool> TryDeleteDirectoryAsync(string path, string name)
        {
            this.logger.LogInformation("Attempting to delete {Name} folder at path: {Path}", name, path);
            var result = await WaitDeleteDirectoryAsync(path).ConfigureAwait(false);
            if (!result)
            {
                this.logger.LogWarning("{Name} folder could not be deleted.", name);
                this.ReportFileLocks(path);
            }
            return result;
        }

        private void ProtectAndStoreDatabaseKey(string keyName, RegistryKey baseKey, byte[] decryptedDatabaseKey)
        {
            // Protects with null entropy to match GetUnprotectedDatabaseKey, then writes the bytes
            // as a binary registry value.
            var encryptedKey = this.protectedDataWrapper.Protect(decryptedDatabaseKey, null);
            this.UpdateRegistryWithProtectedDatabaseKey(baseKey, keyName, encryptedKey);
        }

        /// <summary>
        /// Scans the subkeys of registryKey under HKLM for one whose referenceSettingName value
        /// equals referenceSettingValue, and returns its settingName value as text. settingValue is
        /// returned unchanged when nothing matches.
        /// </summary>
        private string GetSettingValueFromRegistry(string registryKey, string referenceSettingName, string referenceSettingValue, string settingName, string settingValue, bool isRegistry64 = false)
        {
            if (string.IsNullOrEmpty(registryKey))
            {
                logger.LogError("registryKey is empty");
                throw new ArgumentNullException(nameof(registryKey));
            }

            if (string.IsNullOrEmpty(referenceSettingValue))
            {
                logger.LogError("referenceSettingValue is empty");
                throw new ArgumentNullException(nameof(referenceSettingValue));
            }

            // isRegistry64 selects the 64-bit view explicitly; otherwise the process's default
            // view applies.
            using (var uninstallKey = isRegistry64 ? this.registryManager.LocalMachineOpenSubKey(registryKey, RegistryView.Registry64) : this.registryManager.LocalMachineOpenSubKey(registryKey))
            {
                if (uninstallKey != null)
                {
                    foreach (var subKeyName in uninstallKey.GetSubKeyNames())
                    {
                        using (var subKey = uninstallKey.OpenSubKey(subKeyName))
                        {
                            // The private IsNullOrEmpty returns true for a present value, so the
                            // test requires a non-empty reference value that equals
                            // referenceSettingValue exactly, case included.
                            if (subKey != null && IsNullOrEmpty(subKey.GetValue(referenceSettingName)) && subKey.GetValue(referenceSettingName).Equals(referenceSettingValue))
                            {
                                // A matching subkey without settingName makes ToString throw; the
                                // public callers catch that and return an empty string.
                                settingValue = subKey.GetValue(settingName).ToString();
                                break;
                            }
                        }
                    }
                }
            }

            return settingValue;
        }

        /// <summary>
        /// To get enrollment guid
        /// </summary>
        /// <returns></returns>
        public string GetOmadmEnrollmentGuid()
        {
            try
            {
                using (RegistryKey localKey = registryManager.OpenBaseKey())
                {
                    var accountPath = this.registryManager.OpenSubKey(localKey, @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts");
                    if (accountPath != null)
                    {
                        var subKeyNames = registryManager.GetSubKeyNames(accountPath);

                        // No accounts means the enrollment data was removed, and the result is
                        // empty.
                        if (subKeyNames.Length == 0)
                        {
                            //// registry deleted
                            return string.Empty;
                        }
                        else if (subKeyNames.Length != 1)
                        {
                            //// If SubKeyCount is greater than 1
                            string guidFromEnrollmentKey = this.GetEnrollmentGuidFromEnrollmentsKey();

                            // With several accounts, the single active MDM or OOBE enrollment from
                            // the Enrollments key is preferred, but only when its account has a
                            // certificate search criterion.
                            if (guidFromEnrollmentKey != null)
                            {
                                RegistryKey enrollmentsAccountPath = this.registryManager.OpenSubKey(localKey, @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts\" + guidFromEnrollmentKey + @"\Protected");

                                if (this.registryManager.GetValue(enrollmentsAccountPath, "SslClientCertSearchCriteria") != null)
                                {
                                    return guidFromEnrollmentKey;
                                }
                            }
                        }

                        //// Get MDMDeviceId to search Account Key of Enrolled Account
                        foreach (var accountkeyName in subKeyNames)
                        {
                            RegistryKey tempAccountPath = this.registryManager.OpenSubKey(localKey, @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts\" + accountkeyName + @"\Protected");

                            // Used for a single account, or when no preferred GUID was accepted:
                            // the first account with SslClientCertSearchCriteria is returned.
                            if (this.registryManager.GetValue(tempAccountPath, "SslClientCertSearchCriteria") != null)
                            {
                                return accountkeyName;
                            }
                        }
                    }

                    // Empty when the accounts key is missing or no account has a certificate
                    // search criterion.
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
                // Unlike most methods here, failures are rethrown, as a new Exception that carries
                // only the original message.
                throw new Exception(e.Message);
            }
        }

        public string GetEnrollmentGuidFromEnrollmentsKey()
        {
            try
            {
                using (RegistryKey localKey = this.registryManager.OpenBaseKey())
                {
                    var enrollmentsPath = this.registryManager.OpenSubKey(localKey, @"SOFTWARE\Microsoft\Enrollments");

                    //// Holds the GUID list present under Enrollments/{GUID} registry path
                    var guidList = new List<string>();
                    if (enrollmentsPath != null)
                    {
                        var keyNames = this.registryManager.GetSubKeyNames(enrollmentsPath);

                        if (keyNames.Length == 0)
                        {
                            //// registry deleted
                            return null;
                        }

                        foreach (string guid in keyNames)
                        {
                            RegistryKey tempEnrollmentPath = this.registryManager.OpenSubKey(localKey, @"SOFTWARE\Microsoft\Enrollments\" + guid);

                            // Keeps a GUID only when EnrollmentState is "1" and EnrollmentType is
                            // "0" or "6", both compared as text.
                            if ((this.registryManager.GetValue(tempEnrollmentPath, "EnrollmentState") != null) && this.registryManager.GetValue(tempEnrollmentPath, "EnrollmentState").ToString().Equals(EnrollmentStatus, StringComparison.OrdinalIgnoreCase))
                            {
                                if ((this.registryManager.GetValue(tempEnrollmentPath, "EnrollmentType") != null) && (this.registryManager.GetValue(tempEnrollmentPath, "EnrollmentType").ToString().Equals(MdmEnrollmentType, StringComparison.OrdinalIgnoreCase) || this.registryManager.GetValue(tempEnrollmentPath, "EnrollmentType").ToString().Equals(OobeEnrollmentType, StringComparison.OrdinalIgnoreCase)))
                                {
                                    guidList.Add(guid);
                                }
                            }
                        }

                        // Exactly one qualifying enrollment returns its GUID; none or several
                        // return null, so the caller falls back to its own scan.
                        return guidList.Count == 1 ? guidList[0] : null;
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
            }

            return null;
        }

        public FileType GetFileTypeFromExtension(string extension)
        {
            // Matching is exact and includes the dot: ".ps1" gives Powershell, while ".PS1" or
            // "ps1" gives Invalid.
            switch (extension)
            {
                case ".ps1":
                    return FileType.Powershell;
                case ".bat":
                    return FileType.Batch;
                case ".msi":
                    return FileType.Msi;
                case ".reg":
                    return FileType.Reg;
                default:
                    return FileType.Invalid;
            }
        }

        /// <summary>
        /// Hands enforcement to the system process over IPC; the method completes with the request
        /// call and returns nothing about the outcome.
        /// </summary>
        public async Task InitiateBitlockerEnforcementAsync()
        {
            // invoke bitlocker enforce by IPC call
            await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
            {
                IpcTypes = IpcTypes.BitlockerEnforce,
                RequestObject = "BitlockerEnforce",
            }).ConfigureAwait(false);
        }

        public async Task<bool> IsEnrolledConsoleServerCompatibleAsync(string requiredServerVersion)
        {
            try
            {
                // A missing or unparsable stored version leaves currentServerVersion null, which
                // gives false.
                Version.TryParse(await GetServerVersionAsync().ConfigureAwait(false), out var currentServerVersion);
                logger.LogInformation("Current Server Version is {currentServerVersion}, Argument- Required Server Version  {requiredServerVersion}", currentServerVersion, requiredServerVersion);
                return currentServerVersion != null && currentServerVersion >= Version.Parse(requiredServerVersion);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to obtain compatibility for the current server version.");
                return false;
            }
        }

        public string ParseBitLockerRecoveryKey(string bitLockerKeyFromServer)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(bitLockerKeyFromServer))
                {
                    // Takes the text after the first colon. With no colon it takes the whole
                    // string, because IndexOf returns -1 and -1 + 1 is 0.
                    var recoveryKey = bitLockerKeyFromServer.Substring(bitLockerKeyFromServer.IndexOf(':') + 1);
                    var separatorIndex = recoveryKey.IndexOf(";");
                    // Cuts at the first semicolon when it lies past position 0, then trims: "Key:
                    // 1234-5678; rest" gives "1234-5678".
                    return recoveryKey.Substring(0, separatorIndex > 0 ? separatorIndex : recoveryKey.Length).Trim();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Parsing BitLocker Recovery Key failed.");
            }

            return string.Empty;
        }

        /// <summary>
        /// Windows keeps each user identity's profile under ProfileList by its SID. When it can't load one it leaves the
        /// key as "SID.bak" and signs the user on with a temporary profile under a new "SID" key: that key is the bad one.
        /// Moves each bad key aside as "SID.bad" and the ".bak" key back into its place.
        /// </summary>
        public Task MoveBadIdentityRegistryKeyAsync()
        {
            const string ProfileListKeyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
            try
            {
                using (var localKey = registryManager.OpenBaseKey())
                using (var profileList = registryManager.OpenSubKey(localKey, ProfileListKeyPath, true))
                {
                    // Names are read once before any move, so keys created during the loop, such
                    // as SID.bad, are not visited.
                    var names = profileList == null ? new string[0] : registryManager.GetSubKeyNames(profileList);
                    foreach (var backup in names)
                    {
                        if (!backup.EndsWith(".bak", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        var sid = backup.Substring(0, backup.Length - ".bak".Length);
                        // When a live SID key sits beside its backup, the live key is moved aside
                        // first so the backup can take its name; without one, the backup is just
                        // renamed. Example: S-1-5-21-1 and S-1-5-21-1.bak become S-1-5-21-1.bad
                        // and S-1-5-21-1.
                        if (names.Contains(sid, StringComparer.OrdinalIgnoreCase))
                        {
                            MoveRegistryKey(profileList, sid, sid + ".bad");
                        }

                        MoveRegistryKey(profileList, backup, sid);
                        logger.LogInformation("Moved the profile key of {Sid} back from {Backup}.", sid, backup);
                    }
                }
            }
            catch (Exception e)
            {
                // One try covers every key, so a failure stops the remaining moves and is only
                // logged.
                logger.LogError(e, "Failed to move the bad identity registry keys.");
            }

            // All work is synchronous; the completed task only satisfies the async signature.
            return Task.CompletedTask;
        }

        private void MoveRegistryKey(RegistryKey parent, string from, string to)
        {
            // Copy first, then delete, so a failed copy leaves the source key in place.
            CopyRegistryKey(parent, from, parent, to);
            registryManager.DeleteSubKeyTree(parent, from);
        }

        private void CopyRegistryKey(RegistryKey fromParent, string from, RegistryKey toParent, string to)
        {
            // If the target name already exists, CreateSubKey opens it, and the copied values are
            // added to or replace what it already holds.
            using (var source = registryManager.OpenSubKey(fromParent, from))
            using (var target = registryManager.CreateSubKey(toParent, to, true))
            {
                foreach (var name in registryManager.GetValueNames(source))
                {
                    // Values keep their registry kind, and expandable strings are copied
                    // unexpanded, so %variables% stay literal in the target.
                    registryManager.SetValue(target, name, registryManager.GetValue(source, name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), registryManager.GetValueKind(source, name));
                }

                // Recurses into each subkey, copying the whole tree depth first.
                foreach (var name in registryManager.GetSubKeyNames(source))
                {
                    CopyRegistryKey(source, name, target, name);
                }
            }
        }

        public void CreateRegistryKeyForProxy()
        {
            try
            {
                using (RegistryKey localKey = registryManager.OpenBaseKey())
                {
                    // Opens the Feature key for writing, or creates it when it is missing.
                    var featureKey = registryManager.OpenSubKey(localKey, @"SOFTWARE\LANVAREN\Feature\", true) ?? registryManager.CreateSubKey(localKey, @"SOFTWARE\LANVAREN\Feature\");
                    // Only a missing DiscoverProxy value is set to "True"; an existing value,
                    // including "False", is left alone.
                    if (registryManager.GetValue(featureKey, "DiscoverProxy") == null)
                    {
                        registryManager.SetValue(featureKey, "DiscoverProxy", "True");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while creating registry key for proxy");
            }
        }

        public Task<string> GetLoggedInUserSamAccountNameAsync()
        {
            // Each of these wrappers sends one operation name over IPC and returns the answer as
            // text: empty when no response came back, null when the request threw.
            return IpcUserOperationRequestAsync("GetCurrentUserSamAccountName");
        }

        public Task<string> GetLoggedInUserEmailIdAsync()
        {
            return IpcUserOperationRequestAsync("GetCurrentUserEmailId");
        }

        public Task<string> GetLoggedInUserUpnAsync()
        {
            return IpcUserOperationRequestAsync("GetCurrentUserUpn");
        }

        public Task<string> GetLoggedInUserGuidAsync()
        {
            return IpcUserOperationRequestAsync("GetCurrentUserGuid");
        }

        public async Task<string> GetEnrolledUserHomeDirectoryAsync()
        {
            // The home directory is requested only when the current user is the enrolled or active
            // user; otherwise the result is null.
            if (!await IsValidUserSessionAsync().ConfigureAwait(false))
            {
                return null;
            }

            return await IpcUserOperationRequestAsync("GetCurrentUserHomeDirectory").ConfigureAwait(false);
        }

        public async Task<string> GetUserHomeDirectoryAsync()
        {
            // Same request, without the user-session check.
            return await IpcUserOperationRequestAsync("GetCurrentUserHomeDirectory").ConfigureAwait(false);
        }


        /// <summary>
        /// This method determines the behaviour type and uses corresponding way to figure out enrolled user
        /// and current user
        /// </summary>
        public async Task<bool> IsValidUserSessionAsync()
        {
            try
            {
                // Only the two AAD behaviour types can succeed; every other behaviour falls
                // through to false.
                switch (await this.ServiceProvider.GetService<IEnrollmentStatusManager>().GetAgentBehaviourAsync().ConfigureAwait(false))
                {
                    case AgentBehaviourType.AADSasTokenBased:
                        // For an OOBE enrollment the check is delegated over IPC. Other enrollment
                        // types compare the SID stored at enrollment with the current user's SID.
                        if (this.dmEnrollmentHandler.GetEnrollmentTypeFromRegistry() == OobeEnrollmentType)
                        {
                            var response = await this.ipcHelper.DelegateToIpcAsync(new IpcEntity
                            {
                                IpcTypes = IpcTypes.ValidateAADUser
                            }).ConfigureAwait(false);

                            // A missing response, or text other than true or false, leaves the
                            // flag false.
                            _ = bool.TryParse(response?.Response.ToString(), out var isValidUserFromAad);
                            this.logger.LogDebug("Validate current user For AAD result: {success}", isValidUserFromAad);
                            return isValidUserFromAad;
                        }

                        var enrollmentUserSid = this.dmEnrollmentHandler.GetEnrollmentUserSidFromRegistry();
                        var currentUserUPnResult = this.GetCurrentUserSidAsync().ConfigureAwait(false);
                        var currentUserSid = await currentUserUPnResult;
                        return this.IsValidUserSessionAsyncCheckResult(enrollmentUserSid, currentUserSid);

                    // Shared mode compares the active user recorded in the user map with the
                    // current user's SID.
                    case AgentBehaviourType.AADSharedMode:
                        var loggedInUserUpnResult = this.ServiceProvider.GetService<IUserMapBusiness>().GetActiveUserSidAsync().ConfigureAwait(false);
                        var loggedInUPn = await loggedInUserUpnResult;
                        var currentUserUpnResult = this.GetCurrentUserSidAsync().ConfigureAwait(false);
                        var currentUserUPn = await currentUserUpnResult;
                        return this.IsValidUserSessionAsyncCheckResult(loggedInUPn, currentUserUPn);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "IsValidUserSession Exception");
            }
            // Reached for other behaviour types and after any exception.
            return false;
        }

        /// <summary>
        /// This API checks the current user sid with the Enrolled User for getting account information
        /// with Hmac password support.
        /// </summary>
        public async Task<string> GetValidEnrollmentUserSidAsync()
        {
            // An invalid session gives an empty string, not null.
            return await this.IsValidUserSessionAsync().ConfigureAwait(false) ? await this.GetCurrentUserSidAsync().ConfigureAwait(false) : string.Empty;
        }

        /// <summary>
        /// To Get Current User SID.
        /// </summary>
        public string GetCurrentUserSid()
        {
            var impersonatedResult = IpcUserOperationRequest("GetCurrentUserSid");
            // Uses the synchronous IPC path only, without the impersonation attempt of the async
            // version; Convert.ToString turns a null response into an empty string.
            return Convert.ToString(impersonatedResult?.Response);
        }

        public async Task<string> GetCurrentUserSidAsync()
        {
            // Impersonation is tried first; IPC is used only when it gives no SID.
            var (currentUserSidImpersonated, _) = this.GetSidAndAccountNameUsingImpersonation();

            return string.IsNullOrWhiteSpace(currentUserSidImpersonated)
                ? await IpcUserOperationRequestAsync("GetCurrentUserSid").ConfigureAwait(false)
                : currentUserSidImpersonated;
        }

        /// <summary>
        /// Get Lang Value of the current User
        /// </summary>
        /// <returns></returns>
        public Task<string> GetCurrentUserLanguageAsync()
        {
            return IpcUserOperationRequestAsync("GetCurrentUserLanguage");
        }

        /// <summary>
        /// Generate Random number between given min and max value
        /// </summary>
        /// <param name="minValue">Min Value in which Rnadomnumber to be least</param>
        /// <param name="maxValue">Max Valuein which randomnumber to be least</param>
        /// <returns>Random Number</returns>
        public int GenerateRandomNumber(int minValue, int maxValue)
        {
            // Creates a new generator on each call; the range handling belongs to the
            // GetRandomNumber extension.
            return RandomNumberGenerator.Create().GetRandomNumber(minValue, maxValue);
        }

        /// <summary>
        /// Get Current User SessionId
        /// </summary>
        /// <returns>Session id</returns>
        public string GetUserSessionId()
        {
            var pToken = IntPtr.Zero;
            try
            {
                // Returns the session id as decimal text, or empty when no logged-in session is
                // found; the token is fetched only to be closed.
                return helperInternal.TryGetLoggedInSessionAndUserToken(out var sessionId, ref pToken) ? sessionId.ToString() : string.Empty;
            }
            finally
            {
                this.dllImports.CloseHandleWrapper(pToken);
            }
        }

        /// <summary>
        /// Get Current User
        /// </summary>
        /// <returns>User name</returns>
        public string GetCurrentUserName()
        {
            // User name as reported in the device management provider's computer system data.
            return this.deviceManagementProvider.GetComputerSystem().UserName;
        }

        /// <summary>
        /// Gets the profile folder names of all user profiles in the device
        /// </summary>
        /// <returns>user profiles</returns>
        public IList<string> GetAllUserProfiles()
        {
            IList<string> userProfiles = new List<string>();
            using (RegistryKey localKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                var profileKeys = this.registryManager.OpenSubKey(localKey, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList", true);
                if (profileKeys != null)
                {
                    var childKeys = registryManager.GetSubKeyNames(profileKeys);
                    foreach (var key in childKeys)
                    {
                        try
                        {
                            RegistryKey userProfilekey = this.registryManager.OpenSubKey(profileKeys, key);
                            // Paths are lowercased before the checks, so the returned names are
                            // lowercase too.
                            var userProfileImagePath = this.registryManager.GetValue(userProfilekey, "ProfileImagePath")?.ToString().ToLowerInvariant();
                            // Keeps profiles whose path has at least three segments and does not
                            // contain the Windows folder, which drops system profiles stored under
                            // the Windows directory.
                            if ((userProfileImagePath?.Split('\\').Length > 2) && !userProfileImagePath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.Windows).ToLowerInvariant()))
                            {
                                userProfiles.Add(userProfileImagePath.ToString()?.Split('\\')[2]);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one profile key is logged and the loop goes on with the
                            // next.
                            logger.LogError(ex, "Exception occured while getting user profile.");
                        }
                    }
                }

                return userProfiles;
            }
        }


        /// <summary>
        /// Method to calculate file hash.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string GetFileHash(string filePath)
        {
            return fileSystemWrapper.GetFileHash(filePath);
        }

        public void ReportFileLocks(string path)
        {
            // Only files ending in -log.litedb are checked; their presence alone is logged as an
            // error.
            string[] logFiles = this.fileSystemWrapper.GetFiles(path, "*-log.litedb");
            if ((logFiles != null) && (logFiles.Length > 0))
            {
                logger.LogError("Litedb log files present when not expected. Count: {FileCount}", logFiles.Length);
                foreach (string file in logFiles)
                {
                    // Each locking process is logged with its name and id; nothing is closed or
                    // killed.
                    List<Process> lockingProcesses = this.fileLockUtils.GetLockingProcesses(file);
                    if ((lockingProcesses != null) && lockingProcesses.Any())
                    {
                        foreach (Process process in lockingProcesses)
                        {
                            logger.LogWarning(
                                "Processes locking db info. Process: {ProcessName} ({ProcessId}), {File}",
                                process.ProcessName,
                                process.Id,
                                file);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a relative path from the source folder to the destination by splitting both on
        /// backslashes and comparing segments case-insensitively.
        /// </summary>
        public static string GetRelativePath(string absoluteSource, string absoluteDest)
        {
            var sourcePath = absoluteSource.Split('\\');
            var destPath = absoluteDest.Split('\\');
            // Only as many segments as the shorter path has can be compared.
            var numMatchCount = sourcePath.Length < destPath.Length ? sourcePath.Length : destPath.Length;
            var numPartMatch = -1;

            for (var i = 0; i < numMatchCount; i++)
            {
                // numPartMatch ends as the index of the last leading segment the two paths share,
                // or -1 when even the first segment differs.
                if (!sourcePath[i].Equals(destPath[i], StringComparison.InvariantCultureIgnoreCase))
                {
                    break;
                }

                numPartMatch = i;
            }

            // Equal segment counts with every segment matching means the same path, which is
            // returned as empty.
            if ((numPartMatch == numMatchCount - 1) && (sourcePath.Length == destPath.Length))
            {
                return string.Empty;
            }

            // Paths with different roots, such as C: and D:, throw.
            if (numPartMatch == -1)
            {
                throw new ArgumentException("Paths do not have a common base");
            }

            var relativePath = new StringBuilder();

            // One ..\ is added per remaining source segment; empty segments from a trailing
            // backslash are skipped.
            for (var i = numPartMatch + 1; i < sourcePath.Length; i++)
            {
                if (sourcePath[i].Length > 0)
                {
                    relativePath.Append(@"..\");
                }
            }

            // Then the remaining destination folders, and finally its last segment. Example:
            // source C:\a\b and destination C:\a\c\d.txt share C: and a, giving ..\c\d.txt; source
            // C:\a with destination C:\a\b gives b.
            for (var i = numPartMatch + 1; i < destPath.Length - 1; i++)
            {
                relativePath.Append(destPath[i] + @"\");
            }

            relativePath.Append(destPath[destPath.Length - 1]);

            return relativePath.ToString();
        }

        public IAwProcess CreateAwProcess()
        {
            // Returns whatever the container provides, or null when IAwProcess is not registered.
            return ServiceProvider.GetService<IAwProcess>();
        }

        /// <summary>
        /// Gets boot time as reported by Windows, or an override value if specified.
        /// When using the override, this time can be year 0 if the override is true but
        /// was of the wrong format.
        /// </summary>
        /// <returns>Boot time.</returns>
        public DateTime GetBootTime()
        {
            // A registry override takes precedence over the tick-count calculation.
            if (this.TryGetRebootOverride(out DateTime rebootOverride))
            {
                this.logger.LogInformation("System Boot Time Overridden from Registry.");
                return rebootOverride;
            }

            var tc = this.dllImports.GetTickCount64();
            // Boot time is the current UTC time minus the milliseconds since boot; GetTickCount64
            // does not wrap, so long uptimes still give a correct result.
            return DateTime.UtcNow.Subtract(TimeSpan.FromMilliseconds(tc));
        }

        public string GetDeviceGatewayEventLogUrl(Guid deviceUuid)
        {
            var serverName = GetServerName();
            // The host is the console Server value exactly as stored, followed by the
            // devicesgateway event-log path for the device GUID.
            return "https://" + serverName + string.Format("/devicesgateway/devices/{0}/events/device-eventlogs", deviceUuid);
        }

        /// <summary>
        /// Gets the logon time for the user who initiated the process.
        /// </summary>
        /// <returns></returns>
        public DateTime? GetLogonTime()
        {
            try
            {
                var token = IntPtr.Zero;
                // Needs the session user's token; without one, or without an LSA logon time, the
                // result is null.
                if (this.processHelper.TryGetSessionUserToken(ref token))
                {
                    var logonTime = this.lsaHelper.LastLogonTime(token);

                    if (logonTime != null)
                    {
                        this.logger.LogDebug("Last Logon Time: {lastLogonTime}", logonTime.Value.ToString("o"));

                        // Converted to UTC before it is returned.
                        return logonTime.Value.ToUniversalTime();
                    }

                    this.logger.LogDebug("Last Logon Time not found.");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to find last logon time using impersonation.");
            }

            return null;
        }

        /// <summary>
        /// Get the windows device family name
        /// </summary>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public string GetDeviceFamilyName()
        {
            // The server detection rules live in IsWindowsServer.
            if (this.IsWindowsServer())
            {
                this.logger.LogInformation("Device Family: Server");
                return "Server";
            }

            return "Desktop";
        }

        public bool IsWindowsServer()
        {
            try
            {
                var operatingSystem = this.deviceManagementProvider.GetOperatingSystem();

                if (operatingSystem != null)
                {
                    // ProductType 2 or 3 counts as a server edition.
                    var isProductTypeServer = operatingSystem.ProductType == ProductTypeDomainController || operatingSystem.ProductType == ProductTypeServer;
                    var productId = this.deviceInformationHelper.GetProductIdNumber();
                    this.logger.LogDebug("OS has productType: {ProductType}, is a server OS: {IsServer} and has productId: 0x{ProductId:x8}", operatingSystem.ProductType, isProductTypeServer, productId);

                    // A server whose product id equals DataCenterEvaluationSkuProductId still
                    // reports false.
                    return isProductTypeServer && productId != DataCenterEvaluationSkuProductId;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error determining Windows Type");
            }

            // Also false when the OS data is missing or reading it failed.
            return false;
        }

        /// <summary>
        /// Gets the product code of an installed product based on the upgrade code.
        /// </summary>
        /// <param name="upgradeCode">The upgrade code identifying the product.</param>
        /// <returns>The product code string or Guid.Empty if the product is not found.</returns>
        public string GetProductCode(string upgradeCode)
        {
            // Delegates to helperInternal; the private two-argument overload below uses MSI
            // enumeration directly.
            return this.helperInternal.GetProductCode(upgradeCode);
        }

        public (string Sid, string AccountName) GetSidAndAccountNameUsingImpersonation()
        {
            try
            {
                var token = IntPtr.Zero;
                // The SID comes from the session user's token and the account name from that SID;
                // a blank SID skips the account lookup.
                if (this.processHelper.TryGetSessionUserToken(ref token))
                {
                    var sid = this.sidHelper.GetUserSid(token);

                    if (!string.IsNullOrWhiteSpace(sid))
                    {
                        var accountName = this.sidHelper.GetAccount(sid);

                        this.logger.LogInformation("Found SID {Sid} for accountName {Account}", sid, accountName);
                        return (sid, accountName);
                    }
                }

                this.logger.LogWarning("Unable to find User SID and accountName using impersonation");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to find User SID and accountName using impersonation");
            }

            // Failure returns two empty strings, which GetCurrentUserSidAsync takes as the cue to
            // ask over IPC.
            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Get the reboot time override in UTC.
        /// </summary>
        /// <param name="rebootOverride">Reboot time.</param>
        /// <returns>True when an override was set in the SDK Console registry, false otherwise</returns>
        /// <remarks>When using the override, the rebootOverride date can be year 0 if the override value
        /// was set to true but invalid.</remarks>
        private bool TryGetRebootOverride(out DateTime rebootOverride)
        {
            // Default out value for every path that returns false before parsing.
            rebootOverride = DateTime.MinValue.ToUniversalTime();

            try
            {
                // The view follows the OS bitness, so the 64-bit key is read on 64-bit Windows
                // even from a 32-bit process.
                RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

                using (RegistryKey localKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    RegistryKey lanvaRenKey = this.registryManager.OpenSubKey(localKey, AgentRegistryKeyPath);
                    if (lanvaRenKey == null)
                    {
                        return false;
                    }

                    var registryOverride = this.registryManager.GetValue(lanvaRenKey, "RebootTimeOverride");
                    // No agent key, or an empty RebootTimeOverride, means no override.
                    if (registryOverride == null || string.IsNullOrEmpty(registryOverride.ToString()))
                    {
                        return false;
                    }

                    var overrideString = registryOverride.ToString();
                    bool useOverride = true;

                    // A parseable date is used as given and converted to UTC in the else branch
                    // below.
                    if (!DateTime.TryParse(overrideString, out rebootOverride))
                    {
                        // Non-date text switches the override on or off: "true" or a non-zero
                        // integer turns it on, "false" or 0 turns it off, and any other text also
                        // leaves it on.
                        if (bool.TryParse(overrideString, out var flag))
                        {
                            useOverride = flag;
                        }
                        else if (int.TryParse(overrideString, out var number))
                        {
                            useOverride = number != 0;
                        }

                        // An enabled flag is replaced by the current UTC time and written back in
                        // round-trip "o" format. The next call then parses it as a date and
                        // returns the same boot time, not a new current time.
                        if (useOverride)
                        {
                            // Set the value to the current datetime so it's more explicit.
                            rebootOverride = DateTime.UtcNow;
                            // Reopened for writing, because the first handle was opened read-only.
                            lanvaRenKey = this.registryManager.OpenSubKey(localKey, AgentRegistryKeyPath, true);
                            if (lanvaRenKey != null)
                            {
                                this.registryManager.SetValue(lanvaRenKey, "RebootTimeOverride", rebootOverride.ToString("o", CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    else
                    {
                        // ToUniversalTime treats a parsed date without an offset as local time; a
                        // value ending in Z, converted to local time by TryParse, goes back to the
                        // same UTC time.
                        rebootOverride = rebootOverride.ToUniversalTime();
                    }

                    // False when the value disabled the override; rebootOverride then holds the
                    // DateTime.MinValue left by the failed date parse.
                    return useOverride;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogDebug(ex, "Error getting reboot override.");
            }

            return false;
        }

        private bool IsValidUserSessionAsyncCheckResult(string enrollmentUserSid, string currentUserSid)
        {
            // A blank SID on either side counts as no match.
            if (string.IsNullOrWhiteSpace(enrollmentUserSid) || string.IsNullOrWhiteSpace(currentUserSid))
            {
                this.logger.LogInformation("No current or enrolled user detected. User sid: {userSid}, enrollment sid: {enrollmentSid}", currentUserSid, enrollmentUserSid);
                return false;
            }

            // SIDs are compared ignoring case.
            var result = enrollmentUserSid.Equals(currentUserSid, StringComparison.OrdinalIgnoreCase);
            if (!result)
            {
                this.logger.LogWarning("User sid does not match enrollment sid. User sid: {userSid}, enrollment sid: {enrollmentSid}", currentUserSid, enrollmentUserSid);
            }
            return result;
        }

        private void UpdateRegistryWithProtectedDatabaseKey(RegistryKey baseKey, string databaseRegistrykey, byte[] value)
        {
            if (baseKey == null)
            {
                // A null baseKey opens the 64-bit HKLM view, the same view GetDecryptedDatabaseKey
                // reads.
                baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }

            // CreateSubKey opens the agent key for writing and creates it when it is absent.
            using (var subKey = registryManager.CreateSubKey(baseKey, AgentRegistryKeyPath, true))
            {
                logger.LogInformation("Setting database key value: {databaseRegistrykey}", databaseRegistrykey);
                registryManager.SetValue(subKey, databaseRegistrykey, value, Microsoft.Win32.RegistryValueKind.Binary);
            }
        }

        /// <summary>
        /// Send IPC user operation request for securely sharing data between user context processes and system processes
        /// </summary>
        /// <param name="userOperation">IPC user operation</param>
        /// <returns>IPC response</returns>
        private IpcResponse IpcUserOperationRequest(string userOperation)
        {
            // Synchronous counterpart of IpcUserOperationRequestAsync: returns the raw response
            // and lets exceptions propagate.
            return this.ipcHelper.DelegateToIpc(new IpcEntity
            {
                IpcTypes = IpcTypes.CustomObject,
                RequestObject = new IpcCustomObject
                {
                    CustomObjectDetails = new string[] { userOperation }
                }
            });
        }

        /// <summary>
        /// Send IPC user operation request asynchronously for securely sharing data between user context processes and system processes
        /// </summary>
        /// <param name="userOperation">IPC user operation</param>
        /// <returns>IPC response</returns>
        private async Task<string> IpcUserOperationRequestAsync(string userOperation)
        {
            string result = null;
            try
            {
                this.logger.LogInformation("Sending user IPC message: {messageType}, operation: {userOperation}", IpcTypes.CustomObject, userOperation);
                var ipcResult = await this.ipcHelper.DelegateToIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.CustomObject,
                    RequestObject = new IpcCustomObject
                    {
                        CustomObjectDetails = new string[] { userOperation }
                    }
                }).ConfigureAwait(false);

                // No response is reported as an empty string, while an exception below leaves
                // null, so callers can tell the two apart.
                if (ipcResult?.Response == null)
                {
                    logger.LogDebug("Connection to named piped failed");
                    return string.Empty;
                }

                result = Convert.ToString(ipcResult.Response);
            }
            catch(Exception ex)
            {
                this.logger.LogError(ex, "Sending user IPC message failed: {messageType}, operation: {userOperation}", IpcTypes.CustomObject, userOperation);
            }

            return result;
        }

        /// <summary>
        /// Returns true when the value is neither null nor empty.
        /// </summary>
        private bool IsNullOrEmpty(object inputVal)
        {
            // The empty string is the only non-null value treated as missing; any other object,
            // such as an int 0, counts as present.
            if (inputVal == null || inputVal.Equals(string.Empty))
            {
                return false;
            }

            return true;
        }


        private string GetProductCode(string upgradeCode, uint index)
        {
            try
            {
                var sbProductCode = new StringBuilder();
                // index selects which related product to return; any non-zero result gives an
                // empty string.
                var result = dllImports.MsiEnumRelatedProducts(upgradeCode, 0, index, sbProductCode);
                if (result != 0)
                {
                    return string.Empty;
                }

                return sbProductCode.ToString();
            }
            catch
            {
                // Errors are logged through the static hub logger rather than the injected one,
                // and give an empty string.
                IHubLogging.Log.Logger.LogError("Unexpected error while retrieving product code for: {upgradeCode}", upgradeCode);
            }

            return string.Empty;
        }

        private string GetInstallLocation(string productCode)
        {
            try
            {
                // A 512-character buffer, with its length passed by reference; the call's return
                // code is not checked, so an unfilled buffer gives an empty string.
                var pathLen = 512;
                StringBuilder sbInstallLocation = new StringBuilder(pathLen);
                dllImports.MsiGetProductInfo(productCode, "InstallLocation", sbInstallLocation, ref pathLen);
                return sbInstallLocation.ToString();
            }
            catch
            {
                IHubLogging.Log.Logger.LogError("Unexpected error while retrieving installation location for: {productCode}", productCode);
            }

            return string.Empty;
        }


        /// <summary>
        /// Given a path tries to delete it.
        /// </summary>
        /// <param name="path">Path to delete.</param>
        /// <returns>True if not exists or delete succeeds. False if an error occurred, or the contents continue to exist after several attempts.</returns>
        private async Task<bool> WaitDeleteDirectoryAsync(string path)
        {
            var attempt = 0;
            // The post-increment test runs the body with attempt 1 through 6 and stops early once
            // the folder is gone. The first pass deletes at once; later passes first wait two
            // seconds.
            while (attempt++ <= 5 && this.fileSystemWrapper.IsDirectoryExists(path))
            {
                try
                {
                    if (attempt > 1)
                    {
                        await Task.Delay(2000).ConfigureAwait(false);
                    }

                    this.fileSystemWrapper.DeleteDirectory(path, true, false);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Failed to delete data folder. Attempt: {attempt} of {maxAttempts}", attempt, MaxDeleteDirectoryAttempts);
                }
            }

            // Success is judged by the folder no longer existing, not by a delete call having
            // returned.
            return !this.fileSystemWrapper.IsDirectoryExists(path);
        }

        /// <summary>
        /// A convenience method to indicate if the current thread is running with administrative privileges.
        /// <returns>Returns true if the current thread is running as an administrator.</returns>
        /// </summary>
        private bool IsAdmin()
        {
            // Checks the administrator role of dllImports.CurrentIdentity; IsAdminUser caches the
            // result.
            var wp = new WindowsPrincipal(dllImports.CurrentIdentity);
            return wp.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
