/*
 * Pipeline stage that adds authentication to each outgoing request: the HZN access token, the
 * USER_CATALOG_CONTEXT token and an XSRF token go in as cookies, and the XSRF token also goes in
 * an X-XSRF-TOKEN header. SendAsync first gets the current tokens from the token validator, then
 * finds the innermost HttpClientHandler. When that handler has UseCookies set to false, the Cookie
 * header is rewritten directly; otherwise the handler's CookieContainer is updated. In raw-header
 * mode, Set-Cookie values from successful responses are stored in the validator's shared Cookies
 * dictionary, which later requests replay. Failed responses go through GetHttpError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.GreenBox.Extensions;
using EvviNo.Hub.Sdk.GreenBox.Models;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;
using EvviNo.Hub.Sdk.GreenBox.Services;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Http.DelegatingHandlers
{
    /// <summary>
    /// This object is for handling a GreenBox HttpClient that needs cookies for authentication.
    /// </summary>
    public class GreenBoxAuthenticationDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// BRAMELOR_XSRF_TOKEN Cookie
        /// </summary>
        private const string BRAMELOR_XSRF_TOKEN = "BRAMELOR_XSRF_TOKEN";

        /// <summary>
        /// HZN Cookie
        /// </summary>
        private const string HZN = "HZN";

        /// <summary>
        /// USER_CATALOG_CONTEXT Cookie
        /// </summary>
        private const string USER_CATALOG_CONTEXT = "USER_CATALOG_CONTEXT";

        /// <summary>
        /// X-XSRF-TOKEN Header
        /// </summary>
        private const string XSRF_TOKEN = "X-XSRF-TOKEN";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Injected ILogger</param>
        /// <param name="settings">Injected IGreenBoxSettings</param>
        /// <param name="tokenValidatorService">Injected ITokenValidatorService</param>
        public GreenBoxAuthenticationDelegatingHandler(ILogger<GreenBoxAuthenticationDelegatingHandler> logger, IGreenBoxSettings settings, ITokenValidatorService tokenValidatorService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(settings, nameof(settings));
            Validator.ValidateObject(tokenValidatorService, nameof(tokenValidatorService));

            Logger = logger;
            Settings = settings;
            TokenValidatorService = tokenValidatorService;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerHandler">Inner HttpMessageHandler</param>
        /// <param name="logger">Injected ILogger</param>
        /// <param name="settings">Injected IGreenBoxSettings</param>
        /// <param name="tokenValidatorService">Injected ITokenValidatorService</param>
        public GreenBoxAuthenticationDelegatingHandler(HttpMessageHandler innerHandler, ILogger<GreenBoxAuthenticationDelegatingHandler> logger, IGreenBoxSettings settings,
                                                       ITokenValidatorService tokenValidatorService) : base(innerHandler)
        {
            // This overload also fixes the inner handler, which SendAsync walks to find the base
            // HttpClientHandler and passes to the token validator.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(settings, nameof(settings));
            Validator.ValidateObject(tokenValidatorService, nameof(tokenValidatorService));

            Logger = logger;
            Settings = settings;
            TokenValidatorService = tokenValidatorService;
        }

        /// <summary>
        /// IGreenBoxSettings Object
        /// </summary>
        public IGreenBoxSettings Settings { get; }

        /// <summary>
        /// Cookie Text
        /// </summary>
        private string CookieText { get => "Cookie"; }

        /// <summary>
        /// ILogger Object
        /// </summary>
        private ILogger<GreenBoxAuthenticationDelegatingHandler> Logger { get; }

        /// <summary>
        /// SetCookie Text
        /// </summary>
        private string SetCookie { get => "Set-Cookie"; }

        /// <summary>
        /// ITokenValidatorService Object
        /// </summary>
        private ITokenValidatorService TokenValidatorService { get; }

        /// <summary>
        /// Method to handle cookies using the .NET CookieContainer (baseHandler.UseCookies = true)
        /// </summary>
        /// <param name="baseHandler">Base handler.</param>
        /// <param name="requestUri">A System.Uri object with the target request.</param>
        /// <param name="idmToken">An object containing an access and refresh token.</param>
        /// <param name="userCatalogContext">User Catalog Context Token.</param>
        internal void HandleCookieContainer(HttpClientHandler baseHandler, Uri requestUri, IdmToken idmToken, string userCatalogContext)
        {
            // The tokens are merged into the cookies that match the request URI, and the
            // collection is added back to the container at the end.
            var cookies = baseHandler.CookieContainer.GetCookies(requestUri);
            // A blank access token leaves any existing HZN cookie as it is. Otherwise an existing
            // cookie gets the new value, or a new cookie is created for path "/" and the request
            // host.
            if (!string.IsNullOrWhiteSpace(idmToken?.AccessToken))
            {
                if (cookies[HZN] == null)
                    cookies.Add(new Cookie(HZN, idmToken?.AccessToken, "/", requestUri?.Host));
                else cookies[HZN].Value = idmToken?.AccessToken;
            }
            // The same rule applies to the catalog context token.
            if (!string.IsNullOrWhiteSpace(userCatalogContext))
            {
                if (cookies[USER_CATALOG_CONTEXT] == null)
                    cookies.Add(new Cookie(USER_CATALOG_CONTEXT, userCatalogContext, "/", requestUri?.Host));
                else cookies[USER_CATALOG_CONTEXT].Value = userCatalogContext;
            }
            // The XSRF cookie is added on every call, whether or not either token was present.
            cookies.Add(new Cookie(BRAMELOR_XSRF_TOKEN, Settings.XsrfToken, "/", requestUri?.Host));

            // Only the scheme and host of the request URI form the target URI; the port and path
            // are left out.
            baseHandler.CookieContainer.Add(new Uri(requestUri?.Scheme + "://" + requestUri?.Host), cookies);
        }

        /// <summary>
        /// Method to handle cookies using new HttpRequestMessage Headers (baseHandler.UseCookies = false)
        /// </summary>
        /// <param name="request">The HttpRequestMessage</param>
        /// <param name="idmToken">An object containing an access and refresh token.</param>
        /// <param name="userCatalogContext">User Catalog Context Token.</param>
        internal void HandleRawCookieHeader(HttpRequestMessage request, IdmToken idmToken, string userCatalogContext)
        {
            // These flags record whether the request already carried each token cookie; they
            // decide below whether a new entry must be appended.
            var noCookies = true;
            var noUserCatalogContextToken = true;
            request.Headers.TryGetValues(CookieText, out var existing);

            // With no Cookie header, TryGetValues yields null and the list starts empty. Otherwise
            // the existing values are copied so entries can be replaced in place.
            var cookies = new List<string>(existing ?? new List<string>());

            for (var index = 0; index < cookies.Count; index++)
            {
                // Only the first name=value pair of each entry is examined. An entry that fails to
                // parse gets an empty name and is kept unchanged.
                var (name, _, _) = cookies[index].GetCookieNameValue();
                switch (name)
                {
                    // An existing HZN entry is replaced only when a new token is available, but
                    // either way the flag stops a second HZN entry from being appended.
                    case HZN:
                        if (!string.IsNullOrWhiteSpace(idmToken?.AccessToken))
                            cookies[index] = $"{HZN}={idmToken.AccessToken}";
                        noCookies = false;
                        break;
                    // Same rule for the catalog context entry.
                    case USER_CATALOG_CONTEXT:
                        if (!string.IsNullOrWhiteSpace(userCatalogContext))
                            cookies[index] = $"{USER_CATALOG_CONTEXT}={userCatalogContext}";
                        noUserCatalogContextToken = false;
                        break;
                }
            }

            // No Cookies Exist, Add Missing Tokens
            if (noCookies)
            {
                // An HZN entry is appended only when none was found and a non-blank token exists.
                if (!string.IsNullOrWhiteSpace(idmToken?.AccessToken))
                    cookies.Add($"{HZN}={idmToken?.AccessToken}");
            }

            // No UserCatalogContext Token Exists, Add Missing Token
            if (noUserCatalogContextToken)
            {
                if (!string.IsNullOrWhiteSpace(userCatalogContext))
                    cookies.Add($"{USER_CATALOG_CONTEXT}={userCatalogContext}");
            }

            // The XSRF cookie is appended every time, after the token cookies.
            cookies.Add($"{BRAMELOR_XSRF_TOKEN}={Settings.XsrfToken}");

            // Cookies held in the validator's shared dictionary, which SetUpdateCookies fills from
            // responses, are replayed as bare name=value pairs. Their attributes, such as Expires,
            // are not used here.
            foreach (var cookie in TokenValidatorService.Cookies.Values)
            {
                cookies.Add($"{cookie.Name}={cookie.Value}");
            }

            // Removing the header first means the rebuilt list replaces the incoming values
            // instead of adding to them. For example, an incoming "HZN=old" with a fresh token
            // becomes "HZN=new", followed by the XSRF cookie and any stored cookies.
            request.Headers.Remove(CookieText);
            request.Headers.Add(CookieText, cookies.AsEnumerable());
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                // Tokens are fetched before every request. The checks below only log missing
                // tokens, and the request still goes out without them.
                var (idmToken, userCatalogContext) = await TokenValidatorService.ValidateTokensAsync(InnerHandler);

                if (string.IsNullOrWhiteSpace(idmToken?.AccessToken))
                    Logger?.LogError("Missing the AccessToken");

                if (string.IsNullOrWhiteSpace(userCatalogContext))
                    Logger?.LogError("Missing the USER_CATALOG_CONTEXT token.");

                // This throws InvalidBaseHandlerException if the chain has no HttpClientHandler,
                // and the outer catch logs and rethrows it.
                var baseHandler = InnerHandler.GetBaseHttpClientHandler();

                // Only an explicit UseCookies == false selects raw headers. The lookup above
                // throws rather than return null, so baseHandler is set here.
                if (baseHandler?.UseCookies == false)
                    HandleRawCookieHeader(request, idmToken, userCatalogContext);
                else HandleCookieContainer(baseHandler, request.RequestUri, idmToken, userCatalogContext);

                // The same XSRF value is sent both as a cookie and as this header.
                request.Headers.TryAddWithoutValidation(XSRF_TOKEN, Settings.XsrfToken);

                var response = await base.SendAsync(request, cancellationToken);
                if (response?.IsSuccessStatusCode == true)
                {
                    // Set-Cookie values are captured only in raw-header mode; when UseCookies is
                    // on, HttpClientHandler stores response cookies in its own container.
                    if (baseHandler?.UseCookies == false && response.Headers.TryGetValues(SetCookie, out var updatedCookies))
                        SetUpdateCookies(updatedCookies);
                }
                else
                {
                    try
                    {
                        // If GetHttpError throws, the response is disposed before the exception
                        // propagates. If it returns, the failed response is handed back to the
                        // caller undisposed.
                        await response.GetHttpError(Logger);
                    }
                    catch
                    {
                        response?.Dispose();
                        throw;
                    }
                }

                return response;
            }
            catch (Exception ex)
            {
                // Every exception, including those from token validation, the handler lookup and
                // GetHttpError, is logged as critical and rethrown unchanged.
                Logger?.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Parses each Set-Cookie value, drops those that ParseCookie rejects, and upserts the rest
        /// by name into the validator's Cookies dictionary. A later cookie with the same name
        /// replaces the earlier one.
        /// </summary>
        private void SetUpdateCookies(System.Collections.Generic.IEnumerable<string> newCookieValues)
        {
            var newCookies = newCookieValues.Cast<string>()
                                               .Select(data => new
                                               {
                                                   Data = data,
                                                   cookie = data.ParseCookie()
                                               }).Where(x => x.cookie != null)
                                               .Select(x => x.cookie);

            // When one response sets the same name twice, the last value wins.
            foreach (var cookie in newCookies)
            {
                if (TokenValidatorService.Cookies.ContainsKey(cookie.Name))
                    TokenValidatorService.Cookies[cookie.Name] = cookie;
                else TokenValidatorService.Cookies.Add(cookie.Name, cookie);
            }
        }
    }
}
