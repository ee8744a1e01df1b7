using System;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    /// <summary>
    /// A cache command (T is <see cref="CacheActionType"/>) or a cache change event (T is
    /// <see cref="CacheEventType"/>) as it travels in a message name: "prefix:Type:cache:data", where the
    /// prefix is <see cref="Constants.CacheActionPrefix"/> or <see cref="Constants.CacheEventPrefix"/> and
    /// the data name, which may be empty (the whole cache) or "*", takes the rest of the name.
    /// </summary>
    public class CacheAction<T>
        where T : struct, Enum
    {
        /// <summary>
        /// Separates the parts of the name.
        /// </summary>
        public const char Separator = ':';

        /// <summary>
        /// New command or event for the cache and data name.
        /// </summary>
        public CacheAction(T commandType, string cacheName, string dataName = null)
        {
            CommandType = commandType;
            CacheName = cacheName ?? string.Empty;
            DataName = dataName ?? string.Empty;
        }

        /// <summary>
        /// The command or event.
        /// </summary>
        public T CommandType { get; }

        /// <summary>
        /// Name of the cache (table).
        /// </summary>
        public string CacheName { get; }

        /// <summary>
        /// Name of the data in the cache; empty for the whole cache.
        /// </summary>
        public string DataName { get; }

        /// <summary>
        /// The command or event a message name holds; null when the name holds none of type T.
        /// </summary>
        public static CacheAction<T> Parse(string name)
        {
            var parts = name?.Split(new[] { Separator }, 4);
            if (parts == null || parts.Length < 3 || parts[0] != PrefixOf(typeof(T)) || parts[2].Length == 0 ||
                !Enum.TryParse(parts[1], out T commandType) || !Enum.IsDefined(typeof(T), commandType))
                return null;
            return new CacheAction<T>(commandType, parts[2], parts.Length > 3 ? parts[3] : string.Empty);
        }

        /// <summary>
        /// The message name of this command or event.
        /// </summary>
        public override string ToString() => ToString(CommandType);

        /// <summary>
        /// The message name of another command or event (e.g. the change event of a set command) on the
        /// same cache and data name.
        /// </summary>
        public string ToString<TOther>(TOther type)
            where TOther : struct, Enum =>
            string.Join(Separator.ToString(), PrefixOf(typeof(TOther)), type.ToString(), CacheName, DataName);

        private static string PrefixOf(Type type) => type == typeof(CacheEventType) ? Constants.CacheEventPrefix : Constants.CacheActionPrefix;
    }
}
