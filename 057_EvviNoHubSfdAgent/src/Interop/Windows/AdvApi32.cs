using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// advapi32.dll: tokens, SIDs, privileges, security descriptors and registry trees.
    /// </summary>
    public static class AdvApi32
    {
        private const string Dll = "advapi32.dll";

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool CreateProcessAsUser(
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

        [DllImport(Dll, SetLastError = true)]
        public static extern bool ImpersonateLoggedOnUser(SafeAccessTokenHandle hToken);

        [DllImport(Dll)]
        public static extern int RegOpenCurrentUser(int samDesired, out SafeRegistryHandle hkCurUserHandle);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool AdjustTokenPrivileges(
            SafeAccessTokenHandle tokenHandle,
            bool disableAllPrivileges,
            TokenPrivilege newState,
            uint bufferLength,
            IntPtr previousState,
            IntPtr returnLength);

        /// <remarks>The SID is freed with LocalFree.</remarks>
        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool ConvertStringSidToSid(string stringSid, out IntPtr sid);

        public static bool ConvertSidToStringSid(IntPtr sid, out string stringSid)
        {
            if (!ConvertSidToStringSidW(sid, out var buffer))
            {
                stringSid = null;
                return false;
            }

            using (new SafeLocalAllocHandle(buffer, true))
            {
                stringSid = Marshal.PtrToStringUni(buffer);
                return true;
            }
        }

        [DllImport(Dll, SetLastError = true)]
        public static extern bool OpenProcessToken(SafeProcessHandle processHandle, int desiredAccess, out SafeAccessTokenHandle tokenHandle);

        /// <summary>
        /// Reads a token information class into a LocalAlloc buffer.
        /// </summary>
        public static bool GetTokenInformation(SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInfoClass, out SafeLocalAllocHandle tokenInfoHandle)
        {
            tokenInfoHandle = null;
            GetTokenInformation(tokenHandle, tokenInfoClass, IntPtr.Zero, 0, out var length);
            if (length == 0)
            {
                return false;
            }

            var buffer = new SafeLocalAllocHandle(Kernel32.LocalAlloc(0x40 /* LPTR */, (UIntPtr)length), true);
            if (buffer.IsInvalid || !GetTokenInformation(tokenHandle, tokenInfoClass, buffer.DangerousGetHandle(), length, out _))
            {
                buffer.Dispose();
                return false;
            }

            tokenInfoHandle = buffer;
            return true;
        }

        public static bool GetTokenInformation<T>(SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInfoClass, out T tokenInfoObj)
        {
            if (!GetTokenInformation(tokenHandle, tokenInfoClass, out SafeLocalAllocHandle handle, out tokenInfoObj))
            {
                return false;
            }

            handle.Dispose();
            return true;
        }

        /// <summary>
        /// Reads a token information class as a structure; the buffer stays alive in
        /// <paramref name="tokenInfoHandle"/> for the pointers the structure holds.
        /// </summary>
        public static bool GetTokenInformation<T>(SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInfoClass, out SafeLocalAllocHandle tokenInfoHandle, out T tokenInfoObj)
        {
            if (!GetTokenInformation(tokenHandle, tokenInfoClass, out tokenInfoHandle))
            {
                tokenInfoObj = default;
                return false;
            }

            tokenInfoObj = (T)Marshal.PtrToStructure(tokenInfoHandle.DangerousGetHandle(), typeof(T));
            return true;
        }

        public static bool GetSidSubAuthority(IntPtr sid, uint subAuthorityIndex, out uint rid)
        {
            var pointer = GetSidSubAuthorityW(sid, subAuthorityIndex);
            rid = pointer == IntPtr.Zero ? 0 : (uint)Marshal.ReadInt32(pointer);
            return pointer != IntPtr.Zero;
        }

        [DllImport(Dll, SetLastError = true)]
        public static extern bool RevertToSelf();

        [DllImport(Dll, SetLastError = true)]
        public static extern bool SetTokenInformation(SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInformationClass, IntPtr tokenInformation, uint tokenInformationLength);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool DuplicateTokenEx(
            SafeAccessTokenHandle hExistingToken,
            TokenAccess dwDesiredAccess,
            SecurityAttributes lpTokenAttributes,
            SECURITY_IMPERSONATION_LEVEL impersonationLevel,
            TOKEN_TYPE tokenType,
            out SafeAccessTokenHandle phNewToken);

        [DllImport(Dll)]
        public static extern IntPtr FreeSid(IntPtr pSid);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool AllocateLocallyUniqueId(ref Luid luid);

        [DllImport(Dll, SetLastError = true)]
        public static extern bool SetThreadToken(IntPtr thread, SafeAccessTokenHandle token);

        /// <summary>
        /// Copies the key <paramref name="source"/> with its values and subkeys to a new subkey of
        /// <paramref name="destination"/> created with <paramref name="registrySecurity"/>.
        /// </summary>
        public static bool RegistryCopyTree(SafeRegistryHandle source, RegistryKey destination, string destinationKeyName, RegistrySecurity registrySecurity)
        {
            using (var target = destination.CreateSubKey(destinationKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, registrySecurity))
            {
                return target != null && RegCopyTree(source, null, target.Handle) == 0;
            }
        }

        public static bool RegistryCopyTree(RegistryKey source, string sourceKeyName, RegistryKey destination, string destinationKeyName, RegistrySecurity registrySecurity)
        {
            using (var sourceKey = source?.OpenSubKey(sourceKeyName, false))
            {
                return sourceKey != null && destination != null && RegistryCopyTree(sourceKey.Handle, destination, destinationKeyName, registrySecurity);
            }
        }

        [DllImport(Dll, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, out Luid lpLuid);

        [DllImport(Dll, CharSet = CharSet.Unicode)]
        public static extern uint TreeSetNamedSecurityInfo(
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

        [DllImport(Dll, SetLastError = true)]
        public static extern bool GetSecurityDescriptorDacl(IntPtr pSecurityDescriptor, out bool bDaclPresent, out IntPtr pDacl, out bool bDaclDefaulted);

        [DllImport(Dll, SetLastError = true)]
        private static extern bool GetTokenInformation(SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInformationClass, IntPtr tokenInformation, uint tokenInformationLength, out uint returnLength);

        [DllImport(Dll, SetLastError = true, EntryPoint = "ConvertSidToStringSidW")]
        private static extern bool ConvertSidToStringSidW(IntPtr sid, out IntPtr stringSid);

        [DllImport(Dll, SetLastError = true, EntryPoint = "GetSidSubAuthority")]
        private static extern IntPtr GetSidSubAuthorityW(IntPtr sid, uint subAuthorityIndex);

        [DllImport(Dll, CharSet = CharSet.Unicode)]
        private static extern int RegCopyTree(SafeRegistryHandle hKeySrc, string lpSubKey, SafeRegistryHandle hKeyDest);
    }
}
