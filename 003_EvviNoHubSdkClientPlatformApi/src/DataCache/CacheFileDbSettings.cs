using System.ComponentModel;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Settings for the database cache file.
    /// </summary>
    public class CacheFileDbSettings : ICacheFileDbSettings
    {
        /// <summary>
        /// The database file. Use memdb1 for an in memory database.
        /// </summary>
        public string DbFile { get; set; }
        /// <summary>
        /// Password for accessing the cache if required.
        /// </summary>
        public string DbPassword { get; set; }
        /// <summary>
        /// Keep the database connection open for the life of the object.
        /// </summary>
        [DefaultValue(false)]
        public bool KeepOpen { get; set; }
    }
}
