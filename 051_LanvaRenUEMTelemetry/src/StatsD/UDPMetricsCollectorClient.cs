/*
 * Sends StatsD text as UDP datagrams to one endpoint resolved at construction. An IPv4 address is
 * preferred, with the first address of any family as a fallback. A payload within maxPacketSize
 * bytes goes out as one datagram; a larger one is split on newlines and each line is sent on its
 * own. Sockets are borrowed from a bounded pool and returned after each send.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanvaRen.UEM.Telemetry;

namespace LanvaRen.UEM.Telemetry.StatsD
{
    public class UdpMetricsCollectorClient : IMetricsCollectorClient
    {
        private readonly ConcurrentBag<Socket> socketPool = new();
        private readonly int maxPacketSize;
        private readonly IPEndPoint server;

        public UdpMetricsCollectorClient(string hostName, int port, int maxPacketSize)
        {
            if (port < 0 || port > 65535)
            {
                throw new System.ArgumentOutOfRangeException(nameof(port), "Must be a valid port number.");
            }

            if (maxPacketSize <= 0)
            {
                throw new System.ArgumentOutOfRangeException(nameof(maxPacketSize), "Must be greater than zero.");
            }

            this.maxPacketSize = maxPacketSize;

            // DNS is resolved once here, so later address changes are not picked up; if no address
            // comes back, server stays null.
            IPAddress[] dnsAddresses = Dns.GetHostAddresses(hostName);
            foreach (IPAddress ipAddress in dnsAddresses)
            {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    this.server = new IPEndPoint(ipAddress, port);
                    break;
                }
            }

            // Used only when no IPv4 address was found, for example when a host resolves to IPv6
            // only.
            if (this.server == null && dnsAddresses.Length > 0)
            {
                this.server = new IPEndPoint(dnsAddresses[0], port);
            }
        }

        public bool Send(string metricData)
        {
            if (string.IsNullOrEmpty(metricData))
            {
                throw new System.ArgumentNullException(nameof(metricData), "Cannot be null.");
            }

            var metricDataBytes = Encoding.UTF8.GetBytes(metricData);

            // Single metric.
            if (metricDataBytes.Length <= this.maxPacketSize)
            {
                return this.SendBytes(metricDataBytes);
            }

            // Multiple Metrics in a packet.
            bool success = true;
            foreach (var bytes in ProtocolHelper.SplitMetricDataBytes(metricDataBytes))
            {
                // &= does not short-circuit, so every line is still sent after a failure and the
                // result is false if any line failed.
                success &= this.SendBytes(bytes);
            }

            return success;
        }

        private bool SendBytes(byte[] metricDataBytes)
        {
            var socket = this.GetSocketFromPool();
            try
            {
                // sendRetry is increased before each try and the loop runs while it is at most 3,
                // so there are up to four tries. After a transient socket error they sleep 30, 60,
                // 90 and 120 ms, then return false.
                int maxSendRetry = 3;
                int sendRetry = 0;
                int sleepMs = 30;

                while (sendRetry <= maxSendRetry)
                {
                    sendRetry++;
                    int count;
                    try
                    {
                        // A short send (count below the length) retries at once without sleeping;
                        // other SocketExceptions go to the outer catch.
                        count = socket.SendTo(metricDataBytes, metricDataBytes.Length, SocketFlags.None, this.server);

                        // complete send
                        if (count == metricDataBytes.Length)
                        {
                            return true;
                        }
                    }
                    catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock
                                                 || e.SocketErrorCode == SocketError.IOPending
                                                 || e.SocketErrorCode == SocketError.NoBufferSpaceAvailable)
                    {
                        Thread.Sleep(sleepMs * sendRetry);
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                TelemetryBuilder.ReportError(this, ex);
                return false;
            }
            finally
            {
                // The socket goes back to the pool on every path, including success and reported
                // errors.
                this.ReturnSocketToPool(socket);
            }
        }

        private Socket GetSocketFromPool()
        {
            Socket socket;
            // The IsEmpty check avoids a TryTake on an empty bag; when nothing is pooled, a new
            // UDP socket is made.
            if (!this.socketPool.IsEmpty && this.socketPool.TryTake(out socket))
            {
                return socket;
            }

            return new Socket(SocketType.Dgram, ProtocolType.Udp);
        }

        private void ReturnSocketToPool(Socket socket)
        {
            // The pool is capped at four sockets per processor, for example 32 on 8 cores; a
            // socket beyond that is disposed instead of kept.
            if (this.socketPool.Count >= Environment.ProcessorCount * 4)
            {
                try
                {
                    socket.Dispose();
                }
                catch (Exception ex)
                {
                    TelemetryBuilder.ReportError(this, ex);
                }
            }
            else
            {
                this.socketPool.Add(socket);
            }
        }
    }
}
