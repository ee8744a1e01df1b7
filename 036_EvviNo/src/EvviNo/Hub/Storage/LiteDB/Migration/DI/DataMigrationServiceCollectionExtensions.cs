/*
 * Registers the data migration services: each IMigrateData implementation that RegisterType finds
 * in the executing assembly as transient, plus a transient IMigrateDataHandler backed by
 * MigrateDataHandler.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using System.Reflection;

using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using EvviNo.Hub.Storage.LiteDB.Migration.DataMigration;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DI
{
    public static class DataMigrationServiceCollectionExtensions
    {

        public static IServiceCollection AddDataMigrationServices(this IServiceCollection serviceCollection)
        {
            // register the entities
            serviceCollection.RegisterType(
                        typeof(IMigrateData),
                        new Assembly[] { Assembly.GetExecutingAssembly() },
                        ServiceLifetime.Transient);

            // TryAddTransient leaves in place any IMigrateDataHandler registered earlier, so a
            // caller can supply its own before this runs.
            serviceCollection.TryAddTransient<IMigrateDataHandler, MigrateDataHandler>();

            return serviceCollection;
        }
    }
}
