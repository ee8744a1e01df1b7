/*
 * Exchanges a one-time token for an access and refresh token pair at the GreenBox auth-tokens
 * endpoint, stores the pair in the token vault and returns it. It also overrides the base renewal
 * request, which reads the stored refresh token back from that vault. So GetAccessAndRefreshToken
 * must have saved a token before renewal can find a refresh token. The Accept and content type
 * used by both requests depend on StandardMediaTypeSupported.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;


namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Apis
{
#pragma warning disable 1591
    public class HubServicesAuthenticationApi : AuthenticationApi, IHubServicesAuthenticationApi
    {
        #region "Member variables"
        private const string ContentType = "application/vnd.evteto.catalog.auth-tokens-request+json";
        private const string TokenRefreshAcceptHeader =
            "application/vnd.evteto.catalog.auth-tokens-response+json";
        private readonly IAppSettings _appSettings;
        private string AcceptHeader => _appSettings.StandardMediaTypeSupported ? "*/*" : TokenRefreshAcceptHeader;
        private string RequestContentType => _appSettings.StandardMediaTypeSupported ? "application/json" : ContentType;

        #endregion

        public HubServicesAuthenticationApi(ILogger<HubServicesAuthenticationApi> logger,
             IHttpClientFactory httpClientFactory,
             IGreenBoxEndpoints greenBoxEndpoints,
             IGreenBoxTokenVault greenBoxTokenVault,
             IGreenBoxSettings apiFrameworkSettings, ISystemInfo systemInfo,
             IAppSettings appSettings) :
            base(logger, httpClientFactory, greenBoxEndpoints, greenBoxTokenVault, apiFrameworkSettings, systemInfo)
        {
            _appSettings = appSettings;
        }

        /// <summary>
        /// Returns null when the status is not a success or the response has no access token, and
        /// writes the vault only when a token is returned. Exceptions are logged as critical and
        /// rethrown.
        /// </summary>
        public async Task<IdmToken> GetAccessAndRefreshToken(string otaToken)
        {
            try
            {
                var client = HttpClientFactory.CreateClient("GreenBox");
                // The URL is checked before the Uri constructor runs, so a missing setting is
                // reported under the name "AuthTokensUrl".
                Validator.ValidateEndpointIsNotMissing(GreenBoxEndpoints.AuthTokensUrl, "AuthTokensUrl");
                var uri = new Uri(GreenBoxEndpoints.AuthTokensUrl);

                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", AcceptHeader);
                // The body pairs the one-time token with this device's UDID and device type.
                var request = new AccessRefreshTokenRequest
                {
                    Token = otaToken,
                    DeviceUdid = Settings.Udid,
                    DeviceType = SystemInfo.DeviceType.ToString()
                };

                using HttpContent requestContent = new StringContent(JsonConvert.SerializeObject(request));
                // The content type is set after construction so it replaces the default text media
                // type of StringContent.
                requestContent.Headers.ContentType = new MediaTypeHeaderValue(RequestContentType);
                var result = await client.PostAsync(uri, requestContent);
                if (result.IsSuccessStatusCode)
                {
                    // A null body becomes an empty string, and the null-conditional check below
                    // covers a body that yields no object.
                    var response = JsonConvert.DeserializeObject<AccessRefreshTokenResponse>(await result.Content.ReadAsStringAsync() ?? string.Empty);
                    if (!string.IsNullOrEmpty(response?.AccessToken))
                    {
                        // SavedTime holds the local time of receipt next to the server's
                        // ExpiresIn.
                        var token = new IdmToken
                        {
                            AccessToken = response.AccessToken,
                            RefreshToken = response.RefreshToken,
                            ExpiresIn = response.ExpiresIn,
                            SavedTime = DateTime.Now,
                            TokenType = response.TokenType
                        };

                        await GreenBoxTokenVault.SetIdmTokenAsync(token);
                        return token;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                throw;
            }
        }

        protected override async Task<HttpResponseMessage> GetRenewAccessTokenResponse(HttpClient client)
        {
            // token is null when the vault holds nothing, and refreshToken is then null too; the
            // validation below runs before any header is set.
            var token = await GreenBoxTokenVault.GetIdmTokenAsync();
            var refreshToken = token?.RefreshToken;
            Validator.ValidateString(refreshToken, "refreshToken");
            var renewAccessTokenurl = GreenBoxEndpoints.GenerateRenewAccessTokenUrlForNoVidm();
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", AcceptHeader);
            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", RequestContentType);
            // The refresh token, not the access token, is sent as the Bearer credential for
            // renewal.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", refreshToken);
            return await client.GetAsync(renewAccessTokenurl);
        }
    }
#pragma warning restore 1591
}
