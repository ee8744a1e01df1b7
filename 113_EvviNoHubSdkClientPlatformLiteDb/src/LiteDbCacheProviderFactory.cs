/*
 * Holds the settings given at construction and, on each CreateProvider call, builds a new
 * LiteDbCacheProvider from them with the requested read-only flag and no connection, so each
 * provider opens its own.
 */
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;

namespace EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache
{
    /// <summary>
    /// LiteDb cache provider factory
    /// </summary>
    public class LiteDbCacheProviderFactory : ICacheProviderFactory
    {
        /// <inheritdoc />
        public ICacheFileDbSettings Settings { get; set; }

        /// <inheritdoc />
        public LiteDbCacheProviderFactory(ICacheFileDbSettings settings)
        {
            Settings = settings;
        }

        /// <inheritdoc />
        public ICacheProvider CreateProvider(bool readOnly = false)
        {
            return new LiteDbCacheProvider(Settings, readOnly);
        }
    }
}
