/*
 * Stores named cache records in one SQLite table per cache, each row holding a case-insensitive
 * unique name, a content hash, an owner, a last-modified text stamp and a HubData blob. Open or
 * OpenAsync loads the reserved "$config" row into Settings and, when asked to create, makes the
 * table and writes that row. Reads, deletes and existence checks turn glob-style names into SQL
 * patterns through FormatMatchString, while writes bind their values through AddCommonParameters
 * and run either an upsert or a hash-guarded update. Most operations use the connection passed in
 * when there is one, otherwise the table's own Connection, which is created lazily from the
 * provider and kept for later calls. Most methods catch and log exceptions and return null, an
 * empty list, false, default or -1 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;

namespace EvviNo.Hub.Sdk.ClientPlatform.SqliteCache
{
    /// <summary>
    /// Each instance binds one cache name to one table; TableName comes from the base class and is
    /// spliced into the SQL text, because SQLite cannot bind identifiers as parameters.
    /// </summary>
    public class SqliteCacheTable : CacheTableBase, ICacheTable, IDisposable
    {
        /// <summary>
        /// The SQL texts are built once in the constructor from TableName and reused by every
        /// command that needs them.
        /// </summary>
        private readonly string _addSql;
        /// <summary>
        /// Inserts a new row or, when the name already exists (case-insensitively, through the
        /// UNIQUE NOCASE column), overwrites it only if the stored hash differs, so an unchanged
        /// record reports 0 affected rows.
        /// </summary>
        private readonly string _upsertSql;
        private readonly string _updateSql;
        /// <summary>
        /// Exact, case-insensitive name match with no wildcard translation and no "$config"
        /// exclusion, so it can return the settings row.
        /// </summary>
        private readonly string _getRecordSql;
        /// <summary>
        /// The column order here fixes the reader indexes used by ExtractRecord and SerializeAsync:
        /// 0 id, 1 name, 2 hash, 3 owner, 4 last_modified, 5 data.
        /// </summary>
        private readonly string _createSql;
        private readonly SqliteCacheProvider provider;
        /// <summary>
        /// Asks the provider for a connection the first time none is set and stores it in
        /// Connection, so later calls reuse the same one; the cast requires the provider to hand
        /// back a SqliteCacheConnection.
        /// </summary>
        private SqliteCacheConnection sqliteCacheConnection
        {
            get
            {
                if (Connection == null)
                {
                    Connection = provider.CreateConnection();
                }

                return (SqliteCacheConnection)Connection;
            }
        }

        /// <summary>
        /// Same lazy creation as above, then unwraps the underlying SQLiteConnection that commands
        /// are bound to.
        /// </summary>
        private SQLiteConnection sqliteConnection
        {
            get
            {
                if (Connection == null)
                {
                    Connection = provider.CreateConnection();
                }

                return (SQLiteConnection)Connection?.Connection;
            }
        }

        /// <summary>
        /// The provider must be a SqliteCacheProvider or the cast throws; cacheConnection may be
        /// null, in which case a connection is created on first use. No SQL runs here, so the table
        /// need not exist until Open is called with create set.
        /// </summary>
        internal SqliteCacheTable(ICacheProvider provider, string name, ICacheConnection cacheConnection = null) : base(name)
        {
            this.provider = (SqliteCacheProvider)provider;
            Connection = cacheConnection;
            // IF NOT EXISTS makes this statement harmless on an existing table; id INTEGER PRIMARY
            // KEY aliases the SQLite rowid, and the NOCASE unique name makes "Foo" and "foo" the
            // same record.
            _createSql = string.Concat("CREATE TABLE IF NOT EXISTS ", TableName, @" (
                                                        id INTEGER PRIMARY KEY, 
                                                        name TEXT NOT NULL UNIQUE COLLATE NOCASE,
                                                        hash TEXT NOT NULL,
                                                        owner TEXT NOT NULL,
                                                        last_modified TEXT NOT NULL,
                                                        data BLOB NOT NULL
                                                        );");
            _addSql = string.Concat("INSERT INTO ", TableName, " (name, hash, owner, last_modified, data) VALUES (@name, @hash, @owner, @lastModified, @data);");
            _upsertSql = string.Concat("INSERT INTO ", TableName, " (name, last_modified, hash, owner, data) VALUES (@name, @lastModified, @hash, @owner, @data) " +
                                     "ON CONFLICT(name) DO UPDATE SET last_modified=@lastModified, hash=@hash, owner=@owner, data=@data WHERE hash <> @hash");
            _updateSql = string.Concat("UPDATE ", TableName, "  SET last_modified=@lastModified, hash=@hash, owner=@owner, data=@data WHERE name=@name COLLATE NOCASE");
            _getRecordSql = string.Concat("SELECT * FROM ", TableName, " WHERE name=@name COLLATE NOCASE");

        }

        public override string DataTablePrefix => SqliteCacheProvider.DataTablePrefix;

        private string GenerateDeleteQuery(string tableName, string matchOperator, string escapeString)
        {
            Expression<Func<string>> queryString = () =>
              string.Format("DELETE FROM {0} WHERE name {1} @name{2} COLLATE NOCASE", tableName, matchOperator, escapeString);
            return queryString.Compile().Invoke();
        }


        /// <summary>
        /// Returns an open reader over selectFields for every row except "$config", filtered by the
        /// name pattern; the caller owns the reader and must dispose it, while the command itself
        /// is disposed before the reader is handed back.
        /// </summary>
        private async Task<DbDataReader> GetReaderAsync(string selectFields, string name, ICacheConnection connection = null)
        {
            name = FormatMatchString(name, out var matchOperator, out var escapeString);
            Expression<Func<string>> queryString = () =>
                                                    string.Format("SELECT {0} FROM {1} WHERE name <> '$config'", selectFields, TableName);
            var query = queryString.Compile().Invoke();

            // FormatMatchString turns null or empty into "*" and never returns an empty string, so
            // this filter clause is appended on every call.
            if (!name.IsNullOrEmpty())
            {
                query += $" AND name {matchOperator} @name{escapeString}";
            }

            // Uses the passed connection's underlying SQLiteConnection when one is given,
            // otherwise the table's lazily created one.
            var cmd = new SQLiteCommand(query, (SQLiteConnection)connection?.Connection ?? sqliteConnection);
            if (!name.IsNullOrEmpty())
            {
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@name", name);
            }

            var reader = await cmd.ExecuteReaderAsync().ConfigureAwait(false);
            cmd.Dispose();
            return reader;

        }
        
        /// <summary>
        /// Passes null as the third argument of the four-argument SetData overload.
        /// </summary>
        public override int SetData<T>(string name, T data, ICacheConnection connection = null) => this.SetData(name, data, null, connection);

        public override Task<int> SetDataAsync<T>(string name, T data, ICacheConnection connection = null) => this.SetDataAsync(name, data, null, connection);

        public override T GetData<T>(string name, ICacheConnection connection = null) => DataCacheExtensions.GetData<T>(this, name, connection);

        public override Task<T> GetDataAsync<T>(string name, ICacheConnection connection = null)
        {
            return DataCacheExtensions.GetDataAsync<T>(this, name, connection);
        }

        /// <summary>
        /// Returns true once Settings is loaded or freshly created. With create false and no
        /// "$config" row read, Settings stays null and false is returned; an exception is logged
        /// and the result is still decided by Settings.
        /// </summary>
        internal bool Open(bool create, ICacheConnection connection)
        {
            try
            {
                // A caller-supplied connection wins; otherwise the table's own connection is
                // created on demand. Either one must be a SqliteCacheConnection.
                var cxn = (SqliteCacheConnection)connection ?? sqliteCacheConnection;

                if (cxn.connection.State != ConnectionState.Open)
                {
                    cxn.connection.Open();
                }

                // A null result here is what sends the method down the create path.
                Settings = GetData<CacheSettings>("$config", cxn);
                if (Settings == null)
                {
                    if (create)
                    {
                        var res = false;
                        using (var cmd = new SQLiteCommand(_createSql, cxn.connection))
                        {
                            var result = cmd.ExecuteNonQuery();
                            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Create Table Result: {result}", Utils.GetCurrentMethod(), result);
                            // The config row is inserted unless the create statement reported
                            // exactly one affected row; a result of 0, for instance, leads to
                            // InitializeConfigRecord.
                            res = result == 1;
                        }

                        if (!res)
                        {
                            InitializeConfigRecord(cxn.connection);
                        }

                        // Settings gets in-memory defaults whether or not the insert above ran;
                        // the inserted row also holds a freshly constructed CacheSettings.
                        Settings = new CacheSettings();
                    }
                }
                
            }

            catch (Exception ex) { Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod()); }

            return Settings != null;
        }
        
        /// <summary>
        /// Same flow as Open, but when neither a connection argument nor a stored Connection exists
        /// it first creates one through CreateConnectionAsync(true), so the lazy property below
        /// finds it already set.
        /// </summary>
        internal async Task<bool> OpenAsync(bool create, ICacheConnection connection)
        {
            try
            {
                SqliteCacheConnection cxn;
                if (connection == null && Connection == null)
                {
                    this.Connection = await this.provider.CreateConnectionAsync(true).ConfigureAwait(false);
                }

                cxn = (SqliteCacheConnection)connection ?? sqliteCacheConnection;

                if (cxn.connection.State != ConnectionState.Open)
                {
                    await cxn.connection.OpenAsync().ConfigureAwait(false);
                }

                Settings = await GetDataAsync<CacheSettings>("$config", cxn).ConfigureAwait(false);
                if (Settings == null)
                {
                    if (create)
                    {
                        var res = false;
                        using (var cmd = new SQLiteCommand(_createSql, cxn.connection))
                        {
                            var result = await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Result: {result}", Utils.GetCurrentMethod(), result);
                            res = result == 1;
                        }

                        if (!res)
                        {
                            await InitializeConfigRecordAsync(cxn.connection).ConfigureAwait(false);
                        }

                        Settings = new CacheSettings();
                    }
                }

            }

            catch (Exception ex) { Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod()); }

            return Settings != null;
        }

        /// <summary>
        /// Writes the reserved "$config" row, owned by "$admin", holding default CacheSettings as
        /// HubData. It uses the plain INSERT, so an existing "$config" row raises a UNIQUE
        /// violation that propagates to the caller's catch block.
        /// </summary>
        private void InitializeConfigRecord(SQLiteConnection connection)
        {
            Utils.Logger.LogDebug("{currentMethod}", Utils.GetCurrentMethod());
            using (var cmd = new SQLiteCommand(_addSql, connection ?? sqliteConnection))
            {
                // DataBytes is not set here, so AddCommonParameters calls PrepareRecord before
                // binding hash and data.
                CacheRecord record = new CacheRecord
                {
                    Name = "$config",
                    Owner = "$admin",
                    Data = new CacheSettings().ToHubData()
                };
                AddCommonParameters(cmd, record);
                var result = cmd.ExecuteNonQuery();
                Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Insert config Result: {result}", Utils.GetCurrentMethod(), result);
            }
        }

        /// <summary>
        /// Async twin of InitializeConfigRecord, with the same row and the same behaviour when the
        /// row already exists.
        /// </summary>
        private async Task InitializeConfigRecordAsync(SQLiteConnection connection)
        {
            Utils.Logger.LogDebug("{currentMethod}", Utils.GetCurrentMethod());
            using (var cmd = new SQLiteCommand(_addSql, connection ?? sqliteConnection))
            {
                CacheRecord record = new CacheRecord
                {
                    Name = "$config",
                    Owner = "$admin",
                    Data = new CacheSettings().ToHubData()
                };

                AddCommonParameters(cmd, record);
                var result = await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Result: {result}", Utils.GetCurrentMethod(), result);
            }
        }
        
        /// <summary>
        /// Deletes every row except "$config", so the table and its settings survive; returns the
        /// count provider.ExecNonQuery reports. It uses the argument or the stored Connection
        /// directly, without the lazy creation the other methods use.
        /// </summary>
        public int PurgeAllRecords(ICacheConnection connection = null)
        {
            Expression<Func<string>> query = () =>
                string.Format("DELETE FROM {0} where name <> '$config'", TableName);
            var queryString = query.Compile().Invoke();
            return provider.ExecNonQuery(queryString, null, (SqliteCacheConnection)(connection ?? Connection));
        }

        /// <summary>
        /// Maps a SELECT * row by position, following the CREATE column order; last_modified is
        /// parsed back from text with DateTime.Parse and the blob stream is parsed into HubData by
        /// its Parser.
        /// </summary>
        private CacheRecord ExtractRecord(DbDataReader reader)
        {
            CacheRecord record = new CacheRecord
            {
                Name = reader.GetString(1),
                Hash = reader.GetString(2),
                Owner = reader.GetString(3),
                LastModified = DateTime.Parse(reader.GetString(4)),
                Data = HubData.Parser.ParseFrom(reader.GetStream(5))
            };

            return record;
        }

        /// <summary>
        /// Binds the five parameters shared by the insert, upsert and update statements.
        /// PrepareRecord runs only when DataBytes is still null, and before Hash and DataBytes are
        /// read, so a record whose bytes are already set is bound as it stands. A null owner is
        /// stored as an empty string because the owner column is NOT NULL.
        /// </summary>
        private void AddCommonParameters(SQLiteCommand cmd, CacheRecord record)
        {
            cmd.Prepare();
            cmd.Parameters.AddWithValue("@name", record.Name);

            if (record.DataBytes == null)
            {
                record.PrepareRecord();
            }
            cmd.Parameters.AddWithValue("@hash", record.Hash);
            cmd.Parameters.AddWithValue("@owner", record.Owner ?? "");
            cmd.Parameters.AddWithValue("@lastModified", record.LastModified);
            cmd.Parameters.AddWithValue("@data", record.DataBytes);
        }

        /// <summary>
        /// Translates a glob-style name into a SQL pattern: '*' becomes '%', '?' becomes '_', and a
        /// literal '_' is escaped as '\_' with an ESCAPE clause so it stops matching any single
        /// character. When the loop runs, "log_*" gives "log\_%", matchOperator " LIKE" and
        /// escapeString " ESCAPE '\'". Null or empty input is treated as "*".
        /// </summary>
        public static string FormatMatchString(string name, out string matchOperator, out string escapeString)
        {
            if (name.IsNullOrEmpty())
            {
                name = "*";
            }
            bool hasWildCards = false;
            escapeString = string.Empty;
            // Names containing none of RegistrationItem.WildCards skip the loop entirely and are
            // compared with plain equality.
            if (name.IndexOfAny(RegistrationItem.WildCards) < 0)
            {
                matchOperator = "=";
                return name;
            }
            var filter = new StringBuilder();

            for (int i = 0; i < name.Length; i++)
            {
                var c = name[i];
                switch (c)
                {
                    case '*':
                        hasWildCards = true;
                        filter.Append('%');
                        break;
                    case '?':
                        hasWildCards = true;
                        filter.Append('_');
                        break;
                    // An underscore is itself a LIKE wildcard, so it is escaped to stay literal;
                    // it still forces LIKE because only LIKE honours the ESCAPE clause.
                    case '_':
                        hasWildCards = true;
                        escapeString = " ESCAPE '\\'";
                        filter.Append("\\_");
                        break;
                    default:
                        filter.Append(c);
                        break;
                }
            }

            // If the loop met no '*', '?' or '_', every character was copied through unchanged and
            // the comparison falls back to "=".
            matchOperator = hasWildCards ? " LIKE" : "=";
            return filter.ToString();
        }

        /// <summary>
        /// Deletes rows whose names match the pattern, case-insensitively, and returns the
        /// provider's count. The query has no "$config" exclusion, unlike PurgeAllRecords, so a
        /// broad pattern can remove the settings row too.
        /// </summary>
        public int DeleteRecords(string name, ICacheConnection connection = null)
        {
            name = FormatMatchString(name, out var matchOperator, out var escapeString);

            var query = GenerateDeleteQuery(TableName, matchOperator, escapeString);

            return provider.ExecNonQuery(query, new Dictionary<string, string>() { { "@name", name } }, (SqliteCacheConnection)(connection ?? Connection));

        }

        /// <summary>
        /// Async counterpart of DeleteRecords with the same pattern handling and the same
        /// connection choice.
        /// </summary>
        public Task<int> DeleteRecordsAsync(string name, ICacheConnection connection = null)
        {
            name = FormatMatchString(name, out var matchOperator, out var escapeString);

            var query = GenerateDeleteQuery(TableName, matchOperator, escapeString);

            return provider.ExecNonQueryAsync(query, new Dictionary<string, string>() { { "@name", name } }, (SqliteCacheConnection)(connection ?? Connection));
        }

        /// <summary>
        /// Synchronous wrapper that blocks the calling thread until ListRecordNamesAsync completes.
        /// </summary>
        public List<string> ListRecordNames(string name = null, ICacheConnection connection = null) 
            => ListRecordNamesAsync(name, connection).ConfigureAwait(false).GetAwaiter().GetResult();

        /// <summary>
        /// Reads only the name column for rows matching the pattern, excluding "$config". Errors
        /// that IsNoDataError recognizes are swallowed silently and others are logged; either way
        /// the names read so far are returned.
        /// </summary>
        public async Task<List<string>> ListRecordNamesAsync(string name, ICacheConnection connection = null)
        {
            Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Filter: {name}", Utils.GetCurrentMethod(), name);
            var results = new List<string>();
            try
            {
                using (var reader = await GetReaderAsync("name", name, connection).ConfigureAwait(false))
                {
                    while (await reader.ReadAsync().ConfigureAwait(false))
                    {
                        var recordName = reader.GetString(0);
                        results.Add(recordName);
                    }
                }
                Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Filter (formatted): {name} | Result: {resultsCount}", Utils.GetCurrentMethod(), name, results.Count);
            }

            catch (Exception ex)
            {
                if (!ex.IsNoDataError())
                {
                    Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
                }
            }

            return results;
        }

        public override List<CacheRecord> GetRecords(string name, ICacheConnection connection = null) =>
            GetRecordsAsync(name, connection).ConfigureAwait(false).GetAwaiter().GetResult();

        /// <summary>
        /// Synchronous wrapper that blocks until SerializeAsync completes.
        /// </summary>
        public List<CacheRecord> Serialize(ICacheConnection connection = null) =>
            SerializeAsync(connection).ConfigureAwait(false).GetAwaiter().GetResult();

        /// <summary>
        /// Dumps every row, including "$config". Unlike ExtractRecord it copies the blob into
        /// DataBytes without parsing it, so Data stays unset on the returned records.
        /// </summary>
        public async Task<List<CacheRecord>> SerializeAsync(ICacheConnection connection = null)
        {
            var results = new List<CacheRecord>();
            try
            {
                Expression<Func<string>> query = () =>
                    string.Format("SELECT * FROM {0}", TableName);
                var queryString = query.Compile().Invoke();
                using (var cmd = new SQLiteCommand(queryString, (SQLiteConnection)connection?.Connection ?? sqliteConnection))
                using (var reader = await cmd.ExecuteReaderAsync().ConfigureAwait(false))
                {
                    while (await reader.ReadAsync().ConfigureAwait(false))
                    {
                        CacheRecord record = new CacheRecord
                        {
                            Name = reader.GetString(1),
                            Hash = reader.GetString(2),
                            Owner = reader.GetString(3),
                            LastModified = DateTime.Parse(reader.GetString(4))
                        };
                        var stream = reader.GetStream(5);
                        // The blob length is cast to int, and the whole stream is read in one
                        // ReadBytes call.
                        record.DataBytes = new BinaryReader(stream).ReadBytes((int)stream.Length);
                        results.Add(record);
                    }
                }

            }
            catch (Exception ex)
            {
                if (!ex.IsNoDataError())
                {
                    Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
                }
            }
            return results;
        }

        public void MigrateRecords(ICacheConnection connection = null)
        {
        }

        /// <summary>
        /// Returns full records for names matching the pattern, excluding "$config". An exception
        /// from one row ends the loop, and the records gathered up to then are still returned.
        /// </summary>
        public override async Task<List<CacheRecord>> GetRecordsAsync(string name, ICacheConnection connection = null)
        {
            var results = new List<CacheRecord>();
            try
            {
                using (var reader = await GetReaderAsync("*", name, connection).ConfigureAwait(false))
                {
                    while (await reader.ReadAsync().ConfigureAwait(false))
                    {
                        var record = ExtractRecord(reader);
                        if (record != null)
                        {
                            results.Add(record);
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                if (!ex.IsNoDataError())
                {
                    Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
                }
            }

            return results;
        }

        /// <summary>
        /// Exact-name, case-insensitive lookup without wildcard translation; returns null when no
        /// row exists or on any error, logging only errors that IsNoDataError does not recognize.
        /// Unlike GetRecords, it can return the "$config" row.
        /// </summary>
        public CacheRecord GetRecord(string name, ICacheConnection connection = null)
        {
            try
            {
                using (var cmd = new SQLiteCommand(_getRecordSql, (SQLiteConnection)connection?.Connection ?? sqliteConnection))
                {
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@name", name);

                    // SingleRow is enough because the unique name allows at most one match.
                    using (var reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        var hasData = reader.Read();

                        var cacheRecord = hasData ? ExtractRecord(reader) : null; return cacheRecord;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.IsNoDataError())
                {
                    return null;
                }
                Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return null;
        }

        /// <summary>
        /// Async twin of GetRecord with the same null-on-miss and null-on-error results.
        /// </summary>
        public async Task<CacheRecord> GetRecordAsync(string name, ICacheConnection connection = null)
        {
            try
            {
                using (var cmd = new SQLiteCommand(_getRecordSql, (SQLiteConnection)connection?.Connection ?? sqliteConnection))
                {
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@name", name);

                    using (var reader = await cmd.ExecuteReaderAsync(CommandBehavior.SingleRow).ConfigureAwait(false))
                    {
                        var hasData = await reader.ReadAsync().ConfigureAwait(false);
                        return hasData ? ExtractRecord(reader) : null;
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.IsNoDataError())
                {
                    return null;
                }
                Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return null;
        }

        /// <summary>
        /// Reads one column of one record by exact name. The field name is interpolated into the
        /// SQL text, so it must be a plain identifier: "hash" or "last_modified" pass the pattern,
        /// while anything with spaces, quotes or punctuation is rejected with a warning and
        /// default.
        /// </summary>
        public async Task<T> GetRecordFieldAsync<T>(string name, string field, ICacheConnection connection = null)
        {
            try
            {
                if (field == null || !Regex.IsMatch(field, "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    Utils.Logger.LogWarning("Host | SqliteCacheProvider | {currentMethod} | {name} | Invalid field", Utils.GetCurrentMethod(), name);
                    return default;
                }

                Expression<Func<string>> queryString = () =>
                    string.Format("SELECT {0} FROM {1} WHERE name=@name COLLATE NOCASE", field, TableName);
                var query = queryString.Compile().Invoke();

                using (var cmd = new SQLiteCommand(query, (SQLiteConnection)connection?.Connection ?? sqliteConnection))
                {
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@name", name);

                    using (var reader = await cmd.ExecuteReaderAsync(CommandBehavior.SingleRow).ConfigureAwait(false))
                    {
                        if (!await reader.ReadAsync().ConfigureAwait(false))
                        {
                            return default;
                        }
                        // This is an unboxing cast, so T must be the exact runtime type of the
                        // stored value, such as string for a TEXT column; otherwise the
                        // InvalidCastException is caught and logged, and default is returned.
                        return (T)reader[0];
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.IsNoDataError())
                {
                    Utils.Logger.LogWarning("Host | SqliteCacheProvider | {currentMethod} | {name} | Table not present", Utils.GetCurrentMethod(), name);
                    return default;
                }

                Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return default;
        }

        /// <summary>
        /// Upsert that returns the affected-row count: 1 for a new row or a changed one, 0 when the
        /// stored hash already equals the record's hash, and -1 after a logged exception.
        /// </summary>
        public int SetRecord(CacheRecord record, ICacheConnection connection = null)
        {
            try
            {
                using (var cmd = new SQLiteCommand(_upsertSql, (SQLiteConnection)connection?.Connection ?? sqliteConnection))
                {
                    AddCommonParameters(cmd, record);
                    var result = cmd.ExecuteNonQuery();
                    Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Result: {result}", Utils.GetCurrentMethod(), result);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return -1;
        }

        /// <summary>
        /// Async twin of SetRecord with the same return codes.
        /// </summary>
        public async Task<int> SetRecordAsync(CacheRecord record, ICacheConnection connection = null)
        {
            try
            {
                using (var cmd = new SQLiteCommand(_upsertSql, (SQLiteConnection)connection?.Connection ?? sqliteConnection))
                {
                    AddCommonParameters(cmd, record);
                    var result = await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                    Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Result: {result}", Utils.GetCurrentMethod(), result);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return -1;
        }

        /// <summary>
        /// Updates an existing row and never inserts. Without existingDataHash the row is updated
        /// only if its stored hash differs from the new one; with it, the update succeeds only
        /// while the stored hash still equals existingDataHash.
        /// </summary>
        public async Task<int> UpdateRecordAsync(CacheRecord record, string existingDataHash = null, ICacheConnection connection = null)
        {
            try
            {
                string query;
                if (existingDataHash.IsNullOrEmpty())
                {
                    query = string.Concat(_updateSql, " AND hash <> @hash");
                }
                else
                {
                    query = string.Concat(_updateSql, " AND hash=@existing_hash");
                }

                // PrepareRecord runs before the hash comparison below rather than inside
                // AddCommonParameters.
                if (record.DataBytes == null)
                {
                    record.PrepareRecord();
                }

                // When the expected old hash already equals the new hash, nothing would change, so
                // 0 is returned without touching the database.
                if (!existingDataHash.IsNullOrEmpty() && existingDataHash == record.Hash)
                {
                    Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Record already matches expected hash.", Utils.GetCurrentMethod());
                    return 0;
                }

                var cxn = (SQLiteConnection)connection?.Connection ?? sqliteConnection;
                using (var cmd = new SQLiteCommand(query, cxn))
                {
                    AddCommonParameters(cmd, record);
                    if (!existingDataHash.IsNullOrEmpty())
                    {
                        cmd.Parameters.AddWithValue("@existing_hash", existingDataHash);
                    }

                    var result = await cmd.ExecuteNonQueryAsync().ConfigureAwait(false);
                    Utils.Logger.LogDebug("Host | SqliteCacheProvider | {currentMethod} | Result: {result}", Utils.GetCurrentMethod(), result);

                    // Return codes: the number of rows updated; 0 when nothing changed but a row
                    // with that name and expected hash exists; -1 when RecordExistsAsync finds
                    // none or on an exception. RecordExistsAsync treats record.Name as a pattern,
                    // so wildcard characters in it widen this check.
                    if (result == 0 && !existingDataHash.IsNullOrEmpty())
                    {
                        // check condition is to see if there is nothing to update, but the record does exist
                        var recordExists = await RecordExistsAsync(record.Name, existingDataHash, connection).ConfigureAwait(false);
                        if (!recordExists)
                        {
                            result = -1;
                        }
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return -1;
        }

        /// <summary>
        /// Synchronous wrapper that blocks until RecordExistsAsync completes.
        /// </summary>
        public bool RecordExists(string name, string dataHash = null, ICacheConnection connection = null)
                => RecordExistsAsync(name, dataHash, connection).ConfigureAwait(false).GetAwaiter().GetResult();

        public async Task<bool> RecordExistsAsync(string name, string dataHash = null, ICacheConnection connection = null)
        {
            try
            {
                name = FormatMatchString(name, out var matchOperator, out var escapeString);
                var dataCondition = dataHash.IsNullOrEmpty() ? "" : " AND hash=@hash";

                Expression<Func<string>> queryString = () =>
                    string.Format("SELECT 1 FROM {0} WHERE name {1} @name{2} COLLATE NOCASE {3}", TableName, matchOperator, escapeString, dataCondition);
                var query = queryString.Compile().Invoke();

                using (var cmd = new SQLiteCommand(query, (SQLiteConnection)connection?.Connection ?? sqliteConnection))
                {
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@name", name);
                    if (!dataHash.IsNullOrEmpty())
                    {
                        cmd.Parameters.AddWithValue("@hash", dataHash);
                    }

                    // SingleRow is enough because reading any one row proves the record exists.
                    using (var reader = await cmd.ExecuteReaderAsync(CommandBehavior.SingleRow).ConfigureAwait(false))
                    {
                        return await reader.ReadAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.IsNoDataError())
                {
                    return false;
                }
                Utils.Logger.LogError(ex, "Host | SqliteCacheProvider | {currentMethod}", Utils.GetCurrentMethod());
            }

            return false;
        }

        /// <summary>
        /// The explicit ICacheTable members forward to the inherited members, so the interface and
        /// the class expose the same state.
        /// </summary>
        ICacheConnection ICacheTable.Connection => Connection;
        string ICacheTable.Name => Name;
        CacheSettings ICacheTable.Settings => Settings;
        bool ICacheTable.Persistent { get => Persistent; set => Persistent = value; }
        string ICacheTable.TableName => TableName;

        void ICacheTable.SetPersistent(bool value, ICacheConnection connection) => base.SetPersistent(value, connection);

        Task ICacheTable.SetPersistentAsync(bool value, ICacheConnection connection) => base.SetPersistentAsync(value, connection);
    }
}
