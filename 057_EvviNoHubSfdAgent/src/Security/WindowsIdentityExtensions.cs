using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Interop.Wrappers;
using EvviNo.Hub.SfdAgent.Security;

namespace EvviNo.Hub.SfdAgent.Security
{
    public static class WindowsIdentityExtensions
    {
        public const int ActiveUserSessionFetchTimeout = 300;

        private static IAdvApi32 advApi32Wrapper;
        private static INTDll ntdllWrapper;
        private static IWindowsIdentity windowsIdentity;

        public static bool UseProcessToken { get; set; } = false;

        public static IAdvApi32 AdvApi32Wrapper
        {
            get => advApi32Wrapper ?? (advApi32Wrapper = new AdvApi32Wrapper());
            set => advApi32Wrapper = value;
        }

        public static INTDll NTDllWrapper
        {
            get => ntdllWrapper ?? (ntdllWrapper = new NTDllWrapper());
            set => ntdllWrapper = value;
        }

        public static IWindowsIdentity WindowsIdentity
        {
            get => windowsIdentity ?? new WindowsIdentity(AdvApi32Wrapper, NTDllWrapper);
            set => windowsIdentity = value;
        }

        /// <summary>
        /// Query the interactive session's user, can be used by the SYSTEM account.
        /// This is sort of a P/Invoke to `QueryUserToken`, see link for more info:
        /// https://learn.microsoft.com/en-us/windows/win32/api/winsta/nf-winsta-querytoken#remarks
        /// </summary>
        /// <param name="tokenHandle">logged on session's token</param>
        /// <returns>True if a token matching the sid was found; the token is null otherwise</returns>
        public static bool QueryUserLoggedOnToken(this SecurityIdentifier sid, out Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle)
        {
            try
            {
                SecurityIdentifier tokenSid = null;
                tokenHandle = null;

                // WindowsIdentities cached by the CLR doesn't reflect the newly assigned group/privileges.
                // Create a new WindowsIdentity object in the branch below to retrieve new access & group information
                using (var current = System.Security.Principal.WindowsIdentity.GetCurrent(System.Security.Principal.TokenAccessLevels.AllAccess))
                {
                    // if the local sid match the desired sid (including system), just return the current process token.
                    // always return if always use process token is set to true
                    if (sid == current.User || UseProcessToken)
                    {
                        if (WindowsIdentity.GetProcessToken(TokenAccessLevels.AllAccess, out tokenHandle))
                        {
                            // only return this local use token if sid matches the desired sid.
                            if (UseProcessToken || GetSid(tokenHandle, out tokenSid) && tokenSid == sid)
                            {
                                return true;
                            }
                        }
                        tokenHandle?.Dispose();
                    }
                }

                // check if we can get an active user session (don't use WTSGetActiveConsoleSessionId here as it can be disconnected and would return another session ID)
                // i.e. most likely try to query a system account sid token
                Stopwatch stopwatch = Stopwatch.StartNew();
                bool found = false;
                uint sessionId = 0;

                Logger.TraceSource.Information("Start looking for an active user session.");
                while (true)
                {
                    foreach (var session in WtsApi32.GetSessions(1))
                    {
                        // use the first active session found
                        if (session.State == WtsApi32.WtsConnectStateClass.WTSActive)
                        {
                            found = true;
                            sessionId = session.SessionId;
                            break;
                        }
                    }

                    var elapsedSeconds = stopwatch.Elapsed.TotalSeconds;

                    if (found)
                    {
                        Logger.TraceSource.Information($"Got an active user session with {sessionId} after {elapsedSeconds} seconds.");
                        break;
                    }

                    if (elapsedSeconds > ActiveUserSessionFetchTimeout)
                    {
                        throw new TimeoutException($"Timed out, waited for {elapsedSeconds} seconds to get an active session.");
                    }

                    Logger.TraceSource.Information("Will retry query for logged in user in .5 seconds.");
                    Task.Delay(500).ConfigureAwait(false).GetAwaiter().GetResult();
                }

                // get user token and check if target sid match found tokenSid
                if (!WtsApi32.QueryUserToken(sessionId, out tokenHandle))
                {
                    throw new InvalidOperationException($"QueryUserToken failed for sessionId {sessionId}.");
                }

                if (GetSid(tokenHandle, out tokenSid) && tokenSid == sid)
                {
                    return true;
                }
                tokenHandle.Dispose();
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }
            tokenHandle = null;
            return false;
        }


        /// <summary>
        /// Extracts the <see cref="SecurityIdentifier"/> from the token handle.
        /// </summary>
        /// <param name="accessToken">The Access Token</param>
        /// <param name="userSid">The is filled with <see cref="SecurityIdentifier"/></param>
        /// <returns>Whether the method call succeeded</returns>
        public static bool GetSid(this Microsoft.Win32.SafeHandles.SafeAccessTokenHandle accessToken, out SecurityIdentifier userSid)
        {
            try
            {
                // get the user sid from user token
                if (AdvApi32Wrapper.GetTokenInformation(accessToken, TOKEN_INFORMATION_CLASS.TokenUser, out SafeLocalAllocHandle tokenInfoHandle, out TokenUser userToken))
                {
                    using (tokenInfoHandle)
                    {
                        if (AdvApi32Wrapper.ConvertSidToStringSid(userToken.User.Sid, out var userSidString))
                        {
                            return Sids.GetSid(userSidString, out userSid);
                        }
                    }
                }
                userSid = null;
                return false;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                userSid = null;
                return false;
            }
        }

        /// <summary>
        /// Duplicates a existing handle and return the new handle.
        /// </summary>
        /// <param name="handle">The existing handle.</param>
        /// <param name="duplicateHandle">The returned duplicated handle or null if duplication failed.</param>
        /// <returns>True if duplication succeeded.</returns>
        public static bool Duplicate(this Microsoft.Win32.SafeHandles.SafeAccessTokenHandle handle, out Microsoft.Win32.SafeHandles.SafeAccessTokenHandle duplicateHandle)
        {
            using var sourceProcess = Process.GetCurrentProcess();
            var sourceProcessHandle = sourceProcess.Handle;

            if (Kernel32.DuplicateHandle(sourceProcessHandle, handle, sourceProcessHandle, out IntPtr duplicateHandleHandle, 0 /* the access requirements are the same as handle */,
                false, (uint)DuplicateOptions.DUPLICATE_SAME_ACCESS))
            {
                duplicateHandle = new Microsoft.Win32.SafeHandles.SafeAccessTokenHandle(duplicateHandleHandle);
                return true;
            }
            duplicateHandle = null;
            return false;
        }


        /// <summary>
        /// Determines if the token is a administrator.
        /// Does NOT enable all privileges.
        /// </summary>
        /// <param name="tokenHandle">The token.</param>
        /// <returns>True if token is administrator.</returns>
        public static bool IsAdministrator(this Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle)
        {
            try
            {
                using (var identity = new System.Security.Principal.WindowsIdentity(tokenHandle.DangerousGetHandle()))
                {
                    return identity.IsAdministrator();
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Determines if the identity is administrator.
        /// </summary>
        /// <param name="identity">The identity.</param>
        /// <returns>True if identity is administrator.</returns>
        public static bool IsAdministrator(this System.Security.Principal.WindowsIdentity identity)
        {
            try
            {
                var principal = new WindowsPrincipal(identity);

                return principal.UserClaims
                                .Any(x => x.Type != ClaimTypes.DenyOnlySid && x.Value.Contains(Sids.Administrators.Value));
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// Checks tokenHandle is invalid or closed.
        /// </summary>
        /// <param name="tokenHandle">The token.</param>
        /// <returns>True if token is invalid or closed.</returns>
        /// <remarks>Nulls are considered invalid.</remarks>
        public static bool IsInValidOrClosed(this Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle)
        {
            if (tokenHandle == null)
            {
                return true;
            }
            return tokenHandle.IsClosed || tokenHandle.IsInvalid;
        }

        /// <summary>
        /// Enables the named privilege 
        /// </summary>
        /// <param name="tokenHandle">The token</param>
        /// <param name="privilege">Name of the privilege</param>
        /// <returns>True if the privileges were adjusted.</returns>
        public static bool EnablePrivilege(this Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, string privilege)
        {
            TokenPrivilege newPrivilege = new();

            // set the privilege as enabled
            newPrivilege.Set(AdvApi32Wrapper, privilege, true);

            // enable
            return EnableDisablePrivileges(tokenHandle, newPrivilege, out var notAllAssigned) && !notAllAssigned;
        }

        /// <summary>
        /// Enables or disables specified privileges.
        /// </summary>
        /// <param name="tokenHandle">the token must be opened with desired access: TOKEN_QUERY, TOKEN_ADJUST_PRIVILEGES.</param>
        /// <param name="newPrivilege">The privileges to toggle.</param>
        /// <returns>true if succeeded, false if failed. if AdjustTokenPrivileges fails to toggle any privilege, it would still return true but lastError will be 1300.</returns>
        private static bool EnableDisablePrivileges(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle tokenHandle, TokenPrivilege newPrivilege, out bool notAllAssigned)
        {
            notAllAssigned = true;

            if (newPrivilege.PrivilegeCount <= 0)
            {
                notAllAssigned = false;
                return true;
            }

            if (AdvApi32Wrapper.AdjustTokenPrivileges(tokenHandle, false, newPrivilege, TokenPrivilege.Size, IntPtr.Zero, IntPtr.Zero))
            {
                // ERROR_NOT_ALL_ASSIGNED: not all privileges referenced are assigned to the caller
                notAllAssigned = Marshal.GetLastWin32Error() == ErrorCodes.NotAllAssigned;
            }
            else
            {
                return false;
            }

            return true;
        }

    }
}
