/*
 * Exposes a FileInfo's full path and bare file name behind IFileInfoWrapper. For example, a file
 * at /mods/a.dll gives FullName "/mods/a.dll" and Name "a.dll".
 */
namespace Intel.Ccs.Client.Wrappers
{
    using System;
    using System.IO;
    using Intel.Ccs.Client.Utils;

    internal class FileInfoWrapper : IFileInfoWrapper
    {
        private readonly FileInfo _fileInfo;

        public FileInfoWrapper(FileInfo fileInfo)
        {
            _fileInfo = fileInfo ?? throw new ArgumentNullException(nameof(fileInfo));
        }

        public string FullName => _fileInfo.FullName;

        public string Name => _fileInfo.Name;
    }
}
