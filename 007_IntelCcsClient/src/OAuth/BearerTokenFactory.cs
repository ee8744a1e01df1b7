/*
 * Creates BearerToken instances that all share the one cache given to this factory. While a token
 * stays valid, every BearerToken from the same factory returns it, whichever authentication client
 * fetched it.
 */
using Intel.Ccs.Client.Abstractions;
using System;

namespace Intel.Ccs.Client.OAuth
{
    internal class BearerTokenFactory : IBearerTokenFactory
    {
        private readonly IAccessTokenCache _tokenCache;

        public BearerTokenFactory(IAccessTokenCache tokenCache)
        {
            _tokenCache = tokenCache ?? throw new ArgumentNullException(nameof(tokenCache));
        }

        public IBearerToken Create(IAuthenticationClient authenticationClient)
        {
            if (authenticationClient == null)
                throw new ArgumentNullException(nameof(authenticationClient));
            return new BearerToken(authenticationClient, _tokenCache);
        }
    }
}
