namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// Settings for the database cache file.
    /// </summary>
    public interface ICacheFileDbSettings
    {
        /// <summary>
        /// The database file. Use memdb1 for an in memory database.
        /// </summary>
        string DbFile { get; set; }
        /// <summary>
        /// Password for accessing the cache if required.
        /// </summary>
        string DbPassword { get; set; }
        /// <summary>
        /// Keep the database connection open for the life of the object.
        /// </summary>
        bool KeepOpen { get; set; }
    }
}
