namespace EvviNo.IntelligentHub.Storage.LiteDb.Wrapper
{
    /// <summary>
    /// Interface for file system functions.
    /// </summary>
    public interface IFileSystemWrapper
    {
        /// <summary>
        /// Check if particular file exists.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>True if file path is exsits else false.</returns>
        bool IsFileExists(string filePath);

        /// <summary>
        /// Deletes file.
        /// </summary>
        /// <param name="filePath">file path.</param>
        void DeleteFile(string filePath);
    }
}
