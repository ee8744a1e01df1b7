using System;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities.ProxyHelper
{
    /// <summary>
    /// WinHTTP structures passed to the calls of <see cref="ISystemProxyWrapper"/>.
    /// </summary>
    public static class WinHttpEntity
    {
        /// <summary>WINHTTP_AUTOPROXY_OPTIONS.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WinhttpAutoproxyOptions
        {
            public int dwFlags;
            public int dwAutoDetectFlags;
            public string lpszAutoConfigUrl;
            public IntPtr lpvReserved;
            public int dwReserved;
            public bool fAutoLogonIfChallenged;
        }

        /// <summary>WINHTTP_PROXY_INFO.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WinhttpProxyInfo
        {
            public int dwAccessType;
            public IntPtr lpszProxy;
            public IntPtr lpszProxyBypass;
        }
    }
}
