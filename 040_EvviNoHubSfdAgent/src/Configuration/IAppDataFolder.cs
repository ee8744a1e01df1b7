using EvviNo.Hub.SfdAgent.Common;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    /// <summary>
    /// Vends file system paths for different folders used by the agent to store data.
    /// </summary>
    public interface IAppDataFolder
    {
        /// <summary>
        /// Returns the requested path.
        /// </summary>
        /// <param name="folder">Supported values of <see cref="SfdConstants.Folder"/>.</param>
        /// <returns>Path to the requested folder.</returns>
        string GetPath(SfdConstants.Folder folder);
        /// <summary>
        /// Returns the requested <paramref name="folder"/>'s path and creates it if necessary. If
        /// <paramref name="create"/> is <c>false</c> the method will return <c>false</c> when a folder with the
        /// requested path doesn't exist.
        /// </summary>
        /// <param name="folder">Supported values of <see cref="SfdConstants.Folder"/>.</param>
        /// <param name="create">Attempt to create the folder if it doesn't exit.</param>
        /// <param name="path">Output the requested path.</param>
        /// <returns><c>true</c> if a <paramref name="folder"/>'s path was found or created,
        /// otherwise <c>false</c>.</returns>
        bool GetPath(SfdConstants.Folder folder, bool create, out string path);
        /// <summary>
        /// Returns whether the folder exists afterwards, creating it only when create is true.
        /// </summary>
        bool EnsureFolder(string path, bool create);
        /// <summary>
        /// Returns whether the folder can be accessed, without throwing to the caller.
        /// </summary>
        bool TryFolderAccess(string path);
    }
}
