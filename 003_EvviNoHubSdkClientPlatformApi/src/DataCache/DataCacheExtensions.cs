using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Extension methods for IDataCache implementations.
    /// </summary>
    public static class DataCacheExtensions
    {
        /// <summary>
        /// Add data to the cache turning a a set of values into "records".
        /// Once this method is called the name and data cannot be changed.
        /// Each record name must be unique and contains no '*' characters.
        /// To update call SetDataField for the updated fields and enter the currently set data.
        /// </summary>
        /// <param name="o">Cache Table to set Data into.</param>
        /// <param name="name">Name of the record.</param>
        /// <param name="data">Data to store (Must contain the same Id if updating an existing object).</param>
        /// <param name="owner">Owner to associate with this record.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Number of records modified.</returns>
        public static int SetData<_DataType>(this ICacheTable o, string name, _DataType data, string owner = null, ICacheConnection connection = null)
        {
            Utils.Logger.LogTrace("Host | DataCacheExtensions | {currentMethod} | Table: \"{tableName}\" | Data Name: {name}", Utils.GetCurrentMethod(), o.Name, name);
            var record = new CacheRecord
            {
                Name = name,
                Owner = owner,
                Data = data.ToHubData()
            };
            return o.SetRecord(record, connection);
        }

        /// <summary>
        /// Add data to the cache turning a a set of values into "records".
        /// Once this method is called the name and data cannot be changed.
        /// Each record name must be unique and contains no '*' characters.
        /// To update call SetDataField for the updated fields and enter the currently set data.
        /// </summary>
        /// <param name="o">Cache Table to set Data into.</param>
        /// <param name="name">Name of the record.</param>
        /// <param name="data">Data to store (Must contain the same Id if updating an existing object).</param>
        /// <param name="owner">Owner to associate with this record.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Number of records modified.</returns>
        public static Task<int> SetDataAsync<_DataType>(this ICacheTable o, string name, _DataType data, string owner = null, ICacheConnection connection = null)
        {
            Utils.Logger.LogTrace("Host | DataCacheExtensions | {currentMethod} | Table: \"{tableName}\" | Data Name: {name}", Utils.GetCurrentMethod(), o.Name, name);
            var record = new CacheRecord
            {
                Name = name,
                Owner = owner,
                Data = data.ToHubData()
            };
            return o.SetRecordAsync(record, connection);
        }

        /// <summary>
        /// Get data from the cache.
        /// </summary>
        /// <typeparam name="_DataType">Type of data returned</typeparam>
        /// <param name="o">Cache table.</param>
        /// <param name="name">Name of the record.
        /// A wildcard pattern may be used to get more than one record.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Data read otherwise null.</returns>
        public static _DataType GetData<_DataType>(this ICacheTable o, string name = null, ICacheConnection connection = null)
        {
            Utils.Logger.LogTrace("Host | DataCacheExtensions | {currentMethod} | Table: \"{tableName}\" | Data Name: {name}", Utils.GetCurrentMethod(), o.Name, name);
            var multiple = name.IsNullOrEmpty() || name.IndexOfAny(RegistrationItem.WildCards) >= 0;
            if (multiple)
            {
                var recordList = o.GetRecords(name, connection);
                return ExtractMultiple<_DataType>(recordList);
            }
            var record = o.GetRecord(name, connection);
            return ExtractSingle<_DataType>(record);
        }

        /// <summary>
        /// Get data from the cache.
        /// </summary>
        /// <typeparam name="_DataType">Type of data returned</typeparam>
        /// <param name="o">Cache table.</param>
        /// <param name="name">Name of the record.
        /// A wildcard pattern may be used to get more than one record.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Data read otherwise null.</returns>
        public static async Task<_DataType> GetDataAsync<_DataType>(this ICacheTable o, string name = null, ICacheConnection connection = null)
        {
            Utils.Logger.LogTrace("Host | DataCacheExtensions | {currentMethod} | Table: \"{tableName}\" | Data Name: {name}", Utils.GetCurrentMethod(), o.Name, name);
            var multiple = name.IsNullOrEmpty() || name.IndexOfAny(RegistrationItem.WildCards) >= 0;
            if (multiple)
            {
                var recordList = await o.GetRecordsAsync(name, connection).ConfigureAwait(false);
                return ExtractMultiple<_DataType>(recordList);
            }

            var record = await o.GetRecordAsync(name, connection).ConfigureAwait(false);
            return ExtractSingle<_DataType>(record);
        }

        /// <summary>
        /// Does this exception mean no data is in the cache.
        /// </summary>
        public static bool IsNoDataError(this Exception e)
        {
            return e.Message.Contains("no such table");
        }

        /// <summary>
        /// Update a single field in a record without updating the entire record.
        /// Note: This is an expensive operation as it still updates all fields (GetDataAsync() + SetDataAsync()).
        /// </summary>
        /// <typeparam name="_RecordType">Type of the record</typeparam>
        /// <typeparam name="_ValueType">Type of the value</typeparam>
        /// <param name="o">Cache table.</param>
        /// <param name="name">Name of the record.</param>
        /// <param name="fieldName">Field name.</param>
        /// <param name="value">Value to set.</param>
        /// <returns>Number of records modified.</returns>
        public static async Task<int> SetDataFieldAsync<_RecordType, _ValueType>(this ICacheTable o, string name, string fieldName, _ValueType value)
        {
            try
            {
                var data = await GetDataAsync<_RecordType>(o, name).ConfigureAwait(false);
                if (data == null)
                    return -1;
                var itemType = typeof(_RecordType);
                var field = itemType.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public);
                object boxed = data;
                field.SetValue(boxed, value);
                data = (_RecordType)boxed;
                return await SetDataAsync(o, name, data).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | DataCacheExtensions | {currentMethod}", Utils.GetCurrentMethod());
            }
            return -1;
        }

        /// <summary>
        /// If the data bytes are empty then create from the Data Bytes.
        /// Creates a hash of the data bytes so can be checked for changes.
        /// </summary>
        /// <param name="record">Record to promote</param>
        public static void PrepareRecord(this CacheRecord record)
        {
            var needsHash = record.Hash == null;
            if (record.Data == null)
            {
                if (record.DataBytes != null)
                    record.Data = HubData.Parser.ParseFrom(record.DataBytes);
                else
                    record.Hash = null;
            }
            else
            {
                record.LastModified = DateTime.UtcNow;
                record.DataBytes = record.Data.ToByteArray();
                needsHash = true;
            }

            if (needsHash && record.DataBytes != null)
            {
                using (var sha256 = SHA256.Create())
                {
                    record.Hash = BitConverter.ToString(sha256.ComputeHash(record.DataBytes)).Replace("-", "");
                }
            }
        }

        /// <summary>
        /// Has the cache provider been disposed.
        /// </summary>
        /// <param name="cacheProvider">Cache provider to check.</param>
        public static bool IsDisposed(this ICacheProvider cacheProvider)
        {
            try
            {
                return cacheProvider == null || (object)cacheProvider.Settings == (object)cacheProvider.Connection;
            }
            catch (Exception e)
            {
                Utils.Logger.LogError(e, "Host | DataCacheExtensions | {currentMethod}", Utils.GetCurrentMethod());
            }
            return true;
        }

        private static _DataType ExtractSingle<_DataType>(CacheRecord record)
        {
            if (record != null)
            {
                var data = record.Data.ExtractValue(default(_DataType));
                if (typeof(_DataType) == typeof(HubData))
                    return data.CastType<_DataType>();
                return data;
            }
            return default(_DataType);
        }

        private static _DataType ExtractMultiple<_DataType>(IList<CacheRecord> records)
        {
            if (records != null)
            {
                var map = new HubData
                {
                    MapValue = new HubDataMap()
                };
                foreach (var record in records)
                {
                    map.MapValue.Values.Add(record.Name, record.Data);
                }
                if (typeof(_DataType) == typeof(HubData))
                    return map.CastType<_DataType>();
                var data = map.ExtractValue(default(_DataType));
                return data;
            }
            return default(_DataType);
        }
    }
}
