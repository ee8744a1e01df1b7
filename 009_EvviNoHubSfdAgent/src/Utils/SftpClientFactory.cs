using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Renci.SshNet;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// Makes <see cref="ISftpClient"/>s over SSH.NET's <see cref="SftpClient"/>.
    /// </summary>
    public class SftpClientFactory : ISftpClientFactory
    {
        public ISftpClient Create(ConnectionInfo connectionInfo) => new SftpClientWrapper(new SftpClient(connectionInfo));

        private sealed class SftpClientWrapper : ISftpClient
        {
            private readonly SftpClient client;

            public SftpClientWrapper(SftpClient client)
            {
                this.client = client;
            }

            public void Connect() => client.Connect();

            public void Disconnect() => client.Disconnect();

            public Task DownloadAsync(string remoteFile, Stream output, Action<ulong> progressCallback, CancellationToken cancellationToken) =>
                Task.Run(() => client.DownloadFile(remoteFile, output, progressCallback), cancellationToken);

            public void Dispose() => client.Dispose();
        }
    }
}
