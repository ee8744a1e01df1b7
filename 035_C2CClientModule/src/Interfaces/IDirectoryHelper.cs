using System.IO;

namespace C2CClientModule.Interfaces
{
    internal interface IDirectoryHelper
    {
        /// <summary>
        /// Returns the files matching the pattern under path.
        /// </summary>
        IFileInfoWrapper[] GetFiles(string path, string searchPattern, SearchOption searchOption);

        string GetCurrentBaseDirectory();

        /// <summary>
        /// True for a junction or symbolic link.
        /// </summary>
        bool IsSymbolic(string path);

        bool Exists(string path);
    }
}
