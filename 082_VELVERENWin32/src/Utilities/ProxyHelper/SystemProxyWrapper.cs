using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.ProxyHelper
{
    /// <summary>
    /// Thin wrapper over the system proxy and the WinHTTP proxy calls.
    /// </summary>
    public class SystemProxyWrapper : ISystemProxyWrapper
    {
        public IWebProxy GetSystemWebProxy() => WebRequest.GetSystemWebProxy();

        public Uri GetProxy(IWebProxy webProxy, Uri destinationUri) => webProxy?.GetProxy(destinationUri);

        public Task<Uri> GetProxyAsync(IWebProxy webProxy, Uri destinationUri) => Task.Run(() => GetProxy(webProxy, destinationUri));

        public IntPtr WinHttpOpen(string userAgent, int accessType, IntPtr ptrProxyName, IntPtr ptrProxyBypass, int dwFlags)
            => NativeWinHttpOpen(userAgent, accessType, ptrProxyName, ptrProxyBypass, dwFlags);

        public bool WinHttpCloseHandle(IntPtr prtHandle) => NativeWinHttpCloseHandle(prtHandle);

        public bool WinHttpGetProxyForUrl(IntPtr ptrSession, string ptrUrl, ref WinHttpEntity.WinhttpAutoproxyOptions ptrProxyOptions, ref WinHttpEntity.WinhttpProxyInfo ptrProxyInfo)
            => NativeWinHttpGetProxyForUrl(ptrSession, ptrUrl, ref ptrProxyOptions, ref ptrProxyInfo);

        public bool WinHttpGetDefaultProxyConfiguration(ref WinHttpEntity.WinhttpProxyInfo proxyInfo)
            => NativeWinHttpGetDefaultProxyConfiguration(ref proxyInfo);

        public int GetLastError() => Marshal.GetLastWin32Error();

        [DllImport("winhttp.dll", EntryPoint = "WinHttpOpen", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr NativeWinHttpOpen(string userAgent, int accessType, IntPtr proxyName, IntPtr proxyBypass, int dwFlags);

        [DllImport("winhttp.dll", EntryPoint = "WinHttpCloseHandle", SetLastError = true)]
        private static extern bool NativeWinHttpCloseHandle(IntPtr handle);

        [DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrl", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool NativeWinHttpGetProxyForUrl(IntPtr session, string url, ref WinHttpEntity.WinhttpAutoproxyOptions options, ref WinHttpEntity.WinhttpProxyInfo proxyInfo);

        [DllImport("winhttp.dll", EntryPoint = "WinHttpGetDefaultProxyConfiguration", SetLastError = true)]
        private static extern bool NativeWinHttpGetDefaultProxyConfiguration(ref WinHttpEntity.WinhttpProxyInfo proxyInfo);
    }
}
