namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Creates cache providers over one cache file.
    /// </summary>
    public interface ICacheProviderFactory
    {
        /// <summary>
        /// File database related settings.
        /// </summary>
        ICacheFileDbSettings Settings { get; }

        /// <summary>
        /// Create a provider (the caller disposes it).
        /// </summary>
        ICacheProvider CreateProvider(bool readOnly = false);
    }
}
