/*
 * Opens a Stream from path, mode, access, sharing, buffer size and async flag.
 */
using System.IO;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface IFileStreamFactory
    {
        Stream Create(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, bool useAsync);
    }
}
