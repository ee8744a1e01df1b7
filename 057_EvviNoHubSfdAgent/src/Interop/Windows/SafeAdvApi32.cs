/*
 * Declares Win32 interop types: access-mask bits, show-window codes, handle-duplication flags, a
 * native progress callback signature, a GUID layout and HRESULT codes. It also declares the
 * IAdvApi32 and IKernel32 interfaces through which security, token, registry and process calls are
 * made. StateStore takes an IAdvApi32 in its constructor and passes it to each RegistryRecord it
 * builds, so any implementation of the interface can be supplied.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// Marked Flags, so values combine with |. STANDARD_RIGHTS_REQUIRED 0x000F0000 is exactly
    /// DELETE | READ_CONTROL | WRITE_DAC | WRITE_OWNER (0x10000 + 0x20000 + 0x40000 + 0x80000).
    /// STANDARD_RIGHTS_ALL 0x001F0000 adds SYNCHRONIZE 0x00100000 to that.
    /// </summary>
    [Flags]
    public enum AccessMasks : uint
    {
        DELETE = (0x00010000),
        READ_CONTROL = (0x00020000),
        WRITE_DAC = (0x00040000),
        WRITE_OWNER = (0x00080000),
        SYNCHRONIZE = (0x00100000),
        STANDARD_RIGHTS_REQUIRED = (0x000F0000),
        /// <summary>
        /// The read, write and execute aliases all equal READ_CONTROL, so a mask test cannot tell
        /// them apart.
        /// </summary>
        STANDARD_RIGHTS_READ = (READ_CONTROL),
        STANDARD_RIGHTS_WRITE = (READ_CONTROL),
        STANDARD_RIGHTS_EXECUTE = (READ_CONTROL),
        STANDARD_RIGHTS_ALL = (0x001F0000),
        /// <summary>
        /// Covers the low 16 bits, disjoint from the standard rights, which sit in bits 16 to 20.
        /// </summary>
        SPECIFIC_RIGHTS_ALL = (0x0000FFFF),
    }

    /// <summary>
    /// Several names are aliases: SWNORMAL and SWSHOWNORMAL are both 1, SWMAXIMIZE and
    /// SWSHOWMAXIMIZED both 3. SWMAX equals SWFORCEMINIMIZE at 11, the largest value here.
    /// </summary>
    public static class CmdShow
    {
        public const UInt16 SWHIDE = 0;
        public const UInt16 SWSHOWNORMAL = 1;
        public const UInt16 SWNORMAL = 1;
        public const UInt16 SWSHOWMINIMIZED = 2;
        public const UInt16 SWSHOWMAXIMIZED = 3;
        public const UInt16 SWMAXIMIZE = 3;
        public const UInt16 SWSHOWNOACTIVATE = 4;
        public const UInt16 SWSHOW = 5;
        public const UInt16 SWMINIMIZE = 6;
        public const UInt16 SWSHOWMINNOACTIVE = 7;
        public const UInt16 SWSHOWNA = 8;
        public const UInt16 SWRESTORE = 9;
        public const UInt16 SWSHOWDEFAULT = 10;
        public const UInt16 SWFORCEMINIMIZE = 11;
        public const UInt16 SWMAX = 11;
    }

    public enum DuplicateOptions : uint
    {
        DUPLICATE_CLOSE_SOURCE = (0x00000001), // Closes the source handle. This occurs regardless of any error status returned.
        DUPLICATE_SAME_ACCESS = (0x00000002), // Ignores the dwDesiredAccess parameter. The duplicate handle has the same access as the source handle.
    }

    /// <summary>
    /// For native callbacks, the object name is marshalled as a UTF-16 string and securitySet as a
    /// 4-byte Win32 BOOL rather than a 1-byte bool.
    /// </summary>
    public delegate void FN_PROGRESS(
        [MarshalAs(UnmanagedType.LPWStr)] string pObjectName,
        UInt32 status,
        IntPtr pInvokeSetting,
        IntPtr args,
        [MarshalAs(UnmanagedType.Bool)] bool securitySet);

    /// <summary>
    /// Sequential layout of 4 + 2 + 2 + 8 = 16 bytes; Data4 is marshalled inline as a fixed 8-byte
    /// block rather than as a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct GUID
    {
        public uint Data1;
        public UInt16 Data2;
        public UInt16 Data3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Data4;
    }

    /// <summary>
    /// The int backing type needs unchecked casts for values above int.MaxValue. Every failure code
    /// here has the top bit set and so is negative, while S_OK and S_FALSE are not.
    /// </summary>
    public enum HRESULT : int
    {
        S_OK = 0x00000000,
        S_FALSE = 0x00000001,
        E_NOTIMPL = unchecked((int)0x80004001),
        E_ABORT = unchecked((int)0x80004004),
        E_FAIL = unchecked((int)0x80004005),
        E_UNEXPECTED = unchecked((int)0x8000FFFF),
        E_ACCESSDENIED = unchecked((int)0x80070005),
        E_INVALIDARG = unchecked((int)0x80070057),
        E_NOINTERFACE = unchecked((int)0x80004002),
        E_PENDING = unchecked((int)0x8000000A),
        STG_E_INVALIDFUNCTION = unchecked((int)0x80030001),
        STG_E_INVALIDPARAMETER = unchecked((int)0x80030057),
        STG_E_INVALIDFLAG = unchecked((int)0x800300FF),
        BG_E_NOT_FOUND = unchecked((int)0x80200001),
        SCHED_E_TASK_NOT_RUNNING = unchecked((int)0x8004130B)
    }

    /// <summary>
    /// Most members report success as a bool, while RegOpenCurrentUser returns an int and
    /// TreeSetNamedSecurityInfo a uint.
    /// </summary>
    public interface IAdvApi32
    {
        bool AdjustTokenPrivileges(
            SafeAccessTokenHandle tokenHandle,
            bool disableAllPrivileges,
            TokenPrivilege newState,
            uint bufferLength,
            IntPtr previousState,
            IntPtr returnLength);

        bool AllocateLocallyUniqueId(ref Luid luid);

        bool ConvertStringSidToSid(
            string stringSid,
            out IntPtr sid);

        bool ConvertSidToStringSid(
            IntPtr sid,
            out string stringSid);

        bool CreateProcessAsUser(
            SafeAccessTokenHandle hToken,
            string lpApplicationName,
            string lpCommandLine,
            SecurityAttributes lpProcessAttributes,
            SecurityAttributes lpThreadAttributes,
            bool bInheritHandles,
            uint dwCreationFlags,
            IntPtr lpEnvironment,
            string lpCurrentDirectory,
            StartupInfo lpStartupInfo,
            out ProcessInformation lpProcessInformation);

        bool DuplicateTokenEx(
            SafeAccessTokenHandle hExistingToken,
            TokenAccess dwDesiredAccess,
            SecurityAttributes lpTokenAttributes,
            SECURITY_IMPERSONATION_LEVEL impersonationLevel,
            TOKEN_TYPE tokenType,
            out SafeAccessTokenHandle phNewToken);

        void FreeSid(IntPtr pSid);

        IEnumerable<byte> GetEmptyAcl();

        bool GetSidSubAuthority(
            IntPtr sid,
            uint subAuthorityIndex,
            out uint rid);

        /// <summary>
        /// The three overloads differ in what they hand back: the raw buffer as a
        /// SafeLocalAllocHandle, a typed value T, or both.
        /// </summary>
        bool GetTokenInformation(
            SafeAccessTokenHandle tokenHandle,
            TOKEN_INFORMATION_CLASS tokenInfoClass,
            out SafeLocalAllocHandle tokenInfoHandle);

        bool GetTokenInformation<T>(
            SafeAccessTokenHandle tokenHandle,
            TOKEN_INFORMATION_CLASS tokenInfoClass,
            out T tokenInfoObj);

        bool GetTokenInformation<T>(
            SafeAccessTokenHandle tokenHandle,
            TOKEN_INFORMATION_CLASS tokenInfoClass,
            out SafeLocalAllocHandle tokenInfoHandle,
            out T tokenInfoObj);

        bool ImpersonateLoggedOnUser(
            SafeAccessTokenHandle hToken);

        bool LookupPrivilegeValue(
            string lpSystemName,
            string lpName,
            out Luid lpLuid);

        bool OpenProcessToken(
            SafeProcessHandle processHandle,
            TokenAccess desiredAccess,
            out SafeAccessTokenHandle tokenHandle);

        /// <summary>
        /// One overload copies from source itself, the other from its subkey sourceKeyName; both
        /// also take a RegistrySecurity.
        /// </summary>
        bool RegistryCopyTree(
            RegistryKey source,
            RegistryKey destination,
            string destinationKeyName,
            RegistrySecurity registrySecurity);

        bool RegistryCopyTree(
            RegistryKey source,
            string sourceKeyName,
            RegistryKey destination,
            string destinationKeyName,
            RegistrySecurity registrySecurity);

        int RegOpenCurrentUser(
            int samDesired,
            out SafeRegistryHandle hkCurUserHandle);

        bool RevertToSelf();

        bool SetThreadToken(
            IntPtr thread,
            SafeAccessTokenHandle token);

        bool SetTokenInformation(
            SafeAccessTokenHandle tokenHandle,
            TOKEN_INFORMATION_CLASS tokenInformationClass,
            IntPtr tokenInformation,
            uint tokenInformationLength);

        bool SetTokenInformation<T>(
            SafeAccessTokenHandle tokenHandle,
            TOKEN_INFORMATION_CLASS tokenInfo,
            T tokenInfoObj);

        /// <summary>
        /// Owner, group, DACL and SACL are raw pointers, and the progress callback is passed as an
        /// IntPtr function pointer rather than as a delegate.
        /// </summary>
        uint TreeSetNamedSecurityInfo(
            string pObjectName,
            SE_OBJECT_TYPE objectType,
            SECURITY_INFORMATION securityInfo,
            IntPtr pOwner,
            IntPtr pGroup,
            IntPtr pDacl,
            IntPtr pSacl,
            uint dwAction,
            IntPtr fnProgress,
            PROG_INVOKE_SETTING progressInvokeSetting,
            IntPtr args);
    }

    /// <summary>
    /// Covers symbolic link creation, the current process handle and a query returning process and
    /// native machine types.
    /// </summary>
    public interface IKernel32
    {
        bool CreateSymbolicLink(string symlinkFileName, string targetFileName, SymbolicLinkFlags flags);

        IntPtr GetCurrentProcess();

        bool SafeIsWow64Process2(IntPtr process, out MachineTypes processMachine, out MachineTypes nativeMachine);
    }
}
