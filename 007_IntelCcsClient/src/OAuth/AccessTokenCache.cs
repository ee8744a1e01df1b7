/*
 * Holds the latest access token and treats it as valid until a cut-off set at 90% of its lifetime,
 * measured on the wrapped UTC clock.
 */
using Intel.Ccs.Client.Wrappers;
using System;

namespace Intel.Ccs.Client.OAuth
{
    internal class AccessTokenCache : IAccessTokenCache
    {
        private readonly IDateTimeWrapper _dateTimeWrapper;
        private DateTime _tokenExpiration;

        public string AccessToken { get; private set; }

        public bool IsValid => !string.IsNullOrWhiteSpace(AccessToken) &&
                               _tokenExpiration >= _dateTimeWrapper.UtcNow();

        public AccessTokenCache(IDateTimeWrapper dateTimeWrapper)
        {
            _dateTimeWrapper = dateTimeWrapper ?? throw new ArgumentNullException(nameof(dateTimeWrapper));
        }

        public void Reset(string accessToken, int tokenExpiration)
        {
            if (string.IsNullOrWhiteSpace(accessToken))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(accessToken));
            
            AccessToken = accessToken;
            // For example, expires_in 3600 gives a cut-off 3240 seconds from now, so the token is
            // renewed before the server would reject it. A value of 0 makes the token stale as
            // soon as the clock advances.
            _tokenExpiration = _dateTimeWrapper.UtcNow().AddSeconds(tokenExpiration * 0.9);
        }
    }
}
