namespace EvviNo.Hub.Win32Agent.AppXBusiness.HubUI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using global::Windows.Data.Xml.Dom;
    using global::Windows.Foundation;
    using global::Windows.System;
    using global::Windows.UI.Notifications;
    using Logging;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.AppXBusiness.Appx;
    using EvviNo.Hub.Win32Agent.AppXBusiness.LauncherWrapper;

    /// <summary>
    /// Interact with hub UI
    /// </summary>
    public class HubUiAppManager : IManageHubUiUwpApp, IManageUwpApp
    {
        private const string CommServiceProcessName = "EvteTo.IntelligentHub.CommunicationService";
        private const string OldCommServiceProcessName = "IntelligentHub.CommunicationService";
        private readonly IManageAppX appXManager;
        protected readonly IFileSystemWrapper fileWrapper;
        private readonly IProcessWrapper processWrapper;
        protected readonly ILauncherWrapper launcherWrapper;
        private readonly IFeatureHelper featureHelper;
        protected readonly ILogger<HubUiAppManager> logger;
        private readonly IHelper helper;
        private readonly IIpcHelper ipcHelper;
        private bool isHubUiAvailableToLaunch;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubUiAppManager"/> class.
        /// </summary>
        /// <param name="appXManager">AppX Manager.</param>
        /// <param name="fileWrapper">File wrapper.</param>
        /// <param name="processWrapper">Process wrapper.</param>
        /// <param name="launcherWrapper">Hub UI launcher wrapper.</param>
        /// <param name="featureHelper">Helps in fetching the featureFlags</param>
        /// <param name="helper">Helps in fetching hub ui root path</param>
        /// <param name="ipcHelper">IPC Helper</param>
        /// <param name="logger">Logger instance.</param>
        public HubUiAppManager(IManageAppX appXManager, IFileSystemWrapper fileWrapper, IProcessWrapper processWrapper, ILauncherWrapper launcherWrapper, IFeatureHelper featureHelper, IHelper helper, IIpcHelper ipcHelper, ILogger<HubUiAppManager> logger)
        {
            this.appXManager = appXManager;
            this.fileWrapper = fileWrapper;
            this.processWrapper = processWrapper;
            this.launcherWrapper = launcherWrapper;
            this.featureHelper = featureHelper;
            this.logger = logger;
            this.helper = helper;
            this.ipcHelper = ipcHelper;
        }

        /// <summary>
        /// Gets hub UI package family name
        /// </summary>
        protected virtual string PackageFamilyName
        {
            get
            {
                return "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4";
            }
        }

        /// <summary>
        /// Gets hub UI app name for uri registration
        /// </summary>
        protected virtual string HubUiAppName => "LanvaRenLLC.EvviNoIntelligentHub";

        /// <summary>
        /// Gets hub UI uri registration name
        /// </summary>
        protected virtual string HubUiLaunchUri => "vmwihui:";

        /// <summary>
        /// Gets hub UI base package name
        /// </summary>
        protected virtual string BaseFileName => "EvteTo.IntelligentHub.ApplicationPackage_";

        /// <summary>
        /// Gets process name
        /// </summary>
        protected virtual string[] AppProcessName => new string[] { "EvteTo.IntelligentHub.UI" };

        /// <summary>
        /// Check if hub UI is installed
        /// </summary>
        /// <param name="version">Version of the installed appx</param>
        /// <returns>true if app is installed otherwise false</returns>
        public bool IsAppInstalled(out System.Version version)
        {
            version = null;
            try
            {
                if (this.appXManager.IsAppXInstalled(this.PackageFamilyName, out version, string.Empty))
                {
                    this.logger.LogDebug("Appx already installed. Pfn: {pfn}", this.PackageFamilyName);
                    return true;
                }
                else
                {
                    this.logger.LogInformation("Appx not installed. Pfn: {pfn}", this.PackageFamilyName);

                    // If this is a system user, delete residual install folder
                    this.DeleteResidualInstallFolder();
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get Hub UI Install status");
            }

            return false;
        }

        /// <summary>
        /// To check whether Hub UI is installed with latest version
        /// </summary>
        /// <param name="uiPackageFolder">Path of installation file</param>
        /// <returns>Status of Hub UI if installed</returns>
        public bool IsHubUiInstalledWithLatestVersion(string uiPackageFolder)
        {
            // check if uwp with given package family name is installed
            bool isHubUiInstalled = this.IsAppInstalled(out Version installedVersion);
            if (isHubUiInstalled)
            {
                // if installed then log the version and pfn
                this.logger.LogInformation("Found Hub UI version {installedVersion}. Pfn: {pfn}", installedVersion, "LanvaRenLLC.EvviNoIntelligentHubWinUI_htcwkw4rx2gx4");
            }
            else
            {
                // if not installed then return false
                return false;
            }

            // check if appxbundle is present at the given path
            FileInfo bundleFile = this.GetBundleFile(uiPackageFolder);

            // if appx bundle is not present then log the error and return
            if (bundleFile == null)
            {
                this.logger.LogError("Unable to find either an appxbundle or a msixbundle file.");
                return isHubUiInstalled;
            }

            new Uri(bundleFile.FullName);

            // get the version of the appx bundle
            Version versionInBundle = this.GetVersionFromAppXBundle(bundleFile.FullName);

            // compare the versions of the appx bundle and the installed appx
            var operationResult = this.CompareUsingFirstThree(versionInBundle, installedVersion);

            // if the version in bundle is greater than the installed version then return false
            if (operationResult > 0)
            {
                return false;
            }

            // else return true
            return true;
        }

        /// <summary>
        /// Install Hub UI with admin privileges if installation in user context fails
        /// </summary>
        /// <param name="uiPackageFolder">path to hubUi package</param>
        /// <returns>true if installed otherwise false</returns>
        public async Task<bool> InstallHubUiWithAdminPrivilegesAsync(string uiPackageFolder)
        {
            if (await this.InstallAsync(uiPackageFolder).ConfigureAwait(false))
            {
                this.logger.LogInformation("Installed Hub UI Successfully in user context");
                return true;
            }

            // if installation fails in user context fallback to system with wrapper
            var response = await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity()
            {
                IpcTypes = IpcTypes.InstallHubUi
            }).ConfigureAwait(false);

            if ("Success".Equals(response.Response.ToString()))
            {
                this.logger.LogInformation("Installed Hub UI Successfully in user with admin context");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Install AppX async.
        /// </summary>
        /// <param name="appxPath">AppX path.</param>
        /// <param name="numberOfRetries">number of attempts for installing the app if failed</param>
        /// <returns>Whether install is successful or not.</returns>
        public async Task<bool> InstallAsync(string appxPath, int numberOfRetries = 3)
        {
            bool isHubUiInstalled = false;

            // to handle headless UI scenario.
            if (this.featureHelper.GetFeatureKeyValue("HeadlessUi", false))
            {
                this.logger.LogInformation("Headless UI mode is enabled. Preventing UI install.");
                return false;
            }

            this.logger.LogInformation("checking Installation of Hub UI for user sid : {currentSid} at path: {appxPath}", this.GetCurrentUserSid(), appxPath);
            try
            {
                EnableWow64FSRedirection(false);

                // check if uwp with given package family name is installed
                isHubUiInstalled = this.IsAppInstalled(out Version installedVersion);
                if (isHubUiInstalled)
                {
                    // if installed then log the version and pfn
                    this.logger.LogInformation("Found Hub UI version {installedVersion}. Pfn: {pfn}", installedVersion, this.PackageFamilyName);
                }

                // check if appxbundle is present at the given path
                FileInfo bundleFile = this.GetBundleFile(appxPath);

                // if appx bundle is not present then log the error and return
                if (bundleFile == null)
                {
                    this.logger.LogError("Unable to find either an appxbundle or a msixbundle file.");
                    return isHubUiInstalled;
                }

                // get the file uri for appx
                Uri uri = new Uri(bundleFile.FullName);

                // get the version of the appx according to the architecture of the device
                Version version = this.GetVersionFromAppXBundle(bundleFile.FullName);
                string arch = "x86";
                string appxFullName = string.Format("{0}_{1}_{2}__{3}", this.HubUiAppName, version, arch, "htcwkw4rx2gx4");

                // get all the appx and msix dependencies of the main file
                var depFilesAppx = this.fileWrapper.GetFileInfo(appxPath, "*_" + arch + "__*.appx");
                var depFilesMsix = this.fileWrapper.GetFileInfo(appxPath, "*_" + arch + "__*.msix");
                var depFiles = depFilesAppx.Union(depFilesMsix);

                // create a list of all dependency for the appx
                var allPackageDependencies = new List<string>();
                var allPackageDepUri = new List<Uri>();

                foreach (var depFile in depFiles)
                {
                    this.logger.LogInformation("Dependencies: name: {name}, fullname: {fullname}", depFile.Name, depFile.FullName);
                    var depPfn = depFile.Name.Replace(depFile.Extension, string.Empty);
                    allPackageDependencies.Add(depPfn);
                    allPackageDepUri.Add(new Uri(depFile.FullName));
                }

                EnableWow64FSRedirection(true);

                // if the appx is already installed check if the version of the appx in bundle is greater than the installed version then update
                // else register the framework and the main file
                if (isHubUiInstalled)
                {
                    isHubUiInstalled = await this.UpgradeAppAsync(version, installedVersion, appxPath, uri, allPackageDepUri).ConfigureAwait(false);
                }
                else
                {
                    isHubUiInstalled = await this.InstallAppAsync(appxFullName, allPackageDependencies, uri, allPackageDepUri).ConfigureAwait(false);
                }

                if (isHubUiInstalled)
                {
                    this.logger.LogInformation("Hub UI is Installed");
                }
                else
                {
                    this.logger.LogError("Installation of Hub UI failed");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Installation of Hub UI failed");
            }
            finally
            {
                EnableWow64FSRedirection(true);
            }

            // if installation failed and retry count is greater than 1, call install again
            if (!isHubUiInstalled && numberOfRetries > 1)
            {
                this.logger.LogWarning("Retrying Hub UI Installation");
                return await this.InstallAsync(appxPath, --numberOfRetries).ConfigureAwait(false);
            }

            return isHubUiInstalled;
        }

        /// <summary>
        /// Uninstall Hub UI async.
        /// </summary>
        /// <param name="allUsers">Whether to uninstall for all users or not.</param>
        /// <returns>Whether hub ui removed or not.</returns>
        public async Task<bool> UnInstallAsync(bool allUsers)
        {
            bool isHubUiRemoved = false;
            this.logger.LogInformation("Uninstalling Hub UI : {currentSid} {allUsers}", this.GetCurrentUserSid(), allUsers);

            try
            {
                isHubUiRemoved = await this.appXManager.RemoveAppxAsync(this.PackageFamilyName, allUsers).ConfigureAwait(false);

                EnableWow64FSRedirection(false);

                if (isHubUiRemoved && !this.IsAppInstalled(out _))
                {
                    this.logger.LogInformation("Uninstallation of Hub UI completed");
                }
                else
                {
                    isHubUiRemoved = false;
                    this.logger.LogError("Uninstallation of Hub UI failed");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Uninstallation of Hub UI failed");
            }
            finally
            {
                EnableWow64FSRedirection(true);
            }

            return isHubUiRemoved;
        }

        /// <summary>
        /// Launches the Hub UI.
        /// </summary>
        /// <param name="arguments">launch arguments as query string parameters.</param>
        /// <param name="timeoutInSeconds">Launch timeout in seconds.</param>
        /// <param name="retryCount">Retry attempts.</param>
        /// <returns>Whether hub ui launched or not.</returns>
        public async Task<bool> LaunchAsync(string arguments, int timeoutInSeconds = 120, int retryCount = 3)
        {
            bool isHubUiLaunched = false;
            TimeSpan attemptTimeout = TimeSpan.FromSeconds(timeoutInSeconds);
            TimeSpan totalTimeout = TimeSpan.FromMilliseconds((attemptTimeout.TotalMilliseconds + 5000) * retryCount).Add(TimeSpan.FromSeconds(30));

            try
            {
                var sync = new SemaphoreSlim(0, 1);
                var retries = retryCount;
                var timer = Observable.Interval(TimeSpan.FromMilliseconds(5000)).StartWith(0);
                bool inProgress = false;

                using (timer.Subscribe(async x =>
                {
                    if (inProgress || isHubUiLaunched)
                    {
                        return;
                    }

                    try
                    {
                        inProgress = true;
                        await this.TryLaunchAsync(arguments, attemptTimeout).ConfigureAwait(false);

                        List<Process> appProcesses = new List<Process>();

                        AppProcessName.ForEach(processName =>
                        {
                            appProcesses.AddRange(this.processWrapper.GetProcessesByName(processName));
                        });

                        isHubUiLaunched = this.IsHubProcessRunning(appProcesses.ToArray());
                        appProcesses.ForEach(process => process.Dispose());
                        if (isHubUiLaunched)
                        {
                            this.logger.LogInformation("Launch succeeded.");
                            sync.Release();
                        }
                        else if (--retries <= 0)
                        {
                            this.logger.LogInformation("Launch attempt failed for {processName}, {retries}.", string.Join(",", this.AppProcessName), retries);
                            sync.Release();
                        }
                    }
                    finally
                    {
                        inProgress = false;
                    }
                }))
                {
                    this.logger.LogInformation("Waiting for Hub UI app to be available for launching.");
                    if (!await sync.WaitAsync(totalTimeout).ConfigureAwait(false))
                    {
                        this.logger.LogError("Launch failed. Timed out. Should not get here.");
                    }

                    this.logger.LogInformation("Launch Hub UI result: {uiLaunched}", isHubUiLaunched);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error launching Hub UI");
            }

            return isHubUiLaunched;
        }

        /// <summary>
        /// Determines whether the Uri is registered or not for Hub UI.
        /// </summary>
        /// <param name="timeoutInSeconds">Timeout in seconds.</param>
        /// <returns>True if app is regsitered otherwise returns False.</returns>
        public async Task<bool> IsAppUriRegisteredAsync(int timeoutInSeconds = 120)
        {
            if (this.isHubUiAvailableToLaunch)
            {
                return true;
            }

            var sync = new SemaphoreSlim(1, 1);
            var timer = Observable.Interval(TimeSpan.FromSeconds(5));
            using (timer.Subscribe(x =>
            {
                Launcher.QueryUriSupportAsync(new Uri(this.HubUiLaunchUri), LaunchQuerySupportType.Uri, this.PackageFamilyName).Completed = new AsyncOperationCompletedHandler<LaunchQuerySupportStatus>((launcherStatus, status) =>
                {
                    if (launcherStatus.GetResults() == LaunchQuerySupportStatus.Available)
                    {
                        this.logger.LogInformation("Hub UI application is available to be launched via Uri");
                        this.isHubUiAvailableToLaunch = true;
                        sync.Release();
                    }
                });
            }))
            {
                await sync.WaitAsync();
                this.logger.LogInformation("Waiting for Hub UI app to be available for launching.");
                var result = await sync.WaitAsync(TimeSpan.FromSeconds(timeoutInSeconds)).ConfigureAwait(false);
                if (!result)
                {
                    this.logger.LogError("Hub UI app not available to be launched via Uri.");
                }

                return result;
            }
        }

        /// <summary>
        /// Stop Hub (process) opens every process with right task.Kill() method.
        /// </summary>
        /// <param name="showMessage">if shows toast messages, upgrade message is true and upgrade finished message is false.</param>
        public async Task StopHubUiAsync(bool showMessage)
        {
            var appProcesses = new List<Process>();

            this.AppProcessName.ForEach(processName =>
            {
                appProcesses.AddRange(this.processWrapper.GetProcessesByName(processName));
            });

            if (this.IsHubProcessRunning(appProcesses.ToArray()))
            {
                if (showMessage && !this.featureHelper.GetFeatureKeyValue("HeadlessUi", false))
                {
                    await this.LaunchHubUiUpgradeMessageAsync().ConfigureAwait(false);
                }

                this.KillProcesses(appProcesses);
            }

            appProcesses.ForEach(process => process.Dispose());
        }

        /// <summary>
        /// show Upgrade Toast.
        /// </summary>
        /// <param name="appxPath">AppX Path additional detail to show toast.</param>
        /// <param name="upgradeComplete">Indicates the upgrade is complete.</param>
        /// <param name="forceShow">Whether to enforce the toast show or not.</param>
        /// <returns>True if Hub process is running.</returns>
        public bool ShowUpgradeToast(string appxPath, bool upgradeComplete, bool forceShow)
        {
            List<Process> appProcesses;
            var isHubUiRunning = false;
            try
            {
                if (!forceShow)
                {
                    appProcesses = new List<Process>();
                    this.AppProcessName.ForEach(processName =>
                    {
                        appProcesses.AddRange(this.processWrapper.GetProcessesByName(processName));
                    });

                    isHubUiRunning = this.IsHubProcessRunning(appProcesses.ToArray());
                    appProcesses.ForEach(process => process.Dispose());
                }

                if (forceShow || (isHubUiRunning && !this.IsHubUiInstalledWithLatestVersion(this.helper.HubUiPackagePath)))
                {
                    string title = GlobalizationResource.RM.GetString("ToastTitle");
                    string content = upgradeComplete ? GlobalizationResource.RM.GetString("UpgradeCompleteMessageBody") : GlobalizationResource.RM.GetString("UpgradeProgressMessageBody");
                    string path = System.IO.Path.Combine(appxPath, @"Assets\HubLogo.png");

                    this.ShowToast(title, content, path);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error showing Upgrade Toast");
            }

            return isHubUiRunning;
        }

        /// <summary>
        /// Fetches .appxbundle or .msixbundle file from the packages downloaded
        /// </summary>
        /// <param name="filePath">Path to store the appx package</param>
        /// <returns>FileInfo of the bundle that is passed</returns>
        protected virtual FileInfo GetBundleFile(string filePath)
        {
            var bundleFile = this.fileWrapper.GetFileInfo(filePath, "*.appxbundle")?.FirstOrDefault();

            // if not found try for msixbundle
            if (bundleFile == null)
            {
                this.logger.LogError("Unable to find the appxbundle file, checking for msixbundle.");
                bundleFile = this.fileWrapper.GetFileInfo(filePath, "*.msixbundle")?.FirstOrDefault();
            }

            return bundleFile;
        }

        /// <summary>
        /// To get version from file
        /// </summary>
        /// <param name="bundleFile">Path to bundle</param>
        /// <returns>Fetches version from appxbundle/msixbundle</returns>
        protected virtual Version GetVersionFromAppXBundle(string bundleFile)
        {
            if (!this.TryGetVersionFromBundle(bundleFile, this.BaseFileName, out Version version))
            {
                return new Version("1.0.0.0");
            }

            return version;
        }

        /// <summary>
        /// Helper method to fetch the version from bundle
        /// </summary>
        /// <param name="bundleFile">Bundle file Path</param>
        /// <param name="baseFileName">Bundle file name</param>
        /// <param name="version">appx version</param>
        /// <returns>A boolean regarding whether version was successfully identified or not</returns>
        protected bool TryGetVersionFromBundle(string bundleFile, string baseFileName, out Version version)
        {
            version = new Version("1.0.0.0");

            try
            {
                using (var zip = this.fileWrapper.OpenZipArchive(bundleFile))
                {
                    foreach (var zipEntry in zip.Entries)
                    {
                        var fileName = Uri.UnescapeDataString(zipEntry.Name);

                        // bundle files are sorted on their architecture hence it will encounter only a single package
                        if (fileName.StartsWith(baseFileName))
                        {
                            var versionString = fileName.Replace(baseFileName, string.Empty);
                            version = new Version(versionString.Substring(0, versionString.IndexOf("_", StringComparison.InvariantCulture)));
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get version from Hub UI bundle");
            }

            return false;
        }

        /// <summary>
        /// Launches Hub via custom URI scheme.
        /// </summary>
        /// <param name="arguments">Additional query string parameters to send.</param>
        /// <param name="cancellationToken">Cancellation token to cancel the launch execution.</param>
        /// <returns>Whether Hub Launched or not.</returns>
        protected virtual async Task<bool> LaunchHubAsync(string arguments, CancellationToken cancellationToken)
        {
            string uri = this.HubUiLaunchUri + arguments;
            this.logger.LogInformation("Waiting for Hub UI Launch to complete for {uri}.", uri);

            return await this.launcherWrapper.LaunchUriAsync(new Uri(uri), cancellationToken).ConfigureAwait(false);
        }

        [DllImport("Kernel32.Dll", EntryPoint = "Wow64EnableWow64FsRedirection")]
        private static extern bool EnableWow64FSRedirection(bool enable);

        /// <summary>
        /// Whether app process instance is running or not.
        /// </summary>
        /// <param name="appProcess">Array of process.</param>
        /// <returns>Process running Status.</returns>
        private bool IsHubProcessRunning(Process[] appProcess)
        {
            if (appProcess == null || appProcess.Length == 0)
            {
                this.logger.LogDebug("No process found.");
                return false;
            }

            foreach (var process in appProcess)
            {
                var state = this.processWrapper.GetProcessState(process);
                if (state == ThreadWaitReason.Suspended)
                {
                    this.logger.LogDebug("Process found, but in {state}.", state);
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Launch Hub UI upgrade message.
        /// </summary>
        private async Task LaunchHubUiUpgradeMessageAsync()
        {
            // ignore whether it launched or not.
            await this.LaunchAsync("?LaunchType=UpgradeLaunch").ConfigureAwait(false);

            // wait till app is dead before killing
            await Task.Delay(TimeSpan.FromSeconds(12)).ConfigureAwait(false);
        }

        /// <summary>
        /// Get Current user id.
        /// </summary>
        /// <returns>SID string.</returns>
        private string GetCurrentUserSid()
        {
            string currentSid = string.Empty;
            try
            {
                currentSid = WindowsIdentity.GetCurrent()?.User?.ToString();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get current user sid");
            }

            return currentSid;
        }

        private void DeleteResidualInstallFolder()
        {
            try
            {
                var userDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var hubUiInstallDirectory = System.IO.Path.Combine(userDirectory, "Packages", this.PackageFamilyName);
                if (this.fileWrapper.IsDirectoryExists(hubUiInstallDirectory))
                {
                    this.logger.LogWarning("Deleting Residual install folder for Hub UI {hubUiInstallDirectory}", hubUiInstallDirectory);
                    this.fileWrapper.DeleteDirectory(hubUiInstallDirectory, true);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to cleanup residual install folder for Hub UI");
            }
        }

        private void ShowToast(string title, string content, string imagePath)
        {
            try
            {
                var toastXmlContent = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText02);
                var toastXml = XDocument.Parse(toastXmlContent.GetXml());

                var textElements = toastXml.Descendants().Where(x => x.Name.LocalName == "text");
                textElements.ElementAt(0).Value = title;
                textElements.ElementAt(1).Value = content;

                var imageElement = toastXml.Descendants().First(x => x.Name.LocalName == "image");
                imageElement.Attribute("src").Value = imagePath;

                var toastDocument = new XmlDocument();
                toastDocument.LoadXml(toastXml.ToString());

                ToastNotification toast = new ToastNotification(toastDocument);
                toast.Tag = "IHUpgrade";
                toast.Group = "IHUpgrade";
                toast.ExpirationTime = DateTimeOffset.Now.AddMinutes(5);
                toast.SuppressPopup = false;

                var appToWinApp = ToastNotificationManager.CreateToastNotifier(title);
                appToWinApp.Show(toast);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to show Toast");
            }
        }

        private int CompareUsingFirstThree(Version v1, Version v2)
        {
            // ignore fourth number
            if (v1.Major != v2.Major)
            {
                return v1.Major > v2.Major ? 1 : -1;
            }

            if (v1.Minor != v2.Minor)
            {
                return v1.Minor > v2.Minor ? 1 : -1;
            }

            if (v1.Build != v2.Build)
            {
                return v1.Build > v2.Build ? 1 : -1;
            }

            return 0;
        }

        private IEnumerable<T> Concat<T>(params IEnumerable<T>[] collections) =>
           collections.Where(x => x != null).SelectMany(x => x);

        private void KillProcesses(IEnumerable<Process> processes)
        {
            var killTasks = new List<Task>();
            foreach (var process in processes)
            {
                killTasks.Add(this.processWrapper.KillAsync(process, true));
            }

            Task.WhenAll(killTasks).GetAwaiter().GetResult();
        }

        private async Task<bool> TryLaunchAsync(string arguments, TimeSpan attemptTimeout)
        {
            bool isHubUiLaunched = false;
            try
            {
                using (CancellationTokenSource cancellation = new CancellationTokenSource(attemptTimeout))
                {
                    isHubUiLaunched = await this.LaunchHubAsync(arguments, cancellation.Token).ConfigureAwait(false);
                }
            }
            catch (TaskCanceledException)
            {
                this.logger.LogError("Hub UI Launch Timed out");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Launching of Hub UI failed");
            }

            this.logger.LogInformation("Hub Ui Launched {isHubUiLaunched}", isHubUiLaunched);

            return isHubUiLaunched;
        }

        private async Task<bool> UpgradeAppAsync(Version version, Version installedVersion, string appxPath, Uri packageUri, List<Uri> depUri)
        {
            // if the version in bundle is greater than the installed version update to new version
            if (this.CompareUsingFirstThree(version, installedVersion) > 0)
            {
                this.logger.LogInformation("Upgrading Hub UI to {uiVersion}", version);

                // To check process states
                var appProcesses = new List<Process>();

                this.AppProcessName.ForEach(processName =>
                {
                    appProcesses.AddRange(this.processWrapper.GetProcessesByName(processName));
                });

                // to kill xp comm service
                var commProcess = this.processWrapper.GetProcessesByName(CommServiceProcessName);
                var oldCommProcess = this.processWrapper.GetProcessesByName(OldCommServiceProcessName);

                bool isHubUiRunning = this.IsHubProcessRunning(appProcesses.ToArray());

                if (isHubUiRunning)
                {
                    this.ShowUpgradeToast(appxPath, false, true);
                    await this.LaunchHubUiUpgradeMessageAsync().ConfigureAwait(false);
                    this.KillProcesses(this.Concat(appProcesses.ToArray(), commProcess, oldCommProcess));
                }

                foreach (var process in this.Concat(appProcesses.ToArray(), commProcess, oldCommProcess))
                {
                    process.Dispose();
                }

                // upgrade appx
                bool result = await this.appXManager.UpgradeAppxAsync(packageUri, depUri).ConfigureAwait(false);

                if (result && isHubUiRunning)
                {
                    this.ShowUpgradeToast(appxPath, true, true);
                }

                return result;
            }

            return true;
        }

        private async Task<bool> InstallAppAsync(string packageFullName, List<string> depPFN, Uri packageUri, List<Uri> depUri)
        {
            this.logger.LogWarning("Hub UI not found for user sid : {currentSid}", this.GetCurrentUserSid());
            this.logger.LogInformation("Starting Installation of Hub UI");

            // register framework dependency.
            bool result = await this.appXManager.RegisterAppxForUserAsync(packageFullName, depPFN).ConfigureAwait(false);

            // if unable to register framework on first try then delete residual install folder and try again register the framework
            if (!result)
            {
                this.logger.LogWarning("Deleting residual install folder before installing Hub UI");
                this.DeleteResidualInstallFolder();
                this.logger.LogInformation("Install Appx package for Hub UI");
                result = await this.appXManager.InstallAppxAsync(packageUri, depUri).ConfigureAwait(false);
            }

            return result;
        }
    }
}
