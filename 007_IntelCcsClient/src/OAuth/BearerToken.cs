/*
 * Returns a usable access token, serving it from the cache while valid and otherwise requesting a
 * new one and storing it with its lifetime.
 */
using Intel.Ccs.Client.Abstractions;
using System;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.OAuth
{
    internal class BearerToken : IBearerToken
    {
        private readonly IAccessTokenCache _accessTokenCache;
        private readonly IAuthenticationClient _authenticationClient;

        public BearerToken(IAuthenticationClient authenticationClient, IAccessTokenCache accessTokenCache)
        {
            _authenticationClient = authenticationClient ?? throw new ArgumentNullException(nameof(authenticationClient));
            _accessTokenCache = accessTokenCache ?? throw new ArgumentNullException(nameof(accessTokenCache));
        }

        public async Task<string> GetBearerTokenAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // A cache hit makes no network call, and the cache's 90% cut-off means renewal happens
            // before the real expiry.
            if (_accessTokenCache.IsValid)
                return _accessTokenCache.AccessToken;
            
            var tokenResponse = await _authenticationClient.GetTokenAsync(cancellationToken);
            if (tokenResponse.IsError)
                throw new AuthenticationException("An error occurred while trying to obtain a token with the provisioning data.");
            
            // Reset throws if the server reported success but sent an empty or whitespace token,
            // so such a token is not cached.
            _accessTokenCache.Reset(tokenResponse.AccessToken, tokenResponse.ExpiresIn);
            return _accessTokenCache.AccessToken;
        }
    }
}
