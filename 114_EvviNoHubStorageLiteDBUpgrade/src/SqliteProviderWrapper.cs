using System.Collections.Generic;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.SqliteCache;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public class SqliteProviderWrapper : SqliteCacheProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqliteProviderWrapper"/> class.
        /// </summary>
        /// <param name="settings">The setting.</param>
        /// <param name="readOnly">if set to <c>true</c> [read only].</param>
        /// <param name="connection">The connection.</param>
        public SqliteProviderWrapper(ICacheFileDbSettings settings, bool readOnly = false, ICacheConnection connection = null) :
            base(settings, readOnly, connection)
        {
        }

        /// <summary>
        /// Gets the tables.
        /// </summary>
        /// <returns>Returns list of tables.</returns>
        public List<string> GetTables()
        {
            return CreateDropCacheList(true);
        }
    }
}
