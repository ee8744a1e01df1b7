using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// Handle of a library loaded with LoadLibraryEx; FreeLibrary on release.
    /// </summary>
    public sealed class SafeLibraryHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeLibraryHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle() => Libraries.FreeLibrary(handle);
    }

    /// <summary>
    /// Loading of optional native libraries and their exports.
    /// </summary>
    public static class Libraries
    {
        private const uint LOAD_LIBRARY_SEARCH_DEFAULT_DIRS = 0x00001000;

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeLibraryHandle LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern IntPtr GetProcAddress(SafeLibraryHandle hModule, string procName);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GetProcAddress", ExactSpelling = true)]
        private static extern IntPtr GetProcAddressOrdinal(SafeLibraryHandle hModule, IntPtr ordinal);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>Loads the library once; true when the handle is usable.</summary>
        public static bool IsAvailable(string libraryPath, ref SafeLibraryHandle libraryHandle)
        {
            if (libraryHandle != null && !libraryHandle.IsInvalid && !libraryHandle.IsClosed)
            {
                return true;
            }

            try
            {
                libraryHandle = LoadLibraryEx(libraryPath, IntPtr.Zero, LOAD_LIBRARY_SEARCH_DEFAULT_DIRS);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                libraryHandle = null;
            }

            return libraryHandle != null && !libraryHandle.IsInvalid;
        }

        /// <summary>Looks up an export by name.</summary>
        public static bool IsApiAvailable(SafeLibraryHandle libraryHandle, string apiName, out IntPtr address)
        {
            address = libraryHandle == null || libraryHandle.IsInvalid ? IntPtr.Zero : GetProcAddress(libraryHandle, apiName);
            return address != IntPtr.Zero;
        }

        /// <summary>Looks up an export by ordinal.</summary>
        public static bool IsApiAvailable(SafeLibraryHandle libraryHandle, ushort ordinal, out IntPtr address)
        {
            address = libraryHandle == null || libraryHandle.IsInvalid ? IntPtr.Zero : GetProcAddressOrdinal(libraryHandle, (IntPtr)ordinal);
            return address != IntPtr.Zero;
        }
    }

    /// <summary>
    /// SYSTEMTIME.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SystemTime
    {
        public ushort Year;
        public ushort Month;
        public ushort DayOfWeek;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Milliseconds;
    }

    /// <summary>
    /// Completion-port messages of a job object (JOB_OBJECT_MSG_*).
    /// </summary>
    public enum JobObjectMessageIdentifier : uint
    {
        ActiveProcessZero = 4,
        NewProcess = 6,
        ExitProcess = 7,
        AbnormalExitProcess = 8,
    }
}
