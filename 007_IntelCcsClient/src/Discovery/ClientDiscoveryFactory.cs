/*
 * Builds a ready IClientDiscovery. It applies the caller's callback to fresh options, wraps the
 * caller's logger in a level-filtering proxy, and wires the collector client, manifest service,
 * serializer and semaphore together.
 */
using System;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Core;
using Intel.Ccs.Client.Wrappers;
using Intel.Ccs.ClientCollector;

namespace Intel.Ccs.Client.Discovery
{
    public static class ClientDiscoveryFactory
    {
        public static IClientDiscovery CreateClient(ILogger logger, Action<ClientDiscoveryOptions> configureDiscovery)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            var clientDiscoveryOptions = new ClientDiscoveryOptions();
            // A null callback is allowed and leaves the default options.
            configureDiscovery?.Invoke(clientDiscoveryOptions);

            var internalLogger = new LoggerProxy(logger, clientDiscoveryOptions);
            var client = CollectorClientFactory.Create(internalLogger);
            // An initial and maximum count of one lets only one GetAsync run at a time per client.
            var semSlim = new SemaphoreSlimWrapper(1, 1);
            var jsonDeserializerWrapper = new JsonSerializerWrapper();
            // Each created client gets its own manifest service and therefore its own manifest
            // cache.
            var manifestService =
                new ManifestService(internalLogger, client);
            
            return new ClientDiscovery(internalLogger, jsonDeserializerWrapper, manifestService, semSlim);
        }
    }
}
