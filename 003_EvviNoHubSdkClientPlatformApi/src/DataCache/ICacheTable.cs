using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// One named set of cache records.
    /// </summary>
    public interface ICacheTable : IDisposable
    {
        /// <summary>
        /// Name of the "Table" i.e. Unique Name for this set of data.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Connection used for all accesses until it closes.
        /// </summary>
        ICacheConnection Connection { get; }

        /// <summary>
        /// Name of data table for this "table".
        /// </summary>
        string TableName { get; }

        /// <summary>
        /// Settings for this cache table.
        /// </summary>
        CacheSettings Settings { get; }

        /// <summary>
        /// This object will be persisted.
        /// </summary>
        bool Persistent { get; set; }

        /// <summary>
        /// Set the persistence state of this table.
        /// </summary>
        void SetPersistent(bool value, ICacheConnection connection = null);

        /// <summary>
        /// Set the persistence state of this table.
        /// </summary>
        Task SetPersistentAsync(bool value, ICacheConnection connection = null);

        /// <summary>
        /// Get a single record.
        /// </summary>
        CacheRecord GetRecord(string name, ICacheConnection connection = null);

        /// <summary>
        /// Get a single record.
        /// </summary>
        Task<CacheRecord> GetRecordAsync(string name, ICacheConnection connection = null);

        /// <summary>
        /// Get full set of records; the name can be a pattern.
        /// </summary>
        List<CacheRecord> GetRecords(string name, ICacheConnection connection = null);

        /// <summary>
        /// Get full set of records; the name can be a pattern.
        /// </summary>
        Task<List<CacheRecord>> GetRecordsAsync(string name, ICacheConnection connection = null);

        /// <summary>
        /// Get one field of a record.
        /// </summary>
        Task<T> GetRecordFieldAsync<T>(string name, string field, ICacheConnection connection = null);

        /// <summary>
        /// Add or replace a record.
        /// </summary>
        /// <returns>Number of records modified.</returns>
        int SetRecord(CacheRecord record, ICacheConnection connection = null);

        /// <summary>
        /// Add or replace a record.
        /// </summary>
        /// <returns>Number of records modified.</returns>
        Task<int> SetRecordAsync(CacheRecord record, ICacheConnection connection = null);

        /// <summary>
        /// Replace a record if its data still has the given hash.
        /// </summary>
        /// <returns>Number of records modified.</returns>
        Task<int> UpdateRecordAsync(CacheRecord record, string existingDataHash = null, ICacheConnection connection = null);

        /// <summary>
        /// Does the record exist (with the given data hash when one is given).
        /// </summary>
        bool RecordExists(string name, string dataHash = null, ICacheConnection connection = null);

        /// <summary>
        /// Does the record exist (with the given data hash when one is given).
        /// </summary>
        Task<bool> RecordExistsAsync(string name, string dataHash = null, ICacheConnection connection = null);

        /// <summary>
        /// Names of the records matching the name (pattern).
        /// </summary>
        List<string> ListRecordNames(string name = null, ICacheConnection connection = null);

        /// <summary>
        /// Names of the records matching the name (pattern).
        /// </summary>
        Task<List<string>> ListRecordNamesAsync(string name, ICacheConnection connection = null);

        /// <summary>
        /// Delete the records matching the name (pattern).
        /// </summary>
        /// <returns>Number of records deleted.</returns>
        int DeleteRecords(string name, ICacheConnection connection = null);

        /// <summary>
        /// Delete the records matching the name (pattern).
        /// </summary>
        /// <returns>Number of records deleted.</returns>
        Task<int> DeleteRecordsAsync(string name, ICacheConnection connection = null);

        /// <summary>
        /// All records of the table.
        /// </summary>
        Task<List<CacheRecord>> SerializeAsync(ICacheConnection connection = null);

        /// <summary>
        /// Bring records written by an older version up to date.
        /// </summary>
        void MigrateRecords(ICacheConnection connection = null);
    }
}
