using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Security
{
    /// <summary>
    /// The identities the agent acts for: its own process, and the users logged on to the machine.
    /// </summary>
    public class WindowsIdentity : IWindowsIdentity
    {
        /// <summary>
        /// Mandatory label of the high integrity level; it has one sub-authority, its RID.
        /// </summary>
        private const string HighIntegritySid = "S-1-16-12288";

        private const uint SeGroupIntegrity = 0x00000020;

        private readonly IAdvApi32 advApi32Wrapper;
        private readonly INTDll ntdllWrapper;

        public WindowsIdentity(IAdvApi32 advApi32Wrapper, INTDll ntdllWrapper)
        {
            this.advApi32Wrapper = advApi32Wrapper;
            this.ntdllWrapper = ntdllWrapper;
        }

        /// <summary>
        /// True when a user session is active (logged on, not disconnected).
        /// </summary>
        public bool ActiveSessionExists()
        {
            try
            {
                return WtsApi32.GetSessions(1).Any(s => s.State == WtsApi32.WtsConnectStateClass.WTSActive);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        /// The user's SID, or the process's when no user is given.
        /// </summary>
        public bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid) =>
            string.IsNullOrEmpty(sddlForm) ? GetCurrentProcessSid(out sid) : Sids.GetSid(sddlForm, out sid);

        /// <summary>
        /// The user's (or the process's) SID together with a token of that user's logon.
        /// </summary>
        public bool GetUserOrProcessSid(string sddlForm, out SecurityIdentifier sid, out SafeAccessTokenHandle accessTokenHandle)
        {
            accessTokenHandle = null;
            if (!GetUserOrProcessSid(sddlForm, out sid))
            {
                return false;
            }

            if (sid.QueryUserLoggedOnToken(out accessTokenHandle))
            {
                return true;
            }

            Logger.TraceSource.Warning($"No logged on token for {sid.Value}.");
            return false;
        }

        /// <summary>
        /// The user's SID, or the system's when no user is given.
        /// </summary>
        public bool GetUserOrSystemSid(string sddlForm, out SecurityIdentifier sid)
        {
            if (string.IsNullOrEmpty(sddlForm))
            {
                sid = Sids.System;
                return true;
            }

            return Sids.GetSid(sddlForm, out sid);
        }

        /// <summary>
        /// True when the user is logged on (a token of the user's session can be had).
        /// </summary>
        public bool QueryUserLoggedOn(string sddlForm, out SecurityIdentifier sid)
        {
            if (!Sids.GetSid(sddlForm, out sid) || !sid.QueryUserLoggedOnToken(out var tokenHandle))
            {
                return false;
            }

            tokenHandle.Dispose();
            return true;
        }

        public bool GetCurrentProcessSid(out SecurityIdentifier sid) => GetCurrentProcessSid(TokenAccessLevels.Query, out sid);

        public bool GetCurrentProcessSid(TokenAccessLevels accessLevels, out SecurityIdentifier sid)
        {
            try
            {
                using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent(accessLevels))
                {
                    sid = identity.User;
                    return sid != null;
                }
            }
            catch (NotImplementedException)
            {
                /* Mono has no Windows process token: the process is taken for the system, as the agent runs */
                sid = Sids.System;
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                sid = null;
                return false;
            }
        }

        /// <summary>
        /// The RID of the token's integrity level (e.g. 0x3000 for high), 0 when it cannot be read.
        /// </summary>
        public uint GetTokenIntegrityRid(SafeAccessTokenHandle tokenHandle)
        {
            if (!advApi32Wrapper.GetTokenInformation(tokenHandle, TOKEN_INFORMATION_CLASS.TokenIntegrityLevel, out SafeLocalAllocHandle labelHandle, out TokenMandatoryLabel label))
            {
                return 0;
            }

            using (labelHandle)
            {
                return advApi32Wrapper.GetSidSubAuthority(label.Label.Sid, 0, out var rid) ? rid : 0;
            }
        }

        /// <summary>
        /// For an administrator's filtered (UAC) token, gets its elevated linked token.
        /// </summary>
        public bool GetElevatedTokenForAdmin(SafeAccessTokenHandle tokenHandle, out SafeAccessTokenHandle linkedTokenHandle)
        {
            linkedTokenHandle = null;
            if (!advApi32Wrapper.GetTokenInformation(tokenHandle, TOKEN_INFORMATION_CLASS.TokenLinkedToken, out TokenLinkedToken linked) || linked.LinkedToken == IntPtr.Zero)
            {
                return false;
            }

            var linkedToken = new SafeAccessTokenHandle(linked.LinkedToken);

            // The linked token of an elevated token is the filtered one.
            if (GetTokenIntegrityRid(linkedToken) <= GetTokenIntegrityRid(tokenHandle))
            {
                linkedToken.Dispose();
                return false;
            }

            linkedTokenHandle = linkedToken;
            return true;
        }

        /// <summary>
        /// A primary copy of the user's token raised to the high integrity level. Throws a
        /// <see cref="Win32Exception"/> when it cannot be made.
        /// </summary>
        public SafeAccessTokenHandle CreateElevatedUserTokenUnsafe(SafeAccessTokenHandle hUserToken)
        {
            if (!advApi32Wrapper.DuplicateTokenEx(hUserToken, TokenAccess.AllAccess, null, SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, TOKEN_TYPE.Primary, out var token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            if (!advApi32Wrapper.ConvertStringSidToSid(HighIntegritySid, out var sid))
            {
                var error = Marshal.GetLastWin32Error();
                token.Dispose();
                throw new Win32Exception(error);
            }

            var label = new TokenMandatoryLabel { Label = new SidAndAttributes { Sid = sid, Attributes = SeGroupIntegrity } };
            var labelHandle = GCHandle.Alloc(label, GCHandleType.Pinned);
            try
            {
                var length = (uint)(Marshal.SizeOf(label) + new SecurityIdentifier(sid).BinaryLength);
                if (!advApi32Wrapper.SetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenIntegrityLevel, labelHandle.AddrOfPinnedObject(), length))
                {
                    var error = Marshal.GetLastWin32Error();
                    token.Dispose();
                    throw new Win32Exception(error);
                }

                return token;
            }
            finally
            {
                labelHandle.Free();
                Kernel32.LocalFree(sid);
            }
        }

        public bool IsRunningAsAdministrator()
        {
            try
            {
                using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
                {
                    return identity.IsAdministrator();
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        public bool IsRunningAsSystem() => GetCurrentProcessSid(out var sid) && sid.IsSystemSid();

        public bool GetProcessToken(TokenAccessLevels accessLevels, out SafeAccessTokenHandle tokenHandle)
        {
            try
            {
                // The pseudo handle of the current process needs no closing.
                return advApi32Wrapper.OpenProcessToken(new SafeProcessHandle(Kernel32.GetCurrentProcess(), false), (TokenAccess)accessLevels, out tokenHandle);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                tokenHandle = null;
                return false;
            }
        }

        public bool CreateProcessAsUser(
            SafeAccessTokenHandle hToken,
            string lpApplicationName,
            string lpCommandLine,
            SecurityAttributes lpProcessAttributes,
            SecurityAttributes lpThreadAttributes,
            bool bInheritHandles,
            uint dwCreationFlags,
            nint lpEnvironment,
            string lpCurrentDirectory,
            StartupInfo lpStartupInfo,
            out ProcessInformation lpProcessInformation) =>
            advApi32Wrapper.CreateProcessAsUser(hToken, lpApplicationName, lpCommandLine, lpProcessAttributes, lpThreadAttributes, bInheritHandles, dwCreationFlags, lpEnvironment, lpCurrentDirectory, lpStartupInfo, out lpProcessInformation);
    }
}
