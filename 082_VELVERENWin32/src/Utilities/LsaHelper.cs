using System;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities
{
    public interface ILsaHelper
    {
        /// <summary>Logon time of the logon session the token belongs to; null when it can't be read.</summary>
        DateTime? LastLogonTime(IntPtr token);
    }

    /// <summary>
    /// Reads logon session data through the LSA.
    /// </summary>
    public class LsaHelper : ILsaHelper
    {
        private const int TokenStatistics = 10;

        public DateTime? LastLogonTime(IntPtr token)
        {
            var statistics = new TOKEN_STATISTICS();
            if (!GetTokenInformation(token, TokenStatistics, ref statistics, Marshal.SizeOf(statistics), out _))
            {
                return null;
            }

            var logonId = statistics.AuthenticationId;
            if (LsaGetLogonSessionData(ref logonId, out var sessionData) != 0 || sessionData == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                var data = Marshal.PtrToStructure<SECURITY_LOGON_SESSION_DATA>(sessionData);
                return data.LogonTime > 0 ? DateTime.FromFileTime(data.LogonTime) : null;
            }
            finally
            {
                LsaFreeReturnBuffer(sessionData);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct TOKEN_STATISTICS
        {
            public LUID TokenId;
            public LUID AuthenticationId;
            public long ExpirationTime;
            public int TokenType;
            public int ImpersonationLevel;
            public uint DynamicCharged;
            public uint DynamicAvailable;
            public uint GroupCount;
            public uint PrivilegeCount;
            public LUID ModifiedId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SECURITY_LOGON_SESSION_DATA
        {
            public uint Size;
            public LUID LogonId;
            public LSA_UNICODE_STRING UserName;
            public LSA_UNICODE_STRING LogonDomain;
            public LSA_UNICODE_STRING AuthenticationPackage;
            public uint LogonType;
            public uint Session;
            public IntPtr Sid;
            public long LogonTime;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(IntPtr token, int infoClass, ref TOKEN_STATISTICS info, int length, out int returnLength);

        [DllImport("secur32.dll")]
        private static extern uint LsaGetLogonSessionData(ref LUID logonId, out IntPtr sessionData);

        [DllImport("secur32.dll")]
        private static extern uint LsaFreeReturnBuffer(IntPtr buffer);
    }
}
