/*
 * Gathers agent-side helpers for a deployment agent component. SfdUtility reads the agent's
 * installed version from a registry scan or a command-line query, reads installer package
 * versions, decides feature gating, finds deployment logs, and runs a silent msiexec uninstall
 * after waiting for any running MSI. SidHelper turns process tokens, SIDs and account names into
 * one another through Win32 and the .NET principal types. ThreadedModule gives subclasses a
 * dedicated worker thread, with an exit event and a cancellation token that Start sets before
 * ThreadMain runs. TokenHelper serves a cached refresh token while its JWT expiry is more than ten
 * minutes away, and refetches and re-caches it otherwise or when the stored copy is older than a
 * registry-configured interval.
 */
namespace VELVEREN.Win32.Utilities
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IdentityModel.Tokens.Jwt;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Process;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.MSI;
    using VELVEREN.Win32.Utilities.OverrideConfig;
    using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;
    using VELVEREN.Win32.Utilities.RefreshToken;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Core.Business;
    using EvviNo.Hub.Shared;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using EvviNo.Hub.Common;
    using EvviNo.Hub.Logging;

    public class SfdUtility : ISfdUtility
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IMsiUtility msiUtility;
        private readonly IHelper helper;
        private readonly IRegistryManager registryManager;
        private readonly IDeployCommandExecutor deployCommandExecutor;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IEnvironmentWrapper environmentWrapper;
        private readonly ILogger<SfdUtility> logger;
        private readonly IProcessHelper processHelper;
        private readonly IMsiInProgress msiInProgress;
        /// <summary>
        /// Holds the last stage-flow comparison. Only a true value short-circuits
        /// IsStageBasedFlowEnabled, so a positive answer sticks for the object's lifetime while
        /// false is recomputed from the registry on each call.
        /// </summary>
        private bool isStageBasedFlowEnabled;

        public SfdUtility(
            IRegistryManager registryManager,
            IFileSystemWrapper fileSystemWrapper,
            IEnvironmentWrapper environmentWrapper,
            IFeatureHelper featureHelper,
            IAgentSettingsProvider agentSettingsProvider,
            IHelper helper,
            IMsiUtility msiUtility,
            IDeployCommandExecutor deployCommandExecutor,
            ILogger<SfdUtility> logger,
            IProcessHelper processHelper,
            IMsiInProgress msiInProgress)
        {
            this.registryManager = registryManager;
            this.fileSystemWrapper = fileSystemWrapper;
            this.environmentWrapper = environmentWrapper;
            this.featureHelper = featureHelper;
            this.agentSettingsProvider = agentSettingsProvider;
            this.helper = helper;
            this.msiUtility = msiUtility;
            this.deployCommandExecutor = deployCommandExecutor;
            this.logger = logger;
            this.processHelper = processHelper;
            this.msiInProgress = msiInProgress;
        }

        public string GetSfdVersionFromRegistry()
        {
            // The two display names are tried in order. The second scan runs only when the first
            // finds no matching entry with a non-empty version, and its out value replaces the
            // first one's. When neither name matches, callers get an empty or null string, which
            // GetInstalledSfdVersionAsync and IsStageBasedFlowEnabled both treat as no version.
            if (!this.TryGetSfdVersion("EvviNo SfdAgent", out var version))
            {
                this.TryGetSfdVersion("EvteTo SfdAgent", out version);
            }

            return version;
        }

        public async Task<Version> GetInstalledSfdVersionAsync()
        {
            var resultDeploy = await this.deployCommandExecutor.ExecuteProcessAsync("/version").ConfigureAwait(false);
            if (resultDeploy.ExitCode == 0 && Version.TryParse(resultDeploy.StandardOutput?.Trim(), out var sfdVersion))
            {
                this.logger.LogInformation("Sfd version from Deploycmd: {SfdVersion}", sfdVersion);
                return sfdVersion;
            }

            // Fallback to registry and then 0.0.0.0
            this.logger.LogError(
                "Failed to get SFD version via DeployCmd. Exit code: {exitCode}, Error: {standardError}. Getting version from Registry. ",
                resultDeploy.ExitCode,
                resultDeploy.StandardError);
            var registryResult = this.GetSfdVersionFromRegistry();
            return new Version(string.IsNullOrWhiteSpace(registryResult) ? "0.0.0.0" : registryResult);
        }

        public async Task<bool> IsSfdDeliveryViaHubEnabledAsync()
        {
            // A stored AgentHostType of 2 reports hub delivery as enabled without consulting
            // either feature flag. Missing, blank or non-numeric values fall through to the flag
            // checks.
            var agentHostTypeModel = await this.agentSettingsProvider.GetSettingsAsync("AgentHostType").ConfigureAwait(false);
            if (agentHostTypeModel != null && !string.IsNullOrWhiteSpace(agentHostTypeModel.Value))
            {
                if (int.TryParse(agentHostTypeModel.Value, out var agentHotType))
                {
                    const int agentServerMode = 2;
                    if (agentHotType == agentServerMode)
                    {
                        this.logger.LogInformation("Device is enrolled in registered mode and device is windows server. Hence SFD delivery via Hub is enabled.");
                        return true;
                    }
                }
            }

            // Otherwise both flags must be on: the device-side key, requested with true as its
            // second argument, and the server-side feature. For example, device true and server
            // false yields false.
            var isSfdDeliveryViaHubEnabledOnDevice = this.featureHelper.GetFeatureKeyValue("SfdDeliveryViaHubFeatureFlag", true);
            var isServerSideSfdDeliveryViaHubFFEnabled = await this.agentSettingsProvider.IsServerFeatureEnabledAsync("WindowsSfdDeliveryViaHubFeatureFlag").ConfigureAwait(false);
            this.logger.LogInformation(
                "SFD delivery via hub enabled on device: {isSfdDeliveryViaHubEnabledOnDevice}, SFD delivery via hub enabled on server: {serversideSfdDeliveryViaHubFFEnabled}",
                isSfdDeliveryViaHubEnabledOnDevice,
                isServerSideSfdDeliveryViaHubFFEnabled);
            return isSfdDeliveryViaHubEnabledOnDevice && isServerSideSfdDeliveryViaHubFFEnabled;
        }

        public Version GetSfdUpdateInstallerVersion()
        {
            try
            {
                var productVersion = this.msiUtility.GetMsiProductVersion(this.helper.SfdUpdateFilePath);
                this.logger.LogInformation("SFD update installer version: {version}.", productVersion);
                return new Version(string.IsNullOrWhiteSpace(productVersion) ? "0.0.0.0" : productVersion);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to Get SFD update installer File Version");
                return new Version("0.0.0.0");
            }
        }

        public Version GetBundledSfdInstallerVersion()
        {
            try
            {
                // Same shape as GetSfdUpdateInstallerVersion, but for the package shipped under
                // the install folder.
                var productVersion = this.msiUtility.GetMsiProductVersion(this.GetBundledSfdInstallerFilePath());
                this.logger.LogInformation("Bundled sfd installer version {version}.", productVersion);
                return new Version(string.IsNullOrWhiteSpace(productVersion) ? "0.0.0.0" : productVersion);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to Get SFD installer File Version");
                return new Version("0.0.0.0");
            }
        }

        public string GetBundledSfdInstallerFilePath()
        {
            // The OS architecture, not the process architecture, picks the file, so a 32-bit
            // process on a 64-bit OS still resolves the x64 package. X64 lowercases to "x64" and
            // Arm64 to "arm64", which gives, for example,
            // <InstallPath>\Sfd\AppDeploymentAgent-x64.msi.
            var architecture = RuntimeInformation.OSArchitecture.ToString().ToLower();

            return Path.Combine(this.helper.InstallPath, "Sfd", $"AppDeploymentAgent-{architecture}.msi");
        }

        public string GetSfdLastDeploymentLogPath(string productCode)
        {
            // The per-product folder name is the product code with its braces removed, so
            // "{AB12-CD34}" becomes "AB12-CD34". productCode must not be null, because Replace is
            // called on it directly.
            var logDirectory = Path.Combine(
                this.environmentWrapper.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "LanvarenMDM",
                "Support",
                productCode.Replace("{", string.Empty).Replace("}", string.Empty));
            if (!this.fileSystemWrapper.IsDirectoryExists(logDirectory))
            {
                this.logger.LogError("Log directory {LogDirectory} does not exist.", logDirectory);
                return string.Empty;
            }

            // Among the files matching *.log, the one with the newest last write time wins. A
            // missing folder or an empty list yields the empty string rather than null, so callers
            // should test with string.IsNullOrEmpty.
            var logFiles = this.fileSystemWrapper.GetFiles(logDirectory, "*.log");
            if (logFiles.Any())
            {
                var latestLogFile = logFiles
                    .OrderByDescending(file => this.fileSystemWrapper.GetLastWriteTime(file))
                    .FirstOrDefault();

                if (latestLogFile != null)
                {
                    this.logger.LogInformation("Found last log file {LatestLogFile} for app {ProductCode}.", latestLogFile, productCode);
                    return latestLogFile;
                }
            }

            this.logger.LogError("No log files found in {LogDirectory}.", logDirectory);
            return string.Empty;
        }

        public async Task UninstallSfdAsync()
        {
            // Windows Installer runs one installation transaction at a time, so this waits up to
            // five minutes for another MSI operation to finish before calling msiexec.
            await this.WaitForOngoingMsiInstallAsync(TimeSpan.FromMinutes(5)).ConfigureAwait(false);
            this.logger.LogInformation("Starting SFD uninstall action");

            string sfdProductECode;
            try
            {
                // Resolves the installed product code from a fixed GUID-form identifier. An empty
                // result or a lookup exception ends the method with only a log entry, so callers
                // cannot tell an absent product from a failed lookup.
                sfdProductECode = this.helper.GetProductCode("{62F84AB0-E209-4311-B1E5-57178C1F8A1E}");
                if (string.IsNullOrEmpty(sfdProductECode))
                {
                    this.logger.LogError("Failed to find installed SFD.");
                    return;
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Unexpected error while retrieving SFD product code");
                return;
            }

            // Uses the msiexec in the system directory rather than whatever PATH resolves. The log
            // name carries the local time to the second, so repeated uninstalls write separate
            // files.
            var path = Path.Combine(this.helper.GetSystemDirectoryPath(), "msiexec.exe");
            var logFileName = $"SfdUninstall_CSharp{DateTime.Now:ddMMyyyy_HHmmss}.log";
            var logFilePath = Path.Combine(CommonConstantsBase.DefaultLogsPath, logFileName);
            // /qn runs with no UI, /l*v writes a verbose log to the quoted path, and /x removes
            // the product by its code; the quotes keep paths containing spaces intact.
            var args = $"/qn /l*v \"{logFilePath}\" /x \"{sfdProductECode}\"";
            // msiexec gets one minute to exit; the boolean only decides whether the completion
            // message is logged.
            if (await this.RunCommandAsync(path, args, TimeSpan.FromMinutes(1)).ConfigureAwait(false))
            {
                this.logger.LogInformation("SFD uninstall completed, cleaning up the temp file");
            }
        }

        public bool IsStageBasedFlowEnabled()
        {
            // A cached true skips the registry scan. False never short-circuits, so a later
            // install or upgrade can flip the result within the same object.
            if (this.isStageBasedFlowEnabled)
            {
                return true;
            }

            try
            {
                var sfdVersion = this.GetSfdVersionFromRegistry();
                if (string.IsNullOrWhiteSpace(sfdVersion))
                {
                    this.logger.LogWarning("Installed SFD version is null or empty. Falling back to legacy app-status flow.");
                    return false;
                }

                if (sfdVersion.Equals("0.0.0.0", StringComparison.OrdinalIgnoreCase) ||
                    !Version.TryParse(sfdVersion, out var parsedSfdVersion))
                {
                    this.logger.LogWarning("Failed to parse installed SFD version '{Version}'. Falling back to legacy app-status flow.", sfdVersion);
                    return false;
                }

                var normalizedSfdVersion = new Version(parsedSfdVersion.Major, parsedSfdVersion.Minor);
                return (this.isStageBasedFlowEnabled = normalizedSfdVersion.CompareTo(new Version(26, 6)) >= 0);
            }
            catch (Exception exception)
            {
                this.logger.LogWarning(exception, "Failed to read installed SFD version. Falling back to legacy app-status flow.");
                return false;
            }
        }

        private async Task<bool> RunCommandAsync(string fileName, string arguments, TimeSpan timeout)
        {
            try
            {
                this.logger.LogInformation("Attempting to start process with command line {FileName} {Arguments}", fileName, arguments);
                var starInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true
                };
                // The started process is disposed when the method leaves, after the wait. A null
                // return from the helper counts as a failed start.
                using var process = this.processHelper.Start(starInfo);
                if (process != null)
                {
                    this.logger.LogInformation("Started process, waiting for exit");
                }
                else
                {
                    this.logger.LogError("Failed to start process");
                    return false;
                }

                // Waits on the one started process, named msiexec.exe, for up to the timeout, and
                // treats a false result as a timeout. Any exception, from starting or from
                // waiting, also becomes false.
                if (!await this.processHelper.WaitForProcessExitAsync("msiexec.exe", new Process[] { process }, timeout, false, default, true).ConfigureAwait(false))
                {
                    this.logger.LogError("Timed out while waiting for process");
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failure to run SFD uninstallation process");
                return false;
            }
        }

        private bool TryGetSfdVersion(string appName, out string version)
        {
            // version starts empty so the out value is defined on every path, including the
            // exception path.
            version = string.Empty;
            try
            {
                using (var mdmBaseKey = this.registryManager.OpenBaseKey())
                {
                    // Each subkey of the Uninstall key describes one installed product. Its
                    // DisplayName is compared case-insensitively with appName, and the first
                    // match's DisplayVersion is taken even if later entries also match.
                    using (var mdmKey = this.registryManager.OpenSubKey(mdmBaseKey, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                    {
                        if (mdmKey == null)
                        {
                            return false;
                        }

                        var productNames = this.registryManager.GetSubKeyNames(mdmKey);
                        foreach (string productName in productNames)
                        {
                            using (var parametersKey = this.registryManager.OpenSubKey(mdmKey, productName))
                            {
                                var productState = this.registryManager.GetValue(parametersKey, "DisplayName")?.ToString();
                                if (!string.Equals(appName, productState, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                version = this.registryManager.GetValue(parametersKey, "DisplayVersion")?.ToString();
                                break;
                            }
                        }

                        // A matching entry without a DisplayVersion counts as no match, which lets
                        // the caller fall back to the other display name.
                        if (string.IsNullOrEmpty(version))
                        {
                            this.logger.LogWarning("GetSfdVersion - No registration status found for LanvarenMDM");
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "GetSfdVersion - Failed to obtain registration status of LanvarenMDM");
                return false;
            }
        }

        private async Task<bool> WaitForOngoingMsiInstallAsync(TimeSpan timeout)
        {
            // Polls every 500 ms, so a five-minute timeout means about 600 checks at most. Returns
            // true when the installer became free before the deadline, and false once the deadline
            // has passed, even if the last check found it free.
            var endTime = DateTime.UtcNow.Add(timeout);
            while (this.msiInProgress.MsiAlreadyRunning() && DateTime.UtcNow <= endTime)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(500)).ConfigureAwait(false);
            }

            return DateTime.UtcNow <= endTime;
        }
    }

    /// <summary>
    /// The token and domain-computer lookups log failures and return an empty string, while
    /// GetAccount lets exceptions reach the caller.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SidHelper : ISidHelper
    {
        public string GetUserSid(IntPtr token)
        {
            var length = 0;
            var result = string.Empty;
            try
            {
                // This first call passes an invalid buffer and zero length only to learn the
                // required size through length; its failure return is expected and ignored.
                AdvapiInterop.GetTokenInformation(
                    token,
                    AdvapiInterop.TOKEN_INFORMATION_CLASS.TokenUser,
                    SafeTokenInformationBuffer.InvalidBuffer,
                    length,
                    out length);

                // The using block disposes the buffer after the TOKEN_USER structure has been read
                // from it. If the second call fails, result stays empty.
                using (var infoBuffer = new SafeTokenInformationBuffer(length))
                {
                    if (AdvapiInterop.GetTokenInformation(
                        token,
                        AdvapiInterop.TOKEN_INFORMATION_CLASS.TokenUser,
                        infoBuffer,
                        length,
                        out length))
                    {
                        var tokenUser = infoBuffer.GetStructure<AdvapiInterop.TOKEN_USER>();
                        // ConvertSidToStringSid allocates the string with LocalAlloc, so it is
                        // copied with PtrToStringAuto and then released with LocalFree. A zero
                        // pointer means the conversion failed.
                        AdvapiInterop.ConvertSidToStringSid(tokenUser.User.Sid, out var ptrSid);
                        if (ptrSid != IntPtr.Zero)
                        {
                            result = Marshal.PtrToStringAuto(ptrSid);
                            LocalFree(ptrSid);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Logger.LogError(e, "Failed to get User SID");
            }

            return result;
        }

        public string GetAccount(string sid)
        {
            // Exceptions escape here: an invalid SID string throws from the constructor, and a SID
            // with no mapping throws from Translate.
            var securityIdentifier = new System.Security.Principal.SecurityIdentifier(sid);
            return securityIdentifier.Translate(typeof(System.Security.Principal.NTAccount)).ToString();
        }

        public Task<string> GetDomainComputerSidAsync(CancellationToken cancellation = default)
        {
            return Task.Run(() =>
            {
                try
                {
                    // The computer account name is the machine name with a trailing $, so PC01
                    // becomes PC01$, which is translated to its SID on a pool thread. The token
                    // only keeps the work from starting if it is already cancelled.
                    var account = new System.Security.Principal.NTAccount(FormattableString.Invariant($"{Environment.MachineName}$"));
                    return account.Translate(typeof(System.Security.Principal.SecurityIdentifier)).ToString();
                }
                catch (Exception e)
                {
                    Log.Logger.LogWarning(e, "Failed to fetch domain computer SID.");
                    return string.Empty;
                }
            }, cancellation);
        }

        /// <summary>
        /// Releases the string buffer that ConvertSidToStringSid allocated.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LocalFree")]
        private static extern IntPtr LocalFree(IntPtr memoryHandle);
    }

    /// <summary>
    /// Subclasses implement ThreadMain, which runs on a dedicated thread. Stopping is cooperative:
    /// Abort only signals ExitEvent, so ThreadMain must watch ExitEvent or Cancellation to end.
    /// </summary>
    public abstract class ThreadedModule<T> : IThreadedModule
    {
        /// <summary>
        /// Null until Start is first called.
        /// </summary>
        private Thread thread;

        protected ThreadedModule(ILogger<T> logger)
        {
            this.Logger = logger;
        }

        protected ILogger<T> Logger { get; set; }

        /// <summary>
        /// Manual-reset and initially unsignalled, so once Abort sets it, every waiter sees it
        /// until the next Start resets it.
        /// </summary>
        protected ManualResetEvent ExitEvent { get; } = new ManualResetEvent(false);

        protected CancellationToken Cancellation { get; private set; }

        public bool WaitForComplete(int timeout = -1)
        {
            try
            {
                // A timeout of -1 waits indefinitely. False means the thread is still running
                // after the timeout or was never started, and an exception from Join is reported
                // as true.
                return this.thread?.Join(timeout) ?? false;
            }
            catch
            {
                return true;
            }
        }

        public void Start(CancellationToken cancellation)
        {
            this.Logger.LogInformation("Starting {typeName} thread.", typeof(T).Name);
            // The token is stored before the new thread starts, so ThreadMain reads the current
            // one.
            this.Cancellation = cancellation;
            if (this.thread != null)
            {
                // A restart first signals ExitEvent for the existing thread, then resets the event
                // before the new thread starts.
                this.Abort();
            }

            this.ExitEvent.Reset();

            // A new Thread is a foreground thread by default.
            this.thread = new Thread(this.ThreadMain);
            this.thread.Start();
        }

        public void Abort()
        {
            this.Logger.LogInformation("Setting ExitEvent for {owner_type} thread.", typeof(T).Name);
            // Only sets the event; it neither joins nor interrupts the thread.
            this.ExitEvent.Set();
        }

        protected abstract void ThreadMain();
    }

    /// <summary>
    /// Tokens live in the telemetry settings store under one key, and its stored date drives the
    /// update-interval check.
    /// </summary>
    public class TokenHelper : ITokenHelper
    {
        private const string UpdateRefreshTokenTimeInterval = "UpdateRefreshTokenTimeInterval";
        /// <summary>
        /// The default interval, in minutes, when the registry value is absent. It is kept as a
        /// string because it is parsed the same way as the stored value.
        /// </summary>
        private const string MinAllowedRefreshTokenUpdateInterval = "20";
        /// <summary>
        /// Plays two roles: a token expiring within 10 minutes counts as expired, and 10 minutes is
        /// the lower bound for the configured update interval.
        /// </summary>
        private const double ExpiredTimeMinutesIntervalForRefreshToken = 10;
        private readonly bool ignoreUpdateRefreshTokenTimeIntervalCheck;
        private readonly ITelemetrySettingsProvider telemetrySettingsProvider;
        private readonly IRefreshTokenHandler refreshTokenHandler;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<TokenHelper> logger;

        public TokenHelper(
            IRefreshTokenHandler refreshTokenHandler,
            ITelemetrySettingsProvider telemetrySettingsProvider,
            IRegistryManager registryManager,
            IOverrideConfig configOverride,
            ILogger<TokenHelper> logger)
        {
            this.refreshTokenHandler = refreshTokenHandler;
            this.telemetrySettingsProvider = telemetrySettingsProvider;
            this.registryManager = registryManager;
            this.logger = logger;

            try
            {
                // Only the exact, case-sensitive string Enabled turns the bypass on; a null
                // override, any other value or an exception leaves it off.
                var tempFlagValue = configOverride is null ? null : configOverride.GetValue("IgnoreUpdateRefreshTokenTimeIntervalCheck")?.ToString();
                if (!string.IsNullOrEmpty(tempFlagValue) && tempFlagValue.Equals("Enabled"))
                {
                    this.ignoreUpdateRefreshTokenTimeIntervalCheck = true;
                }
                else
                {
                    this.ignoreUpdateRefreshTokenTimeIntervalCheck = false;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogDebug(ex, "Exception determining ignoreUpdateRefreshTokenTimeIntervalCheck. Disabling it.");
                this.ignoreUpdateRefreshTokenTimeIntervalCheck = false;
            }
        }

        public async Task<string> GetRefreshTokenAsync(string packageId, bool updateLocalRefreshToken = false)
        {
            // The cached token is used only when it is a readable JWT that stays valid for at
            // least ten more minutes; otherwise token is null and a fetch follows.
            var token = await this.LoadValidLocalRefreshTokenAsync().ConfigureAwait(false);
            if (token != null)
            {
                this.logger.LogDebug("Using locally stored refresh token.");
            }

            // With updateLocalRefreshToken set, a valid cached token is still discarded once its
            // stored copy is older than the configured interval. With an interval of 20, a save
            // made 25 minutes ago forces a fetch, and one made 15 minutes ago keeps the token.
            if (updateLocalRefreshToken)
            {
                this.logger.LogDebug("Checking whether the local refresh token need to be updated.");
                if (this.GetUpdateRefreshTokenTimeInterval(out var updateRefreshTokenTimeInterval))
                {
                    if (await this.CheckIfSettingStoredMoreThanAsync(updateRefreshTokenTimeInterval).ConfigureAwait(false))
                    {
                        this.logger.LogDebug("The local refresh token need to be updated since the last update was {UpdateRefreshTokenTimeInterval} minutes ago.", updateRefreshTokenTimeInterval);
                        token = null;
                    }
                }
                else
                {
                    this.logger.LogWarning("Failed to get a valid update interval for the local refresh token. Forcing token update as 'updateLocalRefreshToken' is set.");
                }
            }

            // Whatever the handler returns is saved under the same key, so later calls read it
            // back through LoadValidLocalRefreshTokenAsync.
            if (string.IsNullOrEmpty(token))
            {
                this.logger.LogDebug("Requesting refresh token from backend server");
                token = await this.refreshTokenHandler.GetRefreshTokenAsync(packageId).ConfigureAwait(false);

                await this.telemetrySettingsProvider
                    .SaveSettingAsync(new TelemetrySettingModel
                    {
                        Key = "DpaRefreshToken",
                        Value = token,
                    })
                    .ConfigureAwait(false);

                this.logger.LogDebug("Cached refresh token successfully");
            }

            return token;
        }

        private async Task<bool> CheckIfSettingStoredMoreThanAsync(double minutes)
        {
            // No stored setting counts as not older than the interval, so the result is false.
            var refreshToken = await this.telemetrySettingsProvider.GetSettingAsync("DpaRefreshToken").ConfigureAwait(false);
            if (refreshToken == null)
            {
                return false;
            }

            // ToUniversalTime treats an Unspecified kind as local time before converting. The
            // strings are for the log only; the test compares DateTime values. With a stored time
            // of 10:00 UTC and 20 minutes, 10:21 gives true and exactly 10:20 gives false, since
            // the comparison is strict.
            var storedDateTimeUtc = refreshToken.UpdatedDate.ToUniversalTime();
            var currentUtcTimeStr = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            var lastUpdateUtcTimeStr = storedDateTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            this.logger.LogDebug("The current UTC time is {CurrentUtcTimeStr}, the refresh token last update time is {LastUpdateUtcTimeStr}", currentUtcTimeStr, lastUpdateUtcTimeStr);
            return DateTime.UtcNow > storedDateTimeUtc.AddMinutes(minutes);
        }

        private async Task<string> LoadValidLocalRefreshTokenAsync()
        {
            this.logger.LogDebug("Verifying if refresh token has been stored locally");
            var validRefreshToken = await this.telemetrySettingsProvider.GetSettingAsync("DpaRefreshToken").ConfigureAwait(false);
            // A row with an empty Key counts as absent.
            if (validRefreshToken == null || string.IsNullOrEmpty(validRefreshToken.Key))
            {
                this.logger.LogDebug("No refresh token stored in local database");
                return null;
            }

            return this.ValidateRefreshToken(validRefreshToken.Value);
        }

        private string ValidateRefreshToken(string token)
        {
            // CanReadToken checks only the compact JWT format, and ReadJwtToken decodes claims
            // without verifying the signature, so only the expiry is examined here.
            var handler = new JwtSecurityTokenHandler();
            if (!handler.CanReadToken(token))
            {
                this.logger.LogDebug("Stored refresh token is unreadable");
                return null;
            }

            // exp is in Unix seconds; a missing claim or a non-integer value rejects the token.
            var expireClaim = handler.ReadJwtToken(token).Claims.FirstOrDefault(c => c.Type == "exp");
            if (expireClaim is null || !long.TryParse(expireClaim.Value, out var expireTimestamp))
            {
                this.logger.LogDebug("Stored refresh token expiration cannot be read");
                return null;
            }

            var expireDateTime = DateTimeOffset.FromUnixTimeSeconds(expireTimestamp).UtcDateTime;
            // A token expiring within the next ten minutes is rejected too: exp 5 minutes away
            // fails, and 15 minutes away passes.
            if (expireDateTime < DateTime.UtcNow.AddMinutes(ExpiredTimeMinutesIntervalForRefreshToken))
            {
                this.logger.LogDebug("Stored refresh token is already expired");
                return null;
            }

            this.logger.LogDebug("Stored refresh token can be read and is not expired");
            return token;
        }

        private bool GetUpdateRefreshTokenTimeInterval(out double updateRefreshTokenTimeInterval)
        {
            using (var mdmBaseKey = this.registryManager.OpenBaseKey())
            {
                using (var mdmKey = this.registryManager.OpenSubKey(mdmBaseKey, @"SOFTWARE\LANVAREN", true))
                {
                    // A missing value falls back to "20".
                    var updateRefreshTokenTimeIntervalInRegistry = this.registryManager.GetValue<string>(
                        mdmKey,
                        UpdateRefreshTokenTimeInterval,
                        MinAllowedRefreshTokenUpdateInterval);

                    this.logger.LogDebug(
                        "The update refresh token time interval is {UpdateRefreshTokenTimeIntervalStr} minutes.",
                        updateRefreshTokenTimeIntervalInRegistry);
                    // double.TryParse uses the current culture. With the bypass on, the method
                    // returns true even when parsing failed, leaving the interval at 0; any stored
                    // token is then older than the interval, so it is refetched whenever an update
                    // is requested.
                    var result = double.TryParse(updateRefreshTokenTimeIntervalInRegistry, out updateRefreshTokenTimeInterval);
                    if (this.ignoreUpdateRefreshTokenTimeIntervalCheck)
                    {
                        this.logger.LogDebug("Disable checking the time interval of updating refresh token.");
                        return true;
                    }

                    // Otherwise the interval must lie between 10 and 10080 minutes (7 days), both
                    // inclusive: "5" and "20000" return false, and "60" returns true.
                    if (!result || updateRefreshTokenTimeInterval < ExpiredTimeMinutesIntervalForRefreshToken ||
                        updateRefreshTokenTimeInterval > (24 * 60 * 7)) // 7 days
                    {
                        this.logger.LogDebug(
                            "The value of {UpdateRefreshTokenTimeInterval} in registry settings should be >= 10 minutes and <= 7 days.",
                            UpdateRefreshTokenTimeInterval);
                        return false;
                    }

                    return true;
                }
            }
        }
    }

    /// <summary>
    /// Wow64EnableWow64FsRedirection switches file system redirection for the calling thread only.
    /// Passing false lets a 32-bit process reach the native System32, and the return value reports
    /// success.
    /// </summary>
    internal class Wow64Interop
    {
        // Kernel32.dll
        [DllImport("Kernel32.Dll", EntryPoint = "Wow64EnableWow64FsRedirection")]
        public static extern bool EnableWow64FSRedirection(bool enable);
    }
}
