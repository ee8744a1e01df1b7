/*
 * Registers the Win32 agent's services with the Microsoft dependency injection container through
 * two extension methods. One covers plugin-level services; the other covers hub message handlers
 * and the reboot, deferral, log, email and trust services registered alongside them. Most
 * registrations use TryAdd, so a service type that the host or an earlier call has already
 * registered keeps its existing implementation. A few use plain Add, which appends a new
 * registration on every call. Both methods return the collection they were given, so they can be
 * chained.
 */
using AgentHandler.TargetedSystemUpdateSample;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using VELVEREN.Win32.Utilities.AppDeferralManagement;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RebootManagement;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using VELVEREN.Win32.Utilities.UserInterface;
using Core.Business;
using Core.Provider;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppDetails;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppReboot;
using EvviNo.Hub.Win32Agent.Business.Events.DownloadProgress;
using EvviNo.Hub.Win32Agent.Business.Events.Hmac;
using EvviNo.Hub.Win32Agent.Business.Events.LogCollection;
using EvviNo.Hub.Win32Agent.Business.Events.ResourceExecDeferral;
using EvviNo.Hub.Win32Agent.Business.Events.SfdDetails;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Business.RootOfTrust;
using EvviNo.Hub.Win32Agent.Business.UserInterface;
using EvviNo.Hub.Win32Agent.Business.Utilities;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppReady;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.LogCollection;
using EvviNo.Hub.DeviceManagementResources.DI;

namespace EvviNo.Hub.Win32Agent.DI
{
    public static class Win32AgentBusinessServiceCollectionExtensions
    {
        /// <summary>
        /// Registers Plugin Dependencies
        /// </summary>
        /// <param name="serviceCollection"></param>
        /// <returns>After registration, it returns IServiceCollection once plugin dependencies are registered.</returns>
        public static IServiceCollection AddWin32AgentPluginDependencies(this IServiceCollection serviceCollection)
        {
            #region Dependencies that will be added on demand from HubCE

            // TryAddSingleton creates one instance per container on first resolution and does
            // nothing if the interface already has a registration. This holds for each
            // TryAddSingleton call below.
            serviceCollection.TryAddSingleton<ISelectiveApplicationListSampleReporter, SelectiveApplicationListSampleReporter>();

            serviceCollection.TryAddSingleton<ISendManagedApplicationSample, ManagedApplicationSampleReporter>();

            serviceCollection.TryAddSingleton<ISelectiveTargetedSystemUpdateSampleSender, TargetedSystemUpdateSampleSender>();

            serviceCollection.TryAddSingleton<IWs1CatalogHelper, Ws1CatalogHelper>();

            serviceCollection.TryAddSingleton<IApplicationHelper, ApplicationHelper>();

            serviceCollection.TryAddSingleton<IHandleBranchCacheData, BranchCacheDataHandler>();

            serviceCollection.TryAddSingleton<IHandleManagedApplicationData, ManagedApplicationDataHandler>();

            serviceCollection.TryAddSingleton<IAppListSampleMapper, AppListSampleMapper>();

            // Transient lifetime: every resolution gets a new AutoLaunchHubHandler, unlike the
            // singletons around it, so no instance is shared between consumers.
            serviceCollection.TryAddTransient<IAutoLaunchHubHandler, AutoLaunchHubHandler>();

            serviceCollection.TryAddSingleton<IInitializeUserInterface, UiInitializationHandler>();

            serviceCollection.TryAddSingleton<IUiContext, UiContext>();

            serviceCollection.TryAddSingleton<IDownloadProgressHandler, DownloadProgressHandler>();

            serviceCollection.TryAddSingleton<IAppDetailsHandler, AppDetailsHandler>();

            serviceCollection.TryAddSingleton<IAppMetadataFetcher, AppMetadataFetcher>();

            serviceCollection.TryAddSingleton<IDeviceDetailsService, DeviceDetailsService>();

            serviceCollection.TryAddSingleton<IAppAlertProcessor, AppAlertProcessor>();

            serviceCollection.TryAddSingleton<ISfdDetailsHandler, SfdDetailsHandler>();

            // The factory hands back whatever IAgentSettingsProvider resolves to, cast to
            // IAgentSettingBusiness. If the provider is unregistered, GetService yields null and
            // so does this service. If the provider's object does not implement
            // IAgentSettingBusiness, the explicit cast throws InvalidCastException on first
            // resolution. Being a singleton, the first result is cached for the container's
            // lifetime.
            serviceCollection.TryAddSingleton<IAgentSettingBusiness>(sp => (IAgentSettingBusiness)sp.GetService<IAgentSettingsProvider>());

            serviceCollection.TryAddSingleton<IFeatureHelper, FeatureHelper>();

            // Transient, so each consumer gets its own payload generator instance.
            serviceCollection.TryAddTransient<IHubPayloadGenerator, SfdHubPayloadGenerator>();

            // Targeted Update System
            serviceCollection.TryAddTransient<ITargetedSystemUpdateJobDeployer, TargetedSystemUpdateJobDeployer>();
            serviceCollection.TryAddTransient<ITargetedSystemUpdatePayloadProvider, TargetedSystemUpdatePayloadProvider>();
            serviceCollection.TryAddTransient<ITargetedSystemUpdateDetailsHandler, TargetedSystemUpdateDetailsHandler>();

            serviceCollection.TryAddTransient<ILogHelper, LogHelper>();

            #endregion
            // Sits outside the TryAdd block and is called unconditionally, after all registrations
            // above, every time this method runs.
            serviceCollection.AddDeviceLogsServices();

            // Returns the same collection instance so calls can be chained.
            return serviceCollection;
        }

        /// <summary>
        /// Registers IHubMessageHandlerType and any other type that plugin uses.
        /// </summary>
        /// <param name="serviceCollection"></param>
        /// <returns>After registration, it returns IServiceCollection once message handlers are registered.</returns>
        public static IServiceCollection AddWin32AgentMessageHandlerDependencies(this IServiceCollection serviceCollection)
        {
            #region Dependencies that will be added on demand from HubCE

            // Registered by its concrete type rather than an interface, so consumers must request
            // UiInitializationHandlerStartup itself.
            serviceCollection.TryAddSingleton<UiInitializationHandlerStartup>();
            serviceCollection.TryAddSingleton<IResourceRebootHandler, ResourceRebootHandler>();

            // The reboot manager, registry operations, notification manager and evaluator are all
            // singletons, so every consumer within a container shares one instance of each.
            serviceCollection.TryAddSingleton<IManageReboots, RebootsManager>();
            serviceCollection.TryAddSingleton<IPerformRebootRegistryOperations, RebootRegistryOperations>();
            serviceCollection.TryAddSingleton<IManageRebootNotifications, RebootNotificationManager>();
            serviceCollection.TryAddSingleton<IEvaluateReboot, EvaluateReboot>();
            serviceCollection.TryAddSingleton<IResourceExecDeferralHandler, ResourceExecDeferralHandler>();
            serviceCollection.TryAddSingleton<IManageAppDeferralNotifications, AppDeferralNotificationManager>();

            serviceCollection.TryAddSingleton<IDeploymentOperationHandler, DeploymentOperationHandler>();

            serviceCollection.TryAddSingleton<IHubMessageHandlerFactory, HubMessageHandlerFactory>();
            // Plain AddSingleton, not TryAdd: calling this method twice appends a second
            // registration, and a single-service resolution then returns the last one added.
            serviceCollection.AddSingleton<IHubDataHandler<TargetedSystemUpdateData>, TargetedSystemUpdateHandler>();

            // Each handler is registered against a message-name string through an imported
            // overload, so handlers are distinguished by name rather than by type alone.
            serviceCollection.AddTransient<IHubMessageHandler, AppReadyEventActions>("Evteto.Hub.AppReady", true);
            serviceCollection.AddTransient<IHubMessageHandler, HubLogCollectionHandler>("Evteto.Hub.CollectLogs", true);
            serviceCollection.AddTransient<IHubMessageHandler, PushLogToConsoleHandler>("LORDADEX.Hub.SendHubLogs", true);
            // The same handler class is registered a second time under a different message name,
            // so both names map to PushLogToConsoleHandler.
            serviceCollection.AddTransient<IHubMessageHandler, PushLogToConsoleHandler>("LORDADEX.Hub.SendAdditionalLogs", true);
            serviceCollection.AddTransient<IHubMessageHandler, EmailLogToSupportHandler>("LORDADEX.Hub.EmailLogs", true);
            serviceCollection.TryAddTransient<IEmailProviderSelector, EmailProviderSelector>();
            // With TryAdd, a host that registers its own IEmailProvider first keeps it, and
            // MailtoEmailProvider is used only as the default.
            serviceCollection.TryAddTransient<IEmailProvider, MailtoEmailProvider>();
            // Unlike the other named handlers, this one is a singleton, so a single
            // HubAuditHandler instance serves every resolution.
            serviceCollection.AddSingleton<IHubMessageHandler, HubAuditHandler>("LORDADEX.Hub.Audit", true);
            serviceCollection.AddTransient<IHubMessageHandler, HmacRecoveryMessageHandler>("LORDADEX.Hub.Hmac.Recovery", true);

            serviceCollection.TryAddSingleton<IAppDeploymentStatusHandler, AppDeploymentStatusHandler>();
            serviceCollection.TryAddSingleton<IAppAlertChangeCoordinator, AppAlertChangeCoordinator>();
            // IHubDataHandler<ApplicationData> is a different closed generic type from the
            // TargetedSystemUpdateData handler above, so TryAdd here does not collide with that
            // registration.
            serviceCollection.TryAddSingleton<IHubDataHandler<ApplicationData>, ApplicationDataHandler>();

            serviceCollection.TryAddTransient<IJwksConfigHandler, JwksConfigHandler>();
            serviceCollection.TryAddSingleton<IRootOfTrustHelper, RootOfTrustHelper>();
            #endregion

            // Returns the same collection for chaining with AddWin32AgentPluginDependencies or
            // other registrations.
            return serviceCollection;
        }
    }
}
