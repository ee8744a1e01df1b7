using System;
using System.Net;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.ProxyHelper
{
    /// <summary>
    /// NOTE: WinHttp functions are added in experiment mode, these should not be used for production purposes!
    /// </summary>
    public interface ISystemProxyWrapper
    {
        /// <summary>
        /// To get the System Default Proxy
        /// </summary>
        IWebProxy GetSystemWebProxy();

        /// <summary>
        /// To get the proxy for a particular destination url
        /// </summary>
        Uri GetProxy(IWebProxy webProxy, Uri destinationUri);

        /// <summary>
        /// To get the Proxy for a particular destination url asynchronously from this http request.
        /// </summary>
        Task<Uri> GetProxyAsync(IWebProxy webProxy, Uri destinationUri);
        
        /// <summary>
        /// Opens an HTTP session for an application and sets initial values for WinHTTP functions.
        /// More info here: https://learn.microsoft.com/en-us/windows/win32/api/winhttp/nf-winhttp-winhttpopen
        /// </summary>
        /// <param name="userAgent">The user agent string to use for the request</param>
        /// <param name="accessType">The type of HTTP access required</param>
        /// <param name="ptrProxyName">A pointer to a null-terminated string containing the name of the proxy server(s) to use</param>
        /// <param name="ptrProxyBypass">A pointer to a null-terminated string containing the list of proxies to bypass</param>
        /// <param name="dwFlags">The type of HTTP access required</param>
        /// <returns>If no error occurs, returns a valid session handle. Otherwise, it returns NULL. To get extended error information, call GetLastError.</returns>
        IntPtr WinHttpOpen(string userAgent, int accessType, IntPtr ptrProxyName, IntPtr ptrProxyBypass, int dwFlags);
        
        /// <summary>
        /// Closes a single WinHTTP handle
        /// More info here: https://learn.microsoft.com/en-us/windows/win32/api/winhttp/nf-winhttp-winhttpclosehandle
        /// </summary>
        /// <param name="prtHandle">A valid WinHTTP handle to close</param>
        /// <returns>If the function succeeds, the return value is TRUE. If the function fails, the return value is FALSE. To get extended error information, call GetLastError.</returns>
        bool WinHttpCloseHandle(IntPtr prtHandle);
        
        /// <summary>
        /// Retrieves the proxy configuration for a particular URL.
        /// More info here: https://learn.microsoft.com/en-us/windows/win32/api/winhttp/nf-winhttp-winhttpgetproxyforurl
        /// </summary>
        /// <param name="ptrSession">The session handle returned by WinHttpOpen.</param>
        /// <param name="ptrUrl">The URL of the HTTP or HTTPS resource to be accessed</param>
        /// <param name="ptrProxyOptions">A reference to a WINHTTPAUTOPROXYOPTIONS structure that specifies the autoproxy configuration settings relevant to this HTTP or HTTPS access.</param>
        /// <param name="ptrProxyInfo">A reference to a WINHTTPPROXYINFO structure that receives the requested proxy configuration.</param>
        /// <returns>If the function succeeds, the return value is TRUE and proxy configuration is returned in the structure pointed to by proxyInfo.</returns>
        bool WinHttpGetProxyForUrl(
            IntPtr ptrSession,
            string ptrUrl,
            ref WinHttpEntity.WinhttpAutoproxyOptions ptrProxyOptions,
            ref WinHttpEntity.WinhttpProxyInfo ptrProxyInfo);
        
        /// <summary>
        /// Gets the current WinHTTP default proxy configuration from the registry
        /// More info here: https://learn.microsoft.com/en-us/windows/win32/api/winhttp/nf-winhttp-winhttpgetdefaultproxyconfiguration
        /// </summary>
        /// <param name="proxyInfo">A reference to a structure that receives information about the current default WinHTTP proxy configuration (internal, direct or configured proxies and/or proxy server list and bypass list, as appropriate).</param>
        /// <returns>If the function succeeds, the return value is TRUE. If the function fails, the return value is FALSE. To get extended error information, call GetLastError.</returns>
        bool WinHttpGetDefaultProxyConfiguration(ref WinHttpEntity.WinhttpProxyInfo proxyInfo);
        
        /// <summary>
        /// Retrieves the last-error code value.
        /// More info here: https://learn.microsoft.com/en-us/windows/win32/api/processthreadsapi/nf-processthreadsapi-getlasterror
        /// </summary>
        /// <returns>The return value is the calling thread's last-error code value. Error codes are defined in winerror.h</returns>
        int GetLastError();
    }
}
