using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace EvviNo.Hub.HubApi.Common.Extensions
{
    /// <summary>
    /// The conversions of EvviNo.Hub.Common.Extensions.CommonExtensions (net48) for the parts of both
    /// worlds that reach them through the Hub API; same rules.
    /// </summary>
    public static class CommonExtensions
    {
        private static readonly string[] BoolTrueStringSet = { "y", "true", "yes", "1" };
        private static readonly string[] BoolFalseStringSet = { "n", "false", "no", "0" };

        /// <summary>
        /// True when the text is one of "y", "true", "yes", "1", in any case.
        /// </summary>
        public static bool IsSet(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return Array.IndexOf(BoolTrueStringSet, value.ToLowerInvariant()) >= 0;
        }

        /// <summary>
        /// Attempt to convert the data object to the target type, using appropriate conversion rules.
        /// </summary>
        /// <typeparam name="T">The target type of the conversion.</typeparam>
        /// <param name="data">The data to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>True if the conversion succeeds; false, otherwise.</returns>
        public static bool TryConvert<T>(this object data, out T result)
        {
            result = default;

            try
            {
                if (data is T dataResult)
                {
                    result = dataResult;
                    return true;
                }

                if (data == null)
                {
                    // Null converts only to reference or Nullable types.
                    return default(T) == null;
                }

                if (typeof(T).IsEnum && data is string enumString)
                {
                    return enumString.TryParseEnum(out result);
                }

                if (typeof(T) == typeof(bool) && data is string dataString)
                {
                    // The false words succeed too; any other text gives false.
                    var isSet = dataString.IsSet();
                    TryConvert(isSet, out result);
                    return isSet || Array.IndexOf(BoolFalseStringSet, dataString.ToLowerInvariant()) >= 0;
                }

                if (typeof(T) == typeof(int))
                {
                    if (data is string intString)
                    {
                        TryConvert(int.Parse(intString), out result);
                        return true;
                    }
                }
                else if (typeof(T) == typeof(DateTimeOffset))
                {
                    if (data is string dateTimeOffsetString)
                    {
                        TryConvert(DateTimeOffset.Parse(dateTimeOffsetString), out result);
                        return true;
                    }
                }
                else if (typeof(T) == typeof(DateTime))
                {
                    if (data is string dateTimeString)
                    {
                        if (DateTime.TryParse(dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
                        {
                            TryConvert(dateTime, out result);
                            return true;
                        }
                        return false;
                    }
                }
                else if (typeof(T) == typeof(TimeSpan))
                {
                    if (data is string timeSpanString)
                    {
                        TryConvert(TimeSpan.Parse(timeSpanString), out result);
                        return true;
                    }
                }
                else if (typeof(T) == typeof(JObject))
                {
                    if (data is string jObjString)
                    {
                        TryConvert(JObject.Parse(jObjString), out result);
                        return true;
                    }
                    else if (!(data is JObject))
                    {
                        return false;
                    }
                }
                else if (data is JObject jobj)
                {
                    result = jobj.ToObject<T>();
                    return true;
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    if (data is string bytesAsBase64EncodedString)
                    {
                        TryConvert(Convert.FromBase64String(bytesAsBase64EncodedString), out result);
                        return true;
                    }
                    return false;
                }
                else if (typeof(T) == typeof(string))
                {
                    if (data is DateTime localOrUtcDateTime)
                    {
                        // "u" appends Z without converting, so only Local values are shifted to UTC first.
                        var isLocal = localOrUtcDateTime.Kind == DateTimeKind.Local;
                        TryConvert(isLocal ? localOrUtcDateTime.ToUniversalTime().ToString("u", CultureInfo.InvariantCulture) : localOrUtcDateTime.ToString("u"), out result);
                    }
                    else if (data is DateTimeOffset dateTimeOffset)
                    {
                        TryConvert(dateTimeOffset.ToString("u", CultureInfo.InvariantCulture), out result);
                    }
                    else if (data is byte[] binaryData)
                    {
                        TryConvert(Convert.ToBase64String(binaryData), out result);
                    }
                    else
                    {
                        TryConvert(String.Format("{0}", data), out result);
                    }
                    return true;
                }

                // Direct type cast.
                result = (T)data;
                return true;
            }
            catch
            {
                // Conversion failed.
            }
            return false;
        }

        private static bool TryParseEnum<T>(this string value, out T result)
        {
            try
            {
                result = (T)Enum.Parse(typeof(T), value, true);
                return Enum.IsDefined(typeof(T), result);
            }
            catch (Exception)
            {
                // Not a name or number of T.
            }

            result = default;
            return false;
        }
    }
}
