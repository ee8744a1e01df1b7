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

        // Job objects and child processes (the SFD agent's installer runner).

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateJobObject(SecurityAttributes lpJobAttributes, string lpName);

        [DllImport(Dll, SetLastError = true)]
        public static extern IntPtr CreateIoCompletionPort(IntPtr fileHandle, IntPtr existingCompletionPort, UIntPtr completionKey, uint numberOfConcurrentThreads);

        [DllImport(Dll, SetLastError = true)]
        private static extern bool SetInformationJobObject(IntPtr hJob, JOBOBJECTINFOCLASS infoClass, IntPtr lpJobObjectInfo, uint cbJobObjectInfoLength);

        public static bool SetInformationJobObject<T>(IntPtr hJob, JOBOBJECTINFOCLASS infoClass, T info) where T : struct
        {
            var size = Marshal.SizeOf(typeof(T));
            var buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(info, buffer, false);
                return SetInformationJobObject(hJob, infoClass, buffer, (uint)size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        [DllImport(Dll, SetLastError = true)]
        public static extern bool AssignProcessToJobObject(IntPtr hJob, IntPtr hProcess);

        [DllImport(Dll, SetLastError = true)]
        public static extern uint ResumeThread(IntPtr hThread);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool GetQueuedCompletionStatus(IntPtr completionPort, out uint numberOfBytes, out UIntPtr completionKey, out IntPtr overlapped, uint milliseconds);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool GetExitCodeProcess(IntPtr hProcess, out uint exitCode);

        [DllImport(Dll, SetLastError = true, EntryPoint = "OpenProcess")]
        private static extern Microsoft.Win32.SafeHandles.SafeProcessHandle OpenProcessHandle(ProcessAccess access, bool inheritHandle, uint processId);

        public static bool OpenProcess(ProcessAccess access, bool inheritHandle, uint processId, out Microsoft.Win32.SafeHandles.SafeProcessHandle handle)
        {
            handle = OpenProcessHandle(access, inheritHandle, processId);
            return handle != null && !handle.IsInvalid;
        }

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "QueryFullProcessImageNameW")]
        private static extern bool QueryFullProcessImageName(Microsoft.Win32.SafeHandles.SafeProcessHandle hProcess, PathFormats flags, System.Text.StringBuilder exeName, ref uint size);

        public static bool QueryFullProcessImageName(Microsoft.Win32.SafeHandles.SafeProcessHandle hProcess, PathFormats flags, out string path)
        {
            var size = 1024u;
            var buffer = new System.Text.StringBuilder((int)size);
            var ok = QueryFullProcessImageName(hProcess, flags, buffer, ref size);
            path = ok ? buffer.ToString(0, (int)size) : string.Empty;
            return ok;
        }

        // Files and system information (the SFD agent's Sys and SysIO).

        public const uint MOVEFILE_DELAY_UNTIL_REBOOT = 0x4;

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, uint dwFlags);

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool SetDllDirectory(string lpPathName);

        [DllImport(Dll)]
        private static extern ulong GetTickCount64();

        /// <summary>
        /// Milliseconds since the system started.
        /// </summary>
        public static ulong TickCount64 => GetTickCount64();

        [DllImport(Dll, EntryPoint = "GetSystemDefaultLangID")]
        public static extern ushort GetDefaultLangID();

        [DllImport(Dll, SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);

        public static bool GetGlobalMemoryStatus(out MemoryStatusEx info)
        {
            info = new MemoryStatusEx { Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
            return GlobalMemoryStatusEx(ref info);
        }

        [DllImport(Dll, SetLastError = true, EntryPoint = "GetSystemPowerStatus")]
        public static extern bool GetPowerStatus(ref SystemPowerStatus status);

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "GetVersionExW")]
        private static extern bool GetVersionEx(ref OsVersionInfoEx versionInfo);

        public static bool GetOSVersion(out OsVersionInfoEx versionInfo)
        {
            versionInfo = new OsVersionInfoEx { OSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OsVersionInfoEx)) };
            return GetVersionEx(ref versionInfo);
        }

        public static string GetWin32ErrorMessage(int error) => new System.ComponentModel.Win32Exception(error).Message;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int DllServerFunction();

        /// <summary>
        /// Calls the library's DllRegisterServer (or DllUnregisterServer when <paramref name="register"/> is false).
        /// </summary>
        public static HRESULT RegisterDll(string dllPath, bool register)
        {
            SafeLibraryHandle library = null;
            if (!Libraries.IsAvailable(dllPath, ref library))
            {
                return (HRESULT)Marshal.GetHRForLastWin32Error();
            }

            using (library)
            {
                if (!Libraries.IsApiAvailable(library, register ? "DllRegisterServer" : "DllUnregisterServer", out var address))
                {
                    return (HRESULT)Marshal.GetHRForLastWin32Error();
                }

                var function = (DllServerFunction)Marshal.GetDelegateForFunctionPointer(address, typeof(DllServerFunction));
                return (HRESULT)function();
            }
        }
    }
}
