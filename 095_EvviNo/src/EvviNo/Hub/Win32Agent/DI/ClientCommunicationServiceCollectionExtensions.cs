/*
 * Registers a plugin's client-communication services. It first initializes the shared utilities
 * with a logger named after the plugin type, for example "MyPlugin_Communications". It then asks
 * the resolver to add the plugin's services and registers the prerequisites, the resolver itself
 * and a communication handler typed to the plugin. TryAddSingleton leaves any earlier registration
 * of those services in place.
 */
using VELVEREN.Win32.Utilities.Hub;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.DI
{
    public static class ClientCommunicationServiceCollectionExtensions
    {
        public static IServiceCollection AddClientCommunicationToCollection<T>(this IServiceCollection serviceCollection, IPluginResolver pluginResolver) where T : IClientPlugin
        {
            CommunicationUtils.Initialize(Hub.Logging.Log.CreateLogger($"{typeof(T).Name}_Communications"), pluginResolver);

            pluginResolver.AddServicesToCollection<T>(typeof(T).Name, false);

            serviceCollection.TryAddSingleton<ICommunicationPrerequisites, ClientCommunicationPrerequisites>();
            serviceCollection.TryAddSingleton(pluginResolver);
            serviceCollection.TryAddSingleton<IHandleCommunication, ClientCommunicationHandler<T>>();

            return serviceCollection;
        }
    }
}
