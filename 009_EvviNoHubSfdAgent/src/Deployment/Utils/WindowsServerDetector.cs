/*
 * Decides through kernel32 calls whether the running Windows is a server edition.
 * VerifyVersionInfoW is asked first whether the product type equals workstation. For a
 * non-workstation result, GetProductInfo may then report the exact type, and ProductServerRdsh is
 * treated as not a server. Any exception, such as kernel32 being absent, yields false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment.Utils
{
    /// <summary>
    /// Provides Windows Server specific detection.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class WindowsServerDetector
    {
        private const byte VerNtWorkstation = 0x01;
        private const uint VerProductType = 0x00000080;
        private const byte VerEqual = 1;
        private const uint ProductServerRdsh = 0x000000AF; // 175

        // https://docs.microsoft.com/en-us/windows/win32/api/winbase/ns-winbase-osversioninfoexw
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OsVersionInfoExW
        {
            /// <summary>
            /// The field order and types mirror the native OSVERSIONINFOEXW struct, because the
            /// sequential layout is what the API reads.
            /// </summary>
            public uint OSVersionInfoSize;
            public uint MajorVersion;
            public uint MinorVersion;
            public uint BuildNumber;
            public uint PlatformId;
            /// <summary>
            /// SizeConst 128 marshals CSDVersion as an inline buffer of 128 Unicode characters,
            /// which keeps the struct at the size the API expects.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string CSDVersion;
            public ushort ServicePackMajor;
            public ushort ServicePackMinor;
            public ushort SuiteMask;
            public byte ProductType;
            public byte Reserved;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool VerifyVersionInfoW(ref OsVersionInfoExW lpVersionInformation, uint dwTypeMask, ulong dwlConditionMask);

        [DllImport("kernel32.dll")]
        private static extern ulong VerSetConditionMask(ulong dwlConditionMask, uint dwTypeBitMask, byte dwConditionMask);

        [DllImport("kernel32.dll")]
        private static extern bool GetProductInfo(
            uint dwOsMajorVersion,
            uint dwOsMinorVersion,
            uint dwSpMajorVersion,
            uint dwSpMinorVersion,
            out uint pdwReturnedProductType);

        /// <summary>
        /// Indicates whether the OS version at hand is a server OS.
        /// </summary>
        public static bool IsWindowsServer()
        {
            try
            {
                // The size field must hold the marshalled size before the call. Only ProductType
                // is compared, so the version fields stay zero.
                OsVersionInfoExW osVersionInfo = new OsVersionInfoExW
                {
                    OSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OsVersionInfoExW)),
                    ProductType = VerNtWorkstation
                };

                ulong conditionMask = VerSetConditionMask(0, VerProductType, VerEqual);
                // VerifyVersionInfoW returns true only on a workstation match, so the negation is
                // true for any other product type and also when the call fails.
                bool queryWasSuccess = !VerifyVersionInfoW(ref osVersionInfo, VerProductType, conditionMask);

                // rare chance when we get product information directly from API
                if (queryWasSuccess &&
                    GetProductInfo(
                        (uint)Environment.OSVersion.Version.Major,
                        (uint)Environment.OSVersion.Version.Minor,
                        0,
                        0,
                        out uint pdwReturnedProductType))
                {
                    Logger.TraceSource.Information($"Windows Server edition OS has product type: 0x{pdwReturnedProductType:X8}");
                    // A successful lookup overrides the earlier check: ProductServerRdsh counts as
                    // not a server, and any other type counts as a server.
                    return pdwReturnedProductType != ProductServerRdsh;
                }

                // When GetProductInfo fails, the non-workstation result alone decides.
                return queryWasSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
