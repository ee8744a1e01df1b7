/*
 * Specialises HubUiAppManager for the WinUI Hub app. It supplies the package family, the process
 * names for both current and legacy builds, and the .msixbundle lookup. Bundle versions are parsed
 * from the file name under the current prefix first, then the legacy one. Launching tries the
 * current protocol scheme and falls back to the legacy "vmwinhub:" scheme. TryLaunchLegacyHubAsync
 * sets an instance flag for the length of one launch, so HubUiLaunchUri yields the legacy scheme
 * while it is set.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Win32Agent.AppXBusiness.Appx;
using EvviNo.Hub.Win32Agent.AppXBusiness.LauncherWrapper;

using MSGACLog = Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.HubUI
{
    /// <summary>
    /// Handles the Hub WinUI App operations.
    /// </summary>
    public class HubWinUiAppManager : HubUiAppManager, ILegacyHubWinUiLaunch
    {
        /// <summary>
        /// While this is true, HubUiLaunchUri returns the legacy scheme. It is set only inside
        /// TryLaunchLegacyHubAsync.
        /// </summary>
        private bool launchLegacyHubUi;

        /// <inheritdoc/>
        protected override string PackageFamilyName => "LanvaRenLLC.EvviNoIntelligentHubWinUI_htcwkw4rx2gx4";

        /// <inheritdoc/>
        protected override string HubUiAppName => "LanvaRenLLC.EvviNoIntelligentHubWinUI";

        /// <inheritdoc/>
        protected override string HubUiLaunchUri => launchLegacyHubUi
            ? LegacyHubWinUiLaunchUri
            : "ws1winhub:";

        /// <inheritdoc/>
        protected override string BaseFileName => "EvviNo.IntelligentHub.App.WinUI (Package)_";

        // Name of the main .exe file inside the AppX folder
        /// <inheritdoc/>
        protected override string[] AppProcessName
            => new string[]
            { "EvviNo.IntelligentHub.App.WinUI", // Current Hub UI.
              "EvteTo.IntelligentHub.App.WinUI" };  // Legacy Hub UI.

        /// <summary>
        /// Gets legacy hub ui base file name.
        /// </summary>
        private string BaseFileLegacyName => "EvteTo.IntelligentHub.App.WinUI (Package)_";

        /// <summary>
        /// Used both as the forced scheme for legacy launches and as the fallback in
        /// LaunchHubAsync.
        /// </summary>
        private string LegacyHubWinUiLaunchUri => "vmwinhub:";

        /// <summary>
        /// Initializes a new instance of the <see cref="HubWinUiAppManager"/> class.
        /// </summary>
        /// <param name="appXManager">The appXManager<see cref="IManageAppX"/>.</param>
        /// <param name="fileWrapper">The fileWrapper<see cref="IFileSystemWrapper"/>.</param>
        /// <param name="processWrapper">The processWrapper<see cref="IProcessWrapper"/>.</param>
        /// <param name="launcherWrapper">The launcherWrapper<see cref="ILauncherWrapper"/>.</param>
        /// <param name="featureHelper">The featureHelper<see cref="IFeatureHelper"/>.</param>
        /// <param name="helper">The helper<see cref="IHelper"/>.</param>
        /// <param name="ipchelper">The ipchelper<see cref="IIpcHelper"/>.</param>
        /// <param name="logger">The logger<see cref="ILogger{HubWinUiAppManager}"/>.</param>
        public HubWinUiAppManager(IManageAppX appXManager,
                                  IFileSystemWrapper fileWrapper,
                                  IProcessWrapper processWrapper,
                                  ILauncherWrapper launcherWrapper,
                                  IFeatureHelper featureHelper,
                                  IHelper helper,
                                  IIpcHelper ipchelper,
                                  ILogger<HubWinUiAppManager> logger)
            : base(appXManager, fileWrapper, processWrapper, launcherWrapper, featureHelper, helper, ipchelper, logger)
        {
        }

        /// <inheritdoc/>
        protected override FileInfo GetBundleFile(string filePath)
        {
            // A null result from the wrapper yields null, and so does an empty one via
            // FirstOrDefault. With several bundles, the first one the wrapper returns is used.
            var bundleFiles = fileWrapper.GetFileInfo(filePath, "*.msixbundle");
            if (bundleFiles == null)
            {
                return null;
            }

            return bundleFiles.FirstOrDefault();
        }

        /// <summary>
        /// Tries to launch the legacy hub app.
        /// </summary>
        /// <param name="arguments">Command Argument.</param>
        /// <returns>The task<see cref="Task"/>.</returns>
        public async Task<bool> TryLaunchLegacyHubAsync(string arguments)
        {
            // The finally block clears the flag whether the launch succeeds, fails or throws, so
            // later launches use the current scheme again.
            try
            {
                // The flag is set only if the legacy scheme can be launched for this package
                // family; otherwise the method returns false without launching.
                if (await launcherWrapper.CanLaunchUriAsync(LegacyHubWinUiLaunchUri, PackageFamilyName).ConfigureAwait(false))
                {
                    launchLegacyHubUi = true;
                    // For the length of this call, anything that reads HubUiLaunchUri gets
                    // "vmwinhub:".
                    return await LaunchAsync(arguments).ConfigureAwait(false);
                }
            }
            finally
            {
                launchLegacyHubUi = false;
            }

            return false;
        }

        /// <inheritdoc/>
        protected override System.Version GetVersionFromAppXBundle(string bundleFile)
        {
            // The current prefix is tried first; the same out variable is reused for the legacy
            // prefix.
            if (TryGetVersionFromBundle(bundleFile, BaseFileName, out var version)
             || TryGetVersionFromBundle(bundleFile, BaseFileLegacyName, out version))
            {
                return version;
            }

            return new System.Version("1.0.0.0");
        }

        /// <inheritdoc/>
        protected override async Task<bool> LaunchHubAsync(string arguments, CancellationToken cancellationToken)
        {
            // Arguments are appended directly to the scheme, e.g. "ws1winhub:" + "open" gives
            // "ws1winhub:open". While the legacy flag is set, this first attempt already uses
            // "vmwinhub:".
            var uri = HubUiLaunchUri + arguments;
            logger?.LogDebug("Waiting for Hub UI Launch to complete for {uri}.", uri);
            if (await launcherWrapper.CanLaunchUriAsync(HubUiLaunchUri, PackageFamilyName).ConfigureAwait(false))
            {
                if (await launcherWrapper.LaunchUriAsync(new System.Uri(uri), cancellationToken).ConfigureAwait(false))
                {
                    return true;
                }
            }

            // Reached when the primary scheme cannot be launched or its launch returns false.
            var legacyUri = LegacyHubWinUiLaunchUri + arguments;
            logger?.LogDebug("Waiting for Hub UI Launch to complete for {legacyUri}.", legacyUri);
            if (await launcherWrapper.CanLaunchUriAsync(LegacyHubWinUiLaunchUri, PackageFamilyName).ConfigureAwait(false))
            {
                if (await launcherWrapper.LaunchUriAsync(new System.Uri(legacyUri), cancellationToken).ConfigureAwait(false))
                {
                    return true;
                }
            }

            // Neither scheme could be launched successfully.
            return false;
        }
    }
}
