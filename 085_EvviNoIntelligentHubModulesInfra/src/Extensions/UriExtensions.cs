/*
 * Reads query parameters and path segments from URIs. DecodeQueryParameters relies on HttpUtility
 * decoding, GetLastPart splits the full URI text, and ExtractOpenActionQueryParams scans the raw
 * text with a regex so that values which are whole URLs keep their own ampersands.
 */
using System.Text.RegularExpressions;
using System.Web;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class UriExtensions
    {
        public static Dictionary<string, string> DecodeQueryParameters(this Uri uri, bool withoutFragment = false)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            // An empty query returns an empty dictionary even when a fragment is present.
            if (uri.Query.Length == 0)
            {
                return new Dictionary<string, string>();
            }

            // By default the fragment is appended to the query text, so ?a=1#x gives a the value
            // 1#x.
            var nvc = withoutFragment
                ? HttpUtility.ParseQueryString(uri.Query.TrimStart('?'))
                : HttpUtility.ParseQueryString(uri.Query.TrimStart('?') + uri.Fragment);

            // A part without '=' gets a null key, which OfType<string> drops; repeated keys come
            // back comma-joined from Get.
            return nvc.OfType<string>().ToDictionary(
                i => i, // specified as parameter but is by default same
                i => nvc.Get(i)
            );
        }

        public static string GetLastPart(this Uri uri, char separator = '/')
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            var parts = uri.ToString().Split(separator);
            return parts[parts.GetUpperBound(0)];
        }

        public static Dictionary<string, string> ExtractOpenActionQueryParams(this Uri uri)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (uri == null)
            {
                return result;
            }

            try
            {
                // Extract query string safely
                var originalDeeplink = uri.OriginalString;
                int queryIndex = originalDeeplink.IndexOf('?');
                if (queryIndex == -1)
                {
                    return result;
                }

                string queryString = originalDeeplink.Substring(queryIndex + 1);

                // Regex to capture query values safely, handling concatenated URLs
                Regex pattern = new Regex(
                    @"(?:^|&)(?<key>action|type|uri|url)=(?<value>.*?)(?=(&(?:action|type|uri|url)=|$))",
                    RegexOptions.IgnoreCase,
                    TimeSpan.FromSeconds(1) // Timeout for matching to avoid regex hang
                );

                // The MatchCollection is evaluated while looping, so a match timeout leaves the
                // keys found so far in result when the catch returns it.
                var matches = pattern.Matches(queryString);
                foreach (Match match in matches)
                {
                    string key = match.Groups["key"].Value;
                    string value = match.Groups["value"].Value;

                    // Keys compare ignoring case, so a later URL= after url= is skipped.
                    if (!result.ContainsKey(key))
                    {
                        result[key] = Uri.UnescapeDataString(value);
                    }
                }
            }
            catch (Exception)
            {
                // do nothing, return a dictionary with either first or no values
            }


            return result;
        }
    }
}
