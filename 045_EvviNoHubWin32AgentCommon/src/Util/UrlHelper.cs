using System;

namespace EvviNo.Hub.Win32Agent.Common.Util
{
    public class UrlHelper
    {
        public const string Scheme_HTTPS = "https";

        /// <summary>
        /// Returns the absolute URL for url
        /// The URL is prepended with the scheme (https by default) if its missing
        /// Returns the URL only when it has the required scheme
        /// </summary>
        /// <param name="url">The URL to check.</param>
        /// <param name="isHttps">If true, scheme is assigned as https.</param>
        /// <returns>The absolute URL.</returns>
        /// <exception cref="System.ArgumentException">Thrown when the scheme is not the required one or when the URL is invalid</exception>
        public static string GetBaseUrl(string url, bool isHttps = true)
        {
            if (TryGetBaseUrl(url, isHttps, out Uri outputUri))
            {
                return outputUri.AbsoluteUri;
            }

            throw new ArgumentException("url");
        }

        /// <summary>
        /// Returns true if the URL has the required scheme
        /// </summary>
        /// <param name="url">The URL to check.</param>
        /// <param name="isHttps">If true, scheme is assigned as https.</param>
        public static bool IsValidUrl(string url, bool isHttps = true)
        {
            return TryGetBaseUrl(url, isHttps, out _);
        }

        /// <summary>
        /// Returns the scheme and authority part of url
        /// </summary>
        /// <param name="url">The URL to read.</param>
        /// <returns>The scheme and host name of the URL.</returns>
        public static string GetHostName(string url)
        {
            var uri = new Uri(url);
            return uri.GetLeftPart(UriPartial.Authority);
        }

        public static UriBuilder BuildUrlWithPort(string hostNamewithPortNo, string scheme)
        {
            var hostnameWithPort = hostNamewithPortNo.Split(':');
            if (hostnameWithPort.Length == 2)
            {
                return new UriBuilder()
                {
                    Host = hostnameWithPort[0],
                    Port = int.Parse(hostnameWithPort[1]),
                    Scheme = scheme
                };
            }

            return new UriBuilder(scheme, hostNamewithPortNo);
        }

        private static bool TryGetBaseUrl(string url, bool isHttps, out Uri result)
        {
            string requiredUrlScheme = isHttps ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;
            bool success = ((url?.Contains("://") == true && Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) || Uri.TryCreate(requiredUrlScheme + "://" + url, UriKind.Absolute, out uri))
                && (uri.Scheme == requiredUrlScheme);
            result = success ? uri : null;
            return success;
        }
    }
}
