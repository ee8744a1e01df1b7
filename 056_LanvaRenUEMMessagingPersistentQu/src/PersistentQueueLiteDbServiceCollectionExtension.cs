/*
 * Registers the LiteDB-backed persistent queue in a DI container, in four variants: a synchronous
 * or asynchronous database, each with an explicit path and password or with settings read from a
 * registered IConfigurePersistentQueueLiteDb. Every variant first runs the shared registration of
 * BSON mappings, a transient FileSystemWrapper and a singleton DatabaseSetupHelper. It then adds a
 * singleton factory that prepares the database and returns it, and transient repositories for
 * Message and SubscriberOffset. The factory runs only when the container first resolves its
 * result, so the database file is not touched at registration time. The synchronous variants also
 * add MessageOperation, cleanup and a singleton LockHelper.
 */
#nullable disable
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using LanvaRen.UEM.Messaging.PersistentQueueLiteDB.Repositories;
using LiteDB;
using LiteDB.Async;
using Microsoft.Extensions.DependencyInjection;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    /// <summary>
    /// Dependency Injection extension method for PersistentQueueLiteDb
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class PersistentQueueLiteDbServiceCollectionExtension
    {
        /// <summary>
        /// Method to add dependencies for persistent queue on litedb with async
        /// </summary>
        /// <param name="serviceCollection">service collection</param>
        /// <param name="dbFilePath">Path to Database file</param>
        /// <param name="dbPassword">password of database</param>
        /// <returns>IServiceCollection</returns>
        public static IServiceCollection AddPersistentQueueAsyncLiteDb(this IServiceCollection serviceCollection, string dbFilePath, string dbPassword)
        {
            // Runs first so the BSON mappings are in place before the factory below opens the
            // database.
            serviceCollection.RegisterCommonServicesAndMappings();
            // Singleton
            serviceCollection.AddSingleton(sp =>
            {
                // This is the singleton added by the common registration, so setup and opening
                // share one helper instance.
                DatabaseSetupHelper databaseSetupHelper = sp.GetService<DatabaseSetupHelper>();
                // Setup runs before the database object is created, and because this is a
                // singleton factory the pair runs once per container.
                databaseSetupHelper.SetupDatabase(dbFilePath, dbPassword);
                return databaseSetupHelper.GetAsyncDatabase(dbFilePath, dbPassword);
            });
            // Transient
            serviceCollection.AddTransient<IBaseRepositoryAsync<Message>, MessageRepositoryAsync>();
            // Repositories are transient, so each resolution constructs a new instance and fetches
            // its collection handle again from the database passed in.
            serviceCollection.AddTransient<IBaseRepositoryAsync<SubscriberOffset>, SubscriberOffsetRepositoryAsync>();
            return serviceCollection;
        }

        /// <summary>
        /// Method to add dependencies for persistent queue on litedb with async
        /// </summary>
        /// <param name="serviceCollection">service collection</param>
        /// <returns>IServiceCollection</returns>
        public static IServiceCollection AddPersistentQueueAsyncLiteDb(this IServiceCollection serviceCollection)
        {
            serviceCollection.RegisterCommonServicesAndMappings();
            // Singleton
            serviceCollection.AddSingleton(sp =>
            {
                DatabaseSetupHelper databaseSetupHelper = sp.GetService<DatabaseSetupHelper>();
                // The caller must have registered this interface. Otherwise GetService returns
                // null, and that null goes straight into setup.
                IConfigurePersistentQueueLiteDb properties = sp.GetService<IConfigurePersistentQueueLiteDb>();
                databaseSetupHelper.SetupDatabase(properties);
                return databaseSetupHelper.GetAsyncDatabase(properties);
            });
            // Transient
            serviceCollection.AddTransient<IBaseRepositoryAsync<Message>, MessageRepositoryAsync>();
            serviceCollection.AddTransient<IBaseRepositoryAsync<SubscriberOffset>, SubscriberOffsetRepositoryAsync>();
            return serviceCollection;
        }

        /// <summary>
        /// Method to add depedencies for persistent queue on litedb
        /// </summary>
        /// <param name="serviceCollection">service collection</param>
        /// <param name="dbFilePath">Path to Database file</param>
        /// <param name="dbPassword">password of database</param>
        /// <returns>IServiceCollection</returns>
        public static IServiceCollection AddPersistentQueueLiteDb(this IServiceCollection serviceCollection, string dbFilePath, string dbPassword)
        {
            serviceCollection.RegisterCommonServicesAndMappings();
            // Singleton
            serviceCollection.AddSingleton(sp =>
            {
                DatabaseSetupHelper databaseSetupHelper = sp.GetService<DatabaseSetupHelper>();
                databaseSetupHelper.SetupDatabase(dbFilePath, dbPassword);
                return databaseSetupHelper.GetDatabase(dbFilePath, dbPassword);
            });
            // Transient
            serviceCollection.AddTransient<IBaseRepository<Message>, MessageRepository>();
            serviceCollection.AddTransient<IBaseRepository<SubscriberOffset>, SubscriberOffsetRepository>();
            // Only the synchronous variants register these, so the asynchronous ones leave
            // MessageOperation, ICleanupMessages and LockHelper unregistered.
            serviceCollection.AddTransient<MessageOperation>();
            serviceCollection.AddTransient<ICleanupMessages, CleanupMessages>();
            // As a singleton, one LockHelper instance is shared by everything resolved from this
            // container.
            serviceCollection.AddSingleton<LockHelper>();
            return serviceCollection;
        }

        /// <summary>
        /// Method to add depedencies for persistent queue on litedb
        /// </summary>
        /// <param name="serviceCollection">service collection</param>
        /// <returns>IServiceCollection</returns>
        public static IServiceCollection AddPersistentQueueLiteDb(this IServiceCollection serviceCollection)
        {
            serviceCollection.RegisterCommonServicesAndMappings();
            // Singleton
            serviceCollection.AddSingleton(sp =>
            {
                DatabaseSetupHelper databaseSetupHelper = sp.GetService<DatabaseSetupHelper>();
                IConfigurePersistentQueueLiteDb properties = sp.GetService<IConfigurePersistentQueueLiteDb>();
                databaseSetupHelper.SetupDatabase(properties);
                return databaseSetupHelper.GetDatabase(properties);
            });
            // Transient
            serviceCollection.AddTransient<IBaseRepository<Message>, MessageRepository>();
            serviceCollection.AddTransient<IBaseRepository<SubscriberOffset>, SubscriberOffsetRepository>();
            serviceCollection.AddTransient<MessageOperation>();
            serviceCollection.AddTransient<ICleanupMessages, CleanupMessages>();
            serviceCollection.AddSingleton<LockHelper>();
            return serviceCollection;
        }

        /// <summary>
        /// All four public methods call this. Calling two of them on one collection adds
        /// DatabaseSetupHelper twice, and single-service resolution then returns the last
        /// registration.
        /// </summary>
        private static void RegisterCommonServicesAndMappings(this IServiceCollection serviceCollection)
        {
            // This static call runs at registration time, on every Add call, rather than when
            // services are resolved.
            MessagingBsonMapperRegistrar.RegisterMappings();
            serviceCollection.AddTransient<FileSystemWrapper>();
            // Singleton
            serviceCollection.AddSingleton<DatabaseSetupHelper>();
        }
    }
}
