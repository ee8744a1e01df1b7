using System;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// advapi32 declarations used to read the user of an access token.
    /// </summary>
    internal static class AdvapiInterop
    {
        internal enum TOKEN_INFORMATION_CLASS
        {
            TokenUser = 1,
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;
            public int Attributes;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct TOKEN_USER
        {
            public SID_AND_ATTRIBUTES User;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool GetTokenInformation(IntPtr tokenHandle, TOKEN_INFORMATION_CLASS tokenInformationClass, SafeTokenInformationBuffer tokenInformation, int tokenInformationLength, out int returnLength);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool ConvertSidToStringSid(IntPtr sid, out IntPtr stringSid);
    }
}
