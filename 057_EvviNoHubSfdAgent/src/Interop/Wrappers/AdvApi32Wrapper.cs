/*
 * Implements IAdvApi32 by passing most calls straight to the static AdvApi32 interop class, so
 * callers can work against the interface and swap in another implementation. Several members check
 * their input first. A null handle, an empty string, a zero pointer or a negative access mask
 * makes them return a failure value and set the out parameters, without reaching the native call.
 * The generic SetTokenInformation pins a managed value so it can pass that value's address and
 * marshalled size. GetEmptyAcl builds the binary form of an ACL with no entries on its first call
 * and keeps it in a field for later calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.SfdAgent.Interop.Wrappers
{
    /// <summary>
    /// The only instance state is the cached empty ACL. Every other member either forwards its
    /// arguments or returns early, so results depend only on the arguments and the native calls.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AdvApi32Wrapper : IAdvApi32
    {
        /// <summary>
        /// The empty acl bytes
        /// </summary>
        private byte[] emptyAclBytes;

        /// <inheritdoc cref="AdvApi32.CreateProcessAsUser(SafeAccessTokenHandle, string, string, SecurityAttributes, SecurityAttributes, bool, uint, IntPtr, string, StartupInfo, out ProcessInformation)" />
        public bool CreateProcessAsUser(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle hToken, string lpApplicationName, string lpCommandLine, SecurityAttributes lpProcessAttributes, SecurityAttributes lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, System.IntPtr lpEnvironment, string lpCurrentDirectory, StartupInfo lpStartupInfo, out ProcessInformation lpProcessInformation) => AdvApi32.CreateProcessAsUser(hToken, lpApplicationName, lpCommandLine, lpProcessAttributes, lpThreadAttributes, bInheritHandles, dwCreationFlags, lpEnvironment, lpCurrentDirectory, lpStartupInfo, out lpProcessInformation);

        /// <inheritdoc cref="AdvApi32.ImpersonateLoggedOnUser(SafeAccessTokenHandle)" />
        public bool ImpersonateLoggedOnUser(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle hToken)
        {
            // A null token is rejected here with false, so the native impersonation call never
            // receives null.
            if (hToken == null)
            {
                return false;
            }
            return AdvApi32.ImpersonateLoggedOnUser(hToken);
        }

        /// <inheritdoc cref="AdvApi32.RegOpenCurrentUser(int, out SafeRegistryHandle)" />
        public int RegOpenCurrentUser(int samDesired, out SafeRegistryHandle hkCurUserHandle)
        {
            // A negative access mask is treated as invalid. The handle is set to null and the
            // InvalidParameter code is returned as an int, the same kind of status the native call
            // returns.
            if (samDesired < 0)
            {
                hkCurUserHandle = null;
                return (int)ErrorCodes.InvalidParameter;
            }
            return AdvApi32.RegOpenCurrentUser(samDesired, out hkCurUserHandle);
        }

        /// <inheritdoc cref="AdvApi32.AdjustTokenPrivileges(SafeAccessTokenHandle, bool, TokenPrivilege, uint , IntPtr, IntPtr )" />
        public bool AdjustTokenPrivileges(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, bool disableAllPrivileges, TokenPrivilege newState, uint bufferLength, System.IntPtr previousState, System.IntPtr returnLength)
        {
            // Same null guard as ImpersonateLoggedOnUser: it returns false and the token's
            // privileges are left untouched.
            if (tokenHandle == null)
            {
                return false;
            }
            return AdvApi32.AdjustTokenPrivileges(tokenHandle, disableAllPrivileges, newState, bufferLength, previousState, returnLength);
        }

        /// <inheritdoc cref="AdvApi32.ConvertStringSidToSid(string, out IntPtr)" />
        public bool ConvertStringSidToSid(string stringSid, out System.IntPtr sid)
        {
            // With no SID string there is nothing to convert. The out pointer is set to zero,
            // which FreeSid in this class skips, so this path leaves nothing to release.
            if (stringSid.IsNullOrEmpty())
            {
                sid = System.IntPtr.Zero;
                return false;
            }

            return AdvApi32.ConvertStringSidToSid(stringSid, out sid);
        }

        /// <inheritdoc cref="AdvApi32.ConvertSidToStringSid(IntPtr, out string)" />
        public bool ConvertSidToStringSid(System.IntPtr sid, out string stringSid)
        {
            // A zero SID pointer gives false with an empty string rather than null. Callers that
            // read stringSid without checking the result still get a non-null value.
            if (sid.Equals(System.IntPtr.Zero))
            {
                stringSid = string.Empty;
                return false;
            }

            return AdvApi32.ConvertSidToStringSid(sid, out stringSid);
        }

        /// <inheritdoc cref="AdvApi32.OpenProcessToken(SafeProcessHandle, int, out SafeAccessTokenHandle)" />
        public bool OpenProcessToken(SafeProcessHandle processHandle, TokenAccess desiredAccess, out Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle) => AdvApi32.OpenProcessToken(processHandle, (int)desiredAccess, out tokenHandle);

        /// <inheritdoc cref="AdvApi32.GetTokenInformation(SafeAccessTokenHandle, TOKEN_INFORMATION_CLASS, out SafeLocalAllocHandle)"/>
        public bool GetTokenInformation(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInfoClass, out SafeLocalAllocHandle tokenInfoHandle) => AdvApi32.GetTokenInformation(tokenHandle, tokenInfoClass, out tokenInfoHandle);

        /// <inheritdoc cref="AdvApi32.GetTokenInformation(SafeAccessTokenHandle, TOKEN_INFORMATION_CLASS, out T)" />
        public bool GetTokenInformation<T>(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInfoClass, out T tokenInfoObj) => AdvApi32.GetTokenInformation(tokenHandle, tokenInfoClass, out tokenInfoObj);

        /// <inheritdoc cref="AdvApi32.GetTokenInformation(SafeAccessTokenHandle, TOKEN_INFORMATION_CLASS, out SafeLocalAllocHandle, out T)" />
        public bool GetTokenInformation<T>(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInfoClass, out SafeLocalAllocHandle tokenInfoHandle, out T tokenInfoObj) => AdvApi32.GetTokenInformation(tokenHandle, tokenInfoClass, out tokenInfoHandle, out tokenInfoObj);

        /// <inheritdoc cref="AdvApi32.GetSidSubAuthority(IntPtr, uint, out uint)" />
        public bool GetSidSubAuthority(System.IntPtr sid, uint subAuthorityIndex, out uint rid) => AdvApi32.GetSidSubAuthority(sid, subAuthorityIndex, out rid);

        /// <inheritdoc cref="AdvApi32.RevertToSelf" />
        public bool RevertToSelf() => AdvApi32.RevertToSelf();

        /// <inheritdoc cref="AdvApi32.SetTokenInformation(SafeAccessTokenHandle, TOKEN_INFORMATION_CLASS, IntPtr, uint)" />
        public bool SetTokenInformation(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInformationClass, System.IntPtr tokenInformation, uint tokenInformationLength)
        {
            // Same null guard as the other token methods: false, with no native call.
            if (tokenHandle == null)
            {
                return false;
            }
            return AdvApi32.SetTokenInformation(tokenHandle, tokenInformationClass, tokenInformation, tokenInformationLength);
        }

        /// <inheritdoc cref="AdvApi32.SetTokenInformation{T}(SafeAccessTokenHandle, TOKEN_INFORMATION_CLASS, T)" />
        public bool SetTokenInformation<T>(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, TOKEN_INFORMATION_CLASS tokenInfo, T tokenInfoObj)
        {
            // Pinning stops the garbage collector from moving the value while the native call
            // reads from its address. For a value type, Alloc boxes a copy, so native writes do
            // not reach tokenInfoObj. Pinned allocation throws for non-blittable objects, so T
            // must be blittable.
            var gcHandle = GCHandle.Alloc(tokenInfoObj, GCHandleType.Pinned);
            try
            {
                // The length passed is Marshal.SizeOf of the value, the unmanaged size of the
                // structure, which can differ from its managed size.
                return AdvApi32.SetTokenInformation(tokenHandle, tokenInfo, gcHandle.AddrOfPinnedObject(), (uint)Marshal.SizeOf(tokenInfoObj));
            }
            finally
            {
                // Freed in finally so the pin is released even when the native call throws. An
                // unfreed pinned handle would keep the object fixed in memory.
                gcHandle.Free();
            }
        }

        /// <inheritdoc cref="AdvApi32.DuplicateTokenEx(SafeAccessTokenHandle, TokenAccess, SecurityAttributes, SECURITY_IMPERSONATION_LEVEL, TOKEN_TYPE, out SafeAccessTokenHandle)" />
        public bool DuplicateTokenEx(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle hExistingToken, TokenAccess dwDesiredAccess, SecurityAttributes lpTokenAttributes, SECURITY_IMPERSONATION_LEVEL impersonationLevel, TOKEN_TYPE tokenType, out SafeAccessTokenHandle phNewToken)
        {
            // A null source token sets phNewToken to null and returns false, so callers can test
            // the out handle for null on failure.
            if (hExistingToken == null)
            {
                phNewToken = null;
                return false;
            }
            return AdvApi32.DuplicateTokenEx(hExistingToken, dwDesiredAccess, lpTokenAttributes, impersonationLevel, tokenType, out phNewToken);
        }

        /// <inheritdoc cref="AdvApi32.FreeSid(System.IntPtr)"/>
        public void FreeSid(System.IntPtr pSid)
        {
            // A zero pointer means there is no SID to release, so the call does nothing and the
            // native free is skipped.
            var get = System.IntPtr.Zero;
            if (pSid == get)
            {
                return;
            }
            AdvApi32.FreeSid(pSid);
        }

        /// <inheritdoc cref="AdvApi32.AllocateLocallyUniqueId(ref Luid)" />
        public bool AllocateLocallyUniqueId(ref Luid luid) => AdvApi32.AllocateLocallyUniqueId(ref luid);

        /// <inheritdoc cref="AdvApi32.SetThreadToken(System.IntPtr, SafeAccessTokenHandle)" />
        public bool SetThreadToken(System.IntPtr thread, Microsoft.Win32.SafeHandles.SafeAccessTokenHandle token) => AdvApi32.SetThreadToken(thread, token);

        /// <inheritdoc cref="AdvApi32.RegistryCopyTree(RegistryKey?, RegistryKey?, string, RegistrySecurity?)"/>
        public bool RegistryCopyTree(RegistryKey source, RegistryKey destination, string destinationKeyName, RegistrySecurity registrySecurity)
        {
            // Both keys must be non-null and the destination name non-empty, otherwise false is
            // returned and nothing is copied. The source goes on as its raw handle, while the
            // destination stays a RegistryKey.
            if (source == null || destination == null || string.IsNullOrEmpty(destinationKeyName))
            {
                return false;
            }
            return AdvApi32.RegistryCopyTree(source.Handle, destination, destinationKeyName, registrySecurity);
        }

        /// <inheritdoc cref="AdvApi32.RegistryCopyTree(RegistryKey?, string, RegistryKey?, string, RegistrySecurity?)"/>
        public bool RegistryCopyTree(RegistryKey source, string sourceKeyName, RegistryKey destination, string destinationKeyName, RegistrySecurity registrySecurity) => AdvApi32.RegistryCopyTree(source, sourceKeyName, destination, destinationKeyName, registrySecurity);

        /// <inheritdoc cref="AdvApi32.LookupPrivilegeValue(string, string, out Luid)" />
        public bool LookupPrivilegeValue(string lpSystemName, string lpName, out Luid lpLuid)
        {
            // Without a privilege name there is nothing to look up, so lpLuid gets its default
            // value and false is returned.
            if (lpName.IsNullOrEmpty())
            {
                lpLuid = default;
                return false;
            }

            return AdvApi32.LookupPrivilegeValue(lpSystemName, lpName, out lpLuid);
        }

        /// <inheritdoc cref="AdvApi32.TreeSetNamedSecurityInfo(string, SE_OBJECT_TYPE, SECURITY_INFORMATION, IntPtr, IntPtr, IntPtr, IntPtr, uint, IntPtr, PROG_INVOKE_SETTING, IntPtr)" />
        public uint TreeSetNamedSecurityInfo(string pObjectName, SE_OBJECT_TYPE objectType, SECURITY_INFORMATION securityInfo, System.IntPtr pOwner, System.IntPtr pGroup, System.IntPtr pDacl, System.IntPtr pSacl, uint dwAction, System.IntPtr fnProgress, PROG_INVOKE_SETTING progressInvokeSetting, System.IntPtr args)
        {
            // A missing object path returns the InvalidParameter code as a uint. This matches the
            // native function, which reports a status code rather than a bool.
            if (pObjectName.IsNullOrEmpty())
            {
                return ErrorCodes.InvalidParameter;
            }

            return AdvApi32.TreeSetNamedSecurityInfo(pObjectName, objectType, securityInfo, pOwner, pGroup, pDacl, pSacl, dwAction, fnProgress, progressInvokeSetting, args);
        }


        /// <inheritdoc cref="IAdvApi32.GetEmptyAcl"/>
        public IEnumerable<byte> GetEmptyAcl()
        {
            if (emptyAclBytes == null)
            {
                // A RawAcl created with capacity 0 holds no ACEs, so its BinaryLength covers only
                // the ACL header. The array therefore exactly fits what GetBinaryForm writes at
                // offset 0.
                var aceList = new RawAcl(GenericAcl.AclRevision, 0);
                var bytes = new byte[aceList.BinaryLength];
                aceList.GetBinaryForm(bytes, 0);
                // The assignment stores the array in the field and also serves as the return
                // value, so the first call and every later call return the same instance.
                return emptyAclBytes = bytes;
            }
            return emptyAclBytes;
        }
    }
}
