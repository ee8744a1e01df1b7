using System;
using System.IO;

namespace Intel.Ccs.Client.Utils
{
    internal class FileLocker : IFileLocker
    {
        public IDisposable LockFile(string path)
        {
            // The open stream is the lock: other writers are denied, readers are allowed.
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
