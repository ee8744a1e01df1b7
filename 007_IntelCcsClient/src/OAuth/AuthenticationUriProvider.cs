/*
 * Finds the OAuth token endpoint by fetching the OpenID Connect discovery document from the
 * provisioning API host and reading its token_endpoint value. Nothing is cached, so each call
 * repeats the request.
 */
using Intel.Ccs.Client.Wrappers;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.OAuth
{
    internal class AuthenticationUriProvider : IAuthenticationUriProvider
    {
        private readonly IHttpClientWrapper _httpClientWrapper;
        private readonly IJsonSerializerWrapper _jsonSerializerWrapper;
        private readonly ProvisioningParameters _provisioningParameters;

        public AuthenticationUriProvider(IHttpClientWrapper httpClientWrapper, IJsonSerializerWrapper jsonSerializerWrapper,
            ProvisioningParameters provisioningParameters)
        {
            _httpClientWrapper = httpClientWrapper ?? throw new ArgumentNullException(nameof(httpClientWrapper));
            _jsonSerializerWrapper = jsonSerializerWrapper ?? throw new ArgumentNullException(nameof(jsonSerializerWrapper));
            _provisioningParameters = provisioningParameters ?? throw new ArgumentNullException(nameof(provisioningParameters));
        }

        public async Task<Uri> GetTokenEndpointAsync(CancellationToken cancellationToken)
        {
            var openIdConfigUri = new Uri(_provisioningParameters.AbsoluteApiUri, "/.well-known/openid-configuration");
            // The using declaration disposes the response when the method ends, which is after the
            // body stream has been read.
            using var httpResponseMessage = await _httpClientWrapper.GetAsync( openIdConfigUri, cancellationToken);
            // A failed discovery throws InvalidOperationException, while a failed token request in
            // AuthenticationClient returns an error result instead.
            if (!httpResponseMessage.IsSuccessStatusCode)
                throw new InvalidOperationException("An error occurred while trying to obtain the well known document.");

            var contentStream = await httpResponseMessage.Content.ReadAsStreamAsync();
            var wellKnownDocument = await _jsonSerializerWrapper.DeserializeAsync<OpenIdConfiguration>(contentStream, cancellationToken);
            // The value must be an absolute URI string; a missing or relative value makes the Uri
            // constructor throw.
            return new Uri(wellKnownDocument.TokenEndpoint);
        }
    }
}
