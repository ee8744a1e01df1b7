/*
 * Connectivity check plus the framework's NetworkInterface array for all adapters.
 */
using System.Net.NetworkInformation;

namespace VELVEREN.Win32.Utilities.NetworkHelper
{
    public interface INetworkHelper
    {
        bool IsInternetConnectivityAvailable();
        NetworkInterface[] GetAllNetworkInterfaces();
    }
}
