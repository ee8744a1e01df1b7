/*
 * Exchanges a one-time token for an access and refresh token pair, and builds the request used to
 * renew an access token. GetAccessAndRefreshToken posts the OTA token with the device UDID and
 * type to AuthTokensUrl, and on success stores the resulting IdmToken in the token vault before
 * returning it. GetRenewAccessTokenResponse later reads the refresh token back from that same
 * vault, so a token must have been stored first. The HTTP factory, endpoints, vault, settings and
 * system info all come from the AuthenticationApi base class.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Security;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>Hub Services Authentication API</summary>
    public class HubServicesAuthenticationApi : AuthenticationApi, IHubServicesAuthenticationApi
    {
        private const string ContentType = "application/vnd.evteto.catalog.auth-tokens-request+json";
        private const string TokenRefreshAcceptHeader = "application/vnd.evteto.catalog.auth-tokens-response+json";

        /// <summary>Initializes a new instance of the <see cref="HubServicesAuthenticationApi" /> class.</summary>
        /// <param name="logger">logger</param>
        /// <param name="httpClientFactory">httpClientFactory</param>
        /// <param name="greenBoxEndpoints">greenBoxEndpoints</param>
        /// <param name="greenBoxTokenVault">greenBoxTokenVault</param>
        /// <param name="apiFrameworkSettings">apiFrameworkSettings</param>
        /// <param name="systemInfo">systemInfo</param>
        public HubServicesAuthenticationApi(
            ILogger<HubServicesAuthenticationApi> logger, 
            IHttpClientFactory httpClientFactory,
            IGreenBoxEndpoints greenBoxEndpoints,
            IGreenBoxTokenVault greenBoxTokenVault,
            IGreenBoxSettings apiFrameworkSettings,
            ISystemInfo systemInfo) 
            : base(logger, httpClientFactory, greenBoxEndpoints, greenBoxTokenVault, apiFrameworkSettings, systemInfo)
        {

        }

        /// <summary>Gets the access and refresh token</summary>
        /// <param name="otaToken">otaToken</param>
        /// <returns>The Access and Refresh tokens</returns>
        public async Task<IdmToken> GetAccessAndRefreshToken(string otaToken)
        {
            try
            {
                // Uses the "GreenBox" named client rather than the "GreenBoxAuth" client the other
                // APIs use.
                var idmWebClient = HttpClientFactory.CreateClient("GreenBox");
                // The endpoint is checked before new Uri, so a missing URL is reported by name
                // through the validator.
                Validator.ValidateEndpointIsNotMissing(GreenBoxEndpoints.AuthTokensUrl, nameof(GreenBoxEndpoints.AuthTokensUrl));
                var url = new Uri(GreenBoxEndpoints.AuthTokensUrl);
                idmWebClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", TokenRefreshAcceptHeader);

                // Device identity comes from settings and system info; DeviceType is sent as its
                // ToString text.
                var tokensRequest = new AccessRefreshTokenRequest
                {
                    Token = otaToken,
                    DeviceUdid = Settings.Udid,
                    DeviceType = SystemInfo.DeviceType.ToString()
                };

                // StringContent is built without a media type and then given the vendor content
                // type, which replaces its default text/plain header.
                HttpContent content = new StringContent(JsonConvert.SerializeObject(tokensRequest));
                content.Headers.ContentType = new MediaTypeHeaderValue(ContentType);

                var response = await idmWebClient.PostAsync(url, content);
                if (response.IsSuccessStatusCode)
                {
                    var accessRefreshToken = JsonConvert.DeserializeObject<AccessRefreshTokenResponse>(await response.Content.ReadAsStringAsync() ?? string.Empty);
                    // A success status with an empty or missing access token falls through to the
                    // null return, and nothing is stored in the vault.
                    if (!string.IsNullOrEmpty(accessRefreshToken?.AccessToken))
                    {
                        // SavedTime records the local clock when the token arrives and is kept
                        // alongside the server's ExpiresIn.
                        var token = new IdmToken
                        {
                            AccessToken = accessRefreshToken.AccessToken,
                            RefreshToken = accessRefreshToken.RefreshToken,
                            ExpiresIn = accessRefreshToken.ExpiresIn,
                            SavedTime = DateTime.Now,
                            TokenType = accessRefreshToken.TokenType,
                        };
                        // The token is persisted before it is returned, so a later renewal can
                        // find the refresh token.
                        await GreenBoxTokenVault.SetIdmTokenAsync(token);
                        return token;
                    }
                }
                // Null means either a failed status or no access token in the reply; the caller
                // cannot tell which.
                return null;
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>Gets the renew access token response.</summary>
        /// <param name="client">client</param>
        /// <returns>An http response message</returns>
        protected override async Task<HttpResponseMessage> GetRenewAccessTokenResponse(HttpClient client)
        {
            // A missing vault entry leaves refreshToken null, and ValidateString checks it before
            // any request is sent.
            var tokens = await GreenBoxTokenVault.GetIdmTokenAsync();
            var refreshToken = tokens?.RefreshToken;
            Validator.ValidateString(refreshToken, nameof(refreshToken));

            // The renewal URL comes from its own endpoint builder, and the response is returned
            // unread to the caller.
            var url = GreenBoxEndpoints.GenerateRenewAccessTokenUrlForNoVidm();
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", TokenRefreshAcceptHeader);
            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", ContentType);
            // The refresh token, not the access token, goes in the Bearer header of this GET; the
            // headers are added to the client the caller passed in.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", refreshToken);
            var response = await client.GetAsync(url);
            return response;
        }
    }
}
