/*
 * Thin layer over System.IO directory calls. It wraps FileInfo results in IFileInfoWrapper, so
 * storage code can list, create and delete folders through an interface.
 */
using System.IO;

namespace Intel.Ccs.Client.Utils
{
    using Intel.Ccs.Client.Wrappers;
    using System;

    internal class DirectoryHelper : IDirectoryHelper
    {
        public IFileInfoWrapper[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            // Throws DirectoryNotFoundException when path does not exist; FileSystemStorage checks
            // Exists before listing.
            FileInfo[] files = directoryInfo.GetFiles(searchPattern, searchOption);

            IFileInfoWrapper[] fileTypes = new IFileInfoWrapper[files.Length];

            int index = 0;
            foreach (var file in files)
            {
                FileInfoWrapper fileInfoWrapper = new FileInfoWrapper(file);
                fileTypes[index++] = fileInfoWrapper;
            }
            return fileTypes;
        }

        /// <summary>
        /// The application domain's base folder; FileSystemStorage appends "/.data/" to it.
        /// </summary>
        public string GetCurrentBaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Catches only UnauthorizedAccessException; other failures, such as an invalid path or an
        /// IOException, still propagate.
        /// </summary>
        public bool TryCreateDirectory(string path, out System.IO.DirectoryInfo directoryInfo)
        {
            try
            {
                directoryInfo = CreateDirectory(path);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                directoryInfo = null;
                return false;
            }
        }

        public bool IsSymbolic(string path)
        {
            var directoryInfo = new DirectoryInfo(path);

            // A directory counts as symbolic when it carries the ReparsePoint attribute.
            return directoryInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }

        public void DeleteDirectory(string path)
        {
            // Recursive, so all files and subfolders go too; FileSystemStorage resets file
            // attributes to Normal before calling this.
            Directory.Delete(path, true);
        }

        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
