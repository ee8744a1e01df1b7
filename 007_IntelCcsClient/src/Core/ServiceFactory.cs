/*
 * Creates service proxies that all share the one JSON serializer wrapper supplied at construction.
 * Each GetServiceProxy call builds a new ServiceProxy around the given HTTP client and
 * provisioning parameters.
 */
using System;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Core
{
    internal class ServiceFactory : IServiceFactory
    {
        private readonly IJsonSerializerWrapper _jsonSerializerWrapper;

        public ServiceFactory(IJsonSerializerWrapper jsonSerializerWrapper)
        {
            _jsonSerializerWrapper = jsonSerializerWrapper ?? throw new ArgumentNullException(nameof(jsonSerializerWrapper));
        }

        /// <inheritdoc />
        public IDisposableService GetServiceProxy(IHttpClientWrapper httpAuthorizedClientWrapper,
            ProvisioningParameters provisioningParameters)
        {
            // Only the HTTP client is null-checked here; the provisioning parameters are passed on
            // as given.
            if (httpAuthorizedClientWrapper == null)
            {
                throw new ArgumentNullException(nameof(httpAuthorizedClientWrapper));
            }
            
            return new ServiceProxy(httpAuthorizedClientWrapper, _jsonSerializerWrapper, provisioningParameters);
        }
    }
}
