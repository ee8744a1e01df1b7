using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// LUID: a locally unique identifier.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Luid
    {
        public uint LowPart;
        public int HighPart;
    }

    /// <summary>
    /// IMAGE_FILE_MACHINE_* values reported by IsWow64Process2.
    /// </summary>
    public enum MachineTypes : ushort
    {
        Unknown = 0,
        I386 = 0x014C,
        AMD64 = 0x8664,
    }

    /// <summary>
    /// PROG_INVOKE_SETTING of TreeSetNamedSecurityInfo.
    /// </summary>
    public enum PROG_INVOKE_SETTING
    {
        ProgressInvokeNever = 1,
    }

    /// <summary>
    /// SE_OBJECT_TYPE: the kind of object a named security call addresses.
    /// </summary>
    public enum SE_OBJECT_TYPE
    {
        SE_FILE_OBJECT = 1,
        SE_REGISTRY_KEY = 4,
    }

    /// <summary>
    /// SECURITY_INFORMATION flags.
    /// </summary>
    [Flags]
    public enum SECURITY_INFORMATION : uint
    {
        DACL_SECURITY_INFORMATION = 0x00000004,
        UNPROTECTED_DACL_SECURITY_INFORMATION = 0x20000000,
        PROTECTED_DACL_SECURITY_INFORMATION = 0x80000000,
    }

    public enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityImpersonation = 2,
    }

    public enum TOKEN_TYPE
    {
        Primary = 1,
    }

    /// <summary>
    /// TOKEN_INFORMATION_CLASS values the agent queries or sets.
    /// </summary>
    public enum TOKEN_INFORMATION_CLASS
    {
        TokenUser = 1,
        TokenLinkedToken = 19,
        TokenIntegrityLevel = 25,
    }

    /// <summary>
    /// Token access rights; the values are those of <see cref="System.Security.Principal.TokenAccessLevels"/>.
    /// </summary>
    [Flags]
    public enum TokenAccess : uint
    {
        AllAccess = 0x000F01FF,
    }

    /// <summary>
    /// dwFlags of CreateSymbolicLink.
    /// </summary>
    public enum SymbolicLinkFlags : uint
    {
        File = 0,
        Directory = 1,
    }

    /// <summary>
    /// SID_AND_ATTRIBUTES.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SidAndAttributes
    {
        public IntPtr Sid;
        public uint Attributes;
    }

    /// <summary>
    /// TOKEN_USER; its Sid points into the buffer the token information was read into.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TokenUser
    {
        public SidAndAttributes User;
    }

    /// <summary>
    /// TOKEN_MANDATORY_LABEL: the integrity level SID of a token.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TokenMandatoryLabel
    {
        public SidAndAttributes Label;
    }

    /// <summary>
    /// TOKEN_LINKED_TOKEN: the other half of a split (UAC) token.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TokenLinkedToken
    {
        public IntPtr LinkedToken;
    }

    /// <summary>
    /// TOKEN_PRIVILEGES holding one privilege.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class TokenPrivilege
    {
        private const uint SePrivilegeEnabled = 0x00000002;

        public static readonly uint Size = (uint)Marshal.SizeOf(typeof(TokenPrivilege));

        public uint PrivilegeCount;
        public Luid Luid;
        public uint Attributes;

        /// <summary>
        /// Sets the privilege, looked up by name, and whether it is to be enabled.
        /// </summary>
        public bool Set(IAdvApi32 advApi32, string privilege, bool enable)
        {
            if (!advApi32.LookupPrivilegeValue(null, privilege, out Luid))
            {
                PrivilegeCount = 0;
                return false;
            }

            PrivilegeCount = 1;
            Attributes = enable ? SePrivilegeEnabled : 0;
            return true;
        }
    }

    /// <summary>
    /// SECURITY_ATTRIBUTES.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SecurityAttributes
    {
        public int Length = Marshal.SizeOf(typeof(SecurityAttributes));
        public IntPtr SecurityDescriptor;
        public bool InheritHandle;
    }

    /// <summary>
    /// STARTUPINFO; the desktop name is kept in native memory until disposed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public sealed class StartupInfo : IDisposable
    {
        public const uint STARTF_USESHOWWINDOW = 0x00000001;

        private int cb = Marshal.SizeOf(typeof(StartupInfo));
        private IntPtr reserved;
        private IntPtr desktop;
        private IntPtr title;
        private uint x;
        private uint y;
        private uint xSize;
        private uint ySize;
        private uint xCountChars;
        private uint yCountChars;
        private uint fillAttribute;
        private uint flags;
        private ushort showWindow;
        private ushort reserved2Size;
        private IntPtr reserved2;
        private IntPtr stdInput;
        private IntPtr stdOutput;
        private IntPtr stdError;

        public string Desktop
        {
            get => desktop == IntPtr.Zero ? null : Marshal.PtrToStringUni(desktop);
            set
            {
                FreeDesktop();
                desktop = value == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(value);
            }
        }

        public uint Flags
        {
            get => flags;
            set => flags = value;
        }

        public ushort ShowWindow
        {
            get => showWindow;
            set => showWindow = value;
        }

        public void Dispose()
        {
            FreeDesktop();
            GC.SuppressFinalize(this);
        }

        ~StartupInfo()
        {
            FreeDesktop();
        }

        private void FreeDesktop()
        {
            if (desktop != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(desktop);
                desktop = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// PROCESS_INFORMATION.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ProcessInformation
    {
        public IntPtr ProcessHandle;
        public IntPtr ThreadHandle;
        public uint ProcessId;
        public uint ThreadId;
    }

    /// <summary>
    /// Memory from LocalAlloc, released with LocalFree.
    /// </summary>
    public sealed class SafeLocalAllocHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeLocalAllocHandle() : base(true)
        {
        }

        public SafeLocalAllocHandle(IntPtr handle, bool ownsHandle) : base(ownsHandle)
        {
            SetHandle(handle);
        }

        protected override bool ReleaseHandle() => Kernel32.LocalFree(handle) == IntPtr.Zero;
    }
}
