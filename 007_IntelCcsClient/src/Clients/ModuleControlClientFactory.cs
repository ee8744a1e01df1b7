/*
 * Creates ModuleControlClient instances. Each one shares this factory's logger and serializer but
 * uses the service passed to Create, so a single factory can serve different services.
 */
using System;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Clients
{
    internal class ModuleControlClientFactory : IModuleControlClientFactory
    {
        private readonly ILogger _logger;
        private readonly IJsonSerializerWrapper _jsonSerializerWrapper;

        public ModuleControlClientFactory(ILogger logger, IJsonSerializerWrapper jsonSerializerWrapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _jsonSerializerWrapper = jsonSerializerWrapper ?? throw new ArgumentNullException(nameof(jsonSerializerWrapper));
        }

        public IModuleControlClient Create(IService service)
        {
            // Rejects a null service here, before any client is constructed.
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            // Each call returns a new instance; instances are not cached or reused.
            return new ModuleControlClient(_logger, _jsonSerializerWrapper, service);
        }
    }
}
