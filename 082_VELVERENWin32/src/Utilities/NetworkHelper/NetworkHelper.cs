/*
 * Reports internet connectivity as true only when the OS says some network is available and at
 * least one interface that is up, and not a tunnel or loopback, shows IPv4 traffic. Any failure is
 * logged and reported as false. It also exposes the raw list of network interfaces.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.NetworkHelper
{
    /// <summary> Helper for network connectivity checks. </summary>
    public class NetworkHelper : INetworkHelper
    {
        private readonly ILogger<NetworkHelper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkHelper"/> class.
        /// </summary>
        /// <param name="logger">The logger</param>
        public NetworkHelper(ILogger<NetworkHelper> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc/>
        public bool IsInternetConnectivityAvailable()
        {
            try
            {
                // When this is false, nothing else is inspected; the absence is logged and false
                // is returned below.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    NetworkInterface[] netCards = NetworkInterface.GetAllNetworkInterfaces();
                    // Example: an up loopback adapter plus an up Ethernet adapter with 0 bytes
                    // sent and received gives false; one received byte on that adapter gives true.
                    // Any stops at the first match.
                    return netCards.Where(face => face.OperationalStatus == OperationalStatus.Up)
                        .Where(face => face.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                                       && face.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        .Select(face => face.GetIPv4Statistics())
                        .Any(statistics => statistics.BytesReceived > 0 || statistics.BytesSent > 0);
                }

                this.logger.LogError("Network Connection Absent");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to check Network Connection");
            }

            // Reached both when no network is available and after an exception.
            return false;
        }

        /// <inheritdoc/>
        public NetworkInterface[] GetAllNetworkInterfaces()
        {
            // Unlike the check above, this has no catch, so errors from the OS query reach the
            // caller.
            return NetworkInterface.GetAllNetworkInterfaces();
        }
    }
}
