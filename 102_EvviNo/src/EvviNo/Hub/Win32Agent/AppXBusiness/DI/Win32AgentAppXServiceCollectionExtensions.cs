/*
 * Registers the AppX services as singletons. TryAdd leaves in place any service that is already
 * registered. Three IManageUwpApp implementations are added under string keys, and later factories
 * resolve them by those same keys. The Hub UI manager is picked by IHelper.HubWinUiAvailable. The
 * package manager wrapper is picked by the "HeadlessUi" feature key: PackageManagerWrapper when it
 * is false, PackageManagerWrapperHeadless when it is true. Both choices are made inside factories,
 * so they are evaluated on first resolution and then kept for the container's lifetime.
 */
using System.Diagnostics.CodeAnalysis;

using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;

using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hub;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.AppXBusiness.Appx;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.AppXBusiness.LauncherWrapper;
using EvviNo.Hub.Win32Agent.AppXBusiness.Ws1StoreApp;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.DI
{
    /// <summary>
    /// The class containing service collection (IServiceCollection) extensions.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Win32AgentAppXServiceCollectionExtensions
    {
        /// <summary>
        /// Registers appx managers against servicecollection.
        /// </summary>
        /// <param name="serviceCollection">The serviceCollection<see cref="IServiceCollection"/>.</param>
        /// <returns>The <see cref="IServiceCollection"/>.</returns>
        public static IServiceCollection AddWin32AgentAppx(this IServiceCollection serviceCollection)
        {
            // Because this is TryAdd, an earlier registration of IManageAppX takes precedence over
            // AppXManager.
            serviceCollection.TryAddSingleton<IManageAppX, AppXManager>();
            serviceCollection.TryAddSingleton<ILauncherWrapper, LauncherWrapper.LauncherWrapper>();
            serviceCollection.TryAddSingleton<IAppxPackageProvider, AppxPackageProvider>();
            serviceCollection.TryAddSingleton<IDmEnterpriseAppsProvider, DmEnterpriseAppsProvider>();
            serviceCollection.TryAddSingleton<IAppxRegistryHelper, AppxRegistryHelper>();
            // The string keys must match exactly the names passed to GetService in the factories
            // below.
            serviceCollection.AddSingleton("LanvaRenLLC.EvviNoIntelligentHub", typeof(IManageUwpApp), typeof(HubUiAppManager), true);
            serviceCollection.AddSingleton("LanvaRenLLC.EvviNoIntelligentHubWinUI", typeof(IManageUwpApp), typeof(HubWinUiAppManager), true);
            serviceCollection.AddSingleton("LanvaRenLLC.EvteToEvviNo", typeof(IManageUwpApp), typeof(Ws1StoreAppManager), true);
            // HubWinUiAvailable is read once, on first resolution. The chosen manager stays in
            // place even if availability changes later.
            serviceCollection.TryAddSingleton<IManageHubUiUwpApp>(sp =>
                sp.GetService<IHelper>().HubWinUiAvailable
                ? (IManageHubUiUwpApp)sp.GetService<IManageUwpApp>("LanvaRenLLC.EvviNoIntelligentHubWinUI")
                : (IManageHubUiUwpApp)sp.GetService<IManageUwpApp>("LanvaRenLLC.EvviNoIntelligentHub"));
            // Always resolves the WinUI manager, which implements ILegacyHubWinUiLaunch.
            serviceCollection.TryAddSingleton<ILegacyHubWinUiLaunch>(sp => (ILegacyHubWinUiLaunch)sp.GetService<IManageUwpApp>("LanvaRenLLC.EvviNoIntelligentHubWinUI"));
            serviceCollection.TryAddSingleton<IUwpUtils, UwpUtils>();

            // For headless, let's use new Package manager wrapper, To avoid deadlock issue / timeout in DSM process.
            serviceCollection.TryAddSingleton<IPackageManagerWrapper>(sp =>
                !sp.GetService<IFeatureHelper>().GetFeatureKeyValue("HeadlessUi", false)
                ? new PackageManagerWrapper(
                    sp.GetService<IProcessCancellationProvider>(),
                    sp.GetService<ILogger<PackageManagerWrapper>>())
                : new PackageManagerWrapperHeadless(
                    sp.GetService<ILogger<PackageManagerWrapperHeadless>>()));
            // The same collection is returned so registrations can be chained.
            return serviceCollection;
        }
    }
}
