using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// Shared helpers of the client platform.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Areas of the client platform whose detailed (IPC) logs can be switched on, as named in the
        /// "IpcDebugContexts" list of the logging settings. Flags: <see cref="DebugContextValue"/> holds the
        /// ones switched on.
        /// </summary>
        [Flags]
        public enum DebugContextModes : uint
        {
            None = 0,
            HubHost = 2,
            LiteDbCacheTable = 4,
            LiteDbCacheProvider = 8,
            PipeHost = 16,
        }

        /// <summary>
        /// Logger of the client platform; null until <see cref="Initialize"/> is called.
        /// </summary>
        public static ILogger Logger { get; set; }

        /// <summary>
        /// Name of the running program, for its logs.
        /// </summary>
        public static string Name { get; set; }

        /// <summary>
        /// Resolver of the plugins' services, set by <see cref="Initialize"/>.
        /// </summary>
        public static IPluginResolver PluginResolver { get; set; }

        /// <summary>
        /// Settings the hosting program hands to the client platform (e.g. "UseNamedPipes"); empty when none.
        /// </summary>
        public static JObject Context { get; set; } = new JObject();

        /// <summary>
        /// Debug contexts switched on (a mask of <see cref="DebugContextModes"/>).
        /// </summary>
        public static uint DebugContextValue { get; set; }

        /// <summary>
        /// When set, errors that the platform catches and logs are thrown on to the caller (debugging).
        /// </summary>
        public static bool ThrowExceptions { get; set; }

        /// <summary>
        /// Set up the client platform: a null logger keeps the one set before (a discarding one when none
        /// was), a null resolver or context keeps the one set before.
        /// </summary>
        public static void Initialize(ILogger logger, IPluginResolver pluginResolver, JObject context = null)
        {
            Logger = logger ?? Logger ?? NullLogger.Instance;
            PluginResolver = pluginResolver ?? PluginResolver;
            Context = context ?? Context;
        }

        /// <summary>
        /// Level for a detailed log of the given debug context: Debug when the context is switched on,
        /// otherwise Trace.
        /// </summary>
        public static LogLevel DebugContextToLogLevel(uint debugContext) =>
            (DebugContextValue & debugContext) != 0 ? LogLevel.Debug : LogLevel.Trace;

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

        /// <summary>
        /// The value as the given type, or null when it is not one.
        /// </summary>
        public static T As<T>(this object value) where T : class => value as T;

        /// <summary>
        /// Convert a value to the given type (enums from their name or number; the value itself when it already is one).
        /// </summary>
        public static object ChangeType(object value, Type type)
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
