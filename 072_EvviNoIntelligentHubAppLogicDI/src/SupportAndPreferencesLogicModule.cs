/*
 * Fills an IServiceCollection with the APIs, services and view models behind the support and
 * preferences screens. The public extension method only forwards to the private helper, so it is
 * called during container setup, before the provider is built. APIs are transient, and most
 * services are singletons. View models are transient, added either by interface or by concrete
 * type through an overload that also takes a string name and true.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.Logic.ViewModels;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.DI
{
    /// <summary>
    /// The method for register all the service and view model of SupportAndPreference
    /// </summary>
    public static class SupportAndPreferencesLogicModule
    {
        /// <summary>
        /// Registers the support and preferences logic types.
        /// </summary>
        /// <param name="serviceCollection">The service collection.</param>
        public static void RegisterSupportAndPreferencesLogicTypes(this IServiceCollection serviceCollection)
        {
            // DI for Services
            RegisterTypes(serviceCollection);
        }

        /// <summary>
        /// Registers the types.
        /// </summary>
        /// <param name="serviceCollection">The service collection.</param>
        private static void RegisterTypes(IServiceCollection serviceCollection)
        {
            // Register Apis and Services
            serviceCollection.AddTransient<IAccountDetailService, AccountDetailService>();
            // Each resolution creates a fresh API instance. If a singleton service takes one in
            // its constructor, that instance is kept for as long as the service lives.
            serviceCollection.AddTransient<IBrandingApi, BrandingApi>();
            // A singleton is built once per provider on first request and then shared by every
            // consumer, so any state it holds is seen across pages.
            serviceCollection.AddSingleton<IBrandingService, BrandingService>();
            serviceCollection.AddTransient<IDeviceSupportApi, DeviceSupportApi>();
            serviceCollection.AddSingleton<IDeviceSupportService, DeviceSupportService>();
            serviceCollection.AddTransient<IDeviceDetailsApi, DeviceDetailsApi>();
            serviceCollection.AddSingleton<IDeviceDetailsService, DeviceDetailsService>();
            serviceCollection.AddTransient<IEnrollmentEulaApi, EnrollmentEulaApi>();
            serviceCollection.AddSingleton<IEnrollmentEulaService, EnrollmentEulaService>();
            // Unlike the other services, this orchestration service is transient, so each consumer
            // gets its own instance.
            serviceCollection.AddTransient<IDeviceEulaOrchestrationService, DeviceEulaOrchestrationService>();


            // Register ViewModels
            serviceCollection.AddTransient<AddNewDeviceContentDialogViewModel>("AddNewDeviceContentDialogViewModel", true);
            // Each concrete view model is passed a string equal to its own class name, as in the
            // line above, and new entries here follow the same pattern.
            serviceCollection.AddTransient<AccountsDialogViewModel>("AccountsDialogViewModel", true);
            serviceCollection.AddTransient<AccountsPageViewModel>("AccountsPageViewModel", true);
            serviceCollection.AddTransient<BlackListedPageViewModel>("BlackListedPageViewModel", true);
            serviceCollection.AddTransient<BitLockerEncryptionPageViewModel>("BitLockerEncryptionPageViewModel", true);
            serviceCollection.AddTransient<SupportPageViewModel>("SupportPageViewModel", true);
            // Interface-typed view models use the standard overload with no name, so consumers
            // resolve them by the interface rather than the concrete type.
            serviceCollection.AddTransient<IEulaOverlayViewModel, EulaOverlayViewModel>();
            serviceCollection.AddTransient<DeviceDetailPageViewModel>("DeviceDetailPageViewModel", true);
            serviceCollection.AddTransient<IEnrollmentEulaDialogViewModel, EnrollmentEulaDialogViewModel>();
            serviceCollection.AddTransient<IDeviceAttributesContentDialogViewModel, DeviceAttributesContentDialogViewModel>();
            serviceCollection.AddTransient<IPendingDeviceEulaDialogViewModel, PendingDeviceEulaDialogViewModel>();
            serviceCollection.AddTransient<IDeviceEulasDialogViewModel, DeviceEulasDialogViewModel>();
            serviceCollection.AddTransient<IAcceptedEulaDetailDialogViewModel, AcceptedEulaDetailDialogViewModel>();
            serviceCollection.AddTransient<ViewRecoveryKeyContentDialogViewModel>("ViewRecoveryKeyContentDialogViewModel", true);
            serviceCollection.AddTransient<DeviceActionConfirmationContentDialogViewModel>("DeviceActionConfirmationContentDialogViewModel", true);
            serviceCollection.AddTransient<HubStatusPageViewModel>("HubStatusPageViewModel", true);
            // When a single instance is resolved, Microsoft's container returns the last
            // registration of a type. A later registration of the same type elsewhere therefore
            // replaces these, so the order of module calls matters.
            serviceCollection.AddTransient<ChangeMfaDeviceContentDialogViewModel>("ChangeMfaDeviceContentDialogViewModel", true);
        }
    }
}
