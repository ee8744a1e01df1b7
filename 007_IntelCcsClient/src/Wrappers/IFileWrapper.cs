using System.IO;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Wrappers
{
    /// <summary>
    /// Provides interface for a file.
    /// </summary>
    internal interface IFileWrapper
    {
        /// <summary>
        /// Determines whether the file exists.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The value indicating whether the file exists.</returns>
        bool Exists(string path);

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="path">The file path.</param>
        void Delete(string path);

        /// <summary>
        /// Reads all text from the specified file as an asynchronous operation.
        /// </summary>
        /// <param name="path">The file to open for reading.</param>
        /// <returns>A task that represents the asynchronous read operation. The string value of this task contains the entire contents of the file.</returns>
        Task<string> ReadAllTextAsync(string path);

        /// <summary>
        /// Writes all text to a file asynchronously.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="content">The string to write to the file.</param>
        /// <param name="append">The value determining whether the specified content should be appended to an existing file.</param>
        /// <returns>A task that represents an asynchronous write operation.</returns>
        Task WriteAllTextAsync(string path, string content, bool append = false);
        
        byte[] ReadAllBytes(string path);
        
        string GetFileVersionInfo(string fullName);

        void SetAttributes(string path, FileAttributes fileAttributes);

        FileAttributes GetAttributes(string path);
    }
}
