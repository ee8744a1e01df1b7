/*
 * Holds a file open read-only with FileShare.Read, so others can read it but not write or delete
 * it until the returned stream is disposed.
 */
using C2CClientModule.Interfaces;
using System;
using System.IO;

namespace C2CClientModule.Utils
{
    internal class FileLocker : IFileLocker
    {
        public IDisposable LockFile(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
