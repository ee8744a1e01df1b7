namespace LanvaRen.UEM.SchemaRegistry.DependencyInjection
{
    using LanvaRen.UEM.SchemaRegistry.Avro;
    using LanvaRen.UEM.SchemaRegistry.Repositories;
    using LanvaRen.UEM.SchemaRegistry.Repositories.Embedded;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// Represents a barebones set of extensions to the <see cref="IServiceCollection"/> type.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Adds the schema registry module's dependencies, including the index of its embedded public schema definitions.
        /// </summary>
        /// <param name="serviceCollection">
        /// The service collection.
        /// </param>
        /// <returns>
        /// The provided service collection.
        /// </returns>
        public static IServiceCollection AddSchemaRegistryDependencies(this IServiceCollection serviceCollection)
        {
            ArgCheck.ThrowIfNull(serviceCollection, nameof(serviceCollection));

            // Registers the lazy shared instance instead of letting the container construct the
            // index, whose constructor is private.
            serviceCollection.AddSingleton<IGlobalSchemaIndex>(_ => GlobalSchemaIndex.Instance);

            // The resolver needs the index registered just above.
            serviceCollection.AddSingleton<ISchemaResolver, SchemaResolver>();

            return serviceCollection;
        }
    }
}
