using System;
using System.IO;
using Intel.Ccs.Client.Utils;

namespace Intel.Ccs.Client.Storage
{
    internal class FileSystemStorage :
        IFileSystemStorage
    {
        private readonly IDirectoryHelper _directoryHelper;
        public FileSystemStorage(IDirectoryHelper directoryHelper)
        {
            _directoryHelper = directoryHelper ?? throw new ArgumentNullException(nameof(directoryHelper));
        }

        public string DataDirectory => _directoryHelper.GetCurrentBaseDirectory() + "/.data/";

        public void DeleteAllData()
        {
            // There is no API to just delete the content from the current working directory
            // We need to delete the directory and recreate it again
            if (_directoryHelper.Exists(DataDirectory))
            {
                foreach (var file in _directoryHelper.GetFiles(DataDirectory, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file.FullName, FileAttributes.Normal);
                }
                _directoryHelper.DeleteDirectory(DataDirectory);
            }
            _directoryHelper.CreateDirectory(DataDirectory);
        }
    }
}
