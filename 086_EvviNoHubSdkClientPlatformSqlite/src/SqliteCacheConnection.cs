/*
 * Holds an untyped SQLite connection as a cache connection, and on disposal closes the connection
 * if it is open and then disposes it.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.SqliteCache
{
    public class SqliteCacheConnection : DisposableBase, ICacheConnection
    {
        public object Connection { get; set; }

        /// <summary>
        /// Throws InvalidCastException if Connection holds any other type; null passes through as
        /// null.
        /// </summary>
        public SQLiteConnection connection => (System.Data.SQLite.SQLiteConnection) Connection;

        protected override void OnDispose()
        {
            // With no connection the state compares as null, so this branch runs but Close is
            // skipped by the null check.
            if (((DbConnection)connection)?.State != ConnectionState.Closed)
            {
                ((DbConnection)connection)?.Close();
            }

            connection?.Dispose();
            base.OnDispose();
        }
    }
}
