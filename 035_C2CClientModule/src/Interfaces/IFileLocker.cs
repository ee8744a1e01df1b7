using System;

namespace C2CClientModule.Interfaces
{
    internal interface IFileLocker
    {
        /// <summary>
        /// Holds the lock on the file until the returned object is disposed.
        /// </summary>
        IDisposable LockFile(string path);
    }
}
