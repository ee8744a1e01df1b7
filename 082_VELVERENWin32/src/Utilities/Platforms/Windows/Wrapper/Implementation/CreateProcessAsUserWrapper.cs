using System;
using System.Runtime.InteropServices;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    /// <summary>
    /// Starts a program in the logged-in user's session with the user's token.
    /// </summary>
    public class CreateProcessAsUserWrapper : ICreateProcessAsUserWrapper
    {
        private readonly IHelperInternal helperInternal;
        private readonly IDllImports dllImports;
        private readonly ILogger<CreateProcessAsUserWrapper> logger;

        public CreateProcessAsUserWrapper(IHelperInternal helperInternal, IDllImports dllImports, ILogger<CreateProcessAsUserWrapper> logger)
        {
            this.helperInternal = helperInternal;
            this.dllImports = dllImports;
            this.logger = logger;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool ImpersonateLoggedOnUser(SafeAccessTokenHandle token);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool RevertToSelf();

        public bool ExecuteCommand(string childProcName, string workingDirectry, string arguments) =>
            this.ExecuteFromCmdPrompt(childProcName, workingDirectry, arguments, false);

        public bool ExecuteFromCmdPrompt(string childProcName, string workingDirectry, string arguments, bool visible)
        {
            var userToken = IntPtr.Zero;
            var environment = IntPtr.Zero;
            var processInformation = default(DllImports.PROCESS_INFORMATION);
            try
            {
                if (!this.helperInternal.TryGetLoggedInSessionAndUserToken(out _, ref userToken))
                {
                    this.logger.LogError("No logged in user token to start {process}", childProcName);
                    return false;
                }

                var startupInfo = default(DllImports.STARTUPINFO);
                startupInfo.cb = Marshal.SizeOf(typeof(DllImports.STARTUPINFO));
                startupInfo.lpDesktop = @"winsta0\default";
                startupInfo.wShowWindow = (short)(visible ? 1 : 0);
                var creationFlags = (uint)(CREATE.CREATE_UNICODE_ENVIRONMENT | (visible ? CREATE.CREATE_NEW_CONSOLE : CREATE.CREATE_NO_WINDOW));

                if (!this.dllImports.CreateEnvironmentBlockWrapper(ref environment, userToken, false))
                {
                    this.logger.LogError("CreateEnvironmentBlock failed: {error}", this.dllImports.GetLastError());
                    return false;
                }

                if (!this.dllImports.CreateProcessAsUserWrapper(userToken, null, $"{childProcName} {arguments}", IntPtr.Zero, IntPtr.Zero, false, creationFlags, environment, workingDirectry, ref startupInfo, out processInformation))
                {
                    this.logger.LogError("CreateProcessAsUser failed for {process}: {error}", childProcName, this.dllImports.GetLastError());
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to start {process} as user", childProcName);
                return false;
            }
            finally
            {
                if (environment != IntPtr.Zero)
                {
                    this.dllImports.DestroyEnvironmentBlockWrapper(environment);
                }

                if (userToken != IntPtr.Zero)
                {
                    this.dllImports.CloseHandleWrapper(userToken);
                }

                if (processInformation.hThread != IntPtr.Zero)
                {
                    this.dllImports.CloseHandleWrapper(processInformation.hThread);
                    this.dllImports.CloseHandleWrapper(processInformation.hProcess);
                }
            }
        }
    }
}
