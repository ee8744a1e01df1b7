using System.IO;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// Opens files as <see cref="FileStream"/>s.
    /// </summary>
    public class FileStreamFactory : IFileStreamFactory
    {
        public Stream Create(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, bool useAsync) =>
            new FileStream(path, mode, access, share, bufferSize, useAsync);
    }
}
