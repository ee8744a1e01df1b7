/*
 * Registers the storage-upgrade components with the dependency-injection container.
 * AddUpgradeProviders first asks RegisterType for transient registrations of
 * IStorageUpgradeProvider types from the executing assembly. It then adds the SQLite-era providers
 * through the private helper, and finally adds singletons for schema migration, query running and
 * the upgrade handler. The provider registrations use TryAdd, so a host's earlier registration of
 * the same type is kept. The last three use AddSingleton, which appends even when a registration
 * exists.
 */
using System.Reflection;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Provider.SqlLite;
using EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade.DI
{
    public static class UpgradeProviderServiceCollectionExtensions
    {
        public static IServiceCollection AddUpgradeProviders(this IServiceCollection serviceCollection)
        {
            // GetExecutingAssembly returns the assembly holding this code, so only upgrade
            // providers compiled into this assembly, such as HubCacheUpgradeProvider, are in scope
            // for the scan.
            var assembly = Assembly.GetExecutingAssembly();
            // Transient lifetime means every resolution of a provider builds a new instance, so
            // providers keep no state between upgrade runs.
            serviceCollection.RegisterType(typeof(IStorageUpgradeProvider), new[] { assembly }, ServiceLifetime.Transient);
            serviceCollection.AddSQLiteDBProviders();
            // If one of these interfaces was registered earlier, this adds a second registration,
            // and resolving a single instance returns the last one added.
            serviceCollection.AddSingleton<ISqliteSchemaMigration, SqliteSchemaMigration.SqliteSchemaMigration>();
            serviceCollection.AddSingleton<ISQLiteQueryRunner, SQLiteQueryRunner>();
            serviceCollection.AddSingleton<IStorageUpgradeHandler,StorageUpgradeHandler>();

            return serviceCollection;

        }

        private static IServiceCollection AddSQLiteDBProviders(this IServiceCollection serviceCollection)
        {

            // Each registration is keyed by its concrete class, so consumers must ask for the
            // class itself. TryAddSingleton skips any type already registered.
            serviceCollection.TryAddSingleton<AppDependencyProvider>();
            serviceCollection.TryAddSingleton<AppMetadataProvider>();
            serviceCollection.TryAddSingleton<DatabaseVersionProvider>();
            serviceCollection.TryAddSingleton<DeviceActionQueueProvider>();
            // This is the only registration mapping an interface to an implementation. It uses the
            // explicitly qualified LiteDB UserMapProvider, which is separate from the unqualified
            // UserMapProvider registered below under its own concrete type.
            serviceCollection.TryAddSingleton<Core.Provider.IUserMapProvider, Provider.LiteDB.UserMapProvider>();
            serviceCollection.TryAddSingleton<AgentSettingsProvider>();
            serviceCollection.TryAddSingleton<AccessTokenProvider>();
            serviceCollection.TryAddSingleton<UserMapProvider>();
            serviceCollection.TryAddSingleton<ProfileGroupSettingProvider>();
            serviceCollection.TryAddSingleton<ProfileGroupProvider>();
            serviceCollection.TryAddSingleton<ProfilexProvider>();
            serviceCollection.TryAddSingleton<FilesAndActionProvider>();
            serviceCollection.TryAddSingleton<ProductProvisionProvider>();
            serviceCollection.TryAddSingleton<ProvisionJobProvider>();
            serviceCollection.TryAddSingleton<BaselineConcurrencyStatusProvider>();
            serviceCollection.TryAddSingleton<BaselineStatusProvider>();
            serviceCollection.TryAddSingleton<BitLockerProtectorProvider>();
            serviceCollection.TryAddSingleton<BitlockerRemovableDriveProvider>();
            serviceCollection.TryAddSingleton<CustomQueryProvider>();
            serviceCollection.TryAddSingleton<ActionRepository>();
            serviceCollection.TryAddSingleton<DsmConflictStateRepository>();
            serviceCollection.TryAddSingleton<OverrideRepository>();
            serviceCollection.TryAddSingleton<DsmTaskSchedulerProvider>();
            serviceCollection.TryAddSingleton<LookUpValueProvider>();
            serviceCollection.TryAddSingleton<SampleSchedulerProvider>();
            serviceCollection.TryAddSingleton<ScriptDetailsProvider>();
            serviceCollection.TryAddSingleton<ScriptExecutionDetailProvider>();
            serviceCollection.TryAddSingleton<ScriptVariableProvider>();
            serviceCollection.TryAddSingleton<TelemetrySettingsProvider>();
            serviceCollection.TryAddSingleton<TimeWindowRepository>();
            serviceCollection.TryAddSingleton<SchedulerProvider>();
            serviceCollection.TryAddSingleton<WorkflowProvider>();
            serviceCollection.TryAddSingleton<WorkflowRepository>();
            serviceCollection.TryAddSingleton<WorkflowStatusProvider>();
            serviceCollection.TryAddSingleton<WorkflowStatusRepository>();
            serviceCollection.TryAddSingleton<WorkflowConfigRepository>();
            serviceCollection.TryAddSingleton<WorkflowResourceActionProvider>();
            serviceCollection.TryAddSingleton<WorkflowTriggerSchedulerProvider>();
            // Returning the same collection lets callers chain further registrations.
            return serviceCollection;
        }
    }
}
