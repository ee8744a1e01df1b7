/*
 * Thin wrapper around TcpClient behind ITcpClientWrapper, so TryWriteToSeqServer can probe a host
 * and port and tests can substitute the client; disposing it disposes the socket.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;

namespace EvviNo.Hub.SfdAgent.Logging
{
    [ExcludeFromCodeCoverage]
    public class TcpClientWrapper : ITcpClientWrapper, IDisposable
    {
        private readonly TcpClient tcpClient = new TcpClient();

        public void Connect(string hostname, int port)
        {
            tcpClient.Connect(hostname, port);
        }

        public void Dispose()
        {
            tcpClient.Dispose();
        }
    }
}
