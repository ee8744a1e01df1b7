/*
 * Registers the baseline GPO handlers, and the executors and services they depend on, with the
 * dependency injection container. AddBaselineGPOCollectionExtensions adds the handler types and
 * then calls AddBaselineGPOServiceCollectionExtensions, which can also be called alone to get the
 * services without the handlers. Every registration uses TryAdd, so a service type that is already
 * registered keeps its earlier mapping, and calling either method again adds nothing.
 */
using VELVEREN.Win32.BaselineGPO.AdmxProfile;
using VELVEREN.Win32.BaselineGPO.CommandExecutor;
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.BaselineGPO.ConflictResolution;
using VELVEREN.Win32.BaselineGPO.Handlers;
using VELVEREN.Win32.BaselineGPO.Helper;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.SampleReporter;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace VELVEREN.Win32.BaselineGPO.DI
{
    public static class BaselineGpoServiceCollectionExtensions
    {
        public static IServiceCollection AddBaselineGPOCollectionExtensions(this IServiceCollection serviceCollection)
        {
            // Handlers are registered by concrete type with no interface, so they are resolved by
            // class; being transient, each resolution builds a new handler with its own
            // per-request state.
            serviceCollection.TryAddTransient<BaselinePayloadHandler>();
            serviceCollection.TryAddTransient<LgpoHandler>();
            serviceCollection.TryAddTransient<NonLgpoHandler>();
            serviceCollection.TryAddTransient<NotificationHandler>();
            serviceCollection.TryAddTransient<IBaselineSampleV2Reporter, BaselineSampleV2Reporter>();

            serviceCollection.AddBaselineGPOServiceCollectionExtensions();
            return serviceCollection;
        }

        public static IServiceCollection AddBaselineGPOServiceCollectionExtensions(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddTransient<INonLgpoExecutor, NonLgpoExecutor>();
            serviceCollection.TryAddTransient<IAdmxCommandExecutor, AdmxCommandExecutor>();
            serviceCollection.TryAddTransient<ICsvCommandExecutor, CsvCommandExecutor>();
            serviceCollection.TryAddTransient<IInfCommandExecutor, InfCommandExecutor>();
            serviceCollection.TryAddTransient<IBaselineApiService, BaselineApiService>();
            serviceCollection.TryAddTransient<IBaselineStatusService, BaselineStatusService>();
            serviceCollection.TryAddTransient<IBaselinePayloadHelper, BaselinePayloadHelper>();
            serviceCollection.TryAddTransient<IBaselineNotificationService, BaselineNotificationService>();
            serviceCollection.TryAddTransient<ILgpoCommandExecutor, LgpoCommandExecutor>();
            serviceCollection.TryAddTransient<IBaselineManager, BaselineManager>();
            serviceCollection.TryAddTransient<IAdmxProfileManager, AdmxProfileManager>();
            serviceCollection.TryAddTransient<IAdmxProfileDataService, AdmxProfileDataService>();

            // The conflict resolver is the one singleton here: a single instance is shared for the
            // container's lifetime, while every other type in this file is created anew on each
            // resolution.
            serviceCollection.TryAddSingleton<IPolicyConflictResolver, PolicyConflictResolver>();
            serviceCollection.TryAddTransient<IPolicyApplyOrderHelper, PolicyApplyOrderHelper>();
            return serviceCollection;
        }
    }
}
