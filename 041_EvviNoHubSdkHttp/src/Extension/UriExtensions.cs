/*
 * Turns a Uri query into a dictionary keyed by lowercase parameter name, without URL-decoding.
 * Each entry is split on '&' or ';' and then on '='. A name with no value maps to an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.Http.Extension
{
    public static class UriExtensions
    {
        public static Dictionary<string, string> ParseQueryString(this Uri uri)
        {
            Validator.ValidateObject(uri, nameof(uri));
            if (uri.Query.Length == 0)
            {
                return new Dictionary<string, string>();
            }

            // Value pieces after the first '=' are rejoined, so "?Token=ab=c&flag" gives token
            // "ab=c" and flag "". Empty pieces are dropped, so "a==b" gives "b". Names that repeat
            // after lowercasing make ToDictionary throw ArgumentException.
            return uri.Query.TrimStart('?')
                .Split(['&', ';'], StringSplitOptions.RemoveEmptyEntries)
                .Select(kvp => kvp.Split(['='], StringSplitOptions.RemoveEmptyEntries))
                .ToDictionary(
                    kvp => kvp[0].ToLowerInvariant(),
                    kvp => kvp.Length > 2 ? string.Join("=", kvp, startIndex: 1, kvp.Length - 1) : CheckExists(kvp)
                );
        }

        private static string CheckExists(string[] kvp)
        {
            if (kvp.Length <= 1)
            {
                return "";
            }

            return kvp[1];
        }
    }
}
