/*
 * File-system helpers behind IDirectoryHelper. They list files as IFileInfoWrapper objects, report
 * the application base directory, test whether a directory exists, and check whether a directory
 * is a reparse point.
 */
using C2CClientModule.Interfaces;
using C2CClientModule.wrappers;
using System;
using System.IO;

namespace C2CClientModule.Utils
{
    internal class DirectoryHelper : IDirectoryHelper
    {
        /// <summary>
        /// Wraps each FileInfo in order into an array of the same length. DirectoryInfo.GetFiles
        /// throws for a missing directory rather than returning an empty array.
        /// </summary>
        public IFileInfoWrapper[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            var dir = new DirectoryInfo(path);
            var files = dir.GetFiles(searchPattern, searchOption);

            var wrappedFiles = new IFileInfoWrapper[files.Length];
            int index = 0;
            foreach (var file in files)
            {
                var wrapper = new FileInfoWrapper(file);
                wrappedFiles[index++] = wrapper;
            }
            return wrappedFiles;
        }

        public string GetCurrentBaseDirectory()
        {
            // This is the directory the application domain was loaded from, not the current
            // working directory.
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public bool IsSymbolic(string path)
        {
            var directory = new DirectoryInfo(path);

            // The ReparsePoint flag is set for symbolic links and junctions alike.
            return (directory.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }

        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
