/*
 * Writes, reads and deletes the cookies the app shares with web content, in two separate stores:
 * the Windows.Web.Http cookie manager reached through HttpBaseProtocolFilter, and the cookie
 * manager of a WebView2 control. Each save method sets the same group of cookies for baseUri's
 * host with path "/": an access token, a fixed marker built from UserAgent, an XSRF token and a
 * multi-hub flag of true. The SaveUserCookie variants first add a user catalog context cookie. The
 * filter-based saves then return a GET request for baseUri.
 */
using Microsoft.UI.Xaml.Controls;
using System;
using Windows.Web.Http.Filters;
using Microsoft.Web.WebView2.Core;
using Windows.Web.Http;

namespace EvviNo.IntelligentHub.App.WinUI.Utils
{
    public static class WebViewCookieManager
    {
        /// <summary>
        /// Cookie names; GetUserContextCookie matches UserCatalogContext by exact, case-sensitive
        /// comparison.
        /// </summary>
        private const string HznCookie = "HZN";
        private const string JadeCookie = "AWJADE";
        private const string NativeNav = "nativenav";
        /// <summary>
        /// Public because Utilities.GetCustomUserAgent starts the user agent with it, and the
        /// AWJADE cookie value reuses it as awjade/11:nativenav(HubApp).
        /// </summary>
        public const string UserAgent = "awjade/11";
        private const string BRAMELOR_XSRF_TOKEN = "BRAMELOR_XSRF_TOKEN";
        private const string MultiHubCookie = "MULTI_HUB_ENABLED";
        private const string UserCatalogContext = "USER_CATALOG_CONTEXT";

        /// <summary>
        /// Removes each cookie the filter's cookie manager returns for uri. A null uri returns at
        /// once, and a null manager or collection makes the loop condition false, so nothing is
        /// deleted.
        /// </summary>
        public static void DeleteCookies(Uri uri)
        {
            if (uri is null) return;
            using (HttpBaseProtocolFilter protocolFilter = new HttpBaseProtocolFilter())
            {
                HttpCookieCollection httpCookieCollection = protocolFilter?.CookieManager?.GetCookies(uri);
                for (int i = 0; i < httpCookieCollection?.Count; i++)
                {
                    protocolFilter?.CookieManager?.DeleteCookie(httpCookieCollection[i]);
                }
            }
        }
        /// <summary>
        /// Scans the cookies for uri and returns the first one named USER_CATALOG_CONTEXT, or null
        /// when none matches.
        /// </summary>
        public static HttpCookie GetUserContextCookie(Uri uri)
        {
            using (HttpBaseProtocolFilter protocolFilter = new HttpBaseProtocolFilter())
            {
                var collection = protocolFilter.CookieManager.GetCookies(uri);
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].Name == UserCatalogContext)
                    {
                        return collection[i];
                    }
                }

                return null;
            }

        }

        /// <summary>
        /// isHttpOnly applies only to the access token cookie; the marker, XSRF and multi-hub
        /// cookies are always set readable by script.
        /// </summary>
        public static HttpRequestMessage SaveCookie(Uri baseUri, string accessToken, string xsrfToken,
            bool isHttpOnly = true)
        {
            using (HttpBaseProtocolFilter protocolFilter = new HttpBaseProtocolFilter())
            {
                HttpCookie cookie = new HttpCookie(HznCookie, baseUri.Host, "/");
                cookie.HttpOnly = isHttpOnly;
                cookie.Value = accessToken;
                protocolFilter.CookieManager.SetCookie(cookie);

                cookie = new HttpCookie(JadeCookie, baseUri.Host, "/");
                cookie.HttpOnly = false;
                cookie.Value = $"{UserAgent}:{NativeNav}(HubApp)";
                protocolFilter.CookieManager.SetCookie(cookie);

                cookie = new HttpCookie(BRAMELOR_XSRF_TOKEN, baseUri.Host, "/");
                cookie.HttpOnly = false;
                cookie.Value = xsrfToken;
                protocolFilter.CookieManager.SetCookie(cookie);

                cookie = new HttpCookie(MultiHubCookie, baseUri.Host, "/");
                cookie.HttpOnly = false;
                cookie.Value = "true";
                protocolFilter.CookieManager.SetCookie(cookie);

                return new HttpRequestMessage(HttpMethod.Get, baseUri);
            }
        }

        /// <summary>
        /// Writes the same cookie group as the filter overload, but into the WebView2 store. It
        /// returns without doing anything when the control or its CoreWebView2 is not yet
        /// available.
        /// </summary>
        public static void SaveCookie(WebView2 webView, Uri baseUri, string accessToken, string xsrfToken,
            bool isHttpOnly = true)
        {
            if (webView?.CoreWebView2 == null) return;
            
            var cookie = webView.CoreWebView2.CookieManager.CreateCookie(HznCookie, accessToken, baseUri.Host, "/");
            cookie.IsHttpOnly = isHttpOnly;
            // Only the access token and XSRF cookies are marked secure, so they are sent only over
            // HTTPS; the marker and flag cookies are not.
            cookie.IsSecure = true;
            // AddOrUpdateCookie replaces an existing cookie with the same name, domain and path,
            // so repeated calls refresh values rather than add duplicates.
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            cookie = webView.CoreWebView2.CookieManager.CreateCookie(JadeCookie, $"{UserAgent}:{NativeNav}(HubApp)", baseUri.Host, "/");
            cookie.IsHttpOnly = false;
            cookie.IsSecure = false;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            cookie = webView.CoreWebView2.CookieManager.CreateCookie(BRAMELOR_XSRF_TOKEN, xsrfToken, baseUri.Host, "/");
            cookie.IsHttpOnly = false;
            cookie.IsSecure = true;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            cookie = webView.CoreWebView2.CookieManager.CreateCookie(MultiHubCookie, "true", baseUri.Host, "/");
            cookie.IsHttpOnly = false;
            cookie.IsSecure = false;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);
        }

        /// <summary>
        /// Sets USER_CATALOG_CONTEXT before the usual four cookies; isHttpOnly covers both it and
        /// the access token.
        /// </summary>
        public static HttpRequestMessage SaveUserCookie(Uri baseUri, string uccValue, string accessToken, string xsrfToken,
            bool isHttpOnly = true)
        {
            using (HttpBaseProtocolFilter protocolFilter = new HttpBaseProtocolFilter())
            {
                HttpCookie cookie = new HttpCookie(UserCatalogContext, baseUri.Host, "/");
                cookie.HttpOnly = isHttpOnly;
                cookie.Value = uccValue;
                protocolFilter.CookieManager.SetCookie(cookie);

                cookie = new HttpCookie(HznCookie, baseUri.Host, "/");
                cookie.HttpOnly = isHttpOnly;
                cookie.Value = accessToken;
                protocolFilter.CookieManager.SetCookie(cookie);

                cookie = new HttpCookie(JadeCookie, baseUri.Host, "/");
                cookie.HttpOnly = false;
                cookie.Value = $"{UserAgent}:{NativeNav}(HubApp)";
                protocolFilter.CookieManager.SetCookie(cookie);

                cookie = new HttpCookie(BRAMELOR_XSRF_TOKEN, baseUri.Host, "/");
                cookie.HttpOnly = false;
                cookie.Value = xsrfToken;
                protocolFilter.CookieManager.SetCookie(cookie);

                cookie = new HttpCookie(MultiHubCookie, baseUri.Host, "/");
                cookie.HttpOnly = false;
                cookie.Value = "true";
                protocolFilter.CookieManager.SetCookie(cookie);

                return new HttpRequestMessage(HttpMethod.Get, baseUri);
            }
        }

        /// <summary>
        /// WebView2 counterpart of the overload above, with the context cookie marked secure like
        /// the token cookies. It has no early return, so webView and its CoreWebView2 must already
        /// exist.
        /// </summary>
        public static void SaveUserCookie(WebView2 webView, Uri baseUri, string uccValue,string accessToken, string xsrfToken,
            bool isHttpOnly = true)
        {
            var cookie = webView.CoreWebView2.CookieManager.CreateCookie(UserCatalogContext, uccValue, baseUri.Host, "/");
            cookie.IsHttpOnly = isHttpOnly;
            cookie.IsSecure = true;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            cookie = webView.CoreWebView2.CookieManager.CreateCookie(HznCookie, accessToken, baseUri.Host, "/");
            cookie.IsHttpOnly = isHttpOnly;
            cookie.IsSecure = true;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            cookie = webView.CoreWebView2.CookieManager.CreateCookie(JadeCookie, $"{UserAgent}:{NativeNav}(HubApp)", baseUri.Host, "/");
            cookie.IsHttpOnly = false;
            cookie.IsSecure = false;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            cookie = webView.CoreWebView2.CookieManager.CreateCookie(BRAMELOR_XSRF_TOKEN, xsrfToken, baseUri.Host, "/");
            cookie.IsHttpOnly = false;
            cookie.IsSecure = true;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);

            cookie = webView.CoreWebView2.CookieManager.CreateCookie(MultiHubCookie, "true", baseUri.Host, "/");
            cookie.IsHttpOnly = false;
            cookie.IsSecure = false;
            webView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookie);
        }
    }
}
