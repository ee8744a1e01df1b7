/*
 * Talks to an identity service over HTTP to activate a device and obtain OAuth tokens for it.
 * ActivateWithSuiteToken sends a suite token to a generated authorization URL and reads the result
 * from the query string of the response's Location header. Activation posts an activation code to
 * get client credentials. GetAccessToken uses those credentials as a Basic header to trade an
 * authorization code for a token, and stores both the header and the token in the token vault.
 * GetRenewAccessTokenResponse later reads those stored values to request a refresh, so it depends
 * on an earlier successful GetAccessToken. The other methods fetch child group ids or an external
 * id, or exchange a one-time token for a suite token, and log service errors through
 * ExtractAndLogHttpError.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Http.Extension;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Apis
{
    /// <summary>
    /// Class for implementing <see cref="IVidmAuthenticationApi"/>.
    /// </summary>
    /// <inheritdoc cref="AuthenticationApi"/>
    /// <inheritdoc cref="IVidmAuthenticationApi"/>
    public class VidmAuthenticationApi : AuthenticationApi, IVidmAuthenticationApi
    {
        /// <summary>
        /// All dependencies go straight to the base class, so Settings, SystemInfo,
        /// GreenBoxEndpoints, GreenBoxTokenVault, HttpClientFactory and Logger used below are
        /// inherited members.
        /// </summary>
        public VidmAuthenticationApi(ILogger<VidmAuthenticationApi> logger, IHttpClientFactory httpClientFactory, IGreenBoxEndpoints greenBoxEndpoints, IGreenBoxTokenVault greenBoxTokenVault, IGreenBoxSettings apiFrameworkSettings, ISystemInfo systemInfo) : base(logger, httpClientFactory, greenBoxEndpoints, greenBoxTokenVault, apiFrameworkSettings, systemInfo)
        {
        }

        /// <summary>
        /// URI scheme the Location header must carry for ActivateWithSuiteToken to treat the
        /// response as the OAuth callback; compared without regard to case.
        /// </summary>
        private string LanvaRenGreenBoxKey => "awgb";
        private string OAuthHostKey => "oauth2";

        ///<inheritdoc/>
        public async Task<IdmOAuthActivationResponse> ActivateWithSuiteToken(string suiteToken)
        {
            try
            {
                // Checked before any device data is gathered or any request is sent.
                Validator.ValidateString(suiteToken, nameof(suiteToken));

                // Build Device Body
                var device = new UserDevice
                {
                    DeviceId = Settings.Udid,
                    OSName = SystemInfo.OsName,
                    OSFamily = SystemInfo.DeviceModel,
                    OSVersion = SystemInfo.OsVersion,
                    MachineName = SystemInfo.MachineName
                };
                // The authorization URL carries the device description built above and a freshly
                // constructed VidmOAuthSettings.
                var redirectUrl = GreenBoxEndpoints.GenerateVidmAuthUrl(device, new VidmOAuthSettings(), "");
                var client = HttpClientFactory.CreateClient("GreenBoxNoRedirect");
                // The suite token uses the HZN scheme and is set on the client's default headers,
                // so it applies to every request sent through this client instance.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("HZN", suiteToken);
                var response = await client.GetAsync(redirectUrl);
                // Accepted statuses are 200, 206, 301, 302, 303 and 307, because the callback is
                // read from the Location header rather than the body. A null response fails the
                // pattern match and falls through to the exception at the end.
                if (response?.StatusCode is HttpStatusCode.OK or HttpStatusCode.PartialContent or HttpStatusCode.Moved or HttpStatusCode.Found or HttpStatusCode.RedirectMethod or HttpStatusCode.RedirectKeepVerb && response != null)
                {
                    if (response.Headers.Location?.Scheme?.Equals(LanvaRenGreenBoxKey, StringComparison.CurrentCultureIgnoreCase) == true && response != null)
                    {
                        if (response.Headers.Location?.Host?.Equals(OAuthHostKey, StringComparison.CurrentCultureIgnoreCase) == true)
                        {
                            return new IdmOAuthActivationResponse(response.Headers.Location?.ParseQueryString()).IdmAuthActivationResponse;
                        }
                    }
                }
                else if (response?.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                {
                    // 401 and 403 mean the suite token itself was rejected, so they get their own
                    // exception type.
                    throw new InvalidSuiteTokenException();
                }
                // Reached for any other status, and for an accepted status whose Location is not
                // the expected callback.
                throw new VidmAuthenticationException();
            }
            catch (Exception ex)
            {
                // Every exception, including the two thrown above, is logged as critical and then
                // rethrown with its original stack.
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<IdmActivationResponse> Activation(string code, string activationCode)
        {
            try
            {
                Validator.ValidateString(activationCode, nameof(activationCode));

                // The endpoint is checked here because new Uri below would otherwise fail on a
                // missing value.
                Validator.ValidateEndpointIsNotMissing(GreenBoxEndpoints.ActivateOauthTokenUrl, nameof(GreenBoxEndpoints.ActivateOauthTokenUrl));

                var client = HttpClientFactory.CreateClient("GreenBox");

                // The activation code is sent raw as a UTF-8 text/plain body.
                using (var postContent = new StringContent(activationCode, new UTF8Encoding(), "text/plain"))
                {
                    HttpResponseMessage response = await client.PostAsync(new Uri(GreenBoxEndpoints.ActivateOauthTokenUrl), postContent);
                    var result = await response?.Content?.ReadAsStringAsync() ?? string.Empty;
                    if (response?.IsSuccessStatusCode == true)
                    {
                        // The deserialized response supplies the ClientId and ClientSecret that
                        // GetAccessToken needs.
                        return JsonConvert.DeserializeObject<IdmActivationResponse>(result);
                    }

                    // On failure the body is read again only to log it; a missing body is replaced
                    // by a fixed message.
                    var innerError = response?.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : "Activation call failed but didn't return any return codes.";

                    Logger.LogError("Error in activation: {error}", innerError);
                    // Failure is returned as null rather than thrown, so callers must check for
                    // null before calling GetAccessToken.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<IdmToken> GetAccessToken(string code, string activationCode, IdmActivationResponse activationResponse)
        {
            try
            {
                Validator.ValidateString(code, nameof(code));
                Validator.ValidateString(activationCode, nameof(activationCode));
                // All preconditions are checked before anything is written to the token vault.
                Validator.ValidateObject(activationResponse, nameof(activationResponse));
                Validator.ValidateEndpointIsNotMissing(GreenBoxEndpoints.OAuthTokenUrl, nameof(GreenBoxEndpoints.OAuthTokenUrl));

                // Basic credentials are "ClientId:ClientSecret" encoded as UTF-8 and then Base64;
                // for example ClientId "a" and ClientSecret "b" give "a:b" and then "YTpi".
                string authHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(activationResponse.ClientId + ":" + activationResponse.ClientSecret));

                // Note: this helps persist the authHeader for other requests that we may send to IDM we renew the token from the system.
                await GreenBoxTokenVault.SetAuthenticationHeaderValueAsync(authHeader);

                var client = HttpClientFactory.CreateClient("GreenBox");
                // Form body for the authorization_code grant. The code and client id are
                // percent-escaped, a null ClientId becomes empty, and redirect_uri matches the
                // scheme and host that ActivateWithSuiteToken checks.
                var authContentString = $"grant_type=authorization_code&code={Uri.EscapeDataString(code)}&redirect_uri=awgb://oauth2&client_id={Uri.EscapeDataString(activationResponse.ClientId ?? string.Empty)}&scope=aza";

                using (var content = new StringContent(authContentString, Encoding.UTF8, "application/x-www-form-urlencoded"))
                {
                    // Set on the client's default headers, so later requests through the same
                    // client instance also carry these credentials.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeader);

                    HttpResponseMessage response = await client.PostAsync(new Uri(GreenBoxEndpoints.OAuthTokenUrl), content);

                    if (response.IsSuccessStatusCode)
                    {
                        var authTokenModel = JsonConvert.DeserializeObject<AuthToken>(await response.Content.ReadAsStringAsync() ?? string.Empty);
                        // A success response whose access token is empty or missing ends in null,
                        // just like a failed status.
                        if (!string.IsNullOrEmpty(authTokenModel?.AccessToken))
                        {
                            // SavedTime records local time at receipt so that ExpiresIn can be
                            // measured from it; the model's TokenId becomes IdToken.
                            var idmToken = new IdmToken
                            {
                                AccessToken = authTokenModel.AccessToken,
                                RefreshToken = authTokenModel.RefreshToken,
                                ExpiresIn = authTokenModel.ExpiresIn,
                                SavedTime = DateTime.Now,
                                IdToken = authTokenModel.TokenId,
                                TokenType = authTokenModel.TokenType
                            };

                            // Note: this helps persist the IDM token.
                            await GreenBoxTokenVault.SetIdmTokenAsync(idmToken);

                            return idmToken;
                        }
                    }
                    // Null for a failed status or an empty token; by then the Basic header has
                    // already been stored in the vault, but the IDM token has not.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        ///<inheritdoc/>
        public async Task<List<string>> GetDomainOgMapping()
        {
            try
            {
                // This endpoint is not validated first; a missing URL makes new Uri throw, and the
                // catch below turns that into null.
                HttpResponseMessage response = await HttpClientFactory.CreateClient("GreenBoxAuthBramelor").GetAsync(new Uri(GreenBoxEndpoints.DomainOgMappingUrl));
                if (response?.IsSuccessStatusCode == true)
                {
                    var domainOgMapping = JsonConvert.DeserializeObject<DomainOgMapping>(await response.Content.ReadAsStringAsync());
                    // Returns each child group's GroupId; gives null when the body deserializes to
                    // null or has no ChildOg list.
                    return domainOgMapping?.ChildOg?.Select(cOg => cOg.GroupId).ToList();
                }
                Logger.LogError("Unable to retrieve the child og list.");
                return null;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this catch does not rethrow, so every failure reaches
                // the caller as null.
                Logger.LogCritical(ex, "Exception");
            }
            return null;
        }

        /// <inheritdoc/>
        public async Task<string> GetExternalId()
        {
            try
            {
                string externalIdUrl = GreenBoxEndpoints.VidmExternalIdUrl;
                // Same client as GetDomainOgMapping, with no endpoint check before building the
                // Uri.
                HttpResponseMessage response = await HttpClientFactory.CreateClient("GreenBoxAuthBramelor").GetAsync(new Uri(externalIdUrl));
                if (response?.IsSuccessStatusCode == true)
                {
                    var externalIdResponse = JsonConvert.DeserializeObject<ExternalIdResponse>(await response.Content.ReadAsStringAsync());
                    string externalId = externalIdResponse?.ExternalId;
                    // The id is stored in the vault before it is returned, even when the body had
                    // no ExternalId and the value is null.
                    await GreenBoxTokenVault.SetExternalIdAsync(externalId);
                    return externalId;
                }
                Logger.LogError("Unable to retrieve the External Id.");
                // The error body is handed to ExtractAndLogHttpError, and failure is reported as
                // an empty string rather than null.
                var content = await response?.Content?.ReadAsStringAsync();
                ExtractAndLogHttpError(content ?? string.Empty);
                return string.Empty;
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <inheritdoc/>
        public async Task<string> OneTimeTokenExchange(string oneTimeToken)
        {
            try
            {
                string externalAccessTokenExchangeUrl = GreenBoxEndpoints.LanvarenExternalAccessTokenExchangeUrl;
                // Udid and BundleId are required for the payload; oneTimeToken itself is not
                // validated.
                Validator.ValidateString(Settings.Udid, nameof(Settings.Udid));
                Validator.ValidateString(Settings.BundleId, nameof(Settings.BundleId));
                var client = HttpClientFactory.CreateClient("GreenBox");
                var payload = new ExternalAccessTokenRequest
                {
                    ExternalAccessToken = oneTimeToken,
                    MdmUdid = Settings.Udid,
                    BundleId = Settings.BundleId,
                };
                // The vendor media type is added without validation to the client's default
                // headers, so it stays on that client instance.
                client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/vnd.evteto.horizon.manager.external.access.token.auth.response+json");
                using (var content = new StringContent(JsonConvert.SerializeObject(payload)))
                {
                    // Replaces the text/plain Content-Type that StringContent sets by default with
                    // the vendor request media type.
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.evteto.horizon.manager.external.access.token.auth.request+json");
                    HttpResponseMessage otaResponseMessage = await client.PostAsync(new Uri(externalAccessTokenExchangeUrl), content);
                    if (otaResponseMessage != null && otaResponseMessage.IsSuccessStatusCode)
                    {
                        // Only SuiteToken is returned; it is the kind of token
                        // ActivateWithSuiteToken accepts.
                        return JsonConvert.DeserializeObject<SuiteTokenResponse>(await otaResponseMessage.Content.ReadAsStringAsync()).SuiteToken;
                    }
                    Logger.LogError("Unable to exchange the OTA for a SuiteToken.");
                    var content1 = await otaResponseMessage?.Content?.ReadAsStringAsync();
                    ExtractAndLogHttpError(content1 ?? string.Empty);
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Parses an error body as HttpErrors and logs each entry's code, with Message, or
        /// Description when Message is empty. A body that is not JSON, or one that yields no object
        /// or no Errors list, raises an exception that is caught and logged here, so this method
        /// never throws to its caller.
        /// </summary>
        internal void ExtractAndLogHttpError(string errorContent)
        {
            try
            {
                var httpErrors = JsonConvert.DeserializeObject<HttpErrors>(errorContent);
                foreach (var errorInfo in httpErrors.Errors)
                {
                    var error = string.IsNullOrEmpty(errorInfo.Message) ? errorInfo.Description : errorInfo.Message;
                    Logger.LogError("Code : {code}, Message : {message}", errorInfo.Code, error);
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
            }
        }

        /// <summary>
        /// Builds the refresh_token request for the base class's renewal flow from the Basic header
        /// and refresh token that GetAccessToken stored in the vault. Without a stored refresh
        /// token, validation stops it before anything is sent.
        /// </summary>
        protected override async Task<HttpResponseMessage> GetRenewAccessTokenResponse(HttpClient client)
        {
            string requestUrl = GreenBoxEndpoints.OAuthTokenUrl;
            string authHeader = await GreenBoxTokenVault.GetAuthenticationHeaderValueAsync();
            string refreshToken = (await GreenBoxTokenVault.GetIdmTokenAsync())?.RefreshToken;
            Validator.ValidateString(refreshToken, nameof(refreshToken));
            string authContentString = "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(refreshToken);

            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            // Credentials are set on the client that was passed in, not on a new client from the
            // factory.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeader);

            HttpContent stringcontent = new StringContent(authContentString, Encoding.UTF8, "application/x-www-form-urlencoded");
            try
            {
                // The raw response goes back to the base class to interpret; the request content
                // is disposed once the send completes or fails.
                return await client.PostAsync(requestUrl, stringcontent);
            }
            finally
            {
                stringcontent?.Dispose();
            }
        }
    }
}
