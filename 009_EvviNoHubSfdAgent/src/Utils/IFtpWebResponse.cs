/*
 * Disposable FTP response that exposes its body as a Stream.
 */
using System;
using System.IO;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface IFtpWebResponse : IDisposable
    {
        Stream GetResponseStream();
    }
}
