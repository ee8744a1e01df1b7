/*
 * Registers the agent's LiteDB storage providers, business services, workflow and time-window
 * repositories, database setup helper and database context as singletons in the dependency
 * injection container. AddProvider is the public entry point: it calls AddDbProviders, then
 * AddDbBusiness, then registers IDatabaseSetupHelper and IDbContext. Every registration uses
 * TryAdd, so a service type that is already registered keeps its first mapping and any later line
 * for it is ignored. Because everything is a singleton, every provider that takes IDbContext
 * receives the same DbContext and, through it, the same shared storage context.
 */
using Core.Business;
using Core.Provider;
using Core.Provider.DSM;
using Core.Provider.Scripts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Provider.LiteDB;
using Storage.LiteDB.DatabaseHelper;
using EvviNo.Hub.Storage.LiteDB.Providers.Providers.DeviceEvent;
using EvviNo.Hub.Storage.LiteDB.Providers.Providers.DSM;
using EvviNo.Hub.Storage.LiteDB.Providers.Providers.Scripts;
using EvviNo.Hub.Storage.LiteDB.Providers.Providers.WriteAheadStore;
using EvviNo.Hub.Storage.LiteDB.Providers.Providers.Workflow;
using LanvaRen.UEM.TimeWindow.Repositories;
using Core;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;

namespace EvviNo.Hub.Win32Agent.DI
{
    public static class ProviderServiceCollectionExtensions
    {
        /// <summary>
        /// Call order here does not change how services resolve, because the container builds
        /// singletons lazily on first request. It only decides which mapping wins when the same
        /// service type is registered twice.
        /// </summary>
        public static IServiceCollection AddProvider(this IServiceCollection serviceCollection)
        {
            AddDbProviders(serviceCollection);
            AddDbBusiness(serviceCollection);

            serviceCollection.TryAddSingleton<IDatabaseSetupHelper, DatabaseSetupHelper>();
            // The container constructs DbContext, so its IHelper parameter has to be resolvable.
            // The optional dbPassword parameter keeps its default of null, so the password comes
            // from the helper on first use.
            serviceCollection.TryAddSingleton<IDbContext, DbContext>();

            return serviceCollection;
        }

        /// <summary>
        /// Registers the business-layer services, plus the workflow-engine and time-window
        /// repository interfaces mapped onto their LiteDB provider classes.
        /// </summary>
        private static IServiceCollection AddDbBusiness(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddSingleton<IScheduleSampleBusiness, SampleScheduleBusiness>();
            // This factory resolves IAgentSettingBusiness to the same singleton as
            // IAgentSettingsProvider, cast to the business interface, so both interfaces share one
            // object and its state. The registered settings provider class must also implement
            // IAgentSettingBusiness, or the cast throws InvalidCastException on first resolution.
            serviceCollection.TryAddSingleton<IAgentSettingBusiness>(sp => (IAgentSettingBusiness)sp.GetService<IAgentSettingsProvider>());

            serviceCollection.TryAddSingleton<IBitLockerProtectorBusiness, BitLockerProtectorBusiness>();
            serviceCollection.TryAddSingleton<IBitlockerRemovableDriveBusiness, BitlockerRemovableDriveBusiness>();
            serviceCollection.TryAddSingleton<IDeviceActionQueueBusiness, DeviceActionQueueBusiness>();
            serviceCollection.TryAddSingleton<IProfileGroupBusiness, ProfileGroupBusiness>();
            serviceCollection.TryAddSingleton<IProfileGroupSettingBusiness, ProfileGroupSettingBusiness>();
            serviceCollection.TryAddSingleton<IProfilexBusiness, ProfilexBusiness>();
            serviceCollection.TryAddSingleton<ICustomQueryBusiness, CustomQueryBusiness>();
            serviceCollection.TryAddSingleton<IProvisionJobBusiness, ProvisionJobBusiness>();
            serviceCollection.TryAddSingleton<IUserMapBusiness, UserMapBusiness>();
            serviceCollection.TryAddSingleton<IProductProvisionBusiness, ProductProvisionBusiness>();
            serviceCollection.TryAddSingleton<IFilesAndActionBusiness, FilesAndActionBusiness>();
			// Maps the workflow engine's repository interfaces to the LiteDB implementations.
			// These interface registrations produce singletons separate from the concrete-type
			// registrations of the same classes in AddDbProviders.
			serviceCollection.TryAddSingleton<LanvaRen.UEM.WorkflowEngine.Interfaces.IWorkflowRepository, Provider.LiteDB.WorkflowRepository>();
            serviceCollection.TryAddSingleton<LanvaRen.UEM.WorkflowEngine.Interfaces.IWorkflowStatusRepository, Provider.LiteDB.WorkflowStatusRepository>();
            serviceCollection.TryAddSingleton<LanvaRen.UEM.WorkflowEngine.Repositories.IWorkflowStepStatusRepository, Provider.LiteDB.WorkflowStepStatusRepository>();
            serviceCollection.TryAddSingleton<LanvaRen.UEM.WorkflowEngine.Interfaces.IWorkflowStepLogRepository, WorkflowStepLogProvider>();
            serviceCollection.TryAddSingleton<ITimeWindowRepository, TimeWindowProvider>();
            serviceCollection.TryAddSingleton<IDsmTaskSchedulerBusiness, DsmTaskSchedulerBusiness>();
            serviceCollection.TryAddSingleton<Core.Business.IAppMetadataBusiness, Core.Business.AppMetadataBusiness>();
            return serviceCollection;
        }

        /// <summary>
        /// Registers the data-access providers, most of them mapping an interface to a
        /// LiteDB-backed class.
        /// </summary>
        private static IServiceCollection AddDbProviders(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddSingleton<IAgentSettingsProvider, AgentSettingsProvider>();
            serviceCollection.TryAddSingleton<ICustomQueryProvider, CustomQueryProvider>();
            serviceCollection.TryAddSingleton<ISampleSchedulerProvider, SampleSchedulerProvider>();
            serviceCollection.TryAddSingleton<IScriptDetailsProvider, ScriptDetailsProvider>();
            serviceCollection.TryAddSingleton<IScriptExecutionDetailsProvider, ScriptExecutionDetailsProvider>();
            serviceCollection.TryAddSingleton<IScriptVariableProvider, ScriptVariableProvider>();
            serviceCollection.TryAddSingleton<IAccessTokenProvider, AccessTokenProvider>();
            serviceCollection.TryAddSingleton<IAppDependencyProvider, AppDependencyProvider>();
            serviceCollection.TryAddSingleton<IAppMetadataProvider, AppMetadataProvider>();
            serviceCollection.TryAddSingleton<IBaselineConcurrencyStatusProvider, BaselineConcurrencyStatusProvider>();
            serviceCollection.TryAddSingleton<IBaselineStatusProvider, BaselineStatusProvider>();
            serviceCollection.TryAddSingleton<IBitLockerProtectorProvider, BitLockerProtectorProvider>();
            serviceCollection.TryAddSingleton<IBitLockerRecoveryKeyRotationProvider, BitLockerRecoveryKeyRotationProvider>();
            serviceCollection.TryAddSingleton<IBitlockerRemovableDriveProvider, BitLockerRemovableDriveProvider>();
            serviceCollection.TryAddSingleton<IDatabaseVersionProvider, DatabaseVersionProvider>();
            // The interface and class names differ here: IDeviceCommandQueueProvider is served by
            // DeviceActionQueueProvider.
            serviceCollection.TryAddSingleton<IDeviceCommandQueueProvider, DeviceActionQueueProvider>();
            serviceCollection.TryAddSingleton<IFilesAndActionProvider, FilesAndActionProvider>();
            serviceCollection.TryAddSingleton<ILookUpValueProvider, LookUpValueProvider>();
            serviceCollection.TryAddSingleton<IProductProvisionProvider, ProductProvisionProvider>();
            serviceCollection.TryAddSingleton<IProfileGroupProvider, ProfileGroupProvider>();
            serviceCollection.TryAddSingleton<IProfileGroupSettingProvider, ProfileGroupSettingProvider>();
            serviceCollection.TryAddSingleton<IProfilexProvider, ProfilexProvider>();
            serviceCollection.TryAddSingleton<IProvisionJobProvider, ProvisionJobProvider>();
            serviceCollection.TryAddSingleton<ISchedulerProvider, SchedulerProvider>();
            serviceCollection.TryAddSingleton<ITelemetrySettingsProvider, TelemetrySettingsProvider>();
            serviceCollection.TryAddSingleton<IUserMapProvider, UserMapProvider>();
            serviceCollection.TryAddSingleton<IWorkflowResourceActionProvider, WorkflowResourceActionProvider>();
            serviceCollection.TryAddSingleton<IWorkflowStatusProvider, WorkflowStatusProvider>();
            serviceCollection.TryAddSingleton<IWorkflowTriggerSchedulerProvider, WorkflowTriggerSchedulerProvider>();
			serviceCollection.TryAddSingleton<IWorkflowProvider, WorkflowProvider>();
            serviceCollection.TryAddSingleton<IDsmTaskScheduleProvider, DsmTaskSchedulerProvider>();
            serviceCollection.TryAddSingleton<IAppMetadataProvider, AppMetadataProvider>();
            serviceCollection.TryAddSingleton<IUserMapProvider, UserMapProvider>();
            // These classes are registered by concrete type only, so consumers must request the
            // class itself rather than an interface.
            serviceCollection.TryAddSingleton<ActionProvider>();
            serviceCollection.TryAddSingleton<DsmConflictStateProvider>();
            serviceCollection.TryAddSingleton<OverrideProvider>();
            serviceCollection.TryAddSingleton<WorkflowConfigStoreProvider>();
            // This class registration is separate from the interface mapping in AddDbBusiness. As
            // a result, the container holds one WorkflowStatusRepository instance resolved by
            // class and another resolved through IWorkflowStatusRepository, and WorkflowRepository
            // on the next line behaves the same way.
            serviceCollection.TryAddSingleton<Provider.LiteDB.WorkflowStatusRepository>();
            serviceCollection.TryAddSingleton<Provider.LiteDB.WorkflowRepository>();
            serviceCollection.TryAddSingleton<IWorkflowStatusReportHistoryProvider, WorkflowStatusReportHistoryProvider>();


            serviceCollection.TryAddSingleton<IDsmEventStoreProvider, DsmEventStoreProvider>();
            serviceCollection.TryAddSingleton<IScriptWorkflowMapProvider, ScriptWorkflowMapProvider>();
            // DeviceEventStoreProvider takes IDbContext and ILogger<DeviceEventStoreProvider>, so
            // logging must be registered in the container for it to resolve.
            serviceCollection.TryAddSingleton<IDeviceEventStoreProvider, DeviceEventStoreProvider>();
            serviceCollection.TryAddSingleton<IWriteAheadStoreProvider, WriteAheadStoreProvider>();

            return serviceCollection;
        }
    }
}
