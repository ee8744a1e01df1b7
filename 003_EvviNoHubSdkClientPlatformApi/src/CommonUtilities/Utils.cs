using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// Shared helpers of the client platform.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Logger of the client platform (discards until the hosting program sets it).
        /// </summary>
        public static ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// Name of the calling method, for the logs.
        /// </summary>
        public static string GetCurrentMethod([CallerMemberName] string methodName = "") => methodName;

        /// <summary>
        /// Convert a value to the given type (the value itself when it already is one).
        /// </summary>
        public static T CastType<T>(this object value)
        {
            var converted = ChangeType(value, typeof(T));
            return converted == null ? default(T) : (T)converted;
        }

        internal static object ChangeType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
