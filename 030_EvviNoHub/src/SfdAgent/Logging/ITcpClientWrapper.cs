/*
 * Abstracts a disposable TCP connection that connects to a host name and port.
 */
using System;
using System.Net.Sockets;

namespace EvviNo.Hub.SfdAgent.Logging
{
    public interface ITcpClientWrapper : IDisposable
    {
        void Connect(string hostname, int port);
    }
}
