/*
 * Registers the agent's business services, host and client communication services and client
 * settings handlers in a dependency injection container. Nearly every type is added with TryAdd,
 * which skips a service type that is already registered, so the first registration of a type wins
 * and calling a method twice adds nothing new. Sample processors and settings handlers are instead
 * added through an AddTransient overload that takes a name string and a flag.
 * AddServiceBusinessToCollection ends by calling AddUserCommonServiceBusinessToCollection, and
 * AddHostCommunicationToCollection does some setup immediately, while it is registering, besides
 * adding registrations.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Hmac;
using Core.Business;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Execution;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Utilities;
using EvviNo.WUA.DorriVel.SampleScheduler;
using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;
using VELVEREN.Win32.Utilities.Samples;
using EvviNo.WUA.DeviceSensor.Business;
using Core.Provider;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.MultiUser;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.WUA.DorriVel.BitsAdminProxy;
using EvviNo.WUA.DorriVel.AdvancedRemoteManagement;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Host;
using VELVEREN.Win32.Utilities.Hub;
using EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting;
using EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers;
using EvviNo.WUA.DorriVel.LogsMigration;
using EvviNo.WUA.DorriVel.BaselineScheduler;
using EvviNo.WUA.DorriVel.BaselineScheduler.Interfaces;
using EvviNo.WUA.DorriVel.SfdMigrationAndCleanupService;
using EvviNo.WUA.DorriVel.HubInitialization;
using EvviNo.WUA.DorriVel.ProductProvisioning;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using EvviNo.Hub.Sdk.Communication.Security;
using EvviNo.Hub.Sdk.Security;
using EvviNo.Hub.UpdateManager;
using EvviNo.WUA.DorriVel.EnrollmentMode;
using EvviNo.WUA.DorriVel.PostDeviceReassignment;
using EvviNo.WUA.DorriVel.UserStatusMigration;
using EvviNo.Hub.UpdateManager.Bits;
using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
using EvviNo.WUA.DorriVel.Telemetry;
using EvviNo.WUA.DorriVel.Telemetry.Interfaces;
using EvviNo.Hub.Sdk.ClientPlatform.Client.Core;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.WUA.DorriVel.Profiles.SampleReporter;
using EvviNo.WUA.DorriVel.DeviceSensorSamples;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.Win32Agent.DI;

/// <summary>
/// To add services to service collection
/// </summary>
public static class ServiceBusinessServiceCollectionExtensions
{
    /// <summary>
    /// Common services
    /// </summary>
    /// <param name="serviceCollection">service collection</param>
    /// <returns>service collection</returns>
    public static IServiceCollection AddUserCommonServiceBusinessToCollection(this IServiceCollection serviceCollection)
    {
        // These registrations are shared with AddServiceBusinessToCollection, which calls this
        // method last, so one call there adds both groups.
        serviceCollection.TryAddSingleton<IBaselineSchedulerBusiness, BaselineSchedulerBusiness>();
        serviceCollection.TryAddSingleton<IConfigureBitsProxy, BitsAdminProxyConfiguration>();
        serviceCollection.TryAddSingleton<ICbLauncherResilience, CbLauncherResilience>();
        serviceCollection.TryAddSingleton<ICbLauncherExecutionHelper, CbLauncherExecutionHelper>();
        serviceCollection.TryAddSingleton<ICbLauncherUtilityHelper, CbLauncherUtilityHelper>();
        serviceCollection.TryAddSingleton<ICbLauncherSettings, CbLauncherSettings>();
        serviceCollection.TryAddSingleton<IHmacAutoRecoveryHandler, HmacAutoRecoveryHandler>();
        serviceCollection.TryAddSingleton<ProductProvisioningScheduler>();
        serviceCollection.TryAddSingleton<IUserStatusMigrationHandler, UserStatusMigrationHandler>();
        serviceCollection.TryAddSingleton<IProfileListSampleReporter, ProfileListSampleReporter>();
        // Each sample implementation is added under the text of its SampleType value, for example
        // SampleType.DeviceSensor gives "DeviceSensor", so renaming an enum member changes the
        // name string this call registers.
        serviceCollection.AddTransient<ISample, CustomQuerySample>(SampleType.DeviceSensor.ToString(), true);
        serviceCollection.AddTransient<ISample, SensorSyncSample>(SampleType.DeviceSensorSync.ToString(), true);
        serviceCollection.TryAddSingleton<ITelemetryCredentialsIpcHandler, TelemetryCredentialsIpcHandler>();
        serviceCollection.TryAddSingleton<IUpdateContextProvider, UpdateContextProvider>();
        return serviceCollection;
    }

    /// <summary>
    /// Add service business services to service collection
    /// </summary>
    /// <param name="serviceCollection">service collection</param>
    /// <returns>service collection</returns>
    public static IServiceCollection AddServiceBusinessToCollection(this IServiceCollection serviceCollection)
    {
        // The startup types are resolved as concrete classes, with no interface, so they can only
        // be requested by their own type.
        serviceCollection.TryAddSingleton<SampleSchedulerBusinessStartup>();
        serviceCollection.TryAddSingleton<BitsAdminProxyConfigurationStartup>();
        // Unlike the other startups, this one is transient, so every resolution creates a new
        // UpdateManagerStartup instead of sharing one instance.
        serviceCollection.TryAddTransient<UpdateManagerStartup>();
        serviceCollection.TryAddSingleton<SfdMigrationAndCleanupServiceStartUp>();
        serviceCollection.TryAddSingleton<LogsMigrationStartUp>();
        serviceCollection.TryAddSingleton<IThirdPartyRemoteManagementRegistrationHandler,
            ThirdPartyRemoteManagementRegistrationHandler>();
        serviceCollection.TryAddSingleton<ISampleIntervalBusiness, SampleIntervalBusiness>();
        serviceCollection.TryAddSingleton<ISampleSchedulerBusiness, SampleSchedulerBusiness>();
        serviceCollection.TryAddSingleton<IDatabaseInitializationHandler, DatabaseInitializationHandler>();
        // The host communication method also adds this mapping. Whichever method runs first
        // decides it, and the later TryAddSingleton does nothing.
        serviceCollection.TryAddSingleton<IHandlePostEnrollmentUi, PostEnrollmentUiHandler>();
        serviceCollection.TryAddSingleton<IAssemblyChecker, WinTrustAssemblyChecker>();
        serviceCollection.AddTransient<ISample, WorkflowSampleProcessor>(SampleType.DesiredState.ToString(), true);
        // The class name is qualified through the UpdateManager namespace, which keeps it apart
        // from that namespace name in this file's imports.
        serviceCollection.TryAddSingleton<IUpdateManager, UpdateManager.UpdateManager>();
        serviceCollection.TryAddSingleton<IUpdaterHandlers, UpdaterHandlers>();
        serviceCollection.TryAddSingleton<PostDeviceReassignmentActions>();
        serviceCollection.TryAddSingleton<IBitsDownloader, BitsDownloader>();
        // As with the other samples, the name comes from SampleType, here "CustomSamples", not
        // from the class name.
        serviceCollection.AddTransient<ISample, CustomSampleForEnrollmentModeFetchSample>(SampleType.CustomSamples.ToString(), true);
        // The chained call returns the same collection, so callers can keep chaining after this
        // method.
        return serviceCollection.AddUserCommonServiceBusinessToCollection();
    }

    /// <summary>
    /// To add host communication to collection
    /// </summary>
    /// <param name="serviceCollection">service collection</param>
    /// <param name="pluginResolver">loaded plugins</param>
    /// <returns>service collection</returns>
    public static IServiceCollection AddHostCommunicationToCollection<T>(this IServiceCollection serviceCollection,
        IPluginResolver pluginResolver)
    where T : IClientPlugin
    {
        // This runs at once, while services are being registered, not when a service is resolved.
        // The logger is named after the plugin type, so a plugin class named FooPlugin gets a
        // logger named "FooPlugin_Communications".
        CommunicationUtils.Initialize(Log.CreateLogger(typeof(T).Name + "_Communications"), pluginResolver);
        // The plugin type's name is passed as text here, the same name that is used for the logger
        // above.
        pluginResolver.AddServicesToCollection<T>(typeof(T).Name, false);
        
        serviceCollection.TryAddSingleton<ClientCommunicationHandlerStartup>();
        serviceCollection.TryAddSingleton<IHandleCommunicationSetting, CommunicationSettingHandler>();
        // The settings handlers are registered only through this method, because
        // AddSettingHandlers is private.
        serviceCollection.AddSettingHandlers();
        // Host
        serviceCollection.TryAddSingleton<IHostCommunicationHandler, HostCommunicationHandler>();
        serviceCollection.TryAddSingleton<IHostCommunicationPrerequisites, HostCommunicationPrerequisites>();
        serviceCollection.TryAddSingleton<ISfdFlagHelper, SfdFlagHelper>();
        // If AddServiceBusinessToCollection has already run, this line adds nothing.
        serviceCollection.TryAddSingleton<IHandlePostEnrollmentUi, PostEnrollmentUiHandler>();

        // Client
        serviceCollection.TryAddSingleton<ICommunicationPrerequisites, ClientCommunicationPrerequisites>();
        // The resolver instance passed in is registered as it is, so consumers get that same
        // object unless some IPluginResolver was registered earlier. In that case the earlier one
        // is kept.
        serviceCollection.TryAddSingleton<IPluginResolver>(pluginResolver);
        // The handler is closed over the plugin type T, so the communication handler matches the
        // plugin given to this method.
        serviceCollection.TryAddSingleton<IHandleCommunication, ClientCommunicationHandler<T>>();
        return serviceCollection;
    }

    /// <summary>
    /// Add client setting handlers to collections
    /// </summary>
    /// <param name="serviceCollection">service collection</param>
    /// <returns>service collection</returns>
    private static IServiceCollection AddSettingHandlers(this IServiceCollection serviceCollection)
    {
        // The factory is a singleton, while each settings handler it can reach is registered as
        // transient under a client name.
        serviceCollection.TryAddSingleton<ISettingsHandlerFactory, SettingsHandlerFactory>();
        // One handler class is registered under two names, "Win32Agent" and "AWProcessCommands",
        // so both names get the same settings behaviour.
        serviceCollection.AddTransient<IClientSettingsHandler, Win32AgentSettingsHandler>("Win32Agent", true);
        serviceCollection.AddTransient<IClientSettingsHandler, Win32AgentSettingsHandler>("AWProcessCommands", true);
        serviceCollection.AddTransient<IClientSettingsHandler, HubUiSettingsHandler>("HubBridgeClient", true);
        serviceCollection.AddTransient<IClientSettingsHandler, HubWinUiSettingsHandler>("HubWinUi", true);
        serviceCollection.AddTransient<IClientSettingsHandler, HubTestClientSettingsHandler>("HubTestClient", true);
        serviceCollection.AddTransient<IClientSettingsHandler, ConnectedProvisioningSettingsHandler>("ConnectedProvisioningAgent", true);
        serviceCollection.AddTransient<IClientSettingsHandler, SfdSettingsHandler>("SfdAgent", true);
        serviceCollection.AddTransient<IClientSettingsHandler, TunnelClientSettingsHandler>("TunnelClient", true);
        return serviceCollection;
    }
}
