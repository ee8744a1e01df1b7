using System;
using System.Runtime.InteropServices;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// kernel32.dll: processes, handles, memory and file system links.
    /// </summary>
    public static class Kernel32
    {
        private const string Dll = "kernel32.dll";

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CreateSymbolicLink(string lpSymlinkFileName, string lpTargetFileName, SymbolicLinkFlags dwFlags);

        [DllImport(Dll)]
        public static extern IntPtr GetCurrentProcess();

        [DllImport(Dll, SetLastError = true)]
        public static extern bool IsWow64Process2(IntPtr hProcess, out ushort pProcessMachine, out ushort pNativeMachine);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool DuplicateHandle(
            IntPtr hSourceProcessHandle,
            SafeHandle hSourceHandle,
            IntPtr hTargetProcessHandle,
            out IntPtr lpTargetHandle,
            uint dwDesiredAccess,
            bool bInheritHandle,
            uint dwOptions);

        [DllImport(Dll, SetLastError = true)]
        public static extern IntPtr LocalAlloc(uint uFlags, UIntPtr uBytes);

        [DllImport(Dll, SetLastError = true)]
        public static extern IntPtr LocalFree(IntPtr hMem);
    }
}
