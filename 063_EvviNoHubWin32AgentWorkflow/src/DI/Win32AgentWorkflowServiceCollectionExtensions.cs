/*
 * Registers the Win32 agent's workflow services in a dependency injection container, on top of the
 * workflow engine, device management resources and device state registrations that it chains in
 * first. Step executors, metadata providers, sync workflows and registry event handlers are
 * registered under string names, and hand-written factory delegates turn a name or event type back
 * into an instance. Handler implementations are found by scanning a filtered set of loaded
 * assemblies. Most other services use TryAdd, so a registration made earlier for the same service
 * type is kept. The plain Add calls append instead.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.WorkflowEngine;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Core.Provider;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
using EvviNo.Hub.DeviceManagementResources.DI;
using EvviNo.Hub.DeviceState.DI;
using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
using EvviNo.Hub.Win32Agent.Workflow.ScriptExecutionProvider;
using EvviNo.Hub.Win32Agent.Workflow.StepExecutors;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using EvviNo.Hub.Win32Agent.Workflow.RunSensorProvider;
using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;
using EvviNo.Hub.Win32Agent.Workflow.ServerStep;
using EvviNo.Hub.Win32Agent.Workflow.Scheduler;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Interfaces.Host;
using LanvaRen.UEM.WorkflowEngine.Services;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers;
using System.Collections.Generic;
using EvviNo.Hub.Win32Agent.Workflow.StepLogs;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptLog;
using EvviNo.Hub.DeviceManagementResources.DeviceResourceAction;
using EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.DomainJoin;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Audit;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Registry;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers.Onboarding;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application;
using VELVEREN.Win32.BaselineGPO;
using VELVEREN.Win32.BaselineGPO.SampleReporter;
using VELVEREN.Win32.BaselineGPO.Interface;


namespace EvviNo.Hub.Win32Agent.Workflow.DI
{
    /// <summary>
    /// Holds the single extension method that wires up the agent's workflow services.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Win32AgentWorkflowServiceCollectionExtensions
    {
        /// <summary>
        /// Call this while building the container, before the provider is created. TryAdd
        /// registrations yield to any made earlier for the same service type. Plain Add
        /// registrations are appended, and a single-service resolve returns the last one appended.
        /// </summary>
        public static IServiceCollection AddWin32AgentWorkflow(this IServiceCollection serviceCollection)
        {
            // The name strings are the keys that GetService<T>(name) looks up later. The three
            // ISyncWorkflow names are repeated verbatim in the factories and the
            // InProgressWorkflowScheduler registration below, so renaming one means changing it in
            // every place. Metadata provider names come from the MetadataProviderType enum's
            // ToString, so renaming an enum member changes the key.
            _ = serviceCollection
                .AddWorkflowEngine()
                .AddDeviceManagementResources()
                .AddDeviceState()
                .AddTransient<IStepExecutor, StepExecutors.InstallApplication>(name: "Windows10.InstallApplication")
                .AddTransient<IStepExecutor, StepExecutors.InstallProfile>(name: "Windows10.InstallProfile")
                .AddTransient<IStepExecutor, StepExecutors.UnInstallApplication>(name: "Windows.RemoveApplication")
                .AddTransient<IStepExecutor, StepExecutors.UnInstallProfile>(name: "Windows.RemoveProfile")
                .AddTransient<IStepExecutor, StepExecutors.ExecuteScript>(name: "Windows10.ExecuteScript")
                .AddTransient<IStepExecutor, StepExecutors.RunSensor>(name: "RunSensor")
                .AddTransient<IStepExecutor, StepExecutors.ExecuteOfflineDomainJoin>(name: "Windows10.ExecuteOfflineDomainJoin")
                .AddTransient<IMetadataProvider, WorkflowEntitlementProvider>(name: Entities.MetadataProviderType.Entitlement.ToString())
                .AddTransient<IMetadataProvider, WorkflowMetadataStateProvider>(name: Entities.MetadataProviderType.CurrentState.ToString())
                .AddTransient<ISyncWorkflow, SyncBlockedWorkflow>("IBlockedWorkflowExecutor")
                .AddTransient<ISyncWorkflow, SyncFailedWorkflow>("IFailedWorkflowExecutor")
                .AddTransient<ISyncWorkflow, SyncInProgressWorkflow>("IStuckInProgressWorkflowExecutor")
                ;

            // Only assemblies that can implement the engine's or this part's interfaces are scanned: under Mono
            // other assemblies may hold types whose fields name Windows-only assemblies, which fail to load when checked.
            var scanned = new[] { typeof(IStepExecutor).Assembly.GetName().Name, typeof(ISyncWorkflow).Assembly.GetName().Name };
            // An assembly is kept if its own name is one of the two scanned names, or if it
            // references either of them. For example, an assembly that references only framework
            // assemblies is dropped.
            var assemblies = AllAssemblies.Loaded()
                .Where(a => scanned.Contains(a.GetName().Name) || a.GetReferencedAssemblies().Any(r => scanned.Contains(r.Name)))
                .ToList();

            // Each call passes the filtered list, so only types in those assemblies are considered
            // for these handler interfaces.
            serviceCollection.RegisterType(typeof(IWorkflowStepScheduleHandler<>), assemblies);
            serviceCollection.RegisterType(typeof(IWorkflowEventHandler<>), assemblies);
            serviceCollection.RegisterType(typeof(IWorkflowStepEventHandler<>), assemblies);
            serviceCollection.RegisterType(typeof(IWorkflowScheduleDeletedEventSubscriber), assemblies);
            // From here on, each TryAdd adds nothing when its service type already has a
            // registration. Because of that, the method can run after a host has put its own
            // implementations in place.
            serviceCollection.TryAddSingleton<IProfileFeedbackResultHandler, ProfileFeedbackHandler>();
            serviceCollection.TryAddTransient<IProfileStatusProvider, ProfileStatusProvider>();
            serviceCollection.TryAddTransient<IProfileInstaller, ProfileInstaller>();
            serviceCollection.TryAddTransient<IBaselineSampleV2Reporter, BaselineSampleV2Reporter>();
            serviceCollection.TryAddTransient<IDesiredStateCalculator, DesiredStateCalculator>();
            serviceCollection.TryAddTransient<IDefinitionProvider, WorkflowDefinitionProvider>();
            serviceCollection.TryAddSingleton<IWorkflowSampleProcessor, WorkflowSampleProcessor>();
            serviceCollection.TryAddSingleton<IInMemoryProfileScheduleEventStore, InMemoryProfileScheduleEventStore>();
            serviceCollection.TryAddSingleton<IAsyncDelayer, AsyncDelayer>();
            serviceCollection.TryAddTransient<IProfileStatusMonitor, ProfileStatusMonitor>();
            serviceCollection.TryAddTransient<ISyncWorkflow, WorkflowSynchronizer>();
            serviceCollection.TryAddTransient<IEventPublisher, EventPublisher>();
            serviceCollection.TryAddTransient<IWorkflowStepEventResultHandler, WorkflowStepEventResultHandler>();
            serviceCollection.TryAddTransient<IAuditEventHandler, AuditEventHandler>();
            serviceCollection.TryAddTransient<IWorkflowEventHelper, WorkflowEventHelper>();
            serviceCollection.TryAddTransient<IWorkflowFeatureFlagProvider, WorkflowFeatureFlagProvider>();
            serviceCollection.TryAddTransient<IScriptVariableProvider, Provider.LiteDB.ScriptVariableProvider>();
            serviceCollection.TryAddTransient<IScriptExecutionDetailsProvider, Provider.LiteDB.ScriptExecutionDetailsProvider>();
            serviceCollection.TryAddTransient<IScriptDetailsProvider, Provider.LiteDB.ScriptDetailsProvider>();
            serviceCollection.TryAddTransient<ISendScriptSample, ScriptSampleSender>();
            serviceCollection.TryAddTransient<IHandleScriptData, ScriptDataHandler>();
            serviceCollection.TryAddTransient<IHandleScriptLog, ScriptLogHandler>();
            serviceCollection.TryAddTransient<ISendDeviceLogs, DeviceLogsSender>();
            serviceCollection.TryAddTransient<IProfileUninstaller, ProfileUninstaller>();
            serviceCollection.TryAddTransient<IProfileDataHydration, ProfileDataHydration>();
            
            // IWorfklowConfigRepositoryAsync is registered first so that the next line has
            // something to resolve.
            serviceCollection.TryAddTransient<IWorfklowConfigRepositoryAsync, Provider.LiteDB.WorkflowConfigStoreProvider>();
            // The synchronous repository interface is served by resolving
            // IWorfklowConfigRepositoryAsync, so both interfaces share whichever implementation
            // that registration holds. That is the LiteDB provider unless another was registered
            // earlier. Being transient, each resolve creates a new instance.
            serviceCollection.TryAddTransient<LanvaRen.UEM.WorkflowEngine.Interfaces.IWorfklowConfigRepository>(sp => sp.GetService<IWorfklowConfigRepositoryAsync>());

            serviceCollection.TryAddTransient<IExecuteSensor, SensorExecutor>();
            
            serviceCollection.TryAddTransient<IScheduler, Scheduler.Scheduler>();
            serviceCollection.TryAddTransient<IHubCacheFFCheck, HubCacheFFCheck>();
            serviceCollection.TryAddTransient<IScriptProcessor, ScriptProcessor>();
            serviceCollection.TryAddSingleton<IMetadataProviderFactory, MetadataProviderFactory>();
            serviceCollection.TryAddSingleton<IDeviceResourceActionHelper, DeviceResourceActionHelper>();
            serviceCollection.TryAddTransient<ISuspendResumeNotificationWrapper, SuspendResumeNotificationWrapper>();
            serviceCollection.TryAddSingleton<ITimerTask, TimerTask>();
            serviceCollection.TryAddSingleton<IWorkflowSampleReporter, WorkflowSampleReporter>();
            serviceCollection.TryAddSingleton<IHandleConflictResolutionStatus, ConflictResolutionStatusHandler>();
            serviceCollection.TryAddTransient<IOverrideManager, OverrideManager>();

            // The next three use plain Add, so they are appended even if AddStatusReport or the
            // host already registered these service types.
            serviceCollection.AddStatusReport();
            serviceCollection.AddTransient<IWorkflowStatusReporter, WorkflowSelectiveStepSampleProcessor>();
            serviceCollection.AddTransient<IStepStatusReportingScheduler, StepStatusReportingScheduler>();
            serviceCollection.AddTransient<IHandleWorkflowStepLog, WorkflowStepLogHandler>();
            // The first existing IDeviceContextProvider registration is taken out so that the
            // TryAdd below can install DeviceContextProvider. This removal must come before that
            // TryAdd. Only the first match is removed, so if two were registered the second stays
            // and the TryAdd adds nothing.
            serviceCollection.Remove(serviceCollection.FirstOrDefault(x => x.ServiceType == typeof(IDeviceContextProvider)));
            serviceCollection.TryAddTransient<IDeviceContextProvider, DeviceContextProvider>();
            // Plain Add, so this is appended alongside any earlier IResourceDetailsProvider
            // registration.
            serviceCollection.AddTransient<IResourceDetailsProvider, ResourceDetailsProvider>();
            // The delegate captures the provider that resolved it and looks up a named
            // ISyncWorkflow on each call. For example, "IFailedWorkflowExecutor" yields
            // SyncFailedWorkflow.
            serviceCollection.TryAddTransient(serviceProvider => new Func<string, ISyncWorkflow>(name =>
            {
                return serviceProvider.GetService<ISyncWorkflow>(name);
            }));
            // Built by hand so that it receives the "IStuckInProgressWorkflowExecutor" sync
            // workflow rather than whatever an unnamed ISyncWorkflow would resolve to. It is
            // registered under its concrete type so the scheduler factory below can fetch it. As a
            // singleton, every request for that name returns the same instance.
            serviceCollection.AddSingleton(sp => new InProgressWorkflowScheduler(
                sp.GetService<ISyncWorkflow>("IStuckInProgressWorkflowExecutor"),
                sp.GetService<IDeviceSettingsProvider>(),
                sp.GetService<ILogger<InProgressWorkflowScheduler>>()));

            // Maps a sync workflow name to an IWorkflowSchedular. Callers must be ready for a null
            // result.
            serviceCollection.TryAddTransient(serviceProvider => new Func<string, IWorkflowSchedular>(name =>
            {
                switch(name)
                {
                    // The blocked and failed names each get a new WorkflowSchedular on every call.
                    // It wraps the sync workflow registered under the same name, along with the
                    // singleton ITimerTask. For example, "IBlockedWorkflowExecutor" wraps
                    // SyncBlockedWorkflow.
                    case "IBlockedWorkflowExecutor":
                    case "IFailedWorkflowExecutor":
                        return new WorkflowSchedular(
                            serviceProvider.GetService<ISyncWorkflow>(name),
                            serviceProvider.GetService<ITimerTask>(),
                            serviceProvider.GetService<IDeviceSettingsProvider>(),
                            serviceProvider.GetService<ILogger<WorkflowSchedular>>());
                    // The stuck in-progress name reuses the singleton registered above instead of
                    // building a WorkflowSchedular.
                    case "IStuckInProgressWorkflowExecutor":
                        return serviceProvider.GetService<InProgressWorkflowScheduler>();
                    // Any other name, including a differently cased one, gives null rather than
                    // throwing.
                    default:
                        return null;
                };
            }));

            serviceCollection.TryAddSingleton<IWorkflowMessagePublisher, WorkflowMessagePublisher>();

            serviceCollection.TryAddTransient<IServerStepPollingClient, ServerStepPollingClient>();
            // Kept only if no IMemoryCache was registered earlier, for instance by the host.
            serviceCollection.TryAddSingleton<IMemoryCache, MemoryCache>();

            serviceCollection.TryAddSingleton<IHelper, Helper>();

            serviceCollection.TryAddSingleton<IWorkflowEventPublisher, WorkflowEventPublisher>();
            serviceCollection.TryAddSingleton<IRegistryWorkflowEventHelper, RegistryWorkflowEventHelper>();
            // TryAddEnumerable skips a pair only when the same service and implementation type are
            // already present. Both subscribers therefore end up in
            // IEnumerable<IWorkflowEventSubscriber> exactly once, even if this method runs twice.
            serviceCollection.TryAddEnumerable(ServiceDescriptor.Singleton<IWorkflowEventSubscriber, OnboardingWorkflowEventSubscriber>());
            serviceCollection.TryAddEnumerable(ServiceDescriptor.Singleton<IWorkflowEventSubscriber, RegistryWorkflowEventSubscriber>());

            // These four names must match the strings used in the event type switch below.
            serviceCollection.AddTransient<IRegistrySubscriberEventHandler, RegistryWorkflowSyncEventHandler>(name: "RegistryWorkflowSyncEventHandler");
            serviceCollection.AddTransient<IRegistrySubscriberEventHandler, RegistryWorkflowProgressEventHandler>(name: "RegistryWorkflowProgressEventHandler");
            serviceCollection.AddTransient<IRegistrySubscriberEventHandler, RegistryWorkflowDeleteEventHandler>(name: "RegistryWorkflowDeleteEventHandler");
            serviceCollection.AddTransient<IRegistrySubscriberEventHandler, RegistryWorkflowErrorEventHandler>(name: "RegistryWorkflowErrorEventHandler");
            // The delegate resolves a new transient handler on each call, choosing it by
            // WorkflowEventType. For example, Delete resolves RegistryWorkflowDeleteEventHandler.
            serviceCollection.AddTransient<Func<Entities.WorkflowEventType, IRegistrySubscriberEventHandler>>(sp => (eventType) =>
            {
                IRegistrySubscriberEventHandler registryEventHandler = eventType switch
                {
                    Entities.WorkflowEventType.Sync => sp.GetService<IRegistrySubscriberEventHandler>("RegistryWorkflowSyncEventHandler"),
                    Entities.WorkflowEventType.Progress => sp.GetService<IRegistrySubscriberEventHandler>("RegistryWorkflowProgressEventHandler"),
                    Entities.WorkflowEventType.Delete => sp.GetService<IRegistrySubscriberEventHandler>("RegistryWorkflowDeleteEventHandler"),
                    Entities.WorkflowEventType.Error => sp.GetService<IRegistrySubscriberEventHandler>("RegistryWorkflowErrorEventHandler"),
                    _ => null,
                };
                // Event types without a case, such as any added to the enum later, return null.
                // Callers need to handle that.
                return registryEventHandler;
            });

            // Registering ApplicationTrackingManager as a singleton under two service types gives
            // two separate instances, one per service type. State changed through one interface is
            // not visible through the other.
            serviceCollection.TryAddSingleton<IApplicationTrackingManager, ApplicationTrackingManager>();
            // If the assembly scan above already registered
            // IWorkflowScheduleDeletedEventSubscriber, this line adds nothing.
            serviceCollection.TryAddSingleton<IWorkflowScheduleDeletedEventSubscriber, ApplicationTrackingManager>();
            serviceCollection.TryAddSingleton<IWorkflowScheduleDeletedEventPublisher, WorkflowScheduleDeletedEventPublisher>();
            serviceCollection.TryAddSingleton<IApplicationDeferredEventHandler, ApplicationDeferredEventHandler>();
            serviceCollection.TryAddTransient<IApplicationInProgressEventHandler, ApplicationInProgressEventHandler>();
            serviceCollection.TryAddSingleton<IOfflineDomainJoinTrackingManager, OfflineDomainJoinTrackingManager>();
            serviceCollection.TryAddTransient<IOfflineDomainJoinConfigRequest, OfflineDomainJoinConfigRequest>();
            serviceCollection.TryAddTransient<IDomainJoinedEventHandler, DomainJoinedEventHandler>();

            // Returns the same collection so calls can be chained.
            return serviceCollection;
        }
    }
}
