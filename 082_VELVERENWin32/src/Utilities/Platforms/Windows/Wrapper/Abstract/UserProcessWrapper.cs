using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    /// <summary>
    /// Starts a command in the active user session with the token of a process (userAppName, e.g. explorer or
    /// winlogon) running in that session, and returns what the command wrote to its standard output.
    /// </summary>
    public class UserProcessWrapper : IUserProcessWrapper
    {
        private const int StartfUseShowWindow = 0x1;
        private const int StartfUseStdHandles = 0x100;
        private readonly IHelperInternal helperInternal;
        private readonly IDllImports dllImports;
        private readonly ILogger<UserProcessWrapper> logger;

        public UserProcessWrapper(IHelperInternal helperInternal, IDllImports dllImports, ILogger<UserProcessWrapper> logger)
        {
            this.helperInternal = helperInternal;
            this.dllImports = dllImports;
            this.logger = logger;
        }

        public bool CreateProcessAsUser(string commandLine, string workingDirectory, string userAppName, out StringBuilder output) =>
            this.CreateProcessAsUserGeneric(commandLine, workingDirectory, userAppName, out output);

        public string GetLoggedInUserName()
        {
            var sessionId = this.helperInternal.GetActiveUserSessionId();
            var buffer = IntPtr.Zero;
            try
            {
                if (this.dllImports.WTSQuerySessionInformationWrapper(IntPtr.Zero, sessionId, WtsInfoClass.WTSUserName, out buffer, out var length) && length > 1)
                {
                    return Marshal.PtrToStringAnsi(buffer);
                }
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    this.dllImports.WTSFreeMemoryWrapper(buffer);
                }
            }

            return string.Empty;
        }

        public bool CreateHiddenProcessAsUser(string commandLine, string workingDirectory, string userAppName, out StringBuilder output) =>
            this.CreateProcessAsUserGeneric(commandLine, workingDirectory, userAppName, out output, true);

        public bool CreateProcessAsUserGeneric(string commandLine, string workingDirectory, string userAppName, out StringBuilder output, bool hidden = false)
        {
            output = new StringBuilder();
            var processHandle = IntPtr.Zero;
            var processToken = IntPtr.Zero;
            var userToken = IntPtr.Zero;
            var environment = IntPtr.Zero;
            var processInformation = default(DllImports.PROCESS_INFORMATION);
            try
            {
                var sessionId = this.helperInternal.GetActiveUserSessionId();
                var sessionProcess = Process.GetProcessesByName(userAppName).FirstOrDefault(p => p.SessionId == sessionId);
                if (sessionProcess == null)
                {
                    this.logger.LogError("No {process} in session {sessionId}", userAppName, sessionId);
                    return false;
                }

                processHandle = this.dllImports.OpenProcessWrapper(ProcessAccess.QueryInformation, false, (uint)sessionProcess.Id);
                if (processHandle == IntPtr.Zero
                    || !this.dllImports.OpenProcessTokenWrapper(processHandle, (uint)TOKEN_ACCESS.TOKEN_DUPLICATE, out processToken)
                    || !this.dllImports.DuplicateTokenExWrapper(processToken, (uint)(TOKEN_ACCESS.TOKEN_QUERY | TOKEN_ACCESS.TOKEN_DUPLICATE | TOKEN_ACCESS.TOKEN_ASSIGN_PRIMARY | TOKEN_ACCESS.TOKEN_ADJUST_DEFAULT | TOKEN_ACCESS.TOKEN_ADJUST_SESSIONID), IntPtr.Zero, (int)SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation, (int)TOKEN_TYPE.Primary, ref userToken)
                    || !this.dllImports.CreateEnvironmentBlockWrapper(ref environment, userToken, false))
                {
                    this.logger.LogError("Failed to get token of {process}: {error}", userAppName, this.dllImports.GetLastError());
                    return false;
                }

                using (var outputPipe = new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.Inheritable))
                {
                    var startupInfo = default(DllImports.STARTUPINFO);
                    startupInfo.cb = Marshal.SizeOf(typeof(DllImports.STARTUPINFO));
                    startupInfo.lpDesktop = @"winsta0\default";
                    startupInfo.dwFlags = StartfUseStdHandles | StartfUseShowWindow;
                    startupInfo.wShowWindow = (short)(hidden ? 0 : 1);
                    startupInfo.hStdOutput = outputPipe.ClientSafePipeHandle.DangerousGetHandle();
                    startupInfo.hStdError = startupInfo.hStdOutput;
                    var creationFlags = (uint)(CREATE.CREATE_UNICODE_ENVIRONMENT | (hidden ? CREATE.CREATE_NO_WINDOW : CREATE.CREATE_NEW_CONSOLE));

                    if (!this.dllImports.CreateProcessAsUserWrapper(userToken, null, commandLine, IntPtr.Zero, IntPtr.Zero, true, creationFlags, environment, workingDirectory, ref startupInfo, out processInformation))
                    {
                        this.logger.LogError("CreateProcessAsUser failed: {error}", this.dllImports.GetLastError());
                        return false;
                    }

                    outputPipe.DisposeLocalCopyOfClientHandle();
                    using (var reader = new StreamReader(outputPipe))
                    {
                        output.Append(reader.ReadToEnd());
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to start process as user.");
                return false;
            }
            finally
            {
                foreach (var handle in new[] { processHandle, processToken, userToken, processInformation.hThread, processInformation.hProcess })
                {
                    if (handle != IntPtr.Zero)
                    {
                        this.dllImports.CloseHandleWrapper(handle);
                    }
                }

                if (environment != IntPtr.Zero)
                {
                    this.dllImports.DestroyEnvironmentBlockWrapper(environment);
                }
            }
        }
    }
}
