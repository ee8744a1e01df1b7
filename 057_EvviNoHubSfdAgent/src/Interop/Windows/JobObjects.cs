using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    // Job objects, process creation and system information that the SFD agent's installer runner (ExecutionHandler)
    // and system properties (Sys) use.

    public enum JOBOBJECTINFOCLASS
    {
        JobObjectBasicLimitInformation = 2,
        JobObjectAssociateCompletionPortInformation = 7,
        JobObjectExtendedLimitInformation = 9,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct JobObjectAssociateCompletionPort
    {
        public IntPtr CompletionKey;
        public IntPtr CompletionPort;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct JobObjectBasicLimitInformation
    {
        public long PerProcessUserTimeLimit;
        public long PerJobUserTimeLimit;
        public uint LimitFlags;
        public UIntPtr MinimumWorkingSetSize;
        public UIntPtr MaximumWorkingSetSize;
        public uint ActiveProcessLimit;
        public UIntPtr Affinity;
        public uint PriorityClass;
        public uint SchedulingClass;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct IoCounters
    {
        public ulong ReadOperationCount;
        public ulong WriteOperationCount;
        public ulong OtherOperationCount;
        public ulong ReadTransferCount;
        public ulong WriteTransferCount;
        public ulong OtherTransferCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct JobObjectExtendedLimitInformation
    {
        public JobObjectBasicLimitInformation BasicLimitInformation;
        public IoCounters IoInfo;
        public UIntPtr ProcessMemoryLimit;
        public UIntPtr JobMemoryLimit;
        public UIntPtr PeakProcessMemoryUsed;
        public UIntPtr PeakJobMemoryUsed;
    }

    [Flags]
    public enum ProcessCreationFlags : uint
    {
        CREATE_SUSPENDED = 0x00000004,
        CREATE_NEW_CONSOLE = 0x00000010,
        CREATE_UNICODE_ENVIRONMENT = 0x00000400,
    }

    public enum PROCESS_SHOWWINDOW : ushort
    {
        SW_HIDE = 0,
    }

    [Flags]
    public enum ProcessAccess : uint
    {
        PROCESS_QUERY_LIMITED_INFORMATION = 0x00001000,
    }

    /// <summary>
    /// QueryFullProcessImageName's path format: 0 is the Win32 path.
    /// </summary>
    public enum PathFormats : uint
    {
        Win32 = 0,
        Native = 1,
    }

    [Flags]
    public enum OSVersionSuiteMasks : ushort
    {
        VER_SUITE_TERMINAL = 0x0010,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SystemPowerStatus
    {
        public byte ACLineStatus;
        public byte BatteryFlag;
        public byte BatteryLifePercent;
        public byte SystemStatusFlag;
        public uint BatteryLifeTime;
        public uint BatteryFullLifeTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MemoryStatusEx
    {
        public uint Length;
        public uint MemoryLoad;
        public ulong TotalPhys;
        public ulong AvailPhys;
        public ulong TotalPageFile;
        public ulong AvailPageFile;
        public ulong TotalVirtual;
        public ulong AvailVirtual;
        public ulong AvailExtendedVirtual;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OsVersionInfoEx
    {
        public uint OSVersionInfoSize;
        public uint MajorVersion;
        public uint MinorVersion;
        public uint BuildNumber;
        public uint PlatformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string CSDVersion;
        public ushort ServicePackMajor;
        public ushort ServicePackMinor;
        public ushort SuiteMask;
        public byte ProductType;
        public byte Reserved;
    }

    /// <summary>
    /// A wait handle over an I/O completion port; it does not close the port unless it owns it.
    /// </summary>
    public sealed class SafeIOWaitHandle : WaitHandle
    {
        public SafeIOWaitHandle(IntPtr handle, bool ownsHandle)
        {
            SafeWaitHandle = new SafeWaitHandle(handle, ownsHandle);
        }
    }

    /// <summary>
    /// userenv.dll: a user's environment block for a child process.
    /// </summary>
    public static class UserEnv
    {
        [DllImport("userenv.dll", SetLastError = true)]
        public static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment, SafeAccessTokenHandle hToken, bool bInherit);

        public static bool CreateEnvironmentBlock(SafeAccessTokenHandle token, bool inherit, out IntPtr environment) =>
            CreateEnvironmentBlock(out environment, token, inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        public static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

        public static bool CloseEnvironmentBlock(IntPtr environment) =>
            environment == IntPtr.Zero || DestroyEnvironmentBlock(environment);
    }
}
