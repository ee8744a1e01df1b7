using System;
using System.Text.RegularExpressions;

namespace EvviNo.Hub.SfdAgent.Common.Security
{
    /// <summary>
    /// Small shared helpers for sanitizing backend URLs into a non-sensitive,
    /// identifying representation: just the domain name. Used for telemetry
    /// (<c>url_domain</c> on a <c>UrlAccess</c> event) and log redaction
    /// (<see cref="SanitizeForLogging"/>/<see cref="FormatExceptionForLogging"/>),
    /// where exact API paths, query parameters (including credentials like
    /// <c>?password=...</c> from deployment URLs), and artifact URLs are
    /// sensitive and not needed to identify a bad host.
    /// </summary>
    public static class UrlSanitizer
    {
        /// <summary>
        /// Returned instead of the input whenever a value cannot be reduced to something
        /// non-sensitive, including when a regex times out.
        /// </summary>
        internal const string RedactedPlaceholder = "<redacted>";

        // Bounded to guard against ReDoS from attacker-influenced URL strings (CWE-1333).
        private static readonly Regex CredentialStripRegex = new Regex(@"://[^/?#]*@",
            RegexOptions.Compiled, TimeSpan.FromSeconds(3));

        /// <summary>
        /// The match runs up to whitespace or a quote, so the path, query and fragment are replaced
        /// together with the URL.
        /// </summary>
        private static readonly Regex AbsoluteUrlRegex = new Regex(@"\b(?:https?|ftps?|sftp)://[^\s""']+",
            RegexOptions.IgnoreCase | RegexOptions.Compiled, TimeSpan.FromSeconds(3));

        /// <summary>
        /// Catches secret parameters that appear outside a full URL, such as a bare query string,
        /// and keeps the key name.
        /// </summary>
        private static readonly Regex SensitiveQueryRegex = new Regex(@"\b(token|hmac|sig|signature|access_key|password)=([^&\s""']*)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled, TimeSpan.FromSeconds(3));

        /// <summary>
        /// Safely extracts the hostname (domain) from a URL. Returns an empty string when
        /// <paramref name="url"/> is null or empty, and <see cref="RedactedPlaceholder"/>
        /// (not the raw URL) when it cannot be parsed as a valid absolute URL with a host - so a
        /// malformed URL can never leak path, query, or port to telemetry or logs via
        /// this helper.
        /// </summary>
        /// <param name="url">Full URL (e.g. "https://agent.example/health" or
        /// "https://agent.example:8443/path").</param>
        /// <returns>Just the host/domain (e.g. "agent.example"), "" for
        /// null/empty input, or <see cref="RedactedPlaceholder"/> for a malformed URL.</returns>
        public static string GetDomainName(string url)
        {
            // Handle null/empty gracefully
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            // Malformed URL or no host: never return the raw input, which could carry
            // path/query/port material.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || string.IsNullOrEmpty(uri.Host))
            {
                // For example, "agent.example/health" with no scheme is not absolute, so it
                // returns the placeholder and not the text.
                return RedactedPlaceholder;
            }

            // Return just the host (domain name) - no protocol, path, or port
            return uri.Host;
        }

        /// <summary>
        /// Formats an exception for logging without leaking exact request URLs, query strings,
        /// or embedded credentials. Absolute URLs are converted to host names only.
        /// </summary>
        public static string FormatExceptionForLogging(Exception ex)
        {
            if (ex == null)
                return string.Empty;

            // Only the type name and the sanitized message are kept; the stack trace and data are
            // left out on purpose.
            var sanitized = ex.GetType().Name + ": " + SanitizeForLogging(ex.Message);
            if (ex.InnerException != null)
                sanitized += " ---> " + FormatExceptionForLogging(ex.InnerException);

            return sanitized;
        }

        /// <summary>
        /// Redacts explicit request URLs and sensitive query parameters from free-form log text
        /// so redaction is no longer limited to message bodies that are not logged or captured
        /// in telemetry.
        /// </summary>
        /// <param name="text">Log/exception text that may contain backend URLs.</param>
        /// <returns>Text with URLs replaced by host names and secret-like values replaced with <c>&lt;redacted&gt;</c>.</returns>
        public static string SanitizeForLogging(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            try
            {
                var sanitized = AbsoluteUrlRegex.Replace(text, match =>
                {
                    var domain = GetDomainName(match.Value);
                    // A match is never empty, so in practice GetDomainName returns either a host
                    // or the placeholder here.
                    return string.IsNullOrEmpty(domain) ? RedactedPlaceholder : domain;
                });

                sanitized = SensitiveQueryRegex.Replace(sanitized, "$1=" + RedactedPlaceholder);
                // Runs last so that userinfo in URLs the first regex did not match still gets
                // removed.
                return StripUserCredentials(sanitized) ?? sanitized;
            }
            catch (RegexMatchTimeoutException)
            {
                // On a timeout the whole text is replaced, so partly sanitized content is never
                // returned.
                return RedactedPlaceholder;
            }
        }

        /// <summary>
        /// Removes embedded userinfo (e.g. <c>user:password@</c>) from connection strings and URLs
        /// without treating the password as a user-disclosed domain.
        /// </summary>
        public static string StripUserCredentials(string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;

            try
            {
                return CredentialStripRegex.Replace(url, "://");
            }
            catch (RegexMatchTimeoutException)
            {
                // Fall back to a bounded manual strip so redaction still strips credentials.
                return StripUserCredentialsFromAuthority(url);
            }
            catch (Exception)
            {
                return StripUserCredentialsFromAuthority(url);
            }
        }

        // Last-resort bounded strip when the regex path above cannot produce a result.
        private static string StripUserCredentialsFromAuthority(string url)
        {
            var schemeIndex = url.IndexOf("://", StringComparison.Ordinal);
            if (schemeIndex < 0)
                return url;

            var authorityStart = schemeIndex + 3;
            var authorityEnd = authorityStart;
            while (authorityEnd < url.Length && url[authorityEnd] != '/' && url[authorityEnd] != '?' && url[authorityEnd] != '#')
                authorityEnd++;

            var authority = url.Substring(authorityStart, authorityEnd - authorityStart);
            // LastIndexOf is used so that a password containing '@' is removed in full.
            var at = authority.LastIndexOf('@');
            if (at < 0)
                return url;

            return url.Substring(0, authorityStart) + authority.Substring(at + 1) + url.Substring(authorityEnd);
        }
    }
}
