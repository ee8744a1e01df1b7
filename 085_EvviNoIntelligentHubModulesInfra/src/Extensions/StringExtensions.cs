/*
 * Standalone string helpers for URLs, launch commands, object-ID timestamps, URL templates and
 * versions. None keeps state, and the two constants serve only AppendHttps.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class StringExtensions
    {
        private const string HTTP = "http";
        private const string HTTPS = "https://";

        public static string AppendHttps(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            if (input.ToLower().Contains(HTTP))
            {
                return input;
            }

            return HTTPS + input;
        }

        public static (string, string) ExtractFileNameAndArgumentsFromCommand(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return (string.Empty, string.Empty);
            }

            input = input.Trim();
            // An input naming an existing file is taken whole, which keeps unquoted paths with
            // spaces intact.
            if (File.Exists(input))
            {
                return (input, string.Empty);
            }

            string fileName, arguments;
            // A leading double or single quote marks a quoted path: "C:\My App\a.exe" -s gives
            // C:\My App\a.exe and -s.
            if (input.StartsWith('"') || input.StartsWith('\''))
            {
                var quoteChar = input[0];
                var endQuoteIndex = input.IndexOf(quoteChar, 1);
                if (endQuoteIndex == -1)
                {
                    // Without a matching closing quote, the whole input, opening quote included,
                    // becomes the file name.
                    return (input, string.Empty);
                }

                fileName = input.Substring(1, endQuoteIndex - 1);
                arguments = input[(endQuoteIndex + 1)..].Trim();
            }
            else
            {
                // Unquoted input that is not an existing file splits at its first space.
                var index = input.IndexOf(' ');
                if (index == -1)
                {
                    fileName = input;
                    arguments = string.Empty;
                }
                else
                {
                    fileName = input.Substring(0, index);
                    arguments = input[(index + 1)..].Trim();
                }
            }

            return (fileName, arguments);
        }

        /// <summary>
        /// The first eight characters are read as hex seconds since the Unix epoch, as in a BSON
        /// ObjectId; 5f000000 gives 1593835520. Input shorter than eight characters or not in hex
        /// returns false with the fallback.
        /// </summary>
        public static bool TryParseToDateTime(this string bsonObjectId, out DateTime timeStamp, DateTime fallbackValueIfFails = default)
        {
            try
            {
                if (!string.IsNullOrEmpty(bsonObjectId))
                {
                    timeStamp = DateTimeOffset.FromUnixTimeSeconds(long.Parse(bsonObjectId[..8], NumberStyles.HexNumber)).UtcDateTime;
                    return true;
                }
                timeStamp = fallbackValueIfFails;
            }
            catch
            {
                timeStamp = fallbackValueIfFails;
            }
            return false;
        }

        public static string TrimSlash(this string input)
        {
            return string.IsNullOrEmpty(input) ? string.Empty : input.TrimEnd('/');
        }

        public static bool EqualsInvariantCultureIgnoreCase(this string input, string compareString)
        {
            // Equals is called on compareString, so compareString must not be null; a null input
            // only gives false.
            return compareString.Equals(input, StringComparison.InvariantCultureIgnoreCase);
        }

        public static (string ConfigPath, string ConsolidatedUrl) SplitUrl(this string input)
        {
            var splitter = input.Split('?');
            // Only a single '?' yields a query part: a?b=1 gives a and &b=1, while a?b?c gives a
            // and an empty string.
            return (splitter[0], splitter.Length == 2 ? $"&{splitter[1]}" : string.Empty);
        }

        public static bool IsValidUrlTemplate(this string urlString)
        {
            if (string.IsNullOrEmpty(urlString))
            {
                return false;
            }

            // Matches {? followed later by }, as in /apps{?id}; one match is enough.
            var regex = @"\{\?.*\}";
            var matchesCount = Regex.Matches(urlString, regex).Count;

            return matchesCount > 0;
        }


        public static bool TryParseVersion(this string input, out Version version)
        {
            // version is null whenever false is returned, including for empty or whitespace input,
            // which skips Version.TryParse.
            version = null;
            return !string.IsNullOrWhiteSpace(input) && Version.TryParse(input, out version);
        }

        public static bool IsValidVersion(this Version input)
        {
            // 0.0 counts as invalid; an unparsed Build or Revision is -1, so only positive
            // components count.
            return input != null && (input.Major > 0 || input.Minor > 0 || input.Build > 0 || input.Revision > 0);
        }
    }
}
