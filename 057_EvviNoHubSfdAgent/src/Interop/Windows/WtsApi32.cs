using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// wtsapi32.dll: the terminal sessions on this machine and their users' tokens.
    /// </summary>
    public static class WtsApi32
    {
        private const string Dll = "wtsapi32.dll";

        public enum WtsConnectStateClass
        {
            WTSActive,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WtsSessionInfo
        {
            public uint SessionId;
            public string WinStationName;
            public WtsConnectStateClass State;
        }

        /// <summary>
        /// Lists the sessions of the local server; empty when they cannot be enumerated.
        /// </summary>
        public static IReadOnlyList<WtsSessionInfo> GetSessions(uint version)
        {
            var sessions = new List<WtsSessionInfo>();
            if (!WTSEnumerateSessions(IntPtr.Zero, 0, version, out var buffer, out var count))
            {
                return sessions;
            }

            try
            {
                var size = Marshal.SizeOf(typeof(WtsSessionInfo));
                for (var i = 0; i < count; i++)
                {
                    sessions.Add((WtsSessionInfo)Marshal.PtrToStructure(buffer + i * size, typeof(WtsSessionInfo)));
                }
            }
            finally
            {
                WTSFreeMemory(buffer);
            }

            return sessions;
        }

        /// <summary>
        /// Gets the primary token of the user logged on to the session.
        /// </summary>
        public static bool QueryUserToken(uint sessionId, out SafeAccessTokenHandle token)
        {
            if (WTSQueryUserToken(sessionId, out var handle))
            {
                token = new SafeAccessTokenHandle(handle);
                return true;
            }

            token = null;
            return false;
        }

        [DllImport(Dll, SetLastError = true)]
        private static extern bool WTSEnumerateSessions(IntPtr hServer, uint reserved, uint version, out IntPtr ppSessionInfo, out int pCount);

        [DllImport(Dll)]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        [DllImport(Dll, SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr phToken);
    }
}
