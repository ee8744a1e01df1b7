/*
 * Wraps the authentication calls around a shared token vault. One path POSTs for a user-context
 * token and stores it. Another renews the IDM access token through a request the subclass builds,
 * then stores the result. Logout clears the stored header value and IDM token. Cookie and logout
 * calls go through the "GreenBoxAuth" named client, while the parameterless renewal uses
 * "GreenBox". Failures come back either as typed exceptions or as null or false results, so
 * callers must handle both.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Exceptions;
using EvviNo.Hub.Sdk.GreenBox.Models;
using EvviNo.Hub.Sdk.GreenBox.Security;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    public abstract class AuthenticationApi : IAuthenticationApi
    {
        /// <summary>
        /// Each dependency passes through Validator.ValidateObject before it is stored, in
        /// parameter order.
        /// </summary>
        protected AuthenticationApi(ILogger<AuthenticationApi> logger, IHttpClientFactory httpClientFactory,
            IGreenBoxEndpoints greenBoxEndpoints, IGreenBoxTokenVault greenBoxTokenVault, IGreenBoxSettings gbSettings, ISystemInfo systemInfo)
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

        /// <summary>
        /// The subclass decides how the renewal request is made; GetRenewAccessToken only reads the
        /// returned status and body.
        /// </summary>
        protected abstract Task<HttpResponseMessage> GetRenewAccessTokenResponse(HttpClient client);

        public async Task<string> GetUserContextCookie() => await GetUserContextCookie(HttpClientFactory.CreateClient("GreenBoxAuth"));

        public async Task<string> GetUserContextCookie(HttpClient httpClient)
        {
            // The URL is built from the configured Udid, the device type's enum name and the
            // configured Idp.
            var uriString = GreenBoxEndpoints.GenerateUserContextCookieUrl(Settings.Udid,
                SystemInfo.DeviceType.ToString(), Settings.Idp);
            // The headers go on the client's defaults rather than on this request, so a
            // caller-supplied client keeps them for its later requests.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/hal+json");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept-Language",
                System.Globalization.CultureInfo.CurrentUICulture.Name);
            
            var getCookieResponse = await httpClient.PostAsync(new System.Uri(uriString), null);
            var responseBody = getCookieResponse?.Content != null ? await getCookieResponse.Content.ReadAsStringAsync() : null;
            // With no body, an empty string is deserialized and contextResult comes back null,
            // which is why every later access uses ?.
            var contextResult = JsonConvert.DeserializeObject<BramelorTokenResponse>(responseBody ?? string.Empty);
            // Both conditions must hold to succeed: a 200 with a blank token still throws, and so
            // does an error status that happens to carry a token.
            if (getCookieResponse?.IsSuccessStatusCode != true || string.IsNullOrWhiteSpace(contextResult?.BramelorToken))
            {
                // Only the usermismatch code gets its own exception; any other code, or a null
                // result, becomes InvalidUserCatalogContextTokenException with whatever code and
                // message were parsed, possibly null.
                throw contextResult?.ErrorCode switch
                {
                    "authorization.invalid.usermismatch" => new UserMismatchException(contextResult?.ErrorCode,
                        contextResult?.ErrorMessage),
                    _ => new InvalidUserCatalogContextTokenException(contextResult?.ErrorCode, contextResult?.ErrorMessage)
                };
            }


            // The token reaches the vault only after the checks above, so a failed call leaves the
            // stored context unchanged.
            await GreenBoxTokenVault.SetUserCatalogContextAsync(contextResult?.BramelorToken);
            return contextResult?.BramelorToken;
        }  

        /// <summary>
        /// Returns the server's success flag, but local sign-out happens regardless: the finally
        /// block clears the vault even when the request fails or throws, and exceptions are logged
        /// and rethrown.
        /// </summary>
        public async Task<bool> LogoutFromGreenbox()
        {
            try
            {
                var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
                var logoutUrl = GreenBoxEndpoints.GenerateLogoutUrl(Settings.Idp);
                var logoutResponse = await httpClient.GetAsync(logoutUrl);
                return logoutResponse.IsSuccessStatusCode;
            }
            catch (System.Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
            finally
            {
                await GreenBoxTokenVault.SetAuthenticationHeaderValueAsync(null);
                await GreenBoxTokenVault.SetIdmTokenAsync(null);
            }
        }

        /// <summary>
        /// Success with a non-blank access token stores and returns a new IdmToken. Otherwise the
        /// body is checked for an invalid_grant error, which throws. Anything else returns null.
        /// </summary>
        protected virtual async Task<IdmToken> GetRenewAccessToken(HttpClient client)
        {
            var response = await GetRenewAccessTokenResponse(client);

            if (response.IsSuccessStatusCode)
            {
                var contents = await response?.Content?.ReadAsStringAsync();
                var authToken = JsonConvert.DeserializeObject<AuthToken>(contents ?? string.Empty);
                if (!string.IsNullOrWhiteSpace(authToken?.AccessToken))
                {
                    // SavedTime records local time at receipt, next to ExpiresIn; TokenId from the
                    // response is stored as IdToken.
                    var token = new IdmToken()
                    {
                        AccessToken = authToken.AccessToken, RefreshToken = authToken.RefreshToken,
                        ExpiresIn = authToken.ExpiresIn, SavedTime = System.DateTime.Now, IdToken = authToken.TokenId, TokenType = authToken.TokenType
                    };
                    await GreenBoxTokenVault.SetIdmTokenAsync(token);
                    return token;
                }
            }

            // IDM returns a 400 with message of invalid_grant, we need to propagate that
            // error up in order perform a reauth. This is because IDM does not expire RTs
            // during idle times, and renew token flows go through GreenBox client.
            var responseBody = response?.Content != null ? await response.Content.ReadAsStringAsync() : null;
            var result = responseBody ?? string.Empty;
            // Only bodies that start with "{" after trimming are parsed, so a plain-text or HTML
            // error body skips straight to returning null.
            if (result.Trim().StartsWith("{"))
            {
                var httpError = JsonConvert.DeserializeObject<HttpError>(result);
                // Any code other than invalid_grant falls through to the null return.
                switch (httpError.Code)
                {
                    case "invalid_grant":
                        throw new RefreshTokenInvalidGrantException(httpError, nameof(GetRenewAccessToken));
                }
            }

            return null;
        }

        /// <summary>
        /// True only when a token was obtained; RefreshTokenInvalidGrantException and HTTP errors
        /// propagate to the caller.
        /// </summary>
        public async Task<bool> RenewAccessTokenAsync()
        {
            var client = HttpClientFactory.CreateClient("GreenBox");
            var accessToken = await RenewAccessTokenAsync(client);
            return accessToken != null;
        }
        /// <summary>
        /// Goes through the virtual GetRenewAccessToken so subclass overrides apply.
        /// </summary>
        public async Task<IdmToken> RenewAccessTokenAsync(HttpClient client)
            => await GetRenewAccessToken(client);

    }
}
