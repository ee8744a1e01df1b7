/*
 * Exposes a FileInfo's full name, file name and directory name through IFileInfoWrapper; a null
 * FileInfo is rejected at construction.
 */
using C2CClientModule.Interfaces;
using System;
using System.IO;

namespace C2CClientModule.wrappers
{
    internal class FileInfoWrapper : IFileInfoWrapper
    {
        private readonly FileInfo _fileInfo;

        public FileInfoWrapper(FileInfo fileInfo)
        {
            _fileInfo = fileInfo ?? throw new ArgumentNullException(nameof(fileInfo));
        }

        public string FullName => _fileInfo.FullName;

        public string Name => _fileInfo.Name;

        public string DirectoryName => _fileInfo.DirectoryName;
    }
}
