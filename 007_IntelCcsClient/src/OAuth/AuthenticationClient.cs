/*
 * Obtains an OAuth access token with the resource owner password grant. It posts the provisioning
 * client id, user name and password as a form to a token endpoint that is discovered afresh on
 * every call. A non-success status yields an error TokenResponse instead of an exception, and
 * BearerToken turns that into an AuthenticationException. A successful body is deserialized from
 * JSON into TokenResponse.
 */
using Intel.Ccs.Client.Wrappers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.OAuth
{
    internal class AuthenticationClient : IAuthenticationClient
    {
        private readonly IHttpClientWrapper _httpClient;
        private readonly ProvisioningParameters _provisioningParameters;
        private readonly IAuthenticationUriProvider _authenticationUriProvider;
        private readonly IJsonSerializerWrapper _jsonSerializerWrapper;

        public AuthenticationClient(
            IHttpClientWrapper httpClient,
            ProvisioningParameters provisioningParameters,
            IAuthenticationUriProvider authenticationUriProvider,
            IJsonSerializerWrapper jsonSerializerWrapper)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _provisioningParameters = provisioningParameters ?? throw new ArgumentNullException(nameof(provisioningParameters));
            _authenticationUriProvider = authenticationUriProvider ?? throw new ArgumentNullException(nameof(authenticationUriProvider));
            _jsonSerializerWrapper = jsonSerializerWrapper ?? throw new ArgumentNullException(nameof(jsonSerializerWrapper));
        }

        public async Task<TokenResponse> GetTokenAsync(CancellationToken cancellationToken)
        {
            var values = new Dictionary<string, string>
            {
                {"client_id", _provisioningParameters.ClientId},
                {"username", _provisioningParameters.UserName},
                {"password", _provisioningParameters.Password},
                {"grant_type", "password"},
            };

            var content = new FormUrlEncodedContent(values);

            // Discovery is a separate GET, so each token request costs two HTTP round trips. A
            // failed discovery throws rather than returning an error response.
            var tokenEndpoint = await _authenticationUriProvider.GetTokenEndpointAsync(cancellationToken);

            var httpResponseMessage = await _httpClient.PostAsync(tokenEndpoint, content, cancellationToken);
            // The body of a failed response is never read, and the error result carries a null
            // token and an expiry of 0.
            if (!httpResponseMessage.IsSuccessStatusCode)
                return new TokenResponse(null, 0, true);
            var contentStream = await httpResponseMessage.Content.ReadAsStreamAsync();
            return await _jsonSerializerWrapper.DeserializeAsync<TokenResponse>(contentStream, cancellationToken);
        }
    }
}
