/*
 * Base class for Green Box authentication calls: it fetches the user catalog context token, logs
 * out, and renews the IdM access token, writing results to or clearing them from the shared token
 * vault. Subclasses supply only the HTTP call that renews the token, and GetRenewAccessToken turns
 * its response into an IdmToken or an error. Each public entry point that takes no client creates
 * a named client from the factory ("GreenBoxAuthBramelor", "GreenBoxAuth" or "GreenBox") and then
 * calls the method that takes the client. Failures come back either as typed exceptions, after the
 * vault has been cleared where relevant, or as null and false results.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;
using System.Globalization;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Apis
{
    public abstract class AuthenticationApi : IAuthenticationApi
    {
        /// <summary>
        /// Sends the renewal request with the given client; GetRenewAccessToken treats a null
        /// return or a non-success status as a failed renewal.
        /// </summary>
        protected abstract Task<HttpResponseMessage> GetRenewAccessTokenResponse(HttpClient client);

        /// <summary>
        /// Each of the six dependencies is passed to Validator.ValidateObject with its parameter
        /// name before it is stored.
        /// </summary>
        protected AuthenticationApi(
            ILogger<AuthenticationApi> logger,
            IHttpClientFactory httpClientFactory,
            IGreenBoxEndpoints greenBoxEndpoints,
            IGreenBoxTokenVault greenBoxTokenVault,
            IGreenBoxSettings gbSettings,
            ISystemInfo systemInfo)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;

            Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
            GreenBoxEndpoints = greenBoxEndpoints;

            Validator.ValidateObject(greenBoxTokenVault, nameof(greenBoxTokenVault));
            GreenBoxTokenVault = greenBoxTokenVault;

            Validator.ValidateObject(gbSettings, nameof(gbSettings));
            Settings = gbSettings;

            Validator.ValidateObject(systemInfo, nameof(systemInfo));
            SystemInfo = systemInfo;
        }

        public IGreenBoxSettings Settings { get; }
        protected IGreenBoxEndpoints GreenBoxEndpoints { get; }
        protected IGreenBoxTokenVault GreenBoxTokenVault { get; }
        protected IHttpClientFactory HttpClientFactory { get; }
        protected ILogger<AuthenticationApi> Logger { get; }
        protected ISystemInfo SystemInfo { get; }

        public async Task<string> GetUserContextCookie()
        {
            return await GetUserContextCookie(HttpClientFactory.CreateClient("GreenBoxAuthBramelor"));
        }

        /// <summary>
        /// Posts with no body to the user context cookie URL built from the Udid, the device type
        /// and the Idp. A successful response whose JSON has a non-blank BramelorToken is saved
        /// whole to the vault as the user catalog context, and the token is returned. In every
        /// other case, a body that deserializes to an object throws: UserMismatchException for the
        /// user-mismatch code, and InvalidUserCatalogContextTokenException for any other code or
        /// none. Only a body that yields no object, such as an empty one, makes the method return
        /// null.
        /// </summary>
        public async Task<string> GetUserContextCookie(HttpClient httpClient)
        {
            string url = GreenBoxEndpoints.GenerateUserContextCookieUrl(Settings.Udid, SystemInfo.DeviceType.ToString(), Settings.Idp);
            // These go into the client's default headers, so they apply to every later request
            // sent through this client instance.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/hal+json");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept-Language", CultureInfo.CurrentUICulture.Name);

            var response = await httpClient.PostAsync(new Uri(url), content: null);

            // Content Response
            var bramelorTokenResponseAsString = await response?.Content?.ReadAsStringAsync() ?? string.Empty;
            if ((response?.IsSuccessStatusCode ?? false)
                && JsonConvert.DeserializeObject<BramelorTokenResponse>(bramelorTokenResponseAsString) is BramelorTokenResponse tokenResponse && !string.IsNullOrWhiteSpace(tokenResponse?.BramelorToken))
            {
                await GreenBoxTokenVault.SetUserCatalogContextAsync(bramelorTokenResponseAsString).ConfigureAwait(false);
                return tokenResponse?.BramelorToken;
            }
            else
            {
                // Err Response
                if (JsonConvert.DeserializeObject<BramelorTokenResponse>(bramelorTokenResponseAsString) is BramelorTokenResponse errorResponse)
                {
                    switch (errorResponse?.ErrorCode)
                    {
                        case "authorization.invalid.usermismatch":
                            throw new UserMismatchException(errorResponse?.ErrorCode, errorResponse?.ErrorMessage);

                        case "auth.context.invalid":
                        default:
                            throw new InvalidUserCatalogContextTokenException(errorResponse?.ErrorCode, errorResponse?.ErrorMessage);
                    }
                }
            }

            return default;
        }

        /// <summary>
        /// Calls the logout URL for the configured Idp and returns whether the status was a
        /// success; an exception is logged at critical level and rethrown. Either way, the finally
        /// block clears the authentication header value and the IdM token in the vault, so the
        /// local session ends even when the server call fails.
        /// </summary>
        public async Task<bool> LogoutFromGreenbox()
        {
            try
            {
                var idmClient = HttpClientFactory.CreateClient("GreenBoxAuth");
                string url = GreenBoxEndpoints.GenerateLogoutUrl(Settings.Idp);
                var response = await idmClient.GetAsync(url);

                return response.IsSuccessStatusCode;
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception, "Exception");
                throw;
            }
            finally
            {
                await GreenBoxTokenVault.SetAuthenticationHeaderValueAsync(default);
                await GreenBoxTokenVault.SetIdmTokenAsync(default);
            }
        }

        /// <summary>
        /// On success with a non-blank access token, builds an IdmToken stamped with the local
        /// current time, stores it in the vault and returns it. In any other case, including a
        /// success with a blank token, the body is read again and treated as an error.
        /// </summary>
        protected virtual async Task<IdmToken> GetRenewAccessToken(HttpClient client)
        {
            HttpResponseMessage response = await GetRenewAccessTokenResponse(client);
            if (response != null && response.IsSuccessStatusCode)
            {
                var responseStr = await response?.Content?.ReadAsStringAsync() ?? string.Empty;
                var res1 = JsonConvert.DeserializeObject<AuthToken>(responseStr);

                if (!string.IsNullOrWhiteSpace(res1?.AccessToken))
                {
                    var token = new IdmToken
                    {
                        AccessToken = res1.AccessToken,
                        RefreshToken = res1.RefreshToken,
                        ExpiresIn = res1.ExpiresIn,
                        SavedTime = DateTime.Now,
                        IdToken = res1.TokenId,
                        TokenType = res1.TokenType,
                    };

                    Logger.LogDebug("Saving IdmToken {ExpiresIn}, {ExpiresOn}", token.ExpiresIn, token.ExpiresOn);
                    await GreenBoxTokenVault.SetIdmTokenAsync(token).ConfigureAwait(false);

                    return token;
                }
            }

            var httpErrorAsString = await (response?.Content?.ReadAsStringAsync() ?? Task.FromResult(string.Empty));
            Logger.LogDebug("Error: {HttpErrorAsString}", httpErrorAsString);

            // Only a body that looks like a JSON object is parsed, so plain text or HTML error
            // pages fall through to the null return. The code invalid_grant means the refresh
            // token itself was rejected: the header value, the IdM token and the user catalog
            // context are all cleared before RefreshTokenInvalidGrantException is thrown. Any
            // other error returns null.
            if (httpErrorAsString.Trim().StartsWith('{'))
            {
                var httpError = JsonConvert.DeserializeObject<HttpError>(httpErrorAsString);

                if (httpError?.Code == "invalid_grant")
                {
                    Logger.LogInformation("Refresh token rejected with invalid_grant. Clearing Green Box session credentials.");
                    await GreenBoxTokenVault.SetAuthenticationHeaderValueAsync(default).ConfigureAwait(false);
                    await GreenBoxTokenVault.SetIdmTokenAsync(default).ConfigureAwait(false);
                    await GreenBoxTokenVault.SetUserCatalogContextAsync(default).ConfigureAwait(false);

                    throw new RefreshTokenInvalidGrantException(httpError, nameof(GetRenewAccessToken));
                }
            }

            return default;
        }

        /// <summary>
        /// Uses the "GreenBox" named client and returns true only when a token was obtained; an
        /// invalid_grant still throws rather than returning false.
        /// </summary>
        public async Task<bool> RenewAccessTokenAsync()
        {
            var idmClient = HttpClientFactory.CreateClient("GreenBox");
            return await RenewAccessTokenAsync(idmClient) is not null;
        }

        public async Task<IdmToken> RenewAccessTokenAsync(HttpClient client)
        {
            return await GetRenewAccessToken(client);
        }
    }
}
