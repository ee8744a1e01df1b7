using System.IO;

namespace Intel.Ccs.Client.Utils
{
    /// <summary>
    /// Provides all functionality for interacting with directories.
    /// </summary>
    internal interface IDirectoryHelper
    {
        /// <summary>
        /// Gets the files in the specified path (without subdirectories).
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <param name="searchPattern">The search pattern (e.g. "fileNameToFind.txt" or "*.txt").</param>
        /// <param name="searchOption">The search option.</param>
        /// <returns>The files info.</returns>
        Wrappers.IFileInfoWrapper[] GetFiles(string path, string searchPattern, SearchOption searchOption);

        /// <summary>
        /// Gets the current base directory.
        /// </summary>
        /// <returns>The current base directory.</returns>
        string GetCurrentBaseDirectory();

        /// <summary>
        /// Creates the directory at the specified path.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <returns>The directory information.</returns>
        DirectoryInfo CreateDirectory(string path);

        /// <summary>
        /// Creates the directory. Catches exceptions.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <param name="directoryInfo">The resulting directory info.</param>
        /// <returns>True if the directory was created successfully.</returns>
        bool TryCreateDirectory(string path, out DirectoryInfo directoryInfo);

        /// <summary>
        /// Determines whether the path is symbolic or not.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <returns>True if the directory is symbolic.</returns>
        bool IsSymbolic(string path);

        /// <summary>
        /// Deletes the directory at the specified path.
        /// </summary>
        /// <param name="path">The directory path.</param>
        void DeleteDirectory(string path);

        /// <summary>
        /// Determines whether the specified path exists.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <returns>True if the folder exists.</returns>
        bool Exists(string path);
    }
}
