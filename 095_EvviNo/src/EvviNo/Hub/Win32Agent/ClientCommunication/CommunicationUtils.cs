/*
 * Sets up the shared client-platform utilities once and builds a provider for each plugin.
 * Initialize lets one caller in at a time through a one-slot semaphore, so only a call that finds
 * Utils.Logger still null passes the logger and resolver to Utils.Initialize. BuildServiceProvider
 * registers the built provider with the resolver under the plugin type's name and also publishes
 * it through ServiceProviderHandle.
 */
namespace EvviNo.Hub.Win32Agent.ClientCommunication
{
    using System.Threading;
    using global::VELVEREN.Win32.Utilities.DI;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Sdk.ClientPlatform.Client;
    using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

    public static class CommunicationUtils
    {
        private static SemaphoreSlim sync = new SemaphoreSlim(1, 1);

        public static void Initialize(ILogger logger, IPluginResolver pluginResolver)
        {
            try
            {
                sync.Wait();
                if (Utils.Logger == null)
                {
                    Utils.Initialize(logger, pluginResolver, null);
                }
            }
            finally
            {
                sync.Release();
            }
        }

        public static ServiceProvider BuildServiceProvider<T>(this IServiceCollection serviceCollection, IPluginResolver pluginResolver)
            where T : IClientPlugin
        {
            var serviceProvider = serviceCollection.BuildServiceProvider();

            pluginResolver.AddServiceProvider(typeof(T).Name, serviceProvider);

            // This is a single static slot, so the provider from the latest call replaces any
            // earlier one.
            ServiceProviderHandle.ServiceProvider = serviceProvider;

            return serviceProvider;
        }
    }
}
