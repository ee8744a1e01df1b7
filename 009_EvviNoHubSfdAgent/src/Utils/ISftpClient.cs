/*
 * SFTP client contract: connect, download a remote file into a stream with a ulong progress
 * callback and cancellation, disconnect, dispose.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface ISftpClient : IDisposable
    {
        void Connect();

        void Disconnect();

        Task DownloadAsync(string remoteFile, System.IO.Stream output, Action<ulong> progressCallback, CancellationToken cancellationToken);
    }
}
