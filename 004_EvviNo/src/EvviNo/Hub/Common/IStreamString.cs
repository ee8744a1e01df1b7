/*
 * Declares a disposable reader and writer of string messages over a stream, plus a factory that
 * wraps a given Stream in one.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace EvviNo.Hub.Common
{
    public interface IStreamString : IDisposable
    {
        bool UserProtectedData { get; set; }
        bool IsDisposed { get; }
        string Read();
        Task<string> ReadAsync();
        void Write(object request);
        Task WriteAsync(object request);
    }

    public interface IStreamStringFactory
    {
        IStreamString Create(Stream stream);
    }
}
