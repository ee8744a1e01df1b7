using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Base class of the Cache Table implementation.
    /// </summary>
    public abstract class CacheTableBase : DisposableBase
    {
        /// <summary>
        /// Name of the config record
        /// </summary>
        public const string ConfigRecordName = "$config";
        /// <summary>
        /// Prefix used for data tables used by the cache.
        /// </summary>
        public const string DefaultDataTablePrefix = "hubData$";
        /// <summary>
        /// Default Admin owner id
        /// </summary>
        public const string AdminOwner = "$admin";

        /// <summary>
        /// Column identifiers.
        /// Note: These are used as column numbers.
        /// </summary>
        protected enum TableColumns
        {
            /// <summary>
            /// Id column
            /// </summary>
            Id = 0,
            /// <summary>
            /// Name column
            /// </summary>
            Name = 1,
            /// <summary>
            /// Hash column (SHA256 hash of the data buffer).
            /// </summary>
            Hash = 2,
            /// <summary>
            /// Owner column
            /// </summary>
            Owner = 3,
            /// <summary>
            /// Last modified column
            /// </summary>
            LastModified = 4,
            /// <summary>
            /// Data column
            /// </summary>
            Data = 5,
        };


        /// <summary>
        /// Get the data table prefix.
        /// Defaults to "hubData$".
        /// </summary>
        public abstract string DataTablePrefix { get; }

        /// <summary>
        /// Use connection for all accesses until it closes.
        /// </summary>
        public ICacheConnection Connection { get; protected set; }

        /// <summary>
        /// Name of the "Table" i.e. Unique Name for this set of data.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Settings for this cache table.
        /// </summary>
        public CacheSettings Settings { get; protected set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Table name. Default table name.</param>
        protected CacheTableBase(string name)
        {
            Name = name;
        }

        /// <summary>
        /// This object will be persisted.
        /// Setting this flag immediately writes the change into the cache.
        /// </summary>
        public bool Persistent
        {
            get { return Settings.Persistent; }
            set
            {
                if (Settings.Persistent == value)
                    return;
                Settings.Persistent = value;
                SetData(ConfigRecordName, Settings);
            }
        }

        /// <summary>
        /// Set the persistence state of this table.
        /// After this call the <see cref="Persistent"/> property will be <paramref name="value"/>.
        /// </summary>
        /// <param name="value">New Persistence state</param>
        /// <param name="connection">Connection to use</param>
        public void SetPersistent(bool value, ICacheConnection connection = null)
        {
            if (Settings.Persistent != value)
            {
                Settings.Persistent = value;
                SetData(ConfigRecordName, Settings, connection);
            }
        }

        /// <summary>
        /// Set the persistence state of this table.
        /// After this call the <see cref="Persistent"/> property will be <paramref name="value"/>.
        /// </summary>
        /// <param name="value">New Persistence state</param>
        /// <param name="connection">Connection to use</param>
        public Task SetPersistentAsync(bool value, ICacheConnection connection = null)
        {
            if (Settings.Persistent == value)
                return Task.CompletedTask;
            Settings.Persistent = value;
            return SetDataAsync(ConfigRecordName, Settings, connection);
        }

        /// <summary>
        /// Convert name to remove invalid characters.
        /// </summary>
        public static string EscapeName(string name)
        {
            if (name == ConfigRecordName)
                return name;
            return name.Replace('_', '$');
        }

        /// <summary>
        /// Convert name to original characters.
        /// </summary>
        public static string UnEscapeName(string name)
        {
            if (name == ConfigRecordName)
                return name;
            return name.Replace('$', '_');
        }

        /// <summary>
        /// Name of data table for this "table".
        /// </summary>
        public string TableName
        {
            get { return DataTablePrefix + Name; }
        }

        #region Cache Table Functions.
        /// <summary>
        /// Add data to the cache turning a a set of values into "records".
        /// Once this method is called the name and data cannot be changed.
        /// Use SetRecord to update the record.
        /// Each record name must be unique and contain no '*' characters.
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="name">Name of the record.</param>
        /// <param name="data">Data to store (Must contain the same Id if updating an existing object).</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Number of records modified.</returns>
        public abstract int SetData<T>(string name, T data, ICacheConnection connection = null);

        /// <summary>
        /// Add data to the cache turning a a set of values into "records".
        /// Once this method is called the name and data cannot be changed.
        /// Use SetRecord to update the record.
        /// Each record name must be unique and contains no '*' characters.
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="name">Name of the record.</param>
        /// <param name="data">Data to store (Must contain the same Id if updating an existing object).</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Number of records modified.</returns>
        public abstract Task<int> SetDataAsync<T>(string name, T data, ICacheConnection connection = null);

        /// <summary>
        /// Get data from the cache.
        /// </summary>
        /// <typeparam name="T">Type of data returned</typeparam>
        /// <param name="name">Name of the record.
        /// A wildcard pattern may be used to get more than one record.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Data read otherwise null.</returns>
        public abstract T GetData<T>(string name, ICacheConnection connection = null);

        /// <summary>
        /// Get data from the cache.
        /// </summary>
        /// <typeparam name="T">Type of data returned</typeparam>
        /// <param name="name">Name of the record.
        /// A wildcard pattern may be used to get more than one record.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>Data read otherwise null.</returns>
        public abstract Task<T> GetDataAsync<T>(string name, ICacheConnection connection = null);

        /// <summary>
        /// Get full set of records.
        /// </summary>
        /// <param name="name">Name of the record(s).  Can be a pattern.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>List of records.</returns>
        public abstract List<CacheRecord> GetRecords(string name, ICacheConnection connection = null);

        /// <summary>
        /// Get full set of records.
        /// </summary>
        /// <param name="name">Name of the record(s).  Can be a pattern.</param>
        /// <param name="connection">Connection to use</param>
        /// <returns>List of records.</returns>
        public abstract Task<List<CacheRecord>> GetRecordsAsync(string name, ICacheConnection connection = null);
        #endregion
    }
}
