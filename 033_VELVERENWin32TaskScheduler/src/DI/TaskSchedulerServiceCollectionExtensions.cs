namespace VELVEREN.Win32.TaskScheduler.DI
{
    using VELVEREN.Win32.BaselineGPO.DI;
    using VELVEREN.Win32.TaskScheduler.ActionQueue;
    using VELVEREN.Win32.TaskScheduler.AgentSettingsChanged;
    using VELVEREN.Win32.TaskScheduler.Dsm;
    using VELVEREN.Win32.TaskScheduler.EnrollmentResilienceScheduler;
    using VELVEREN.Win32.TaskScheduler.EnrollmentResilienceScheduler.Interfaces;
    using VELVEREN.Win32.TaskScheduler.ExternalApps;
    using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps;
    using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Deem;
    using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Dem;
    using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Sfd;
    using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.SFD;
    using VELVEREN.Win32.TaskScheduler.Interfaces;
    using VELVEREN.Win32.TaskScheduler.Onboarding;
    using VELVEREN.Win32.TaskScheduler.Orchestrator;
    using VELVEREN.Win32.TaskScheduler.ProfileMigrationScheduler;
    using VELVEREN.Win32.TaskScheduler.UserMigrationScheduler;
    using VELVEREN.Win32.TaskScheduler.Workflow;
    using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.AgentSettingsTracker;
    using VELVEREN.Win32.Utilities.Dem;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.MonitorTPMStatus;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using VELVEREN.Win32.Utilities.Wrapper.Implementation;
    using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.DependencyInjection.Extensions;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Net;
    using System.Reflection;
    using EvviNo.Hub.Common;
    using EvviNo.Hub.Device.Management.WinMock.Extensions;
    using EvviNo.Hub.DeviceManagementResources.DI;
    using EvviNo.Hub.DeviceState;
    using EvviNo.Hub.Sdk.Communication.Security;
    using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
    using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
    using EvviNo.Hub.Sdk.Security;
    using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
    using EvviNo.Hub.Win32Agent.DI;
    using EvviNo.Hub.Win32Agent.DSM;
    using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;
    using EvviNo.Hub.Win32Agent.DSM.DI;
    using EvviNo.Hub.Win32Agent.IntelCloudIntegration.DI;
    using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.DI;
    using EvviNo.Hub.Win32Agent.TimeWindow.Extensions;
    using EvviNo.Hub.Win32Agent.Workflow.DI;
    using EvviNo.Hub.Win32Agent.Workflow.Scheduler;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Storage.LiteDB.Migration.DI;
    using EvviNo.Hub.Win32Agent.ClientApi;
    using EvviNo.WUA.DorriVel.DSM;
    using EvviNo.WUA.DeviceSensor.Business.DI;
    /// <summary>
    /// <see cref="AddServicesForTaskScheduler"/> extensions for dependencies in the Task scheduler.
    /// </summary>
    public static class TaskSchedulerServiceCollectionExtensions
    {
        /// <summary>
        /// Instance of <see cref="ForceAssemblyLoader"/>
        /// </summary>
        private static ForceAssemblyLoader forceAssemblyLoader = new ForceAssemblyLoader();
        /// <summary>
        /// Configure services to the <see cref="IServiceCollection"/>
        /// </summary>
        /// <param name="serviceCollection">services collection.</param>
        /// <returns>The <see cref="IServiceCollection"/>.</returns>
        public static IServiceCollection AddServicesForTaskScheduler(this IServiceCollection serviceCollection)
        {

            // Register the service collection into the plugin resolver
            PluginResolver pluginResolver = new PluginResolver();
            pluginResolver.AddServiceCollection(nameof(IWin32Agent), serviceCollection);

            // Register the plugin resolver instance so it can be resolved by any code needing it
            serviceCollection.TryAddSingleton<PluginResolver>(pluginResolver);

            // Register TaskScheduler as itself
            serviceCollection.TryAddSingleton<TaskScheduler>();

            // Register TaskScheduler as IWin32TaskScheduler
            serviceCollection.TryAddSingleton<IWin32TaskScheduler>(sp => sp.GetService<TaskScheduler>());

            // Register TaskScheduler as IProcessCancellationProvider
            serviceCollection.TryAddSingleton<IProcessCancellationProvider>(sp => sp.GetService<TaskScheduler>());

            // Register IServiceProvider
            serviceCollection.TryAddSingleton<IServiceProvider>(sp => sp);

            var isUserInteractive = Environment.UserInteractive;
            ///******************* Enrollment Business START *********************///
            // Register the Provider service dependencies
            serviceCollection.AddProvider();
            serviceCollection.AddDataMigrationServices();
            // Register Diagnostic processes
            serviceCollection.AddDiagnosticBusiness();
            // Register the Win32Utilities services dependencies
            serviceCollection.AddWin32Utilities();
            // Register the device management services dependencies
            serviceCollection.AddDeviceManagement();
            // Register Interrogator module services dependencies
            serviceCollection.AddInterrogatorToCollection();

            // Load the timewindow services
            serviceCollection.AddTimeWindow();

            // Register the service dependencies
            serviceCollection.AddServiceBusinessToCollection();
            // Register the enrollment Business services dependencies
            serviceCollection.AddEnrollmentBusinessToCollection();
            // Register the reassignment Business services dependencies
            serviceCollection.AddReassignmentBusinessToCollection();
            // Register the reassignment to another device Business services dependencies
            serviceCollection.AddDeviceReassignmentBusinessToCollection();

            // Register the BitLocker services dependencies
            serviceCollection.AddBitLockerServicesToCollection();
            // Register the Intel cloud service dependencies
            serviceCollection.AddIntelCloudServicesToCollection();
            // Register the DeviceSensor service dependencies
            serviceCollection.AddDeviceSensorServiceBusinessToCollection();

            serviceCollection.AddWin32AgentPluginDependencies();
            serviceCollection.AddWin32AgentMessageHandlerDependencies();

            ///******************* Enrollment Business END ***********************///
            // Register Baseline GPO
            serviceCollection.AddBaselineGPOCollectionExtensions();

            // Register the Win32AgentAppx
            serviceCollection.AddWin32AgentAppx();

            // Register Task Scheduler Commands
            serviceCollection.AddCommandProcessorServicesToTaskServiceCollection();

            // Register the entitlement synchronizer factory
            serviceCollection.TryAddTransient<IEntitlementSynchronizerFactory, EntitlementSynchronizerFactory>();

            serviceCollection.TryAddSingleton<IQueueActionHelper, QueueActionHelper>();

            serviceCollection.TryAddSingleton<IIpcMessageProvider, SystemTasksHandler>();
            serviceCollection.TryAddSingleton<IIpcSecureMessageProvider, SecureSystemTasksHandler>();

            // Baseline task scheduler
            serviceCollection.TryAddSingleton<IBaselineScheduler, BaselineScheduler>();

            // Resilience Scheduler
            serviceCollection.TryAddSingleton<IEnrollmentResilienceScheduler, EnrollmentResilienceScheduler>();

            serviceCollection.TryAddSingleton<IProfileStatusMigrationScheduler, ProfileStatusMigrationScheduler>();

            serviceCollection.TryAddSingleton<UserStatusMigrationScheduler>();

            // Suspend Resume Notification Wrapper
            serviceCollection.TryAddTransient<ISuspendResumeNotificationWrapper, SuspendResumeNotificationWrapper>();
            serviceCollection.TryAddSingleton<ITimerTask, TimerTask>();
            // MonitorTPM Task scheduler
            serviceCollection.TryAddSingleton<IMonitorTPMStatus, MonitorTpmStatus>();
            // Workflow scheduling triggers
            serviceCollection.TryAddTransient<IWorkflowScheduleTriggerManager, WorkflowScheduleTriggerManager>();
            serviceCollection.TryAddTransient<IWorkflowEventTriggerManager, WorkflowEventTriggerManager>();
            serviceCollection.TryAddSingleton<IDeviceStateObserver, DeviceStateObserver>();
            serviceCollection.TryAddSingleton<IStateWatcher, StateWatcher>();
            serviceCollection.TryAddSingleton<IAppDependencyMigration, AppDependencyMigration>();
            // register workflows to the collection
            serviceCollection.AddWin32AgentWorkflow();
            // Register IAgentSettingsChangedHandler implementations
            serviceCollection.AddTransient<IAgentSettingsChangedHandler, WorkflowStepStatusScheduleChangedHandler>(typeof(WorkflowStepStatusScheduleChangedHandler).Name, overwriteExistingMapping: false);
            serviceCollection.AddTransient<IAgentSettingsChangedHandler, DsmSyncScheduleChangedHandler>(typeof(DsmSyncScheduleChangedHandler).Name, overwriteExistingMapping: false);

            // Register WES services
            serviceCollection.AddDeviceManagementResources();
            serviceCollection.TryAddTransient<IScheduler, Scheduler>();

            // Register Dsm scheduler
            serviceCollection.TryAddSingleton<IDsmScheduler, DsmScheduler>();
            // Workflow scheduler
            serviceCollection.TryAddSingleton<VELVEREN.Win32.TaskScheduler.Workflow.IWorkflowInitializer, VELVEREN.Win32.TaskScheduler.Workflow.WorkflowInitializer>();
            serviceCollection.TryAddTransient<VELVEREN.Win32.TaskScheduler.Workflow.IWorkflowStepScheduler, VELVEREN.Win32.TaskScheduler.Workflow.WorkflowStepScheduler>();
            // Dsm Orchestrator
            serviceCollection.TryAddSingleton<IDsmOrchestrator, DsmOrchestrator>();
            serviceCollection.TryAddSingleton<IDomainAccountHelper, DomainAccountHelper>();
            serviceCollection.AddSingleton<IHelper, Helper>();

            // register filesystem wrapper class
            serviceCollection.AddSingleton<IFileSystemWrapper, FileSystemWrapper>();

            // Register DSM interrogators and validators
            serviceCollection.AddDsmServiceCollectionExtensions();

            // Register WebProxy as Singleton
            serviceCollection.TryAddSingleton<IWebProxyAsync, AwProxy>();

            // Register IWebProxy as Singleton
            serviceCollection.TryAddSingleton<IWebProxy>(x => x.GetService<IWebProxyAsync>());

            // External App Installation
            serviceCollection.TryAddSingleton<ExternalAppsScheduler>();
            serviceCollection.TryAddSingleton<PendingAgentSettingsMonitor>();
            serviceCollection.TryAddSingleton<OnboardingSampleReportingScheduler>();

            var assemblies = new Assembly[] { Assembly.GetExecutingAssembly() };
            serviceCollection.RegisterType(typeof(BaseExternalAppInstaller), assemblies, ServiceLifetime.Singleton, true, null);

            // Register WinManagerTrust (WinTrustAssemblyChecker) as Singleton
            serviceCollection.TryAddSingleton<IAssemblyChecker, WinTrustAssemblyChecker>();

            // Register DeemPathProvider as Singleton
            serviceCollection.TryAddSingleton<IDeemPathProvider, DeemPathProvider>();

            // Register SfdPathProvider as Singleton
            serviceCollection.TryAddSingleton<ISfdPathProvider, SfdPathProvider>();

            // Register SfdAgentSampleReportingScheduler as Singleton
            serviceCollection.TryAddSingleton<SfdAgentSampleReportingScheduler>();

            // Register DemUtility as Singleton
            serviceCollection.TryAddSingleton<IDemUtility, DemUtility>();

            // Register DemNotificationService as Singleton
            serviceCollection.TryAddSingleton<IDemNotificationService, DemNotificationService>();

            // Register DemInstaller as Transient
            serviceCollection.TryAddTransient<DemInstaller>();
            serviceCollection.TryAddTransient<IDemInstallService, DemInstallService>();

            // Register Pause & Resume
            serviceCollection.TryAddTransient<IWorkflowPauseExecutor, WorkflowPauseExecutor>();
            serviceCollection.TryAddTransient<IWorkflowResumeExecutor, WorkflowResumeExecutor>();

            Log.Logger.LogDebug("Loaded Assemblies via {loader}", forceAssemblyLoader.GetType());

            serviceCollection.AddHostCommunicationToCollection<IWin32Agent>(pluginResolver);

            return serviceCollection;
        }

    }
}
