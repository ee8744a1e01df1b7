using LiteDB;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache
{
    /// <summary>
    /// LiteDb's implementation of CacheConnection
    /// </summary>
    public class LiteDbCacheConnection : DisposableBase, ICacheConnection
    {
        /// <summary>
        /// Connection object
        /// </summary>
        public object Connection { get; set; }

        /// <summary>
        /// Access to internal LiteDatabase
        /// </summary>
        public LiteDatabase connection => (LiteDatabase)Connection;

        /// <inheritdoc />
        protected override void OnDispose()
        {
            connection?.Dispose();
            base.OnDispose();
        }
    }
}
