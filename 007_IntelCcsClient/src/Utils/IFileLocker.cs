using System;

namespace Intel.Ccs.Client.Utils
{
    /// <summary>
    /// Provides access to the file and locks the file for the duration of the access.
    /// </summary>
    internal interface IFileLocker
    {
        /// <summary>
        /// Locks the file and gives access (until Dispose is called).
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The file lock.</returns>
        IDisposable LockFile(string path);
    }
}
