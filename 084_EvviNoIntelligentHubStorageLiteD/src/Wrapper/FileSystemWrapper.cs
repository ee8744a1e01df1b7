namespace EvviNo.IntelligentHub.Storage.LiteDb.Wrapper
{
    /// <summary>
    /// Wrapper class to work with files.
    /// </summary>
    public class FileSystemWrapper : IFileSystemWrapper
    {
        /// <inheritdoc/>
        public void DeleteFile(string filePath)
        {
            // File.Delete does not throw when the file is absent, but it does throw if the
            // directory is missing or the file is locked.
            File.Delete(filePath);
        }

        /// <inheritdoc/>
        public bool IsFileExists(string filePath)
        {
            return File.Exists(filePath);
        }
    }
}
