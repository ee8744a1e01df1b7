/*
 * Registers the infra module's settings, APIs, services and factories in the dependency injection
 * container through one public extension method that forwards to a private routine. Most types are
 * singletons, and a few, such as the download and service configuration types, are transient. Two
 * device access implementations are registered under names taken from AuthenticationSource values,
 * which is how DeviceProfileFactory finds them. Both factories are built with explicit lambdas
 * that hand them the provider itself.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Runtime.Versioning;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Storage;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Modules.Infra.Contract.RegistryHelper;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Services;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Storage;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.DI
{
    /// <summary>
    /// Represent Infra Module initializer
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class InfraLogicModule
    {

        /// <summary>
        /// Registers the infra logic types
        /// </summary>
        /// <param name="container">service collection used by the module</param>
        public static void RegisterInfraLogicTypes(this IServiceCollection container)
        {
            RegisterTypes(container);
        }

        /// <summary>
        /// Register the module's types
        /// All class instance must be registered here
        /// </summary>
        private static void RegisterTypes(IServiceCollection container)
        {
            // The settings cache and app settings are singletons, so every consumer resolved from
            // this container shares one instance of each.
            container.AddSingleton<ISettingsCache, SettingsCache>();
            container.AddSingleton<IAppSettings, AppSettings>();
            container.AddTransient<IServiceConfigurationService, ServiceConfigurationService>();
            container.AddTransient<IDownloadService, DownloadService>();

            container.AddTransient<IServiceConfigurationApi, ServiceConfigurationApi>();
            container.AddSingleton<IHubNavigationService, HubNavigationService>();
            container.AddTransient<IOobeAuthenticationService, OobeAuthenticationService>();
            container.AddSingleton<IIsolatedStorage, DbIsolatedStorage>();
            container.AddSingleton<IWsEndpoints, WsEndpoints>();
            container.AddSingleton<IUserInfoApi, UserInfoApi>();
            container.AddSingleton<IUserInfoService, UserInfoService>();
            container.AddSingleton<IVidmAuthenticationService, VidmAuthenticationService>();
            // The factory gets the provider and the IAppSettings instance. It resolves
            // IHubServicesAuthService or IVidmAuthenticationService only when
            // GetAuthenticationService is called, so registering IHubServicesAuthService on the
            // next line works as long as that happens before the first lookup.
            container.AddSingleton<IAuthenticationServiceFactory, AuthenticationServiceFactory>(provider =>
                new AuthenticationServiceFactory(provider.GetService<Microsoft.Extensions.Logging.ILogger<AuthenticationServiceFactory>>(),
                                                 provider,
                                                 provider.GetService<IAppSettings>()));
            container.AddSingleton<IHubServicesAuthService, HubServicesAuthService>();

            // The factory is built with the provider passed in, so GetAcessService can resolve the
            // named IDeviceAccessService entries registered below from it.
            container.AddSingleton<IDeviceProfileFactory, DeviceProfileFactory>(provider => 
                new DeviceProfileFactory(provider.GetService<Microsoft.Extensions.Logging.ILogger<DeviceProfileFactory>>(), provider));

            container.AddSingleton<IGreenboxEnablementService, GreenboxEnablementService>();
            // The name string must equal what DeviceProfileFactory passes,
            // AuthenticationSource.ToString(). For example, a source of UemAccess yields the key
            // "UemAccess" and resolves UemAccessService.
            container.AddSingleton<IDeviceAccessService, UemAccessService>(AuthenticationSource.UemAccess.ToString(), true);
            container.AddSingleton<IDeviceAccessService, Ws1AccessService>(AuthenticationSource.Ws1Access.ToString(), true);

            container.AddSingleton<IDeviceStatusService, DeviceStatusService>();

            container.AddTransient<IPostEnrollmentEntitlementService, PostEnrollmentEntitlementService>();
            container.AddSingleton<IAppVolumesApi, AppVolumesApi>();
                container.AddSingleton<IAppVolumesService, AppVolumesService>();

            // TryAddSingleton leaves any IFeatureFlagHelper or IRegistryManager registered earlier
            // in place instead of adding a second registration.
            container.TryAddSingleton<IFeatureFlagHelper, FeatureFlagsHelper>();
            container.TryAddSingleton<IRegistryManager, RegistryManager>();

        }
    }
}
