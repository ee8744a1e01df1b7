namespace Intel.Ccs.Client.Storage
{
    /// <summary>
    /// Provides interface for a storage which is based on the native file system.
    /// </summary>
    internal interface IFileSystemStorage
    {
        /// <summary>
        /// Gets the data directory.
        /// </summary>
        string DataDirectory { get; }

        /// <summary>
        /// Deletes all storage data.
        /// </summary>
        void DeleteAllData();
    }
}
