/*
 * Thin wrapper over System.IO directory and file calls. It is passed into DatabaseSetupHelper,
 * which uses it to create directories, check that paths exist and delete the database file.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    using System.IO;
    using System.Linq;

    [ExcludeFromCodeCoverage]
    internal sealed class FileSystemWrapper
    {
        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        public bool IsFileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public bool IsDirectoryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        public void SearchAndDeleteFiles(string path, string searchPattern)
        {
            // A missing directory makes this a no-op. Each listed file is checked again before it
            // is deleted, so an entry that has already gone is skipped.
            if (!Directory.Exists(path))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(path, searchPattern).Where(file => File.Exists(file)))
            {
                File.Delete(file);
            }
        }
    }
}
