/*
 * Gathers string helpers used across entities. They cover newline stripping, lenient
 * string-to-enum conversion, case conversions, splitting, JSON property-bag parsing, UTC
 * formatting and length capping with a logged warning. Several helpers return the input, an empty
 * collection or a default on null or empty text instead of throwing. The two enum helpers throw
 * when T is not an enum.
 */
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [ExcludeFromCodeCoverage]
    public static class StringExtensions
    {
        private static readonly SnakeCaseNamingStrategy SnakeCaseNamingStrategy = new SnakeCaseNamingStrategy();

        public static string RemoveNewLineCharacters(this string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return strValue;
            }

            // Example: "a\r\nb\rc" becomes "abc".
            return strValue.Replace("\r\n", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
        }

        public static T ToEnum<T>(this string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return default(T);
            }

            // Unwraps Nullable<T>, so a nullable enum T parses into its underlying enum, and the
            // default returned on failure is then null.
            Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (!enumType.IsEnum)
            {
                throw new InvalidCastException(string.Format("Cannot convert type {0} to {1}. {1} is not an Enum", typeof(string), typeof(T)));
            }

            try
            {
                // Underscores are stripped before a case-insensitive parse, so "user_group"
                // becomes "usergroup" and matches a member named UserGroup. Numeric text such as
                // "5" also parses, even to a value with no defined member.
                return (T)Enum.Parse(enumType, strValue.Replace("_", string.Empty), true);
            }
            catch (ArgumentException)
            {
                // A name that matches nothing falls back to default(T): the enum's zero value, or
                // null for a nullable T.
                return default(T);
            }
        }

        public static T GetMatchingEnum<T>(this string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return default(T);
            }

            Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (!enumType.IsEnum)
            {
                throw new InvalidCastException(string.Format("Cannot convert type {0} to {1}. {1} is not an Enum", typeof(string), typeof(T)));
            }

            // Underscores are stripped from both the input and each member name before an
            // invariant case-insensitive comparison. So "System_Update" finds a member named
            // SYSTEM_UPDATE or SystemUpdate, and the first name returned by Enum.GetNames wins.
            // Numeric text never matches here.
            var matchingValue = Enum.GetNames(enumType).FirstOrDefault(x => string.Equals(strValue.Replace("_", string.Empty), x.Replace("_", string.Empty), StringComparison.InvariantCultureIgnoreCase));
            if (string.IsNullOrEmpty(matchingValue))
            {
                return default(T);
            }

            // Parses the member's real name, so the result is always a defined member.
            return (T)Enum.Parse(enumType, matchingValue, true);
        }

        public static string ToUpperSnakeCaseString(this string strValue)
        {
            return SnakeCaseNamingStrategy.ConvertName(strValue).ToUpperInvariant();
        }

        public static IEnumerable<string> SafeSplit(this string strValue, params char[] separator)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                // Returns an empty list, where "".Split(',') would give one empty string.
                return new List<string>();
            }

            return strValue.Split(separator);
        }

        public static bool EqualsIgnoreCase(this string str, string otherStr)
        {
            // Uses an ordinal comparison. Two nulls are equal, and null never equals a non-null
            // string.
            return string.Equals(str, otherStr, StringComparison.OrdinalIgnoreCase);
        }

        public static IDictionary<string, string> ToDictionary(this string properties)
        {
            try
            {
                // Null input becomes an empty string, which is not valid JSON and lands in the
                // catch. Malformed or empty input therefore returns an empty dictionary, while the
                // literal text null deserializes to null.
                return JsonSerializer.Deserialize<Dictionary<string, string>>(properties ?? string.Empty, JsonUtility.DefaultSerializerOptions);
            }
            catch (JsonException)
            {
                return new Dictionary<string, string>();
            }
        }

        public static string ConvertStringToTitleCase(this string stringToConvert)
        {
            if (string.IsNullOrWhiteSpace(stringToConvert))
            {
                return stringToConvert;
            }

            // Lower-cases the text, then upper-cases the first letter and each letter after an
            // underscore, dropping the underscore. So "RESOURCE_TYPE" becomes "ResourceType", and
            // a trailing "_" is removed. The regex runs with a ten-second timeout.
            return Regex.Replace(stringToConvert.ToLowerInvariant(), "^[a-z]|_[a-z]?", x => x.Value == "_" ? string.Empty : x.Value.Last().ToString().ToUpperInvariant(), RegexOptions.None, TimeSpan.FromSeconds(10));
        }

        public static string ToStandardUtcTimeString(this DateTime dateTime)
        {
            // Converts to UTC and formats with the round-trip "O" pattern. ToUniversalTime treats
            // a DateTime of Unspecified kind as local time.
            return dateTime.ToUniversalTime().ToString("O");
        }

        public static string SnakeToPascalCase(this string snakeCase)
        {
            if (string.IsNullOrEmpty(snakeCase))
            {
                return snakeCase;
            }

            // Empty segments from repeated underscores are skipped, so "APP__STATE" becomes
            // "AppState".
            return string.Concat(snakeCase.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries).Select(word => char.ToUpperInvariant(word[0]) + word.Substring(1).ToLowerInvariant()));
        }

        /// <summary>
        /// Safely truncates a string to the specified maximum length to prevent SQL errors.
        /// </summary>
        /// <param name="value">The string value to truncate.</param>
        /// <param name="maxLength">The maximum allowed length for the string.</param>
        /// <param name="logger">Optional logger to record when truncation occurs.</param>
        /// <returns>The original string if it's within the limit, or a truncated version if it exceeds the maximum length.</returns>
        public static string TruncateToMaxLength<T>(this string value, int maxLength, ILogger<T> logger)
        {
            // A null or empty value, or one already within maxLength, comes back unchanged without
            // logging. A negative maxLength with non-empty text reaches Substring and throws.
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
            {
                return value;
            }

            var context = new
            {
                OriginalValue = value,
                OriginalLength = value.Length,
                MaxLength = maxLength,
            };
            // Logs the full original value in a structured context before cutting. If logger is
            // null, truncation happens without a log entry.
            logger?.LogWarning("String value exceeds maximum length and will be truncated. Context: {@Context}", context);

            // Keeps the first maxLength UTF-16 chars, so a 300-char value with maxLength 255 keeps
            // 255.
            return value.Substring(0, maxLength);
        }
    }
}
