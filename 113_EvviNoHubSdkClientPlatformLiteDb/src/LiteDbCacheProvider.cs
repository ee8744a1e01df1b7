/*
 * Stores cache tables as LiteDB collections named with the "hubData$" prefix plus an escaped table
 * name, and exposes them through the ICacheProvider interface. The constructor takes a supplied
 * connection or opens one from the settings. On the first construction in the process it also
 * configures the CacheRecord mapping and runs Initialize, which checks every stored data
 * collection and keeps only persistent ones. Import and Serialize move whole tables in and out as
 * dictionaries keyed by unescaped table name. Each async method runs its sync counterpart through
 * Task.Run.
 */
using LiteDB;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache
{
    /// <summary>
    /// LiteDb cache provider
    /// </summary>
    public class LiteDbCacheProvider : CacheProviderBase<LiteDbCacheConnection, LiteDatabase>, ICacheProvider
    {
        /// <summary>
        /// Static, so it is shared by every provider instance; only the first constructor call in
        /// the process does the one-time mapping and cleanup.
        /// </summary>
        private static bool firstTime = true;

        /// <inheritdoc />
        public LiteDbCacheProvider(ICacheFileDbSettings settings, bool readOnly = false, ICacheConnection connection = null) : base(settings, readOnly, connection)
        {
            // The connection must be set before Initialize below, because Initialize reads the
            // collections through it.
            Connection = connection ?? CreateConnection();

            if (firstTime)
            {
                // Cleared before the mapping and Initialize run, so later constructions skip both,
                // even if Initialize throws.
                firstTime = false;
                // CacheRecord uses Name as Id and does not store Data
                BsonMapper.Global.Entity<CacheRecord>().Id(x => x.Name).Ignore(x => x.Data);
                Initialize();
            }
        }

        /// <summary>
        /// Prefix for table name
        /// </summary>
        public static string DataTablePrefix => "hubData$";

        /// <summary>
        /// Explicit interface members that expose the base class's settings and connection through
        /// ICacheProvider.
        /// </summary>
        ICacheFileDbSettings ICacheProvider.Settings => base.Settings;

        ICacheConnection ICacheProvider.Connection => base.Connection;

        /// <inheritdoc />
        public override ICacheConnection CreateConnection()
        {
            // KeepOpen selects LiteDB's "direct" mode, which holds the file open for the
            // connection's lifetime; otherwise "shared" mode opens the file per operation so other
            // processes can use it too.
            var connect = Settings.KeepOpen ? "direct": "shared";
            var cons = $"FileName={Settings.DbFile};Password='{Settings.DbPassword}';Connection='{connect}';auto-rebuild=true";

            // LiteDB 5.0 doesn't support read only the way we are using LiteDB 
            // this won't work as we want...
            if (ReadOnly)
            {
                cons += ";ReadOnly=true";
            }
            
            // Wrapped so that disposing the returned connection also disposes the LiteDatabase.
            var c = new LiteDbCacheConnection() { Connection = new LiteDatabase(cons) };

            return c;
        }

        /// <inheritdoc />
        public ICacheTable GetCache(string name, bool create = true, ICacheConnection connection = null)
        {
            try
            {
                var x = new LiteDbCacheTable(this, name);

                // Whether this message is written depends on the level that GetLogLevel derives
                // from the debug context.
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheProvider | {currentMethod} | New Table: {tableName} | Create: {create}", Utils.GetCurrentMethod(), x.TableName, create);

                // With create false, a table that does not exist makes Open report failure; the
                // half-built table is then disposed and null is returned.
                if (!x.Open(create))
                {
                    x.Dispose();
                    x = null;
                }

                return x;
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so callers get null both when the table is
                // missing and when an error occurs.
                Utils.Logger.LogError(e, "Host | LiteDbCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return null;
        }

        /// <inheritdoc />
        public Task<ICacheTable> GetCacheAsync(string name, bool create = true, ICacheConnection connection = null)
        {
            return Task.Run(() =>
            {
                return GetCache(name, create, connection);
            });
        }

        /// <summary>
        /// Works on the typed connection that the public DropAll resolves, so a null argument falls
        /// back to the provider's own connection.
        /// </summary>
        private void DropAllCommon(bool dropHostOnlyTables, LiteDbCacheConnection connection)
        {
            var x = connection.connection.GetCollectionNames();
            if (x != null)
            {
                foreach (var item in x)
                {
                    // Names starting with "$" are kept unless dropHostOnlyTables is set. Data
                    // tables start with "hubData$", not "$", so they are always dropped.
                    if (dropHostOnlyTables || !item.StartsWith("$"))
                    {
                        connection.connection.DropCollection(item);
                    }
                }
            }
        }

        /// <inheritdoc />
        public void DropAll(bool dropHostOnlyTables = false, ICacheConnection connection = null)
        {
            DropAllCommon(dropHostOnlyTables, base.GetConnection(connection));
        }

        /// <inheritdoc />
        public Task DropAllAsync(bool dropHostOnlyTables = false, ICacheConnection connection = null)
        {
            return Task.Run(() =>
            {
                DropAll(dropHostOnlyTables, connection);
            });
        }

        /// <inheritdoc />
        public int DropCache(string name, ICacheConnection connection = null)
        {
            // The name is escaped in the same way as in Import, so "a b" and its escaped form
            // point to the same collection.
            var t = DataTablePrefix + CacheTableBase.EscapeName(name);
            var r = base.GetConnection(connection).connection.DropCollection(t);

            // DropCollection reports whether a collection was removed, giving 1 when it was and 0
            // when none had that name.
            return r ? 1 : 0;
        }

        /// <inheritdoc />
        public Task<int> DropCacheAsync(string name, ICacheConnection connection = null)
        {
            return Task.Run(() =>
            {
                return DropCache(name,  connection);
            });
        }

        /// <summary>
        /// Validate collection name
        /// If a LiteException occurs it is logged
        /// </summary>
        /// <param name="collectionName">Table name</param>
        /// <param name="connection">Cache connection</param>
        private void ValidateCollection(string collectionName, ICacheConnection connection)
        {
            // LiteDB has a bug where rebuild needs to be called on a different thread than 
            // other calls. So a workaround for now is to attempt one read of each collection
            // to find out whether the collection is broken (got an exception).

            try
            {
                // Throws InvalidCastException for any other connection type. That exception is not
                // a LiteException, so it is rethrown below.
                var c = (LiteDbCacheConnection)connection;
                var collection = c.connection.GetCollection(collectionName);

                // Read will just try to read first doc (not read all docs)
                // but will still throw the exception if broken.
                // This should be really fast...
                var x = collection.Query().FirstOrDefault();

                if (x != null)
                {
                    // The first document is written back unchanged, so the collection is touched
                    // by a write as well as a read.
                    collection.Upsert(x);
                }
            }
            catch (Exception e)
            {
                // Only LiteDB errors are logged and absorbed, which lets Initialize go on to the
                // next collection; the log text marks the table for rebuild.
                if (e is LiteException)
                {
                    Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Rebuild will start ", Utils.GetCurrentMethod(), collectionName);
                }
                else
                {
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Initialize method that gets called on first instantiation of provider
        /// This will do basic workaround actions
        /// </summary>
        public void Initialize()
        {
            Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            // Runs on the process's first provider, so non-persistent caches left from an earlier
            // run are removed before any caller can see them.
            var collections = CacheConnection.connection.GetCollectionNames();
            if (collections != null)
            {
                foreach (var item in collections)
                {
                    if (item.StartsWith(DataTablePrefix))
                    {
                        ValidateCollection(item, CacheConnection);

                        // The prefix is stripped because GetCache adds it back; create false stops
                        // this lookup from creating a table.
                        var table = GetCache(item.Substring(DataTablePrefix.Length), false, null);

                        // Each table's settings are kept as a record named "$config" inside the
                        // table itself.
                        var settings = table?.GetData<CacheSettings>("$config", Connection);

                        // if settings is not found or it is not persistent
                        // then just drop it as we just deal with persistent
                        // tables on database load.
                        if (settings == null || !settings.Persistent)
                        {
                            Utils.Logger.LogDebug("Host | LiteDbCacheProvider | Dropping non-persistent cache {collectionName}", item);
                            // A table whose "$config" record is missing or unreadable counts as
                            // non-persistent and is dropped too.
                            CacheConnection.connection.DropCollection(item);
                        }

                        // See if we need to migrate it.
                        table?.MigrateRecords(Connection);
                    }
                }
            }
        }

        /// <inheritdoc />
        public void Import(Dictionary<string, List<CacheRecord>> sourceData)
        {
            Utils.Logger.LogDebug("Host | LiteDbCacheProvider | {currentMethod}", Utils.GetCurrentMethod());

            var db = CacheConnection.connection;

            // Polls every 100 ms, blocking the calling thread, until LiteDB reports that a
            // transaction has started.
            while (!db.BeginTrans())
            {
                Utils.Logger.LogDebug("Host | LiteDbCacheProvider | {currentMethod} | Waiting to get exclusive access to start LiteDb transaction for this thread.", Utils.GetCurrentMethod());
                Task.Delay(100).ConfigureAwait(false).GetAwaiter().GetResult();
            }

            try
            {
                // Clears the existing data tables inside the same transaction, so a failed import
                // rolls back to the previous contents.
                DropAll(false, null);

                foreach (var item in sourceData)
                {
                    var tableName = CacheTableBase.EscapeName(item.Key);

                    foreach (var x in item.Value)
                    {
                        // Changes the Name on the caller's own CacheRecord objects in place,
                        // before they are inserted.
                        x.Name = CacheTableBase.EscapeName(x.Name);            
                    }

                    var collection = db.GetCollection<CacheRecord>(DataTablePrefix + tableName);
                    // Names act as ids under the global mapping, so two records that escape to the
                    // same name make the insert throw and the whole import roll back.
                    collection.InsertBulk(item.Value);
                }

                db.Commit();
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
                // Undoes the drops and inserts made so far, then rethrows so the caller sees the
                // failure.
                db.Rollback();
                throw;
            }
        }

        /// <inheritdoc />
        public Dictionary<string, List<CacheRecord>> Serialize(bool includeNonPersistent = false)
        {
            Utils.Logger.LogDebug("Host | LiteDbCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            try
            {
                var data = new Dictionary<string, List<CacheRecord>>();
                var collections = CacheConnection.connection.GetCollectionNames();
                if (collections != null)
                {
                    foreach (var item in collections)
                    {
                        if (item.StartsWith(DataTablePrefix) && !item.StartsWith("$"))
                        {
                            // Output keys have the prefix removed but stay in escaped form; for
                            // example, "hubData$x" becomes "x".
                            var k = item.Substring(DataTablePrefix.Length);
                            var table = CacheConnection.connection.GetCollection<CacheRecord>(item);
                            var records = new List<CacheRecord>();

                            bool add = true;
                            foreach (var r in table.FindAll())
                            {
                                if (!includeNonPersistent)
                                {
                                    if (r.Name == "$config")
                                    {
                                        var setting = r.Data?.ExtractValue<CacheSettings>();
                                        // A null setting and Persistent false both exclude the
                                        // table; the break also discards any records already
                                        // collected for it.
                                        if (setting?.Persistent != true)
                                        {
                                            add = false;
                                            break;
                                        }
                                    }
                                }

                                // With includeNonPersistent set, "$config" records are not
                                // checked, so every data table is exported whole.
                                records.Add(r);
                            }

                            if (add)
                            {
                                data[k] = records;
                            }
                        }
                    }
                }

                return data;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }
            finally
            {
                Utils.Logger.LogDebug("Host | LiteDbCacheProvider | {currentMethod} Done", Utils.GetCurrentMethod());
            }
            // Reached only after a logged exception; callers get null in place of a partial
            // dictionary.
            return null;
        }

        /// <inheritdoc />
        public Task<Dictionary<string, List<CacheRecord>>> SerializeAsync(bool includeNonPersistent = false)
        {
            return Task.Run(() =>
            {
                return Serialize(includeNonPersistent);
            });
        }

        // Get log level using DebugContext
        private LogLevel GetLogLevel()
        {
            // Converts this provider's debug-context mode into a logging level, so the
            // informational messages above can be turned up or down.
            return Utils.DebugContextToLogLevel((uint)Utils.DebugContextModes.LiteDbCacheProvider);
        }
    }
}
