/*
 * Creates HTTP clients that authenticate every request by putting an AccessTokenHandler, backed by
 * the given bearer token source, into the client's handler chain.
 */
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Wrappers;
using System;

namespace Intel.Ccs.Client.OAuth
{
    internal class AuthorizedClientFactory : IAuthorizedClientFactory
    {
        private readonly IHttpClientWrapperFactory _httpClientWrapperFactory;

        public AuthorizedClientFactory(IHttpClientWrapperFactory httpClientWrapperFactory)
        {
            _httpClientWrapperFactory = httpClientWrapperFactory ?? throw new ArgumentNullException(nameof(httpClientWrapperFactory));
        }

        public IHttpClientWrapper Create(IBearerToken bearerToken)
        {
            if (bearerToken == null)
                throw new ArgumentNullException(nameof(bearerToken));
            // Each created client gets its own handler. Whether tokens are reused depends on the
            // bearer token passed in and its cache.
            var authenticationHandler = new AccessTokenHandler(bearerToken);
            return _httpClientWrapperFactory.Create(authenticationHandler);
        }
    }
}
