using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Hub Cache Provider: holds the named cache tables of one database.
    /// </summary>
    public interface ICacheProvider : IDisposable
    {
        /// <summary>
        /// Cache Connection
        /// </summary>
        ICacheConnection Connection { get; }

        /// <summary>
        /// Cache settings
        /// </summary>
        ICacheFileDbSettings Settings { get; }

        /// <summary>
        /// Get (or create) the named cache table.
        /// </summary>
        ICacheTable GetCache(string name, bool create = true, ICacheConnection connection = null);

        /// <summary>
        /// Get (or create) the named cache table.
        /// </summary>
        Task<ICacheTable> GetCacheAsync(string name, bool create = true, ICacheConnection connection = null);

        /// <summary>
        /// Drop the named cache table.
        /// </summary>
        int DropCache(string name, ICacheConnection connection = null);

        /// <summary>
        /// Drop the named cache table.
        /// </summary>
        Task<int> DropCacheAsync(string name, ICacheConnection connection = null);

        /// <summary>
        /// Drop every cache table; host only tables only when <paramref name="dropHostOnlyTables"/> is set.
        /// </summary>
        void DropAll(bool dropHostOnlyTables = false, ICacheConnection connection = null);

        /// <summary>
        /// Drop every cache table; host only tables only when <paramref name="dropHostOnlyTables"/> is set.
        /// </summary>
        Task DropAllAsync(bool dropHostOnlyTables = false, ICacheConnection connection = null);
    }
}
