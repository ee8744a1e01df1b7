using System;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Open connection to the database behind a cache provider.
    /// </summary>
    public interface ICacheConnection : IDisposable
    {
        /// <summary>
        /// The provider's own database connection object.
        /// </summary>
        object Connection { get; set; }
    }
}
