#nullable enable
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Exceptions;
using EvviNo.Hub.Sdk.GreenBox.Models;
using EvviNo.Hub.Sdk.GreenBox.Security;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Http.Extension;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Adds identity-service activation and token exchange to the base authentication API; every
    /// dependency is passed straight to the base, which exposes it as Settings, SystemInfo,
    /// GreenBoxEndpoints, GreenBoxTokenVault, HttpClientFactory and Logger.
    /// </summary>
    public class VidmAuthenticationApi : AuthenticationApi, IVidmAuthenticationApi
    {
        public VidmAuthenticationApi(ILogger<VidmAuthenticationApi> logger,
                                     IHttpClientFactory httpClientFactory,
                                     IGreenBoxEndpoints greenBoxEndpoints,
                                     IGreenBoxTokenVault greenBoxTokenVault,
                                     IGreenBoxSettings apiFrameworkSettings,
                                     ISystemInfo systemInfo)
            : base(logger: logger,
                   httpClientFactory: httpClientFactory,
                   greenBoxEndpoints: greenBoxEndpoints,
                   greenBoxTokenVault: greenBoxTokenVault,
                   gbSettings: apiFrameworkSettings,
                   systemInfo: systemInfo)
        {

        }

        /// <summary>
        /// Scheme the activation redirect must use; it matches the redirect_uri scheme sent in
        /// GetAccessToken.
        /// </summary>
        private string LanvaRenGreenBoxKey => "awgb";

        private string OAuthHostKey => "oauth2";

        /// <summary>
        /// Returns the activation data carried in the redirect's query string; a 401 or 403 becomes
        /// InvalidSuiteTokenException, and any other outcome becomes VidmAuthenticationException.
        /// </summary>
        public async Task<IdmOAuthActivationResponse> ActivateWithSuiteToken(string suiteToken)
        {
            try
            {
                Validator.ValidateString(parameter: suiteToken, parameterName: nameof(suiteToken));
                // Device details taken from settings and system info, which GenerateVidmAuthUrl
                // uses to build the activation URL.
                var userDevice = new UserDevice()
                {
                    DeviceId = this.Settings.Udid,
                    OSName = this.SystemInfo.OsName,
                    OSFamily = this.SystemInfo.DeviceModel,
                    OSVersion = this.SystemInfo.OsVersion,
                    MachineName = this.SystemInfo.MachineName
                };

                var settings = new VidmOAuthSettings();
                var activationUrl = this.GreenBoxEndpoints.GenerateVidmAuthUrl(userDevice: userDevice, oAuthSettings: settings);
                // The code below reads the redirect's Location header, so this client has to hand
                // back the 3xx response rather than follow it.
                var httpClient = HttpClientFactory.CreateClient(name: "GreenBoxNoRedirect");
                // Each client from the factory is a new HttpClient instance, so this suite-token
                // header stays on this request path only.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme: "HZN", parameter: suiteToken);
                var httpResponseMessage = await httpClient.GetAsync(requestUri: activationUrl);
                if (httpResponseMessage?.StatusCode is HttpStatusCode.Redirect
                                                    or HttpStatusCode.Moved
                                                    or HttpStatusCode.RedirectMethod
                                                    or HttpStatusCode.RedirectKeepVerb
                                                    or HttpStatusCode.Found
                                                    or HttpStatusCode.OK
                                                    or HttpStatusCode.PartialContent
                                                    && httpResponseMessage.Headers.Location?.Scheme.Equals(value: this.LanvaRenGreenBoxKey, comparisonType: StringComparison.CurrentCultureIgnoreCase) == true
                                                    && httpResponseMessage.Headers.Location?.Host.Equals(value: this.OAuthHostKey, comparisonType: StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    // The Location query parameters are parsed and handed to the response wrapper,
                    // which builds the activation result from them.
                    var authResponse = new IdmOAuthActivationResponse(httpResponseMessage
                                                                          .Headers
                                                                          .Location?
                                                                          .ParseQueryString());
                    return authResponse.IdmAuthActivationResponse;
                }
                else if (httpResponseMessage is
                            {
                                IsSuccessStatusCode: false,
                                StatusCode: HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden
                            })
                {
                    // Unauthorized or Forbidden means the suite token itself was rejected, so
                    // callers can tell this case apart from other failures.
                    throw new InvalidSuiteTokenException();
                }
                else
                {
                    throw new VidmAuthenticationException();
                }
            }
            catch (Exception ex)
            {
                // Each exception, including the two thrown above, is logged as critical and then
                // rethrown unchanged to the caller.
                this.Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Posts the activation code as UTF-8 plain text and deserializes the JSON reply; a failed
        /// status is logged and returns null, while exceptions are logged and rethrown.
        /// </summary>
        public async Task<IdmActivationResponse?> Activation(string code,
                                                              string activationCode)
        {
            try
            {
                Validator.ValidateString(parameter: activationCode, parameterName: nameof(activationCode));
                // Checks that the activation endpoint was discovered before any request is built.
                Validator.ValidateEndpointIsNotMissing(GreenBoxEndpoints.ActivateOauthTokenUrl, nameof(GreenBoxEndpoints.ActivateOauthTokenUrl));
                var client = HttpClientFactory.CreateClient(name: "GreenBox");
                var stringContent = new StringContent(content: activationCode, encoding: new UTF8Encoding(), mediaType: "text/plain");
                var response = await client.PostAsync(requestUri: new Uri(GreenBoxEndpoints.ActivateOauthTokenUrl), content: stringContent);
                // A missing response or content yields an empty string, so deserialization gets a
                // string rather than null.
                var responseString = response?.Content != null ? await response.Content.ReadAsStringAsync() ?? string.Empty : string.Empty;
                if (response?.IsSuccessStatusCode is true)
                {
                    return JsonConvert.DeserializeObject<IdmActivationResponse>(responseString);
                }
                // On failure the body is logged when present; otherwise a fixed message stands in
                // for it.
                var errorString = response?.Content != null
                                      ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                                      : "Activation call failed but didn't return any return codes.";
                Logger.LogError("Error in activation: {error}", errorString);
                return null;
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception: exception, message: "Exception");
                throw;
            }
        }

        /// <summary>
        /// Exchanges an authorization code for tokens; returns null on a failed status or when the
        /// reply has no access token, and logs and rethrows exceptions.
        /// </summary>
        public async Task<IdmToken?> GetAccessToken(string code,
                                                     string activationCode,
                                                     IdmActivationResponse activationResponse)
        {
            try
            {
                Validator.ValidateString(parameter: code, parameterName: nameof(code));
                Validator.ValidateString(parameter: activationCode, parameterName: nameof(activationCode));
                Validator.ValidateObject(parameter: activationResponse, parameterName: nameof(activationResponse));
                Validator.ValidateEndpointIsNotMissing(GreenBoxEndpoints.OAuthTokenUrl, nameof(GreenBoxEndpoints.OAuthTokenUrl));
                // Basic credentials are Base64 of "ClientId:ClientSecret", for example ClientId
                // "abc" and secret "xyz" give "abc:xyz", which encodes to "YWJjOnh5eg==".
                var authenticationHeaderString = Convert.ToBase64String(Encoding.UTF8.GetBytes(activationResponse.ClientId + ":"
                                                                                                + activationResponse.ClientSecret));
                // The header is stored before the request so that later refresh requests in
                // GetRenewAccessTokenResponse can reuse it.
                await GreenBoxTokenVault.SetAuthenticationHeaderValueAsync(authenticationHeaderString);
                var client = HttpClientFactory.CreateClient(name: "GreenBox");
                var bodyString = $"grant_type=authorization_code&code={Uri.EscapeDataString(code)}&redirect_uri=awgb://oauth2&client_id={Uri.EscapeDataString(activationResponse.ClientId ?? string.Empty)}&scope=aza";
                var stringContent = new StringContent(content: bodyString, encoding: Encoding.UTF8, mediaType: "application/x-www-form-urlencoded");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme: "Basic", parameter: authenticationHeaderString);
                var result = await client.PostAsync(requestUri: new Uri(GreenBoxEndpoints.OAuthTokenUrl), content: stringContent);
                if (result.IsSuccessStatusCode)
                {
                    var resultString = await result.Content.ReadAsStringAsync();
                    var idmToken = JsonConvert.DeserializeObject<AuthToken>(resultString ?? string.Empty);
                    if (!string.IsNullOrEmpty(idmToken?.AccessToken))
                    {
                        // The reply is copied into the vault's token type, and SavedTime records
                        // local time at receipt alongside ExpiresIn.
                        var token = new IdmToken
                        {
                            AccessToken = idmToken.AccessToken,
                            RefreshToken = idmToken.RefreshToken,
                            ExpiresIn = idmToken.ExpiresIn,
                            SavedTime = DateTime.Now,
                            IdToken = idmToken.TokenId,
                            TokenType = idmToken.TokenType
                        };
                        // The token is saved before it is returned, which supplies the refresh
                        // token that GetRenewAccessTokenResponse reads.
                        await GreenBoxTokenVault.SetIdmTokenAsync(token);
                        return token;
                    }
                }
                return null;
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception: exception, message: "Exception");
                throw;
            }
        }

        /// <summary>
        /// Returns the group ids of the child organization groups, or null on a failed status or
        /// any exception, because this method logs errors and does not rethrow them.
        /// </summary>
        public async Task<List<string>?> GetDomainOgMapping()
        {
            try
            {
                var client = HttpClientFactory.CreateClient(name: "GreenBoxAuth");
                var response = await client.GetAsync(requestUri: new Uri(GreenBoxEndpoints.DomainOgMappingUrl));
                if (response?.IsSuccessStatusCode is true)
                {
                    var jsonContent = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<DomainOgMapping>(jsonContent);
                    // A reply with no child list yields null rather than an empty list.
                    return responseObject?.ChildOg?.Select(cOg => cOg.GroupId)
                                                  .ToList();
                }
                Logger.LogError("Unable to retrieve the child og list.");
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception: exception, message: "Exception");
            }
            return null;
        }

        /// <summary>
        /// Fetches the external id with the authenticated client, stores it in the vault and
        /// returns it; a failed status returns an empty string after logging the server errors.
        /// </summary>
        public async Task<string> GetExternalId()
        {
            try
            {
                var requestUrl = GreenBoxEndpoints.VidmExternalIdUrl;
                var httpClient = HttpClientFactory.CreateClient(name: "GreenBoxAuth");
                var response = await httpClient.GetAsync(requestUri: new Uri(requestUrl));
                if (response?.IsSuccessStatusCode is true)
                {
                    var jsonContent = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<ExternalIdResponse>(value: jsonContent);
                    var externalId = responseObject?.ExternalId;
                    // The value is stored even when the reply has no external id, in which case
                    // null is both stored and returned.
                    await GreenBoxTokenVault.SetExternalIdAsync(externalId);
                    return externalId;
                }
                Logger.LogError("Unable to retrieve the External Id.");
                var error = response?.Content != null ? await response.Content.ReadAsStringAsync() ?? string.Empty : string.Empty;
                ExtractAndLogHttpError(errorContent: error);
                return string.Empty;
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception: exception, message: "Exception");
                throw;
            }
        }

        /// <summary>
        /// Exchanges a one-time token, together with this device's UDID and bundle id, for a suite
        /// token; a failed status returns an empty string.
        /// </summary>
        public async Task<string> OneTimeTokenExchange(string oneTimeToken)
        {
            try
            {
                var requestUrl = GreenBoxEndpoints.LanvarenExternalAccessTokenExchangeUrl;
                // UDID and bundle id are checked first because the server needs both in the
                // request body.
                Validator.ValidateString(parameter: this.Settings.Udid, parameterName: nameof(this.Settings.Udid));
                Validator.ValidateString(parameter: this.Settings.BundleId, parameterName: nameof(this.Settings.BundleId));
                var client = HttpClientFactory.CreateClient(name: "GreenBox");
                var externalAccessTokenReq = new ExternalAccessTokenRequest()
                                             {
                                                 ExternalAccessToken = oneTimeToken,
                                                 MdmUdid = this.Settings.Udid,
                                                 BundleId = this.Settings.BundleId
                                             };
                // The server expects these vendor-specific JSON media types for both the request
                // and the response.
                client.DefaultRequestHeaders.TryAddWithoutValidation(
                    name: HttpRequestHeader.Accept.ToString(),
                    value: "application/vnd.evteto.horizon.manager.external.access.token.auth.response+json");
                var stringContent = new StringContent(content: JsonConvert.SerializeObject(value: externalAccessTokenReq))
                                    {
                                        Headers =
                                        {
                                            ContentType = new MediaTypeHeaderValue(
                                                mediaType: "application/vnd.evteto.horizon.manager.external.access.token.auth.request+json")
                                        }
                                    };

                var response = await client.PostAsync(requestUri: new Uri(requestUrl), content: stringContent);
                if (response.IsSuccessStatusCode)
                {
                    var jsonContent = await response.Content.ReadAsStringAsync();
                    var responseObject = JsonConvert.DeserializeObject<SuiteTokenResponse>(value: jsonContent);
                    // The suite token is taken straight from the deserialized reply.
                    return responseObject.SuiteToken;
                }
                Logger.LogError("Unable to exchange the OTA for a SuiteToken.");
                var error = response?.Content != null ? await response.Content.ReadAsStringAsync() ?? string.Empty : string.Empty;
                ExtractAndLogHttpError(errorContent: error);
                return string.Empty;
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception: exception, message: "Exception");
                throw;
            }
        }

        /// <summary>
        /// Logs each entry of a JSON error list, using Description when Message is empty; any
        /// failure, including content that is not that JSON shape, is logged and swallowed, so
        /// callers still return their own result.
        /// </summary>
        internal void ExtractAndLogHttpError(string errorContent)
        {
            try
            {
                var httpError = JsonConvert.DeserializeObject<HttpErrors>(value: errorContent);
                foreach (var error in httpError.Errors)
                {
                    var message = string.IsNullOrEmpty(error.Message) ? error.Description : error.Message;
                    Logger.LogError("Code : {code}, Message : {message}", error.Code, message);
                }
            }
            catch (Exception exception)
            {
                Logger.LogCritical(exception: exception, message: "Exception");
            }
        }

        /// <summary>
        /// Builds and sends a refresh_token grant to the OAuth token URL using the Basic header and
        /// refresh token kept in the vault, and returns the raw response for the caller to
        /// interpret.
        /// </summary>
        protected override async Task<HttpResponseMessage> GetRenewAccessTokenResponse(HttpClient client)
        {
            var requestUrl = this.GreenBoxEndpoints.OAuthTokenUrl;
            var authHeader = await this.GreenBoxTokenVault.GetAuthenticationHeaderValueAsync();
            var refreshToken = (await this.GreenBoxTokenVault.GetIdmTokenAsync())?.RefreshToken;
            // A stored token without a refresh token is rejected here, before anything is sent.
            Validator.ValidateString(parameter: refreshToken, parameterName: nameof(refreshToken));
            var bodyString = "grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(refreshToken!);
            client.DefaultRequestHeaders.TryAddWithoutValidation(name: HttpRequestHeader.Accept.ToString(),
                                                                 value: "application/json");
            client.DefaultRequestHeaders.TryAddWithoutValidation(name: "Content-Type",
                                                                 value: "application/x-www-form-urlencoded");
            // Reuses the client-credential header saved by GetAccessToken, so renewal
            // authenticates as the same client that was activated.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme: "Basic", parameter: authHeader);
            // The request body carries its own form-encoded content type, and the refresh token is
            // URL-escaped in it.
            var content = new StringContent(content: bodyString, encoding: Encoding.UTF8, mediaType: "application/x-www-form-urlencoded");
            var result = await client.PostAsync(requestUri: requestUrl, content: content);
            return result;
        }
    }
}
