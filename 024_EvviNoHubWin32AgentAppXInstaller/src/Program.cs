/*
 * Runs as a command-line tool that installs or uninstalls the two hub UI app packages, choosing
 * the action from the first argument. Main first registers logging, a shared cancellation
 * provider, device-management, Win32 utility and AppX services, then builds the provider and
 * resolves one manager for each package by key. It dispatches to InstallHubUi or UninstallHubUi,
 * logs any exception, and always cancels the shared cancellation source before the provider is
 * disposed.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.SeededResourcesCacheManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.AppXBusiness;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.DI;

namespace EvviNo.Hub.Win32Agent.AppXInstaller
{
    /// <summary>
    /// Matched against args[0] by Enum.TryParse, which accepts either a member name or a number, so
    /// "Uninstall" and "2" both select Uninstall.
    /// </summary>
    public enum AppXInstallerAction
    {
        Unknown = 0,
        Install = 1,
        Uninstall = 2,
        UninstallForAllUsers = 3,
        UninstallUwpForAllUsers = 4,
    }

    public class Program
    {
        private static readonly CancellationWrapper CancellationWrapper = new CancellationWrapper();
        private static ILogger<Program> logger = null;

        [STAThread]
        public static async Task Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            var serviceCollection = new ServiceCollection();

            EvviNo.Hub.Logging.ServiceCollectionExtensions.ConfigureLogger(serviceCollection);

            logger = Log.CreateLogger<Program>();
            Log.LogAssemblyInfo(logger, args);

            // Registers the static wrapper instance itself, so services that take
            // IProcessCancellationProvider see the same source that Main cancels in its finally
            // block.
            serviceCollection.TryAddSingleton<IProcessCancellationProvider>(CancellationWrapper);

            serviceCollection.AddDeviceManagement();

            serviceCollection.AddWin32UtilitiesMinimum();
            // TryAddSingleton adds nothing if the service type is already registered, so any
            // registration made by AddWin32UtilitiesMinimum above takes precedence over these
            // three.
            serviceCollection.TryAddSingleton<IRegistryManager, RegistryManager>();
            serviceCollection.TryAddSingleton<IFeatureHelperInternal, FeatureHelperInternal>();
            serviceCollection.TryAddSingleton<IManageSeededResourcesCache, SeededResourcesCacheManager>();

            serviceCollection.AddWin32AgentAppx();

            await using (var serviceProvider = serviceCollection.BuildServiceProvider())
            {
                ServiceProviderHandle.ServiceProvider = serviceProvider;

                // Both managers are resolved under their package-name keys as IManageUwpApp and
                // cast to concrete types; these casts run before the try block, so a failure here
                // is not caught by the catch below.
                var hubUiAppManager = (HubUiAppManager)serviceProvider.GetService("LanvaRenLLC.EvviNoIntelligentHub", typeof(IManageUwpApp));
                var hubWinUiAppManager = (HubWinUiAppManager)serviceProvider.GetService("LanvaRenLLC.EvviNoIntelligentHubWinUI", typeof(IManageUwpApp));

                logger.LogInformation("EvviNo.Hub.Win32Agent.AppXInstaller started.");

                try
                {
                    // A numeric string parses even when it is not a defined member, so "7" or "0"
                    // reaches the default branch and is logged as invalid, not the else branch.
                    if (args.Length > 0 && Enum.TryParse(args[0], out AppXInstallerAction action))
                    {
                        switch (action)
                        {
                            case AppXInstallerAction.Install:
                                await InstallHubUi(args, hubUiAppManager, hubWinUiAppManager).ConfigureAwait(false);
                                break;
                            case AppXInstallerAction.Uninstall:
                                await UninstallHubUi(hubUiAppManager, hubWinUiAppManager, false).ConfigureAwait(false);
                                break;
                            case AppXInstallerAction.UninstallForAllUsers:
                                await UninstallHubUi(hubUiAppManager, hubWinUiAppManager, true).ConfigureAwait(false);
                                break;
                            case AppXInstallerAction.UninstallUwpForAllUsers:
                                // Only the legacy manager's package is removed here; the WinUI
                                // package is not touched, and neither app is stopped first.
                                await hubUiAppManager.UnInstallAsync(true).ConfigureAwait(false);
                                break;
                            default:
                                logger.LogError("Invalid action passed as argument: {arg}", action);
                                break;
                        }
                    }
                    else
                    {
                        logger.LogError("Invalid argument passed");
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Unable to start Hub Ui Installation");
                }
                finally
                {
                    // This runs inside the await using block, so cancellation is signalled before
                    // the service provider is disposed.
                    CancellationWrapper.CancellationSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Runs the stop-then-uninstall steps for the legacy app first and the WinUI app second.
        /// The uninstall results are ignored, and any exception ends the sequence before the WinUI
        /// steps run.
        /// </summary>
        private static async Task UninstallHubUi(HubUiAppManager hubUiAppManager, HubWinUiAppManager hubWinUiAppManager, bool forAllUsers)
        {
            await hubUiAppManager.StopHubUiAsync(showMessage: true).ConfigureAwait(false);
            await hubUiAppManager.UnInstallAsync(forAllUsers).ConfigureAwait(false);

            await hubWinUiAppManager.StopHubUiAsync(showMessage: true).ConfigureAwait(false);
            await hubWinUiAppManager.UnInstallAsync(forAllUsers).ConfigureAwait(false);
        }

        private static async Task InstallHubUi(string[] args, HubUiAppManager hubUiAppManager, HubWinUiAppManager hubWinUiAppManager)
        {
            // Reads args[1] and args[2], so fewer than three arguments throws
            // IndexOutOfRangeException, which the catch in Main logs.
            logger.LogInformation("Arguments: {arg1} {arg2}", args[1], args[2]);

            // Its return value is kept so the final toast can be told whether the process was
            // running. The legacy app is stopped and removed only if the WinUI install reports
            // success. The second toast is shown only if that removal also succeeds.
            var wasProcessRunning = hubUiAppManager.ShowUpgradeToast(args[2], false, false);
            var isSuccess = await hubWinUiAppManager.InstallAsync(args[2]).ConfigureAwait(false);

            if (isSuccess)
            {
                logger.LogInformation("Hub Win Ui installation succeeded. Uninstalling legacy uwp app.");

                await hubUiAppManager.StopHubUiAsync(showMessage: false).ConfigureAwait(false);
                var isUnInstallSuccess = await hubUiAppManager.UnInstallAsync(false).ConfigureAwait(false);

                if (isUnInstallSuccess)
                {
                    hubWinUiAppManager.ShowUpgradeToast(args[2], true, wasProcessRunning);
                }
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            // The logger is still null when an exception occurs before Main creates it, so nothing
            // is logged in that case.
            logger?.LogCritical("CurrentDomain_UnhandledException -- {message}", exception?.Message);
        }
    }
}
