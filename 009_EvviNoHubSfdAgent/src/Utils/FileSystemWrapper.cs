using System.IO;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// <see cref="IFileSystem"/> over the local file system.
    /// </summary>
    public class FileSystemWrapper : IFileSystem
    {
        public bool FileExists(string path) => File.Exists(path);

        public void DeleteFile(string path) => File.Delete(path);

        public void MoveFile(string source, string target) => File.Move(source, target);
    }
}
