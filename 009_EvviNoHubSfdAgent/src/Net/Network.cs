using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;

using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Net
{
    /// <summary>
    /// Provides methods for checking for network availability and other network related tasks
    /// </summary>
    public static class Network
    {
        /// <summary>
        /// Checks if the network is available
        /// </summary>
        /// <returns>True if the network is available, false otherwise</returns>
        public static bool GetIsNetworkAvailable()
        {
            Logger.TraceSource.Information($"GetIsNetworkAvailable: {NetworkInterface.GetIsNetworkAvailable()}");

            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    return NetworkInterface
						.GetAllNetworkInterfaces()
						.Any(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
