using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Base class for Hub Cache Providers.
    /// </summary>
    /// <typeparam name="_ConnectionType">Type of Cache Connection</typeparam>
    /// <typeparam name="_RawConnectionType">Type of Database connection</typeparam>
    public abstract class CacheProviderBase<_ConnectionType, _RawConnectionType> : DisposableBase
        where _ConnectionType : ICacheConnection
    {
        /// <summary>
        /// Indicates the connection is owned by this object.
        /// </summary>
        protected readonly bool connectionOwner;

        /// <summary>
        /// Cache Connection
        /// </summary>
        public ICacheConnection Connection { get; protected set; }

        /// <summary>
        /// Read only (can we modify the database?)
        /// </summary>
        public bool ReadOnly { get; private set; }

        /// <summary>
        /// Cache settings
        /// </summary>
        public ICacheFileDbSettings Settings { get; protected set; }

        /// <summary>
        /// Direct connection (Could be null if Closed)
        /// </summary>
        protected _RawConnectionType DbConnection
        {
            get
            {
                if(Connection == null)
                    Connection = CreateConnection();
                return (_RawConnectionType)Connection?.Connection;
            }
        }

        /// <summary>
        /// Cache Connection
        /// </summary>
        protected _ConnectionType CacheConnection
        {
            get
            {
                if (Connection == null)
                    Connection = CreateConnection();
                return (_ConnectionType)Connection;
            }
        }

        /// <summary>
        /// Get the fully qualified filename / memory database name.
        /// </summary>
        public string DatabaseFile { get { return Settings.DbFile ?? "memdb1"; } }

        /// <summary>
        /// Base class constructor.
        /// </summary>
        /// <param name="settings">Cache File DB Settings.</param>
        /// <param name="readOnly">Open for read only?</param>
        /// <param name="connection">Existing connection (if already opened).</param>
        protected CacheProviderBase(ICacheFileDbSettings settings, bool readOnly = false, ICacheConnection connection = null)
        {
            ReadOnly = readOnly;
            Connection = connection;
            connectionOwner = connection == null;
            Settings = settings;
        }

        /// <summary>
        /// Called when the object is disposed.
        /// </summary>
        protected override void OnDispose()
        {
            if (connectionOwner)
                Connection?.Dispose();
        }

        /// <summary>
        /// Create connection to the database (or get it from the connection pool).
        /// </summary>
        public abstract ICacheConnection CreateConnection();

        /// <summary>
        /// Get the open connection to work with.
        /// If the given connection is null then the provider's connection is used.
        /// </summary>
        /// <param name="connection">Open connection.</param>
        /// <returns>Open connection</returns>
        protected _ConnectionType GetConnection(ICacheConnection connection = null)
        {
            return (_ConnectionType) (connection ?? Connection);
        }
    }
}
