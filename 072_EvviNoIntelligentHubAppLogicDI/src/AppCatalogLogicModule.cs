/*
 * Registers the app catalog's APIs, database services, monitors and page and dialog view models
 * with the dependency injection container, through one public extension method that forwards to a
 * private helper. APIs and services are singletons, so every consumer shares one instance for the
 * container's lifetime, while most view models are transient and built fresh on each resolution.
 * Three background-monitor entries map the monitor singletons onto IBackgroundMonitorService, so
 * code that asks for all background monitors receives those same instances. Calling the method
 * twice would add every registration twice, which doubles the entries returned when background
 * monitors are enumerated.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
namespace EvviNo.IntelligentHub.App.Logic.DI;

/// <summary>
/// A module class which will register app catalog module specific dependencies.
/// eg. Services, View Models, Silo Ploxies etc.
/// </summary>
public static class AppCatalogLogicModule
{
    /// <summary>
    /// A public method to initiate registeration of other module specific methods and dependencies.
    /// </summary>
    /// <param name="serviceCollection">The dependency registrar interface</param>
    public static void RegisterAppCatalogLogicModuleType(this IServiceCollection serviceCollection)
    {
        RegisterTypes(serviceCollection);
    }

    /// <summary>
    /// Registers dependent types with DI container
    /// </summary>
    /// <param name="serviceCollection">The dependency registrar interface</param>
    private static void RegisterTypes(IServiceCollection serviceCollection)
    {
        // Singleton dependencies are resolved when first requested, not when registered, so the
        // order of these lines does not affect construction; order only matters where one service
        // type is registered more than once.
        serviceCollection.AddSingleton<IEntitlementDbService, EntitlementDbService>();
        serviceCollection.AddSingleton<IMissingEntitlementDbService, MissingEntitlementDbService>();
        serviceCollection.AddSingleton<IEntitlementApi, EntitlementApi>();
        serviceCollection.AddSingleton<ISearchEntitlementsApi, SearchEntitlementsApi>();
        serviceCollection.AddSingleton<IAppDetailsApi, AppDetailsApi>();
        serviceCollection.AddSingleton<IHubLandingApi, HubLandingApi>();
        serviceCollection.AddSingleton<IAppInstallMonitorService, AppInstallMonitorService>();
        serviceCollection.AddSingleton<IEntitlementMonitor, EntitlementMonitor>();
        serviceCollection.AddSingleton<IEntitlementService, EntitlementService>();
        serviceCollection.AddSingleton<IEntitlementStatusService, EntitlementStatusService>();
        serviceCollection.AddSingleton<IAppDetailsService, AppDetailsService>();
        serviceCollection.AddSingleton<IHubLandingMonitor, HubLandingMonitor>();
        serviceCollection.AddSingleton<IWebLinkBookmarkMonitor, WebLinkBookmarkMonitor>();
        serviceCollection.AddSingleton<ISearchEntitlementsService, SearchEntitlementsService>();
        serviceCollection.AddSingleton<IEulaApi, EulaApi>();
        serviceCollection.AddSingleton<IAppEulaService, AppEulaService>();

        // Each factory runs on every resolution but only fetches the singleton registered above,
        // so the transient lifetime creates no new monitors. Enumerating IBackgroundMonitorService
        // yields them in registration order: entitlement, hub landing, then web link bookmark.
        serviceCollection.AddTransient<IBackgroundMonitorService>((sp) => sp.GetService<IEntitlementMonitor>());

        // Unlike its neighbours this factory casts with as, which gives null instead of throwing
        // if the resolved hub landing monitor is not an IBackgroundMonitorService.
        serviceCollection.AddTransient<IBackgroundMonitorService>((sp) => sp.GetService<IHubLandingMonitor>() as IBackgroundMonitorService);

        serviceCollection.AddTransient<IBackgroundMonitorService>((sp) => sp.GetService<IWebLinkBookmarkMonitor>());

        // Each view model is registered with a name string equal to its class name and a true
        // flag; being transient, no state is shared between resolutions.
        serviceCollection.AddTransient<AppCatalogPageViewModel>("AppCatalogPageViewModel", true);
        serviceCollection.AddTransient<FavoritesPageViewModel>("FavoritesPageViewModel", true);
        serviceCollection.AddTransient<AppCategoryPageViewModel>("AppCategoryPageViewModel", true);
        serviceCollection.AddTransient<ViewActivityPageViewModel>("ViewActivityPageViewModel", true);
        serviceCollection.AddTransient<AppSearchPageViewModel>("AppSearchPageViewModel", true);
        serviceCollection.AddTransient<AppDetailPageViewModel>("AppDetailPageViewModel", true);
        serviceCollection.AddTransient<ILaunchPasswordContentDialogViewModel, LaunchPasswordContentDialogViewModel>();
        serviceCollection.AddTransient<IThinappPackageContentDialogViewModel, ThinappPackageContentDialogViewModel>();
        // The only singleton among these view models, so all consumers see one instance and its
        // state.
        serviceCollection.AddSingleton<IActivityMonitorViewModel, ActivityMonitorViewModel>();

        // Transient, so each consumer gets its own redirect handler and web view helper.
        serviceCollection.AddTransient<IGreenBoxRedirectsHandlerService, GreenBoxRedirectsHandlerService>();
        serviceCollection.AddTransient<IGbWebViewBaseHelper, GbWebViewBaseHelper>();


        serviceCollection.AddSingleton<IAppActionApi, AppActionApi>();
        serviceCollection.AddSingleton<IAppActionService, AppActionService>();
        serviceCollection.AddSingleton<IWebLinkBookmarkApi, WebLinkBookmarkApi>();
        serviceCollection.AddSingleton<IWebLinkBookmarkService, WebLinkBookmarkService>();

        serviceCollection.AddTransient<WebLinkBookmarkContentDialogViewModel>("WebLinkBookmarkContentDialogViewModel", true);

        serviceCollection.AddTransient<IPendingAppEulaDialogViewModel, PendingAppEulaDialogViewModel>();
        serviceCollection.AddTransient<AppMultipleEulaViewModel>("AppMultipleEulaViewModel", true);

        serviceCollection.AddTransient<AppApprovalContentDialogViewModel>("AppApprovalContentDialogViewModel", true);
    }
}
