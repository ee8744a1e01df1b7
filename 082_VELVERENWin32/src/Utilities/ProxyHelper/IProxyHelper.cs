using System;
using System.Net;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.ProxyHelper
{
    public interface IProxyHelper
    {
        /// <summary>
        /// To get the proxy url. If proxy fetched will be cached in the registry
        /// </summary>
        /// <returns>proxy url</returns>
        Uri DiscoverProxy(Uri destinationUrl, bool isLoadCacheProxy = true);

        /// <summary>
        /// To get the proxy url. If proxy fetched will be cached in the registry
        /// </summary>
        /// <returns>proxy url string</returns>
        Task<Uri> DiscoverProxyAsync(Uri destinationUrl, bool isLoadCacheProxy = true);

        /// <summary>
        /// To get the Inet Proxy Url based on Destination Uri.
        /// </summary>
        /// <returns>proxy url string</returns>
        string GetInetProxy(Uri destinationUri);

        /// <summary>
        /// To get the Inet Proxy Url based on Destination Uri asynchronously.
        /// </summary>
        /// <returns>proxy url string</returns>
        Task<string> GetInetProxyAsync(Uri destinationUri);

        /// <summary>
        /// Gets the WinHttp proxy configuration
        /// </summary>
        /// <returns>Proxy uri or null</returns>
        Uri GetWinHttpProxy();

        /// <summary>
        /// This methos will fetch the Inet default proxy from the device.
        /// PAC file url from registry will concatinate to the destination url to fetch the proxy.
        /// Please Note that we can't get the system proxy(IWebProxy) from this method.
        /// </summary>
        string GetProxyForUrlUsingPac(string destinationUrl, string pacUri);

        /// <summary>
        /// Gets the default inet proxy setting via command execution framework
        /// </summary>
        /// <param name="destinationUri">Destination uri</param>
        string GetINetProxyThroughIpc(Uri destinationUri);

        /// <summary>
        /// Gets the default inet proxy setting via command execution framework
        /// </summary>
        /// <param name="destinationUri">Destination uri</param>
        Task<string> GetINetProxyThroughIpcAsync(Uri destinationUri);

        /// <summary>
        /// Retrieve proxy config from registry
        /// </summary>
        string GetHostProxyFromRegistry(string hostName);

        /// <summary>
        /// Store proxy config in registry. This will update the proxy config if destination uri already stored in registry
        /// </summary>
        void CacheHostProxyToRegistry(string hostName, string proxy);
        
        /// <summary>
        /// Method to refresh registry proxy config
        /// </summary>
        /// <returns>Task</returns>
        Task RefreshRegistryProxyAsync(string destinationUri = "");
    }
}
