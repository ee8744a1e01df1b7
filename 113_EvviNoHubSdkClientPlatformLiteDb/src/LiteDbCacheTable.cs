/*
 * Implements a cache table on top of LiteDB, where each record is a document in the collection
 * named TableName, matched by its `_id` against the escaped record name, and a reserved "$config"
 * record holds the table's CacheSettings. Open has to succeed before any call that passes no
 * connection. It creates or reopens the collection entity, stores it in a field, and reads or
 * writes the config record. Calls given a connection build a fresh entity for that connection
 * instead. Name filters with wildcards are turned by FormatMatchString into LIKE patterns for raw
 * LiteDB SQL, and writes compare content hashes to skip unchanged data or to update only when the
 * stored hash matches an expected one. Except MigrateRecords, the methods log failures and return
 * -1, null, false or default instead of throwing, and each Async variant runs its synchronous twin
 * on the thread pool.
 */
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

using LiteDB;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache
{
    /// <summary>
    /// Keeps the collection entity that Open builds and reuses it for every call made without an
    /// explicit connection, so Open is the required first call on a new instance.
    /// </summary>
    public class LiteDbCacheTable : CacheTableBase, ICacheTable, IDisposable
    {
        private const int Sha256HashCharLength = 64; // Len of SHA256/hex = 256/4= 64

        private readonly LiteDbCacheProvider provider;
        /// <summary>
        /// Null until Open succeeds, and never cleared afterwards; GetLiteDbCacheTable returns it
        /// whenever a caller passes no connection.
        /// </summary>
        private LiteDbCacheTableEntity cacheTable;

        /// <summary>
        /// The name is escaped before the base class sees it, so Name and TableName carry the
        /// escaped form. The cast of provider throws InvalidCastException if a provider of any
        /// other type is passed.
        /// </summary>
        public LiteDbCacheTable(ICacheProvider provider, string name) : base(CacheTableBase.EscapeName(name))
        {
            Connection    = provider.Connection;
            this.provider = (LiteDbCacheProvider)provider;
        }

        /// <summary>
        /// Uses the provider's static prefix, so every table of this provider shares the same
        /// prefix.
        /// </summary>
        public override string DataTablePrefix => LiteDbCacheProvider.DataTablePrefix;

        /// <summary>
        /// Returns true once the table is usable, false when create is false and the collection is
        /// missing, and false after logging any exception. A repeat call returns true at once,
        /// because cacheTable is already set.
        /// </summary>
        internal bool Open(bool create = true)
        {
            try
            {
                if (cacheTable != null)
                {
                    return true;
                }

                // The existence check happens before any entity is built, so the create=false
                // probe leaves nothing behind in the database.
                bool tableExists = ((LiteDbCacheConnection)Connection).connection.CollectionExists(TableName);
                Utils.Logger.Log(GetLogLevel(), @"Host | LiteDbCacheProvider | {currentMethod} | ""{tableName}"" | tableExists: {tableExists}",
                                 Utils.GetCurrentMethod("Open"), TableName, tableExists);

                if (tableExists)
                {
                    cacheTable = GetLiteDbCacheTable(Connection);
                    Utils.Logger.Log(GetLogLevel(), @"Host | LiteDbCacheProvider | {currentMethod} | ""{tableName}"" | table created/opened.",
                                     Utils.GetCurrentMethod("Open"), TableName);

                    // An existing table takes its settings from the stored "$config" record. If
                    // that record is missing or unreadable, the null check below falls back to
                    // defaults.
                    Settings = GetData<CacheSettings>("$config", Connection);
                    Utils.Logger.Log(GetLogLevel(), @"Host | LiteDbCacheProvider | {currentMethod} | ""{tableName}"" | settings retrieved.",
                                     Utils.GetCurrentMethod("Open"), TableName);
                }
                else if (!create) // We were just checking if it existed.
                {
                    return false;
                }

                // Also covers a brand-new table, where nothing has been read yet.
                if (Settings == null)
                {
                    Settings = new CacheSettings(); // Using the default settings
                }

                // Write settings if table was just created.
                if (!tableExists)
                {
                    // Check whether we were passed a cacheTable
                    if (cacheTable == null)
                    {
                        // Reached only for a new collection, since an already-set cacheTable
                        // returned early. It passes the table's own Connection, so a null
                        // Connection leaves cacheTable null and the insert below fails.
                        cacheTable = GetLiteDbCacheTable(Connection);
                    }

                    // Use the initialized settings
                    var record = new CacheRecord {Name = "$config", Owner = "$admin", Data = new CacheSettings().ToHubData()};
                    // The record's data is built from fresh default settings, not from Settings,
                    // so a new table always starts with the defaults on disk.
                    record.PrepareRecord();

                    Utils.Logger.Log(GetLogLevel(), @"Host | LiteDbCacheProvider | {currentMethod} | ""{tableName}"" | Table retrieved. Inserting config record.",
                                     Utils.GetCurrentMethod("Open"), TableName);
                    // InsertRecord swallows a duplicate-key error without logging it, so an
                    // existing "$config" only yields false here. Open still returns true whether
                    // the insert succeeded or not.
                    bool insertDone = InsertRecord(record, cacheTable);

                    // Might fail if $config has been Deleted while $settings have been recreated at the same time being offline
                    Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | InitializeConfigRecord: {configAdded}",
                                     Utils.GetCurrentMethod("Open"), Name, insertDone);
                }

                return true;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name}",
                                      Utils.GetCurrentMethod("Open"), Name);
            }

            return false;
        }

        /// <summary>
        /// A non-null connection gets a new entity on every call, bound to that connection. A null
        /// connection gets the cached entity from Open, which is null if Open never succeeded; the
        /// caller's later access then throws and lands in its own catch.
        /// </summary>
        private LiteDbCacheTableEntity GetLiteDbCacheTable(ICacheConnection connection)
        {
            if (connection != null)
            {
                return new LiteDbCacheTableEntity(connection, TableName);
            }

            return cacheTable;
        }

        /// <summary>
        /// Returns the number of deleted documents, or -1 after a logged exception.
        /// </summary>
        public int DeleteRecords(string name, ICacheConnection connection = null)
        {
            try
            {
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                // An empty, null or bare "*" filter deletes everything except the "$config"
                // record, so the table's settings survive a full clear.
                if (name.IsNullOrEmpty() || name == "*")
                {
                    return localCacheTable.DbSet.DeleteMany(x => x.Name != "$config");
                }

                // Plain names come back escaped with "="; wildcard names come back as a LIKE
                // pattern, for example "a*" becomes "a%".
                name = FormatMatchString(name, out string matchOp);
                if (matchOp == "=")
                {
                    return localCacheTable.Delete(name);
                }

                // The pattern goes in as parameter @0, not spliced into the text; only TableName
                // is concatenated. Unlike the full-clear branch above, this pattern delete has no
                // "$config" exclusion.
                string sql = "DELETE " + TableName + " WHERE $._id " + matchOp + " @0";
                using IBsonDataReader results = localCacheTable.Database.Execute(sql, new BsonValue(name));
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name} | Result: {result}",
                                 Utils.GetCurrentMethod("DeleteRecords"), Name, name, results);
                // Takes the reader's Current value as the deleted-document count.
                return (int)results.Current;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name}",
                                      Utils.GetCurrentMethod("DeleteRecords"), Name, name);
            }

            return -1;
        }

        /// <summary>
        /// DeleteRecords catches its own exceptions, so the task completes with -1 rather than
        /// faulting.
        /// </summary>
        public Task<int> DeleteRecordsAsync(string name, ICacheConnection connection = null)
        {
            return Task.Run(() => { return DeleteRecords(name, connection); });
        }

        /// <summary>
        /// Hands this table to the shared extension, which reads through the record methods here;
        /// Open uses it to load "$config".
        /// </summary>
        public override T GetData<T>(string name, ICacheConnection connection = null)
        {
            return DataCacheExtensions.GetData<T>(this, name, connection);
        }

        public override Task<T> GetDataAsync<T>(string name, ICacheConnection connection = null)
        {
            return DataCacheExtensions.GetDataAsync<T>(this, name, connection);
        }

        /// <summary>
        /// Returns null both when the record is missing and after a logged failure, so callers
        /// can't tell the two apart from the result.
        /// </summary>
        public CacheRecord GetRecord(string name, ICacheConnection connection = null)
        {
            try
            {
                // Stored ids are escaped names, so the lookup key is escaped first.
                name = EscapeName(name);
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                CacheRecord record                     = localCacheTable.Get(name);
                record?.PrepareRecord();
                if (record != null)
                {
                    // The returned record carries the caller's original, unescaped name, not the
                    // stored id.
                    record.Name = UnEscapeName(record.Name); // Return name unconverted
                }

                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name} | Result: {record}",
                                 Utils.GetCurrentMethod("GetRecord"), Name, name, record != null);
                return record;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name}",
                                      Utils.GetCurrentMethod("GetRecord"), Name, name);
            }

            return null;
        }

        public Task<CacheRecord> GetRecordAsync(string name, ICacheConnection connection = null)
        {
            return Task.Run(() => { return GetRecord(name, connection); });
        }

        /// <summary>
        /// Returns default(T) when the record is missing, when field names no property, or when the
        /// property value can't be cast to T. For example, an unknown field with T = int makes the
        /// unboxing cast of null throw, which the catch turns into 0.
        /// </summary>
        public async Task<T> GetRecordFieldAsync<T>(string name, string field, ICacheConnection connection = null)
        {
            try
            {
                name = EscapeName(name);
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                CacheRecord       record               = await localCacheTable.GetAsync(name).ConfigureAwait(false);
                if (record == null)
                {
                    return default;
                }

                // Use reflection to access the property. Since there's not generic way to access fields like pathItem["Operations"]
                Type         requestType = typeof(CacheRecord);
                // GetProperty with no binding flags matches only a public instance property, by
                // exact case, on CacheRecord itself.
                PropertyInfo prop        = requestType.GetProperty(field);
                // Unlike GetRecord, this reads the stored record without PrepareRecord.
                T            result      = (T)prop?.GetValue(record);

                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name} | Result: {result}",
                                 Utils.GetCurrentMethod("GetRecordFieldAsync"), Name, name, result);
                return result;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name}",
                                      Utils.GetCurrentMethod("GetRecordFieldAsync"), Name, name);
            }

            return default;
        }

        /// <summary>
        /// Returns matching records with "$config" left out and names unescaped, or null after a
        /// logged failure; an empty list means nothing matched.
        /// </summary>
        public override List<CacheRecord> GetRecords(string name, ICacheConnection connection = null)
        {
            try
            {
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                var                    records         = new List<CacheRecord>();
                // The filter isn't escaped before this call; FormatMatchString escapes it only on
                // its plain "=" path.
                name = FormatMatchString(name, out string matchOp);
                string                 sql = "SELECT $ FROM " + TableName + " WHERE $._id " + matchOp + " @0";
                using IBsonDataReader reader = localCacheTable.Database.Execute(sql, new BsonValue(name));
                while (reader.Read())
                {
                    // The global mapper turns each raw BSON document back into a CacheRecord, so
                    // the stored field names must match CacheRecord's mapping.
                    CacheRecord record = BsonMapper.Global.Deserialize<CacheRecord>(reader.Current);
                    // The pattern can match "$config" (for example "*" as "%"), so it is dropped
                    // here and not in the query.
                    if (record is {Name: "$config"})
                    {
                        continue; // Ignore config records in lists.
                    }

                    record?.PrepareRecord();
                    if (record != null)
                    {
                        record.Name = UnEscapeName(record.Name); // Return name unconverted
                        records.Add(record);
                    }
                }

                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name} | Result: {results}",
                                 Utils.GetCurrentMethod("GetRecords"), Name, name, records != null);
                return records;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name}",
                                      Utils.GetCurrentMethod("GetRecords"), Name, name);
            }

            return null;
        }

        /// <summary>
        /// Dumps every stored document as is, including "$config", with escaped names and no
        /// PrepareRecord, or null after a logged failure.
        /// </summary>
        public List<CacheRecord> Serialize(ICacheConnection connection = null)
        {
            try
            {
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);

                List<CacheRecord> results = localCacheTable.DbSet.FindAll()?.ToList();
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Result: {results}",
                                 Utils.GetCurrentMethod("Serialize"), Name, results != null);
                return results;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name}",
                                      Utils.GetCurrentMethod("Serialize"), Name);
            }

            return null;
        }

        public Task<List<CacheRecord>> SerializeAsync(ICacheConnection connection = null)
        {
            return Task.Run(() => { return Serialize(connection); });
        }

        public override Task<List<CacheRecord>> GetRecordsAsync(string name, ICacheConnection connection = null)
        {
            return Task.Run(() => { return GetRecords(name, connection); });
        }

        /// <summary>
        /// The filter is optional; null lists every name except "$config" in unescaped form.
        /// </summary>
        public List<string> ListRecordNames(string name = null, ICacheConnection connection = null)
        {
            try
            {
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Filter: {name}",
                                 Utils.GetCurrentMethod("ListRecordNames"), Name, name);
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                name = FormatMatchString(name, out string matchOp);
                string             sql = "SELECT $._id FROM " + TableName + " WHERE $._id " + matchOp + " @0";
                var                records = new List<string>();
                using IBsonDataReader reader = localCacheTable.Database.Execute(sql, new BsonValue(name));
                while (reader.Read())
                {
                    // Only `_id` is projected, so each row is read as that single string field.
                    string recordName = reader.Current["_id"].AsString;
                    if (recordName == "$config")
                    {
                        continue; // Ignore config records in lists.
                    }

                    records.Add(UnEscapeName(recordName));
                }


                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Filter (formatted): {name} | Result: {resultsCount}",
                                 Utils.GetCurrentMethod("ListRecordNames"), Name, name, records.Count);
                return records;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Filter (formatted): {name}",
                                      Utils.GetCurrentMethod("ListRecordNames"), Name, name);
            }

            return null;
        }

        public Task<List<string>> ListRecordNamesAsync(string name, ICacheConnection connection = null)
        {
            return Task.Run(() => { return ListRecordNames(name, connection); });
        }

        /// <summary>
        /// Deletes through the entity and returns its count, or -1 after a logged failure. Unlike
        /// DeleteRecords, nothing here spares "$config".
        /// </summary>
        public int PurgeAllRecords(ICacheConnection connection = null)
        {
            try
            {
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);

                int result = localCacheTable.DeleteAll();
                Utils.Logger.LogDebug("Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Result: {result}",
                                      Utils.GetCurrentMethod("PurgeAllRecords"), Name, result);

                return result;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name}",
                                      Utils.GetCurrentMethod("PurgeAllRecords"), Name);
            }

            return -1;
        }

        /// <summary>
        /// An exact name checks existence and, when dataHash is given, a matching stored hash. Any
        /// failure reports false, the same as "not found".
        /// </summary>
        public bool RecordExists(string name, string dataHash = null, ICacheConnection connection = null)
        {
            try
            {
                name = EscapeName(name);
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                name = FormatMatchString(name, out string matchOp);
                bool result = false;
                if (matchOp == "=")
                {
                    // An empty dataHash matches any stored hash, so the check is name-only.
                    result = localCacheTable.DbSet.Exists(x => x.Name == name && (dataHash.IsNullOrEmpty() || x.Hash == dataHash));
                }
                else
                {
                    // On the wildcard path dataHash is not applied; only the id pattern is tested.
                    string sql = "SELECT 1 FROM " + TableName + " WHERE $._id " + matchOp + " @0";
                    using (IBsonDataReader reader = localCacheTable.Database.Execute(sql, new BsonValue(name)))
                    {
                        // A non-null Current on the returned reader counts as a match.
                        result = reader?.Current != null;
                    }
                }

                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Result: {result}",
                                 Utils.GetCurrentMethod("RecordExists"), Name, result);
                return result;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name}",
                                      Utils.GetCurrentMethod("RecordExists"), Name, name);
            }

            return false;
        }

        public Task<bool> RecordExistsAsync(string name, string dataHash = null, ICacheConnection connection = null)
        {
            return Task.Run(() => { return RecordExists(name, dataHash, connection); });
        }

        /// <summary>
        /// Always writes and never compares hashes, unlike SetRecord; it returns the entity's
        /// Upsert result or -1. Owner is left unset.
        /// </summary>
        public override int SetData<T>(string name, T data, ICacheConnection connection = null)
        {
            try
            {
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | name: {name}",
                                 Utils.GetCurrentMethod("SetData"), Name, name);
                var record = new CacheRecord
                             {
                                 Name = name,
                                 Data = data.ToHubData()
                             };
                // PrepareRecord runs on the unescaped name; only then is the name escaped for
                // storage.
                record.PrepareRecord();

                record.Name = EscapeName(record.Name);
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                int result = localCacheTable.Upsert(record);
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Result: {result}",
                                 Utils.GetCurrentMethod("SetData"), Name, result);
                return result;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {name}",
                                      Utils.GetCurrentMethod("SetData"), Name, name);
            }

            return -1;
        }

        public override Task<int> SetDataAsync<T>(string name, T data, ICacheConnection connection = null)
        {
            return Task.Run(() => { return SetData(name, data, connection); });
        }

        /// <summary>
        /// Returns true when Insert yields a key. A duplicate key returns false without an error
        /// log, so callers can use it as "insert if absent" (as Open does for "$config").
        /// </summary>
        private bool InsertRecord(CacheRecord record, LiteDbCacheTableEntity localCacheTable)
        {
            try
            {
                // Insert yields the new key on success and null otherwise.
                bool result = localCacheTable.Insert(record) != null; // Returns _key/null
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Result: {result}",
                                 Utils.GetCurrentMethod("InsertRecord"), Name, result);
                return result;
            }
            catch (Exception e)
            {
                var exception = e as LiteException;
                // Only errors other than LiteDB's duplicate-key code are logged; all of them still
                // return false.
                if (exception == null || exception.ErrorCode != LiteException.INDEX_DUPLICATE_KEY)
                {
                    Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName}",
                                          Utils.GetCurrentMethod("InsertRecord"), Name, record.Name);
                }
            }

            return false;
        }

        /// <summary>
        /// Only a return of exactly 1 from the entity's Upsert counts as success; any other value,
        /// or a caught exception, gives false.
        /// </summary>
        private bool UpsertRecord(CacheRecord record, LiteDbCacheTableEntity localCacheTable)
        {
            try
            {
                bool result = localCacheTable.Upsert(record) == 1; // Read result as 1/first upsert
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Result: {result}",
                                 Utils.GetCurrentMethod("UpsertRecord"), Name, result);
                return result;
            }
            catch (Exception e)
            {
                var exception = e as LiteException;
                if (exception == null || exception.ErrorCode != LiteException.INDEX_DUPLICATE_KEY)
                {
                    Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName}",
                                          Utils.GetCurrentMethod("UpsertRecord"), Name, record.Name);
                }
            }

            return false;
        }

        // To SetData without the hub overhead
        public int SetRecord(CacheRecord record, ICacheConnection connection = null)
        {
            try
            {
                // SetRecord writes a record without wrapping its data, and returns 0 when the
                // stored hash already equals the new one, 1 after a successful upsert, the
                // conditional update's count otherwise, or -1 on error. DataBytes already set
                // means the caller's Hash is kept as given; PrepareRecord only runs for records
                // without bytes.
                if (record.DataBytes == null)
                {
                    record.PrepareRecord();
                }

                // Mutates the caller's record: its Name stays in escaped form after the call.
                record.Name = EscapeName(record.Name);
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);

                CacheRecord existingRecord = localCacheTable.Get(record.Name);
                // Equal hashes mean equal content, so nothing is written. For example, resending
                // unchanged bytes returns 0 and LastModified stays as stored.
                if (existingRecord != null && existingRecord.Hash == record.Hash)
                {
                    Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName} | Record not changed. Not updating.",
                                     Utils.GetCurrentMethod("SetRecord"), Name, record.Name);
                    return 0;
                }

                // A 1 from Upsert finishes here; any other outcome falls through to the
                // conditional update.
                if (UpsertRecord(record, localCacheTable))
                {
                    Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName} | Record added/updated.",
                                     Utils.GetCurrentMethod("SetRecord"), Name, record.Name);
                    return 1;
                }

                // Updates only where the stored hash differs from the new one, so a concurrent
                // identical write is not applied twice.
                return UpdateRecordHelper(record, "!=", record.Hash, connection);
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName}",
                                      Utils.GetCurrentMethod("SetRecord"), Name, record.Name);
            }

            return -1;
        }

        public Task<int> SetRecordAsync(CacheRecord record, ICacheConnection connection = null)
        {
            return Task.Run(() => { return SetRecord(record, connection); });
        }

        /// <summary>
        /// Does a compare-and-set. With existingDataHash it updates only if the stored hash equals
        /// it; without one it updates only if the stored content differs. It returns the updated
        /// count, 0 for "already matches", or -1 for missing or mismatched.
        /// </summary>
        public int UpdateRecord(CacheRecord record, string existingDataHash = null, ICacheConnection connection = null)
        {
            try
            {
                if (record.DataBytes == null)
                {
                    record.PrepareRecord();
                }

                // A new hash equal to the expected old one means the content wouldn't change, so 0
                // is returned without touching the database.
                if (!existingDataHash.IsNullOrEmpty() && existingDataHash == record.Hash)
                {
                    Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName} | Record already matches expected hash.",
                                     Utils.GetCurrentMethod("UpdateRecord"), Name, record.Name);
                    return 0;
                }

                record.Name = EscapeName(record.Name);
                // "=" enforces the expected hash for optimistic concurrency; "!=" skips a write
                // whose content is already stored.
                string operation = !existingDataHash.IsNullOrEmpty() ? "=" : "!=";
                int    result    = UpdateRecordHelper(record, operation, !existingDataHash.IsNullOrEmpty() ? existingDataHash : record.Hash, connection);
                // Separates "expected hash no longer stored" from a real no-op. For example,
                // expected "A" with stored "B" updates 0 rows; RecordExists(name, "A") is false,
                // so the result becomes -1, the same as a missing record.
                if (result == 0 && !existingDataHash.IsNullOrEmpty() && !RecordExists(record.Name, existingDataHash, connection))
                {
                    result = -1; // Doesn't exist. Throw Not Found.
                }

                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName} | Result: {result}",
                                 Utils.GetCurrentMethod("UpdateRecord"), Name, record.Name, result);
                return result;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName}",
                                      Utils.GetCurrentMethod("UpdateRecord"), Name, record.Name);
            }

            return -1;
        }

        /// <summary>
        /// Runs one SQL UPDATE of LastModified, Hash, Owner and DataBytes on the record whose id
        /// equals the escaped name and whose stored hash satisfies hashOperator against hash. It
        /// returns the updated count or -1 after a logged error.
        /// </summary>
        public int UpdateRecordHelper(CacheRecord record, string hashOperator, string hash, ICacheConnection connection)
        {
            try
            {
                Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName} | Hash Operator: {hashOperator} | Hash: {hash}",
                                 Utils.GetCurrentMethod("UpdateRecordHelper"), Name, record.Name, hashOperator, hash);
                record.Name = EscapeName(record.Name);
                // Parameters are positional: @0 to @5 must stay in the same order as the arguments
                // passed to Execute below, or values land in the wrong fields.
                string sql = "UPDATE " + TableName + " SET LastModified=@0, Hash=@1, Owner=@2, DataBytes=@3 WHERE $._id = @4 AND $.Hash " + hashOperator + " @5";
                LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
                using (IBsonDataReader results = localCacheTable.Database.Execute(sql, record.LastModified, record.Hash, record.Owner, record.DataBytes, record.Name, hash))
                {
                    Utils.Logger.Log(GetLogLevel(), "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName} | Result: {results}",
                                     Utils.GetCurrentMethod("UpdateRecordHelper"), Name, record.Name, results != null);
                    BsonValue result = results?.Current;
                    // The reader's Current holds the update count; the cast turns it into the int
                    // result.
                    return (int)result;
                }
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record: {recordName}",
                                      Utils.GetCurrentMethod("UpdateRecordHelper"), Name, record.Name);
            }

            return -1;
        }

        public Task<int> UpdateRecordAsync(CacheRecord record, string existingDataHash = null, ICacheConnection connection = null)
        {
            return Task.Run(() => { return UpdateRecord(record, existingDataHash, connection); });
        }

        /// <summary>
        /// Samples only the first record. If its hash is non-blank and shorter than
        /// Sha256HashCharLength, every record's hash is recomputed, so mixed tables are judged by
        /// that one record. There is no catch here, so database errors or a record with null
        /// DataBytes (which makes ComputeHash throw) reach the caller.
        /// </summary>
        public void MigrateRecords(ICacheConnection connection = null)
        {
            LiteDbCacheTableEntity localCacheTable = GetLiteDbCacheTable(connection);
            var                    records         = localCacheTable.Get();
            CacheRecord            record          = records.FirstOrDefault();
            // For example, a first record with a 40-character hash triggers rehashing, while one
            // with a 64-character hash, or a blank one, leaves all records untouched.
            if (record != null && !string.IsNullOrWhiteSpace(record.Hash) && record.Hash.Length < Sha256HashCharLength)
            {
                Utils.Logger.LogDebug("Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record Hash is migrating to SHA256",
                                      Utils.GetCurrentMethod("MigrateRecords"), Name);
                List<CacheRecord> scopeCollection = records.ToList();
                using (SHA256 sha256 = SHA256.Create())
                {
                    foreach (CacheRecord scope in scopeCollection)
                    {
                        // BitConverter gives uppercase pairs like "0A-1F"; removing hyphens yields
                        // 64 uppercase hex characters, the same length the check above expects.
                        scope.Hash = BitConverter.ToString(sha256.ComputeHash(scope.DataBytes)).Replace("-", "");
                        localCacheTable.Update(scope);
                    }
                }

                Utils.Logger.LogDebug("Host | LiteDbCacheTable | {currentMethod} | Table: {name} | Record Hash migration to SHA256 completed",
                                      Utils.GetCurrentMethod("MigrateRecords"), Name);
            }
        }

        /// <summary>
        /// Turns a user name filter into a value for `$._id` comparisons and sets matchOperator to
        /// "=" or "LIKE". A null or empty filter becomes "*", so "no filter" is handled like "*".
        /// </summary>
        public static string FormatMatchString(string name, out string matchOperator)
        {
            if (name.IsNullOrEmpty())
            {
                name = "*";
            }

            matchOperator = "=";
            // Without any wildcard the name is escaped and compared exactly. The pattern path
            // below builds from the raw name and does not call EscapeName.
            if (name.IndexOfAny(RegistrationItem.WildCards) < 0)
            {
                return EscapeName(name);
            }

            // After the wildcard check passes, "ab*_c?" becomes "ab%$c_" with matchOperator
            // "LIKE".
            var sqlBuilder = new StringBuilder();
            for (int cc = 0; cc < name.Length; cc++)
            {
                char tchar = name[cc];
                switch (tchar)
                {
                    case '*':

                        // replaced by wildcard
                        matchOperator = "LIKE";
                        sqlBuilder.Append('%');
                        break;
                    case '?':
                        // replaced by wildcard
                        matchOperator = "LIKE";
                        sqlBuilder.Append('_');
                        break;
                    default:
                        switch (tchar)
                        {
                            case '_':
                                // A literal underscore would be LIKE's single-character wildcard,
                                // so it is written as '$' in the pattern.
                                sqlBuilder.Append('$'); // escape for the user of '_'
                                break;
                            default:
                                sqlBuilder.Append(tchar);
                                break;
                        }

                        break;
                }
            }

            return sqlBuilder.ToString();
        }

        #region ICacheTable Methods

        /// <summary>
        /// Most of this class's progress logging goes through this level, so changing the argument
        /// here changes their verbosity together.
        /// </summary>
        private LogLevel GetLogLevel()
        {
            return Utils.DebugContextToLogLevel(4);
        }

        #endregion

        #region Explicit ICacheTable Properties

        /// <summary>
        /// These explicit members only forward to the base-class members, so the interface view and
        /// the class view always return the same values.
        /// </summary>
        ICacheConnection ICacheTable.Connection => Connection;
        string           ICacheTable.  Name                                                      => Name;
        CacheSettings    ICacheTable.  Settings                                                  => Settings;
        bool             ICacheTable.  Persistent                                                { get => Persistent; set => Persistent = value; }
        string           ICacheTable.  TableName                                                 => TableName;
        void             ICacheTable.  SetPersistent(bool   value, ICacheConnection connection  = null)              => SetPersistent(value, connection);
        Task             ICacheTable.  SetPersistentAsync(bool value, ICacheConnection connection = null) => SetPersistentAsync(value, connection);

        #endregion
    }
}
