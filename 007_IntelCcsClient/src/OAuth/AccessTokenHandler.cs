/*
 * HTTP pipeline handler that attaches a bearer token to each outgoing request lacking an
 * Authorization header, then passes the request to the inner handler.
 */
using Intel.Ccs.Client.Abstractions;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.OAuth
{
    internal class AccessTokenHandler : DelegatingHandler
    {
        private readonly IBearerToken _bearerToken;
        
        public AccessTokenHandler(IBearerToken bearerToken)
        {
            _bearerToken = bearerToken ?? throw new ArgumentNullException(nameof(bearerToken));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // An Authorization header already set by the caller is left untouched, and no token is
            // fetched.
            if (!request.Headers.Contains("Authorization"))
            {
                var accessToken = await _bearerToken.GetBearerTokenAsync(cancellationToken);
                var bearerHeader = $"Bearer {accessToken}";
                request.Headers.Add("Authorization", bearerHeader);
            }
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
