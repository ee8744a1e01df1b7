/*
 * Keeps cookies in step for the requests and responses of a Green Box delegating handler. Outgoing
 * cookies go either into an HttpClientHandler's CookieContainer or into a raw Cookie header.
 * HandleResponseAsync captures Set-Cookie values from successful responses and passes failures to
 * GetHttpError, which can throw. TokenValidatorService.Cookies is the shared store:
 * SetUpdateCookies writes to it when the handler's own cookie handling is off, and
 * AddOrUpdateRawCookieHeader reads from it, so cookies set by one response are sent again on later
 * requests.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.WinUI.Extensions;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Http.DelegatingHandlers
{
    public class GreenBoxDelegatingHandlerHelper : IGreenBoxDelegatingHandlerHelper
    {
        public GreenBoxDelegatingHandlerHelper(
            ILogger<GreenBoxDelegatingHandlerHelper> logger, 
            IMessenger messenger,
            ITokenValidatorService tokenValidatorService)
        {
            Logger = logger;
            Messenger = messenger;
            TokenValidatorService = tokenValidatorService;
        }
        private string CookieText => "Cookie";
        private string SetCookie => "Set-Cookie";
        private ITokenValidatorService TokenValidatorService { get; }
        private ILogger<GreenBoxDelegatingHandlerHelper> Logger { get; }
        private IMessenger Messenger { get; }
        public void AddOrUpdateCookieContainer(HttpClientHandler baseHandler, Uri requestUri, Dictionary<string, string> cookies)
        {
            CookieCollection cookieCollection = baseHandler.CookieContainer.GetCookies(requestUri);
            foreach (KeyValuePair<string, string> cookie in cookies)
            {
                if (!string.IsNullOrWhiteSpace(cookie.Value))
                {
                    if (cookieCollection[cookie.Key] is null)
                    {
                        cookieCollection.Add(new Cookie(cookie.Key, cookie.Value, "/", requestUri?.Host));
                    }
                    else
                    {
                        cookieCollection[cookie.Key].Value = cookie.Value;
                    }
                }
            }
            var url = requestUri?.Scheme + "://" + requestUri?.Host;
            baseHandler.CookieContainer.Add(new Uri(url), cookieCollection);
        }

        /// <summary>
        /// Supplied values take precedence over existing header entries, and both take precedence
        /// over stored cookies. Example: header a=1, supplied a=2, b=3 and a blank c, and stored a
        /// and d give a=2, b=3 and d; c is dropped and the stored a is ignored. A replaced entry is
        /// rewritten as plain name=value.
        /// </summary>
        public void AddOrUpdateRawCookieHeader(HttpRequestMessage request, Dictionary<string, string> cookies)
        {
            var cookieStrings = request.Headers.TryGetValues(CookieText, out IEnumerable<string> strCookies) ? new List<string>(strCookies) : new List<string>();
            for (var i = 0; i < cookieStrings.Count; i++)
            {
                var (cookieName, _, _) = cookieStrings[i].GetCookieNameValue();
                if (cookies.ContainsKey(cookieName) && !string.IsNullOrWhiteSpace(cookies[cookieName]))
                {
                    cookieStrings[i] = cookieName + "=" + cookies[cookieName];
                }
            }

            foreach (var cookie in cookies)
            {
                if (!string.IsNullOrWhiteSpace(cookie.Value) && cookieStrings.FirstOrDefault(c => c.GetCookieNameValue().Item1 == cookie.Key) is null)
                {
                    cookieStrings.Add(cookie.Key + "=" + cookie.Value);
                }
            }

            // Stored cookies are appended only for names not already in the header, so a name
            // both in the header and in the store appears once.
            foreach (var cookie in TokenValidatorService.Cookies.Values)
            {
                if (cookieStrings.FirstOrDefault(c => c.GetCookieNameValue().Item1 == cookie.Name) is null)
                {
                    cookieStrings.Add(cookie.Name + "=" + cookie.Value);
                }
            }

            // The header is removed and added again so that the merged list replaces every earlier
            // Cookie value.
            request.Headers.Remove(CookieText);
            request.Headers.Add(CookieText, cookieStrings.AsEnumerable<string>());
        }

        public async Task HandleResponseAsync(HttpClientHandler baseHandler, HttpResponseMessage response)
        {
            if (response?.IsSuccessStatusCode ?? false)
            {
                SetUpdateCookies(baseHandler, response);
            }
            else
            {
                await response?.GetHttpError(Logger, Messenger);
            }
        }

        private void SetUpdateCookies(HttpClientHandler baseHandler, HttpResponseMessage response)
        {
            // Runs only for a non-null handler with UseCookies off; otherwise the handler keeps
            // its own cookies. Values that fail to parse are skipped, and a later cookie with the
            // same name overwrites an earlier one in the store.
            if (baseHandler?.UseCookies == false && response.Headers.TryGetValues(SetCookie, out IEnumerable<string> responseCookies))
            {
                foreach (var responseCookie in responseCookies)
                {
                    var cookie = responseCookie.ParseCookie();
                    if (cookie != null)
                    {
                        TokenValidatorService.Cookies[cookie.Name] = cookie;
                    }
                }
            }
        }
    }
}
