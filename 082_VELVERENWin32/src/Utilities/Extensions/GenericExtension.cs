/*
 * Gathers stateless helpers for Polly polling retries, enum description and EnumMember lookups,
 * date parsing into UTC or ISO 8601 strings, and version comparisons at different depths. It also
 * covers base64, JSON and Guid conversions, dictionary reads with defaults and string-to-type
 * conversion. Several helpers catch failures, log them through the shared Log.Logger and return an
 * empty or default value rather than throw. GetBoolValue builds on GetValueOrEmpty, and
 * ConvertTo<T> builds on the non-generic ConvertTo. SafeAccessExtensions wraps property reads so
 * that a throwing accessor yields a zero version or an empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace VELVEREN.Win32.Utilities.Extensions
{
    public static class GenericExtension
    {
        /// <summary>
        /// Keeps calling action while it returns false, waiting waitDuration seconds between tries,
        /// for up to 60 retries after the first call, so the default waits about a minute in all.
        /// The last result is returned, and exceptions from action are not handled by the policy.
        /// </summary>
        public static async Task<bool> WaitAndRetryAsync(Func<Task<bool>> action, int waitDuration = 1)
        {
            return await Policy.HandleResult<bool>(b => !b).WaitAndRetryAsync(60, _ => TimeSpan.FromSeconds(waitDuration)).ExecuteAsync(action).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronous twin of WaitAndRetryAsync with the same 60-retry limit and fixed delay; it
        /// blocks the calling thread while it waits.
        /// </summary>
        public static bool WaitAndRetry(Func<bool> action, int waitDuration = 1)
        {
            return Policy.HandleResult<bool>(b => !b).WaitAndRetry(60, _ => TimeSpan.FromSeconds(waitDuration)).Execute(action);
        }

        /// <summary>
        ///   Returns the description from the DescriptionAttribute for a given enum value
        /// </summary>
        /// <param name="enumValue">The enum value to get the description for</param>
        public static string GetDescription<T>(this T enumValue) where T : IConvertible
        {
            var output = string.Empty;
            try
            {
                // Non-enum values skip the lookup and return an empty string.
                if (enumValue is Enum)
                {
                    var type = enumValue.GetType();
                    foreach (var value in Enum.GetValues(type))
                    {
                        // Matches by equality against each defined value; a value with no defined
                        // member never matches and also returns an empty string.
                        if (value.Equals(enumValue))
                        {
                            // Reads the DescriptionAttribute on the matching member; a member
                            // without one yields null, not an empty string.
                            output = ((DescriptionAttribute)type.GetMember(type.GetEnumName(value))[0].GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault())?.Description;
                            break;
                        }
                    }
                }
            }
            catch
            {
                Log.Logger.LogDebug("Description for {enumValue} not found ", enumValue);
            }

            return output;
        }

        /// <summary>
        /// Skips null or empty values, overwrites an existing key and returns the same dictionary
        /// so calls can be chained.
        /// </summary>
        public static Dictionary<string, string> AddArgument(this Dictionary<string, string> arguments, string argumentName, string argumentValue)
        {
            if (!string.IsNullOrEmpty(argumentValue)) arguments[argumentName] = argumentValue;
            return arguments;
        }

        /// <summary>
        /// Parses a date in the given format, adjusts it to UTC and returns it as a string
        /// </summary>
        public static string ParseDateToLocal(this string dateTimeStringNeedsConversion, string currentDateformat)
        {
            string local = null;

            // AssumeUniversal treats text without a zone as UTC, and AdjustToUniversal keeps the
            // result in UTC, so the returned text is UTC time formatted with the current culture;
            // a parse failure returns null.
            if (DateTime.TryParseExact(dateTimeStringNeedsConversion, currentDateformat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime dt))
                local = Convert.ToString(dt);
            return local;
        }

        /// <summary>
        /// Return a UTC DateTime by DateTimeString and return with DateTime out parameter, if parse succeeds else returns false.
        /// </summary>
        public static bool TryParseDateToUtc(this string dateTimeString, string currentDateformat, out DateTime convertedDatetime)
        {
            var dateTimeMinValue = DateTime.MinValue;
            convertedDatetime = dateTimeMinValue.ToUniversalTime();

            DateTime tempDtForNonUtcHandling;
            // Only AdjustToUniversal is set, so text with a zone or offset comes back as UTC,
            // while text without one comes back unspecified and is converted below as local time.
            bool isSuccessful = DateTime.TryParseExact(dateTimeString, currentDateformat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out tempDtForNonUtcHandling);
            if (isSuccessful && tempDtForNonUtcHandling.Kind != DateTimeKind.Utc)
            {
                tempDtForNonUtcHandling = tempDtForNonUtcHandling.ToUniversalTime();
            }

            // After a failed parse this holds DateTime.MinValue from TryParseExact, and the method
            // returns false.
            convertedDatetime = tempDtForNonUtcHandling;
            return isSuccessful;
        }

        /// <summary>
        /// Gets a string between string start and string end
        /// </summary>
        /// <param name="content">String content to search</param>
        /// <param name="startString">Start string</param>
        /// <param name="endString">End string</param>
        public static string GetBetween(this string content, string startString, string endString)
        {
            string operationOutput = string.Empty;

            // Proceeds whenever startString occurs, whether or not endString does; without
            // startString the result is empty.
            if ((content.Contains(startString) && content.Contains(endString))
                || content.Contains(startString)) // When the last string is the needed one.
            {
                // Text is taken from just after the first startString: for "a[b]c" with "[" and
                // "]", indexStart is 2 and indexEnd is 3, giving "b".
                int indexStart = content.IndexOf(startString, 0, StringComparison.OrdinalIgnoreCase) + startString.Length;
                int indexEnd = content.IndexOf(endString, indexStart, StringComparison.OrdinalIgnoreCase);

                // When no endString follows the start, everything up to the end of content is
                // returned.
                operationOutput = indexEnd == -1
                    ? content.Substring(indexStart)
                    : content.Substring(indexStart, (indexEnd - indexStart));
            }

            return operationOutput;
        }

        /// <summary>
        /// Checks equivalence of two lists
        /// </summary>
        /// <typeparam name="T">The type of items being compared</typeparam>
        /// <param name="list1">The first list being compared</param>
        /// <param name="list2">The second list being compared</param>
        /// <returns>true if both the list are equal, false otherwise</returns>
        public static bool EquivalentTo<T>(this List<T> list1, List<T> list2)
            where T : IEquatable<T>
        {
            // Compares as sets by running Except in both directions, so order and duplicates are
            // ignored: [1, 1, 2] and [2, 1] are equivalent.
            var except1 = list1.Except(list2);

            if (except1.Any())
            {
                return false;
            }

            var except2 = list2.Except(list1);

            if (except2.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compare two json string deep by deep (objects with same properties in different orders will be marked as equal).
        /// </summary>
        /// <param name="object1"> The first object</param>
        /// <param name="object2"> The second object</param>
        /// <returns> Whether the json strings are equal or not </returns>
        public static bool JsonCompare(this object object1, object object2)
        {
            // The same reference, or both null, counts as equal; a single null or differing
            // runtime types do not.
            if (object1 == object2) return true;
            if (((object1 == null) || (object2 == null)) || (object1.GetType() != object2.GetType())) return false;

            // Equality then rests on the two Newtonsoft serializations matching character for
            // character.
            string object1Json = JsonConvert.SerializeObject(object1);
            string object2Json = JsonConvert.SerializeObject(object2);

            return object1Json == object2Json;
        }

        // Overloads p1.CompareTo(p2) method. Returns 1 if p1 has greater version; 0 if they are equal; and -1 if p2 has greater version method

        public static int CompareUsingMajorAndMinor(this Version v1, Version v2)
        {
            // Compares only Major and then Minor, ignoring Build and Revision: 2.5.9 against 2.7.0
            // gives -1, and 2.5.1 against 2.5.9 gives 0.
            if (v1.Major != v2.Major)
            {
                return (v1.Major <= v2.Major) ? -1 : 1;
            }
            else
            {
                if (v1.Minor != v2.Minor)
                {
                    return (v1.Minor <= v2.Minor) ? -1 : 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public static int CompareUsingFirstThree(this Version v1, Version v2)
        {
            if (v1.Major != v2.Major)
            {
                return (v1.Major <= v2.Major) ? -1 : 1;
            }
            else
            {
                if (v1.Minor != v2.Minor)
                {
                    return (v1.Minor <= v2.Minor) ? -1 : 1;
                }
                else
                {
                    if (v1.Build != v2.Build)
                    {
                        return (v1.Build <= v2.Build) ? -1 : 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        public static bool IsVersionGreaterOrEqual(this string v1, string v2)
        {
            // An unparsable current version counts as too old, while an unparsable expected
            // version counts as met.
            if (!Version.TryParse(v1, out Version currentVersion))
            {
                return false;
            }

            if (!Version.TryParse(v2, out Version expectedVersion))
            {
                return true;
            }
            return (currentVersion >= expectedVersion);
        }

        public static bool IsVersionGreaterThanOrEqualToUemPatch(this string v1, string v2)
        {
            if (!Version.TryParse(v1, out Version currentVersion))
            {
                return false;
            }

            if (!Version.TryParse(v2, out Version expectedVersion))
            {
                return true;
            }

            if (currentVersion.Major != expectedVersion.Major)
            {
                return (currentVersion.Major > expectedVersion.Major);
            }
            if (currentVersion.Minor != expectedVersion.Minor)
            {
                return (currentVersion.Minor > expectedVersion.Minor);
            }
            return (currentVersion.Revision >= expectedVersion.Revision);
        }

        /// <summary>
        /// Validates the base64 string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>flag whether the input string is base64</returns>
        public static bool IsValidBase64String(this string str)
        {
            // Trims surrounding whitespace, then requires a length that is a multiple of four and
            // only base64 alphabet characters, with up to three trailing equals signs. "abcd"
            // passes, "abc" fails on length, and null or empty input returns false.
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Trim();
                return ((str.Length % 4) == 0) && Regex.IsMatch(str, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);
            }
            return false;
        }

        /// <summary>
        /// Converts from base64 string to ascii string
        /// </summary>
        /// <param name="str">The string containing of base64 text.</param>
        /// <returns>The text after converting from base64 to ascii</returns>
        public static string ConvertFromBase64String(this string str)
        {
            // Convert.FromBase64String throws FormatException on invalid input; the decoded bytes
            // are read as UTF-8.
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }

        /// <summary>
        /// Converts from byte array to string.
        /// </summary>
        /// <param name="byteArray">byte array.</param>
        /// <returns>The each byte is converted into dash seperated string</returns>
        public static string ConvertToString(this byte[] byteArray)
        {
            // BitConverter writes each byte as two hex digits joined by dashes; for example, the
            // bytes 1 and 171 become "01-AB".
            return BitConverter.ToString(byteArray);
        }

        public static Guid GenerateReverseGuidFromString(this string str)
        {
            // Reverses the characters and drops dashes before parsing, so input that does not
            // reverse into a parsable Guid makes Guid.Parse throw.
            string reverseString = new string(str.Reverse().ToArray());
            return Guid.Parse(reverseString.Replace("-", string.Empty));
        }

        public static bool TryParseEnum<T>(this string str, out T value) where T : struct
        {
            var isSuccess = true;
            // Parsing ignores case, and IsDefined rejects numeric text such as "99" that TryParse
            // accepts but that names no member; on failure value is reset to default.
            if (!Enum.TryParse(str, true, out value) || !Enum.IsDefined(typeof(T), value))
            {
                value = default(T);
                isSuccess = false;
            }
            return isSuccess;
        }

        public static string GetEnumMemberValue(this Enum enm)
        {
            // Returns the EnumMemberAttribute Value when the member has one, otherwise the enum
            // name; a null enum returns null.
            return enm?.GetType().GetMember(enm.ToString()).FirstOrDefault()?.GetCustomAttributes(false).OfType<EnumMemberAttribute>().FirstOrDefault()?.Value
                ?? enm?.ToString();
        }

        /// <summary>
        /// Convert a json string into object
        /// </summary>
        public static T TryDeserialize<T>(this string data)
        {
            // Null or empty input and any deserialization exception both return default(T); the
            // exception case is logged together with the input data.
            var outObject = default(T);
            if (string.IsNullOrEmpty(data))
            {
                return outObject;
            }

            try
            {
                outObject = JsonConvert.DeserializeObject<T>(data);
            }
            catch
            {
                outObject = default(T);
                Log.Logger.LogError("Failed while Deserialization {data}", data);
            }
            return outObject;
        }

        /// <summary>
        /// Convert an object into Json String
        /// </summary>
        public static string TrySerialize<T>(this T data)
        {
            // Null input and serialization failures both return an empty string.
            var jsonString = String.Empty;
            if (data == null)
            {
                return jsonString;
            }

            try
            {
                jsonString = JsonConvert.SerializeObject(data);
            }
            catch
            {
                jsonString = String.Empty;
                Log.Logger.LogError("Failed while Serialization");
            }

            return jsonString;
        }

        /// <summary>
        /// Shortens value so that the result with padding is exactly maxLengthWithPadding long:
        /// "abcdefghij" with max 8 and "..." becomes "abcde...". Padding longer than the max is
        /// first cut to max - 1 characters, and values within the limit or blank values come back
        /// unchanged.
        /// </summary>
        public static string TrucateDataWithPadding(this string value, int maxLengthWithPadding, string paddingCharacters)
        {
            if (!string.IsNullOrEmpty(paddingCharacters) && paddingCharacters.Length > maxLengthWithPadding)
            {
                paddingCharacters = paddingCharacters.Substring(0, maxLengthWithPadding - 1);
            }

            if (!string.IsNullOrWhiteSpace(value) && value.Length > maxLengthWithPadding)
            {
                value = value.Remove(maxLengthWithPadding - (string.IsNullOrEmpty(paddingCharacters) ? 0 : paddingCharacters.Length)) + paddingCharacters;
            }

            return value;
        }

        public static bool IsNullOrEmpty(this Guid? guid)
        {
            return guid == null || guid == Guid.Empty;
        }

        // Type mappings for known types supported across platforms
        // c# provides known type parsing support, the purpose of the map to the common control flow on parsing
        public static object ConvertTo(string data, Type type)
        {
            // Nullable targets are unwrapped first, so int? is handled by the int branch.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                // Enum names are matched case-sensitively here, and the int and bool parsing below
                // throws on bad text.
                return Enum.Parse(type, data);
            }

            if (type == typeof(int) || type == typeof(int?))
            {
                return int.Parse(data);
            }

            if (type == typeof(bool) || type == typeof(bool?))
            {
                return bool.Parse(data);
            }

            // Tries the current culture first and then the invariant culture; if both fail,
            // control falls through to the exception at the end.
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                // Try parsing with the usual rules first
                if (DateTime.TryParse(data, out DateTime parsedDate))
                {
                    return parsedDate;
                }

                // Try Parsing with CultureInfo.InvariantCulture
                if (DateTime.TryParse(data, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedInvariantDate))
                {
                    return parsedInvariantDate;
                }
            }

            if (type == typeof(string))
            {
                return data;
            }

            throw new System.Management.Automation.ExtendedTypeSystemException("Type " + type.Name + " is not expected for ConvertTo.");
        }

        /// <summary>
        /// Throws the same exceptions as the non-generic ConvertTo for unparsable data or an
        /// unsupported T.
        /// </summary>
        public static T ConvertTo<T>(this string data)
        {
            var objectType = ConvertTo(data, typeof(T));
            return Utils.CastType<T>(objectType);
        }

        /// <summary>
        /// A null dictionary or a missing key yields an empty string; a present key returns its
        /// stored value unchanged.
        /// </summary>
        public static string GetValueOrEmpty(this IDictionary<string, string> dictionary, string key)
        {
            if (dictionary == null)
            {
                return string.Empty;
            }

            if (dictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            return string.Empty;
        }

        public static bool GetBoolValue(this IDictionary<string, string> dictionary, string key, bool defaultValue = false)
        {
            // Missing, empty and unparsable values all return defaultValue; bool.TryParse accepts
            // "true" or "false" in any letter case.
            var stringValue = dictionary.GetValueOrEmpty(key);
            if (stringValue.IsNullOrEmpty())
            {
                return defaultValue;
            }

            if (!bool.TryParse(stringValue, out bool boolValue))
            {
                return defaultValue;
            }

            return boolValue;
        }

        public static string GetConcatenateCompositeKey(this string existingField, string userSid)
        {
            // Joins the two parts with an underscore; for example, "field" and "S-1" give
            // "field_S-1".
            return existingField + '_' + userSid;
        }

        /// <summary>
        /// Parses (yyyyMMdd) and returns string as ISO 8601 UTC
        /// </summary>
        public static string ToIsoUtcFromYyyyMMdd(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            // The date is read as local midnight and then converted to UTC, so in a zone two hours
            // ahead of UTC the result is 22:00 on the previous day; unparsable or blank input
            // returns an empty string.
            if (DateTime.TryParseExact(
                input.Trim(),
                "yyyyMMdd",
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeLocal,
                out DateTime localMidnight))
            {
                return localMidnight.ToUniversalTime().ToString("o"); // ISO 8601 UTC
            }

            return string.Empty;
        }

        public static bool IsNullOrWhiteSpace(
            this StringBuilder sb)
        {
            if (sb == null || sb.Length == 0)
            {
                return true;
            }

            // Stops at the first non-whitespace character found while scanning from the end; null
            // or empty builders count as whitespace.
            for (var i = sb.Length - 1; i >= 0; i--)
            {
                if (!char.IsWhiteSpace(sb[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public static string AsValidUtcIso(this string dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString))
            {
                return string.Empty;
            }

            // Round-trip format: 2024-01-01T00:00:00.0000000Z or +00:00
            const string format = "o";

            // Returns the input unchanged when it parses strictly in round-trip format, otherwise
            // an empty string; the value is never reformatted or converted.
            return DateTimeOffset.TryParseExact(
                dateString,
                format,
                CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind,
                out var validDate)
                ? dateString
                : string.Empty;
        }
    }

    /// <summary>
    /// Each helper runs a caller-supplied accessor inside try/catch, logs any exception as an error
    /// and returns a fixed fallback.
    /// </summary>
    public static class SafeAccessExtensions
    {
        public static Version TryGetVersion<T>(this T obj, Func<T, Windows.ApplicationModel.PackageVersion> propertyAccessor)
        {
            try
            {
                var version = propertyAccessor.Invoke(obj);
                return new Version(version.Major, version.Minor, version.Build, version.Revision);
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error accessing version.");
            }

            return new Version(0, 0, 0, 0);
        }

        public static string TryGetString<T>(this T obj, Func<T, object> propertyAccessor)
        {
            try
            {
                // A null property value and an exception both return an empty string.
                return propertyAccessor.Invoke(obj)?.ToString() ?? string.Empty;
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error accessing property");
            }

            return string.Empty;
        }

        public static string TryGetDateTimeOffsetString<T>(this T obj, Func<T, DateTimeOffset> propertyAccessor)
        {
            try
            {
                var dateTimeOffsetValue = propertyAccessor.Invoke(obj);
                // Formats in round-trip "o" form with the invariant culture; on failure an empty
                // string is returned.
                return dateTimeOffsetValue.ToString("o", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Error accessing DateTimeOffset property");
            }

            return string.Empty;
        }
    }
}
