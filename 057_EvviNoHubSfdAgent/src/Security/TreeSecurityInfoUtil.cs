/*
 * Applies the DACL of a managed ObjectSecurity to a named object and its subtree through the
 * native tree call, and reports every outcome as a numeric code instead of an exception. The
 * descriptor is serialized to binary form and pinned so the DACL pointer read from it stays valid
 * during the native call, and the pin is released in finally. Invalid input and a descriptor
 * without a DACL both give ErrorInvalidParameter, and any thrown exception gives EFail.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.SfdAgent.Security
{
    [ExcludeFromCodeCoverage]
    public class TreeSecurityInfoUtil : ITreeSecurityInfoUtil
    {
        private const uint ErrorInvalidParameter = 87;
        private const uint EFail = 0x80004005;

        public uint TreeSetNamedSecurityInfoFromSecurity(string objectName, SE_OBJECT_TYPE objectType,  SECURITY_INFORMATION securityInfo, ObjectSecurity security, uint dwAction, PROG_INVOKE_SETTING progressInvokeSetting)
        {
            if (objectName.IsNullOrEmpty())
            {
                return ErrorInvalidParameter;
            }
            if (security == null)
            {
                return ErrorInvalidParameter;
            }
            // The default handle starts unallocated, so finally can tell whether Alloc ran before
            // an exception.
            GCHandle securityHandle = new GCHandle();
            try
            {
                var binaryForm = security.GetSecurityDescriptorBinaryForm();
                securityHandle = GCHandle.Alloc(binaryForm, GCHandleType.Pinned);
                bool daclPresent;
                IntPtr dacl;
                bool daclDefaulted;
                // The dacl pointer refers into the pinned buffer, so the buffer must stay pinned
                // until the native call returns; a descriptor with no DACL is rejected.
                if (!AdvApi32.GetSecurityDescriptorDacl(securityHandle.AddrOfPinnedObject(), out daclPresent, out dacl, out daclDefaulted) || !daclPresent)
                {
                    Logger.TraceSource.Error($"Unable to get DACL from security descriptor, error = {Marshal.GetLastWin32Error():X}");

                    return ErrorInvalidParameter;
                }
                
                // Owner, group and SACL are passed as zero, so only the DACL and the protection
                // flags in securityInfo are applied.
                return AdvApi32.TreeSetNamedSecurityInfo(objectName, objectType, securityInfo, IntPtr.Zero, IntPtr.Zero, dacl, IntPtr.Zero, dwAction, IntPtr.Zero, progressInvokeSetting, IntPtr.Zero);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);

                return EFail;
            }
            finally
            {
                if (securityHandle.IsAllocated)
                {
                    securityHandle.Free();
                }
            }
        }
    }

    public interface ITreeSecurityInfoUtil
    {
        uint TreeSetNamedSecurityInfoFromSecurity(string objectName, SE_OBJECT_TYPE objectType,  SECURITY_INFORMATION securityInfo, ObjectSecurity security, uint dwAction, PROG_INVOKE_SETTING progressInvokeSetting);
    }
}
