namespace EvviNo.Hub.Sdk.ClientPlatform.SqliteCache;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

/// <summary>Sqlite Cache Provider</summary>
public class SqliteCacheProvider : CacheProviderBase<SqliteCacheConnection, SQLiteConnection>, ICacheProvider
{
    /// <summary>Prefix to add to any table in the db</summary>
    public static string DataTablePrefix => "hubData_";

    /// <summary>gets a flag if this is keeping the connection open</summary>
    private bool keepOpen => this.Settings?.KeepOpen ?? false;

    private static readonly ConcurrentDictionary<string, bool> initializedFiles = new();

    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, ICacheTable>> tablesByFile = new();

    private bool initialized
    {
        get => initializedFiles.TryGetValue(this.DatabaseFile ?? string.Empty, out var done) && done;
        set => initializedFiles[this.DatabaseFile ?? string.Empty] = value;
    }

    private ConcurrentDictionary<string, ICacheTable> tables => tablesByFile.GetOrAdd(this.DatabaseFile ?? string.Empty, _ => new());

    private readonly SemaphoreSlim initializationSync = new (1, 1);

    /// <summary>"initializes a new instance of class {Cref SqliteCacheProvider}"</summary>
    /// <param name="settings">settings</param>
    /// <param name="readOnly">set it to <see langword="true"/> for ready only access.</param>
    /// <param name="connection">write connection to use.</param>
    public SqliteCacheProvider(
        ICacheFileDbSettings settings,
        bool readOnly = false,
        ICacheConnection connection = null)
        : base(settings, readOnly, connection)
    { }

    ICacheFileDbSettings ICacheProvider.Settings => this.Settings;

    ICacheConnection ICacheProvider.Connection => this.Connection;

    /// <summary>"gets connection string"</summary>
    public string ConnectionString
    {
        get
        {
            if (this.DatabaseFile.StartsWith("mem"))
            {
                return $"FullUri=file:{this.DatabaseFile}?mode=memory&cache=shared";
            }
            else
            {
                var pass = this.Settings.DbPassword != null ? ";password=" + this.Settings.DbPassword : string.Empty;
                var cs = "Data Source=" + this.DatabaseFile + ";Version=3" + pass;
                if (this.ReadOnly)
                {
                    cs += ";Read Only=True";
                }

                return cs;
            }
        }
    }

    /// <summary>dispose method</summary>
    protected override void OnDispose()
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        if (!this.keepOpen)
        {
            this.ClearTables();
        }

        if (this.connectionOwner)
        {
            this.Connection?.Dispose();
            this.Connection = null;
        }
    }

    #region Initialize

    private void InitializeCommon()
    {
        if (initialized)
        {
            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Already initialized", Utils.GetCurrentMethod());
            return;
        }

        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        if (this.Settings is null)
        {
            throw new Exception("Settings must be provided.");
        }

        if (this.Settings.DbFile.IsNullOrEmpty())
        {
            this.Settings.DbFile = "memdb1";
        }

        if (!this.DatabaseFile.StartsWith("mem")
            && !File.Exists(this.DatabaseFile))
        {
            SQLiteConnection.CreateFile(this.DatabaseFile);
        }
    }

    /// <summary>Creates a generic connection with default settings</summary>
    /// <returns>Connection</returns>
    public override ICacheConnection CreateConnection() => this.CreateConnection(true);

    /// <summary>Creates a Sqlite connection with common settings</summary>
    /// <param name="open">Should it open the connection</param>
    /// <returns>Connection</returns>
    public ICacheConnection CreateConnection(bool open)
    {
        var cn = new SQLiteConnection(this.ConnectionString);
        if (open)
        {
            cn.Open();
        }

        if (!initialized)
        {
            this.Initialize();
        }

        return new SqliteCacheConnection() { Connection = cn };
    }

    /// <summary>Creates a Sqlite connection with common settings asynchronously</summary>
    /// <param name="open">Should it open the connection</param>
    /// <returns>Connection</returns>
    public async Task<ICacheConnection> CreateConnectionAsync(bool open = true)
    {
        var connection = new SQLiteConnection(this.ConnectionString);
        if (open)
        {
            await connection.OpenAsync().ConfigureAwait(false);
        }

        if (!initialized)
        {
            this.Initialize();
        }

        return new SqliteCacheConnection() { Connection = connection };
    }

    private int ExecNonQueryLeaveOpen(string sql, Dictionary<string, string> parameters, SqliteCacheConnection connection)
    {
        var result = -1;

        try
        {
            using var cmd = new SQLiteCommand(sql, connection.connection);
            if (parameters is not null)
            {
                cmd.Prepare();
                foreach (var param in parameters)
                {
                    cmd.Parameters.AddWithValue(param.Key, param.Value);
                }
            }

            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Executing: \"{sql}\"", Utils.GetCurrentMethod(), sql);
            result = cmd.ExecuteNonQuery();
        }
        catch (Exception error)
        {
            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }

        return result;
    }

    private async Task<int> ExecNonQueryLeaveOpenAsync(string sql, Dictionary<string, string> parameters, SqliteCacheConnection conn)
    {
        var result = -1;

        try
        {
            using var cmd = new SQLiteCommand(sql, conn.connection);
            if (parameters is not null)
            {
                cmd.Prepare();
                foreach (var param in parameters)
                {
                    cmd.Parameters.AddWithValue(param.Key, param.Value);
                }
            }

            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Executing: \"{sql}\"", Utils.GetCurrentMethod(), sql);
            result = await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
        }
        catch (Exception error)
        {
            if (error.IsNoDataError())
            {
                return 0;
            }

            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }

        return result;
    }

    internal int ExecNonQuery(string sql, Dictionary<string, string> parameters = null, SqliteCacheConnection connection = null)
    {
        var result = -1;

        try
        {
            if (connection is not null)
            {
                result = this.ExecNonQueryLeaveOpen(sql, parameters, connection);
            }
            else
            {
                using var conn = this.CreateConnection();
                result = this.ExecNonQueryLeaveOpen(sql, parameters, (SqliteCacheConnection)conn);
            }
        }
        catch (Exception error)
        {
            if (error.IsNoDataError())
            {
                return 0;
            }

            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }

        return result;
    }

    internal async Task<int> ExecNonQueryAsync(string sql, Dictionary<string, string> parameters = null, SqliteCacheConnection connection = null)
    {
        var result = -1;

        try
        {
            if (connection is not null)
            {
                result = await this.ExecNonQueryLeaveOpenAsync(sql, parameters, connection).ConfigureAwait(false);
            }
            else
            {
                using var localConn = await this.CreateConnectionAsync().ConfigureAwait(false);
                result = await this.ExecNonQueryLeaveOpenAsync(sql, parameters, (SqliteCacheConnection)localConn).ConfigureAwait(false);
            }
        }
        catch (Exception error)
        {
            if (error.IsNoDataError())
            {
                return 0;
            }

            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }

        return result;
    }

    /// <summary>
    /// Initializes the cache provider.
    /// </summary>
    public void Initialize()
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        this.initializationSync.Wait();
        try
        {
            if (this.initialized)
            {
                return;
            }

            this.InitializeCommon();
            initialized = true;
            this.ClearTables();
            var sql = @"SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY 1";
            using (var tran = this.DbConnection.BeginTransaction())
            {
                try
                {
                    using (var cmd = new SQLiteCommand(sql, this.DbConnection))
                    {
                        cmd.Transaction = tran;
                        using var reader = cmd.ExecuteReader();
                        List<ICacheTable> dropList = new ();
                        while (reader.Read())
                        {
                            var name = reader["name"].ToString();
                            if (name.StartsWith(DataTablePrefix))
                            {
                                var dropName = name.Substring(DataTablePrefix.Length);
                                var newTable = this.CreateTable(dropName, false, this.CacheConnection);
                                if (newTable.Settings is not null)
                                {
                                    if (!newTable.Persistent)
                                    {
                                        dropList.Add(newTable);
                                    }
                                    else if (this.keepOpen)
                                    {
                                        tables.TryAdd(dropName, newTable);
                                    }
                                }
                            }
                        }

                        foreach (var table in dropList)
                        {
                            this.DropCache(table.Name, this.CacheConnection);
                            table.Dispose();
                        }
                    }

                    tran.Commit();
                    Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Vacuuming Db", Utils.GetCurrentMethod());
                    using (var cmd = this.DbConnection.CreateCommand())
                    {
                        cmd.CommandText = "vacuum;";
                        cmd.ExecuteNonQuery();
                    }

                    Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Done Vacuuming Db", Utils.GetCurrentMethod());
                    initialized = true;
                }
                catch (Exception)
                {
                    tran.Rollback();
                    initialized = false;
                    throw;
                }
            }
        }
        catch (Exception error)
        {
            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }
        finally
        {
            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} Done", Utils.GetCurrentMethod());
            this.initializationSync.Release();
        }
    }
    #endregion

    #region CacheTables

    /// <summary>
    /// Updates the list of tables maintained by the cache provider.
    /// </summary>
    /// <param name="newTable">Newly created table.</param>
    /// <returns>The table held in the list for that name.</returns>
    protected ICacheTable AddTableToTables(ICacheTable newTable)
    {
        if (!tables.TryAdd(newTable.Name, newTable))
        {
            if (tables.TryGetValue(newTable.Name, out var existingTable))
            {
                return existingTable;
            }
            else
            {
                Utils.Logger.LogError("Host | SqliteCacheProvider | {currentMethod} | Failed to add table locally. Table: \"{newTableName}\"", Utils.GetCurrentMethod(), newTable.Name);
            }
        }

        return newTable;
    }

    /// <summary>Makes sure the cache is ready for client use</summary>
    /// <param name="existingTable">Cache</param>
    /// <returns>The cache if it is ready, otherwise null</returns>
    private ICacheTable GetCacheCommonResult(ICacheTable existingTable)
    {
        if (existingTable.Settings is null)
        {
            Utils.Logger.LogError("Host | SqliteCacheProvider | {currentMethod} | Table not found: \"{existingTableTableName}\"", Utils.GetCurrentMethod(), existingTable.TableName);
            existingTable.Dispose();
            existingTable = null;
        }

        return existingTable;
    }

    /// <summary>Gets the cache for the specified id.</summary>
    /// <param name="name">Name of cache</param>
    /// <param name="create">whether to create the cache if it doesn't exist</param>
    /// <param name="connection">Optional - allows you to pass in an existing connection</param>
    /// <returns>The cache table for the requested cache</returns>
    public ICacheTable GetCache(string name, bool create = true, ICacheConnection connection = null)
    {
        if (this.keepOpen && !create)
        {
            if (tables.TryGetValue(name, out var cacheTable))
            {
                return cacheTable;
            }

            return null;
        }

        var table = this.CreateTable(name, create, connection);
        return this.GetCacheCommonResult(table);
    }

    /// <summary>"Gets the cache for the specified id asynchronously."</summary>
    /// <param name="name">"name of cache"</param>
    /// <param name="create">"whether to create the cache if it doesn't exist"</param>
    /// <param name="connection">"optional - allows you to pass in an existing connection"</param>
    /// <returns>"the cache table for the requested cache"</returns>
    public async Task<ICacheTable> GetCacheAsync(string name, bool create = true, ICacheConnection connection = null)
    {
        if (this.keepOpen && !create)
        {
            if (tables.TryGetValue(name, out var cacheTable))
            {
                return cacheTable;
            }

            return null;
        }

        var table = await this.CreateTableAsync(name, create, connection).ConfigureAwait(false);
        return this.GetCacheCommonResult(table);
    }

    #endregion

    #region CacheManager

    /// <summary>Creates the list (table names) to drop in the DropAll() method.</summary>
    /// <param name="dropHostOnlyTables">Whether to drop host (only) tables - ones prefixed with "$", too.</param>
    /// <returns>List of table names</returns>
    protected List<string> CreateDropCacheList(bool dropHostOnlyTables)
    {
        var dropList = new List<string>();

        if (this.keepOpen)
        {
            foreach (var name in tables.Keys)
            {
                if (dropHostOnlyTables || !name.StartsWith("$"))
                {
                    dropList.Add(name);
                }
            }
        }
        else
        {
            var sql = @"SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY 1";
            using (var tran = this.DbConnection.BeginTransaction())
            {
                try
                {
                    using (var cmd = new SQLiteCommand(sql, this.DbConnection))
                    {
                        cmd.Transaction = tran;
                        using var reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            var name = reader["name"].ToString();
                            if (name.StartsWith(DataTablePrefix))
                            {
                                var dropName = name.Substring(DataTablePrefix.Length);
                                if (dropHostOnlyTables || !dropName.StartsWith("$"))
                                {
                                    dropList.Add(dropName);
                                }
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
                }
            }
        }

        return dropList;
    }

    /// <summary>Clears the list of tables</summary>
    protected void ClearTables()
    {
        if (!this.keepOpen)
        {
            return;
        }

        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        foreach (var t in tables)
        {
            t.Value.Dispose();
        }

        tables.Clear();
    }

    /// <summary>Loads all persistent caches to perform operations including backup, restore, serialization, etc.</summary>
    /// <param name="includeNonPersistent">whether to load non-persistent tables</param>
    /// <returns>a dictionary with all the tables and recordsets</returns>
    public Dictionary<string, List<CacheRecord>> Serialize(bool includeNonPersistent = false)
        => this.SerializeAsync(includeNonPersistent).ConfigureAwait(false).GetAwaiter().GetResult();

    /// <summary>Loads all persistent caches to perform operations including backup, restore, serialization, etc.</summary>
    /// <param name="includeNonPersistent">whether to load non-persistent tables</param>
    /// <returns>a dictionary with all the tables and recordsets</returns>
    public async Task<Dictionary<string, List<CacheRecord>>> SerializeAsync(bool includeNonPersistent = false)
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());

        try
        {
            var results = new Dictionary<string, List<CacheRecord>>();

            var sql = @"SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY 1";
            using var cmd = new SQLiteCommand(sql, this.DbConnection);
            using var reader = await cmd.ExecuteReaderAsync().ConfigureAwait(false);
            while (await reader.ReadAsync().ConfigureAwait(false))
            {
                var name = reader["name"].ToString();
                if (name.StartsWith(DataTablePrefix) || name.StartsWith("$"))
                {
                    var cacheName = name.StartsWith(DataTablePrefix) ? name.Substring(DataTablePrefix.Length) : name;

                    var table = await this.CreateTableAsync(cacheName, false, this.CacheConnection).ConfigureAwait(false);
                    if (includeNonPersistent || table.Persistent)
                    {
                        results[cacheName] = await table.SerializeAsync(this.CacheConnection).ConfigureAwait(false);
                    }
                }
            }

            return results;
        }
        catch (Exception error)
        {
            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }
        finally
        {
            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} Done", Utils.GetCurrentMethod());
        }

        return null;
    }

    /// <summary>Creates a cache (if create is set to true) and returns the cache table</summary>
    /// <param name="name">Name of the table</param>
    /// <param name="create">Whether to create the table or not</param>
    /// <param name="connection">Connection to use</param>
    /// <returns>An initialized cache table</returns>
    public ICacheTable CreateTable(string name, bool create, ICacheConnection connection)
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Cache: \"{name}\"", Utils.GetCurrentMethod(), name);
        if (this.keepOpen && tables.TryGetValue(name, out var cachedTable))
        {
            return cachedTable;
        }

        var newTable = new SqliteCacheTable(this, name, this.keepOpen ? connection : null);
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | New Table: \"{newTableTableName}\" | Create: {create}", Utils.GetCurrentMethod(), newTable.TableName, create);
        newTable.Open(create, connection);

        if (create && this.keepOpen)
        {
            return this.AddTableToTables(newTable);
        }

        return newTable;
    }

    /// <summary>Creates a cache and returns the cache table</summary>
    /// <param name="name">Name of the table</param>
    /// <param name="create">Whether to create the table or not</param>
    /// <param name="connection">Connection to use</param>
    /// <returns>An initialized cache table</returns>
    public async Task<ICacheTable> CreateTableAsync(string name, bool create, ICacheConnection connection)
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Cache: \"{name}\", create: {create}", Utils.GetCurrentMethod(), name, create);
        if (this.keepOpen && tables.TryGetValue(name, out var cachedTable))
        {
            return cachedTable;
        }

        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Cache: \"{name}\" | Create: {create}", Utils.GetCurrentMethod(), name, create);

        var newTable = new SqliteCacheTable(this, name, this.keepOpen ? connection : null);

        await newTable.OpenAsync(create, connection).ConfigureAwait(false);

        if (this.keepOpen & create)
        {
            return this.AddTableToTables(newTable);
        }

        return newTable;
    }

    /// <summary>Returns variables used by DropCache methods.</summary>
    /// <param name="name">Name of the cache to drop.</param>
    /// <param name="connection">A connection.</param>
    /// <returns>The connection to use, the quoted prefixed table name and whether the connection must be closed afterwards.</returns>
    private (SqliteCacheConnection, string, bool) DropCacheCommon(string name, ICacheConnection connection)
    {
        var localClose = false;
        if (this.keepOpen)
        {
            var removedTable = tables.TryRemove(name, out var cachedTable);
            if (!removedTable)
            {
                Utils.Logger.LogDebug("Host | CacheManager | {currentMethod} | {name} | local table not present", Utils.GetCurrentMethod(), name);
            }

            if (connection is null && cachedTable is not null)
            {
                connection = (SqliteCacheConnection)cachedTable.Connection;
                localClose = connection is not null;
            }
        }

        connection ??= this.CacheConnection;
        return ((SqliteCacheConnection)connection, "\"" + (DataTablePrefix + name).Replace("\"", "\"\"") + "\"", localClose);
    }

    /// <summary>Drops and removes the specified cache from the data context (if the cache exists in the context)</summary>
    /// <param name="name">name of the cache to drop</param>
    /// <param name="connection">Connection to use</param>
    /// <returns>1:success, 0:does not exist or failed, -1:fail</returns>
    public int DropCache(string name, ICacheConnection connection = null)
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        var (cn, prefixedName, closeConnection) = this.DropCacheCommon(name, connection);

        try
        {
            var result = this.ExecNonQuery("DROP TABLE IF EXISTS " + prefixedName, null, cn);
            return result == -1 ? 0 : 1;
        }
        catch (Exception error)
        {
            if (error.IsNoDataError())
            {
                return 0;
            }

            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }
        finally
        {
            if (closeConnection)
            {
                cn?.Dispose();
            }
        }

        return -1;
    }

    /// <summary>Drops and removes the specified cache from the data context (if the cache exists in the context)</summary>
    /// <param name="name">Name of the cache to drop</param>
    /// <param name="connection">"optional - a connection to use"</param>
    /// <returns>1:success, 0:does not exist or failed, -1:fail</returns>
    public async Task<int> DropCacheAsync(string name, ICacheConnection connection = null)
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());

        var (localConnection, prefixedName, closeConnection) = this.DropCacheCommon(name, connection);

        try
        {
            var result = await this.ExecNonQueryAsync("DROP TABLE IF EXISTS " + prefixedName, null, localConnection).ConfigureAwait(false);

            return result == -1 ? 0 : 1;
        }
        catch (Exception error)
        {
            if (error.IsNoDataError())
            {
                return 0;
            }

            Utils.Logger.LogError(error, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        }
        finally
        {
            if (closeConnection)
            {
                localConnection?.Dispose();
            }
        }

        return -1;
    }

    /// <summary>Returns variables used by DropAll methods.</summary>
    /// <param name="dropHostOnlyTables">Whether to drop host (only) tables - ones prefixed with "$", too.</param>
    /// <param name="connection">A connection.</param>
    /// <returns>The list of cache names to drop and the connection to use.</returns>
    private (List<string>, SqliteCacheConnection) DropAllCommon(bool dropHostOnlyTables, ICacheConnection connection)
    {
        var dropList = this.CreateDropCacheList(dropHostOnlyTables);
        var localSqliteConnection = (SqliteCacheConnection)connection;
        localSqliteConnection ??= this.CacheConnection;
        return (dropList, localSqliteConnection);
    }

    /// <summary>Removes all tables and their contents.</summary>
    /// <param name="dropHostOnlyTables">"whether to drop host (only) tables - ones prefixed with "$", too."</param>
    /// <param name="connection">"optional - a connection to use"</param>
    public void DropAll(bool dropHostOnlyTables = false, ICacheConnection connection = null)
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        if (this.keepOpen && tables.Count == 0)
        {
            return;
        }

        var (dropList, localSqliteConnection) = this.DropAllCommon(dropHostOnlyTables, connection);

        using (var tran = localSqliteConnection.connection.BeginTransaction())
        {
            foreach (string name in dropList)
            {
                this.DropCache(name, localSqliteConnection);
            }

            tran.Commit();
        }
    }

    /// <summary>Removes all tables and their contents asynchronously</summary>
    /// <param name="dropHostOnlyTables">Whether to drop host (only) tables - ones prefixed with "$", too.</param>
    /// <param name="connection">A connection to use</param>
    public async Task DropAllAsync(bool dropHostOnlyTables = false, ICacheConnection connection = null)
    {
        Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
        if (this.keepOpen && tables.Count == 0)
        {
            return;
        }

        if (connection is null && this.Connection is null)
        {
            connection = await this.CreateConnectionAsync().ConfigureAwait(false);
            this.Connection = connection;
            connection = this.Connection;
        }

        var (tableList, localSqliteConnection) = this.DropAllCommon(dropHostOnlyTables, connection);

        localSqliteConnection ??= (SqliteCacheConnection)await this.CreateConnectionAsync().ConfigureAwait(false);

        using (var tran = localSqliteConnection.connection.BeginTransaction())
        {
            foreach (var name in tableList)
            {
                await this.DropCacheAsync(name, localSqliteConnection).ConfigureAwait(false);
            }

            tran.Commit();
        }
    }
    #endregion
}
