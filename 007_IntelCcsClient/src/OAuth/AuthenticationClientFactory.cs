/*
 * Builds a new AuthenticationClient for a set of provisioning parameters and wires it to its own
 * endpoint-discovery provider.
 */
using System;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.OAuth
{
    internal class AuthenticationClientFactory : IAuthenticationClientFactory
    {
        private readonly IHttpClientWrapperFactory _httpClientWrapperFactory;
        private readonly IJsonSerializerWrapper _jsonSerializerWrapper;

        public AuthenticationClientFactory(
            IHttpClientWrapperFactory httpClientWrapperFactory,
            IJsonSerializerWrapper jsonSerializerWrapper)
        {
            _httpClientWrapperFactory = httpClientWrapperFactory ?? throw new ArgumentNullException(nameof(httpClientWrapperFactory));
            _jsonSerializerWrapper = jsonSerializerWrapper ?? throw new ArgumentNullException(nameof(jsonSerializerWrapper));
        }

        public IAuthenticationClient Create(ProvisioningParameters provisioningParameters)
        {
            if (provisioningParameters == null)
                throw new ArgumentNullException(nameof(provisioningParameters));

            // Create a new http client for each authentication called since it does not make sense
            // to cache this instance because it is not expected to be called often.
            var httpClient = _httpClientWrapperFactory.Create(null);
            // The discovery provider and the token client share the one HTTP client created above.
            // That client is made with a null handler, whereas AuthorizedClientFactory passes an
            // AccessTokenHandler, so token requests get no bearer header added by this code.
            var authenticationUriResolver = new AuthenticationUriProvider(httpClient, _jsonSerializerWrapper, provisioningParameters);
            var authenticationClient = new AuthenticationClient(httpClient, provisioningParameters, authenticationUriResolver, _jsonSerializerWrapper);
            return authenticationClient;
        }
    }
}
