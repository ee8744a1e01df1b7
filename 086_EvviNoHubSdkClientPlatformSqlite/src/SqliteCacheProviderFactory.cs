using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;

namespace EvviNo.Hub.Sdk.ClientPlatform.SqliteCache;

/// <summary>
/// Create Sqlite Cache Providers
/// </summary>
/// <remarks>
/// Create Sqlite Cache Providers
/// </remarks>
public class SqliteCacheProviderFactory(ICacheFileDbSettings settings) : ICacheProviderFactory
{
    /// <summary>
    /// File database related settings
    /// </summary>
    public ICacheFileDbSettings Settings { get; set; } = settings;

    /// <inheritdoc />
    public ICacheProvider CreateProvider(bool readOnly = false)
    {
        return new SqliteCacheProvider(Settings, readOnly, null);
    }
}
