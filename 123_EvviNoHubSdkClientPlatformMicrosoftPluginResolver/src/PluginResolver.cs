using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver
{
    /// <summary>
    /// Keeps the plugins' service collections and service providers (Microsoft dependency injection) by
    /// plugin name. The plugins of a type are the classes implementing it in the assemblies loaded in the
    /// application domain; the assemblies given to the resolver, and those they reference, are loaded
    /// first so that their plugins are found.
    /// </summary>
    public class PluginResolver : IPluginResolver
    {
        private readonly ConcurrentDictionary<string, IServiceCollection> serviceCollections = new ConcurrentDictionary<string, IServiceCollection>();
        private readonly ConcurrentDictionary<string, IServiceProvider> serviceProviders = new ConcurrentDictionary<string, IServiceProvider>();

        public PluginResolver(params Assembly[] assemblies)
        {
            foreach (var assembly in assemblies.Where(x => x != null))
                LoadReferencedAssemblies(assembly);
        }

        /// <inheritdoc />
        public void AddServiceCollection(string name, object serviceCollection)
        {
            serviceCollections[name] = (IServiceCollection)serviceCollection;
        }

        /// <inheritdoc />
        public void AddServiceProvider(string name, IServiceProvider serviceProvider)
        {
            serviceProviders[name] = serviceProvider;
        }

        /// <summary>
        /// Register each plugin class of type T as a singleton T in the collection of the named plugin;
        /// with replace, the registrations of T it held before are removed first.
        /// </summary>
        public void AddServicesToCollection<T>(string name, bool replace)
        {
            var services = (IServiceCollection)GetOrAddServiceCollection(name);
            if (replace)
                services.RemoveAll<T>();

            foreach (var (_, type) in Utils.GetTypesFromAssemblies<T>(new ConcurrentBag<(string, object)>(), true).OrderBy(x => x.Item1))
                services.TryAddEnumerable(ServiceDescriptor.Singleton(typeof(T), (Type)type));
        }

        /// <inheritdoc />
        public object GetOrAddServiceCollection(string name)
        {
            return serviceCollections.GetOrAdd(name, _ => new ServiceCollection());
        }

        /// <inheritdoc />
        public IServiceProvider GetServiceProvider(string name)
        {
            if (name == null)
                return null;
            if (serviceProviders.TryGetValue(name, out var serviceProvider))
                return serviceProvider;
            return serviceCollections.TryGetValue(name, out var services)
                ? serviceProviders.GetOrAdd(name, _ => services.BuildServiceProvider())
                : null;
        }

        private static void LoadReferencedAssemblies(Assembly assembly)
        {
            foreach (var reference in assembly.GetReferencedAssemblies())
            {
                try
                {
                    Assembly.Load(reference);
                }
                catch (Exception ex)
                {
                    Utils.Logger?.LogDebug("{currentMethod} | {assembly} not loaded: {reason}", Utils.GetCurrentMethod(), reference.FullName, ex.Message);
                }
            }
        }
    }
}
