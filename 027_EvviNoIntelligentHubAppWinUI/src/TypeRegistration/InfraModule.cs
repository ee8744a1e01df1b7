/*
 * Adds the infrastructure module's services to a dependency-injection container through one
 * extension method that forwards to a private helper. Most entries map one interface to one
 * implementation as transient or singleton, while the keyed entries let callers pick a launch
 * service by a type string. Call it on the IServiceCollection before the provider is built.
 */
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.Adapters;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Adapters;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

// Interface/Class segregating acc to module
using IHubLaunchService = EvviNo.IntelligentHub.App.Logic.Interfaces.ILaunchService;

namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration;

public static class InfraModule
{
    public static void RegisterInfraModuleTypes(this IServiceCollection serviceCollection)
    {
        RegisterTypes(serviceCollection);
    }

    private static void RegisterTypes(IServiceCollection serviceCollection)
    {
        // Transient entries give a new instance on every resolve, while singleton entries give one
        // instance shared for the lifetime of the root provider.
        serviceCollection.AddTransient<IErrorMessageDialogService, ErrorMessageDialogService>();
        serviceCollection.AddTransient<ILauncherService, LauncherService>();
        serviceCollection.AddTransient<IVirtualAppResourceLaunchHelper, VirtualAppResourceLaunchHelper>();
        serviceCollection.AddSingleton<ILocalSettingsService, LocalSettingsService>();
        serviceCollection.AddTransient<IContentMessageDialogService, ContentMessageDialogService>();
        serviceCollection.AddSingleton<IModalDialogService, ModalDialogService>();
        serviceCollection.AddTransient<IVmAdvancedCollectionView, VmAdvancedCollectionView>();
        serviceCollection.AddSingleton<IBackgroundDownloaderService, BackgroundDownloaderService>();
        serviceCollection.AddSingleton<IVirtualAppLaunchHelper, VirtualAppLaunchHelper>();
        serviceCollection.AddSingleton<ILaunchServiceFactory, LaunchServiceFactory>();
        serviceCollection.AddSingleton<ILaunchPasswordContentDialogService, LaunchPasswordContentDialogService>();
        serviceCollection.AddSingleton<IThinappPackageContentDialogService, ThinappPackageContentDialogService>();
        // ThinAppPackageLaunchService is also registered below under the key "THINAPPPACKAGE"; the
        // two entries are independent, so each gives its own instance.
        serviceCollection.AddTransient<IThinAppPackageService, Logic.Services.ThinAppPackageLaunchService>();
        serviceCollection.AddSingleton<IGenericDialogQueueService, GenericDialogQueueService>();
        //Launch Services replacing factory using both key based and concret type based
        serviceCollection.AddKeyedTransient<IHubLaunchService, Logic.Services.ThinAppPackageLaunchService>("THINAPPPACKAGE");
        serviceCollection.AddKeyedTransient<IHubLaunchService, Logic.Services.ThinAppLaunchService>("THINAPP");
        // WebLaunchService serves four keys, each its own transient entry, so "WEB" and "OKTA"
        // return separate instances of the same class.
        serviceCollection.AddKeyedTransient<IHubLaunchService, Logic.Services.WebLaunchService>("WEB");
        serviceCollection.AddKeyedTransient<IHubLaunchService, Logic.Services.WebLaunchService>("ANYAPP");
        serviceCollection.AddKeyedTransient<IHubLaunchService, Logic.Services.WebLaunchService>("OKTA");
        serviceCollection.AddKeyedTransient<IHubLaunchService, Logic.Services.WebLaunchService>("LOCAL");
        // This key differs from "NATIVE" below, so the two resolve different implementations.
        serviceCollection.AddKeyedTransient<IHubLaunchService, Logic.Services.NativeAppLaunchService>("NATIVEAppLaunchService");
        serviceCollection.AddKeyedTransient<IHubLaunchService, HorizonBrowserLaunchService>("BROWSER");
        serviceCollection.AddKeyedTransient<IHubLaunchService, HorizonClientLaunchService>("NATIVE");
        serviceCollection.AddKeyedTransient<IHubLaunchService, CitrixLaunchService>("CITRIX");
        // Keys belong to their service type, so these keys do not clash with the IHubLaunchService
        // entries of the same names, and each interface resolves its own instance.
        serviceCollection.AddKeyedTransient<IVirtualLaunchService, HorizonBrowserLaunchService>("BROWSER");
        serviceCollection.AddKeyedTransient<IVirtualLaunchService, HorizonClientLaunchService>("NATIVE");
        serviceCollection.AddKeyedTransient<IVirtualLaunchService, CitrixLaunchService>("CITRIX");
        serviceCollection.AddKeyedTransient<IWeblinkLaunchService, Logic.Services.WeblinkLaunchService>("Weblinks");
    }
}
