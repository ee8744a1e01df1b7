using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;

namespace VELVEREN.Win32.Utilities
{
    /// <inheritdoc />
    public class ProcessHelper : IProcessHelper
    {
        private readonly IProcessHelperInternal processHelperInternal;

        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;

        private readonly IDllImports dllImports;

        private readonly IHelperInternal helperInternal;

        private readonly IWin32ProcessesInternal win32ProcessesInternal;

        private readonly IAwProcessFactory awProcessFactory;

        private readonly ILogger<ProcessHelper> logger;

        public ProcessHelper(
            IProcessHelperInternal processHelperInternal,
            ICreateProcessAsUserWrapper createProcessAsUserWrapper,
            IDllImports dllImports,
            IHelperInternal helperInternal,
            IWin32ProcessesInternal win32ProcessesInternal,
            IAwProcessFactory awProcessFactory,
            ILogger<ProcessHelper> logger)
        {
            this.processHelperInternal = processHelperInternal;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.dllImports = dllImports;
            this.helperInternal = helperInternal;
            this.win32ProcessesInternal = win32ProcessesInternal;
            this.awProcessFactory = awProcessFactory;
            this.logger = logger;
        }

        /// <summary>
        ///   Starts the process as current user.
        /// </summary>
        /// <param name="appPath">The application path.</param>
        /// <param name="cmdLine">The command line arguments.</param>
        /// <param name="workDir">The work directory.</param>
        /// <param name="visible">if set to <see langword="true" /> [visible].</param>
        /// <param name="setPrivilege">if set to <see langword="true" /> [set privilege].</param>
        /// <returns>The process id of the started process, or 0 on failure.</returns>
        public int StartProcessAsCurrentUser(
            string appPath,
            string cmdLine = null,
            string workDir = null,
            bool visible = false,
            bool setPrivilege = false)
        {
            var hUserToken = IntPtr.Zero;
            var startInfo = default(DllImports.STARTUPINFO);
            var procInfo = default(DllImports.PROCESS_INFORMATION);
            var pEnv = IntPtr.Zero;
            startInfo.cb = Marshal.SizeOf(typeof(DllImports.STARTUPINFO));
            var revert = false;

            try
            {
                if (!TryGetSessionUserToken(ref hUserToken))
                {
                    logger.LogError("GetSessionUserToken failed");
                    return 0;
                }

                if (setPrivilege)
                {
                    if (!this.helperInternal.SetPrivileges(
                            new Dictionary<string, bool>()
                                {{"SeTcbPrivilege", true}, { "SeAssignPrimaryTokenPrivilege", true}, {"SeCreateTokenPrivilege", true}, {"SeIncreaseQuotaPrivilege", true}},
                            ref revert))
                    {
                        logger.LogError("SetPrivilege failed");
                        return 0;
                    }
                }

                var dwCreationFlags = (uint)(CREATE.CREATE_UNICODE_ENVIRONMENT | (visible ? CREATE.CREATE_NEW_CONSOLE : CREATE.CREATE_NO_WINDOW));
                startInfo.wShowWindow = (short)(visible ? 1 : 0);
                startInfo.lpDesktop = @"winsta0\default";

                if (!dllImports.CreateEnvironmentBlockWrapper(ref pEnv, hUserToken, false))
                {
                    logger.LogError("CreateEnvironmentBlock failed : {error}", dllImports.GetLastError());
                    return 0;
                }

                logger.LogInformation("Starting process: {appPath}", appPath);

                if (!dllImports.CreateProcessAsUserWrapper(
                        hUserToken,
                        appPath,
                        cmdLine,
                        IntPtr.Zero,
                        IntPtr.Zero,
                        false,
                        dwCreationFlags,
                        pEnv,
                        workDir,
                        ref startInfo,
                        out procInfo))
                {
                    logger.LogError("CreateProcessAsUser failed. Error Code: {error}", dllImports.GetLastError());
                    return 0;
                }

                logger.LogInformation("Started process: {appPath}", appPath);
            }
            catch (Exception exc) // Fallback
            {
                logger.LogError(exc, "Failed to Start Process as current user");
                return 0;
            }
            finally
            {
                dllImports.CloseHandleWrapper(hUserToken);
                if (pEnv != IntPtr.Zero)
                {
                    dllImports.DestroyEnvironmentBlockWrapper(pEnv);
                }

                dllImports.CloseHandleWrapper(procInfo.hThread);
                dllImports.CloseHandleWrapper(procInfo.hProcess);

                if (revert)
                {
                    dllImports.RevertToSelf();
                }
            }

            return (int)procInfo.dwProcessId;
        }

        /// <summary>
        ///   Starts the un-elevated process as current user.
        /// </summary>
        /// <param name="processPath">The process path.</param>
        /// <param name="explorerWaitTimeout">Time in seconds to wait for explorer to start up. Defaults to 5 minutes.</param>
        /// <returns>The process id of the started process, or 0 on failure.</returns>
        /// <remarks>
        ///   This require that the owner of process doing the elevation is local admin. Normally. but not strictly, the process doing the
        ///   elevating is running in the <c>LOCAL_SYSTEM</c> context.
        /// </remarks>
        public int StartUnElevatedProcessAsCurrentUser(string processPath, int explorerWaitTimeout = 300)
        {
            var explorerPid = this.WaitForExplorer(explorerWaitTimeout);

            if (explorerPid > 0)
            {
                return this.StartUnelevated(processPath, explorerPid);
            }

            this.logger.LogError("Timed out while waiting for {process} instance", "explorer");
            return 0;
        }

        /// <summary>
        ///   Starts the un-elevated process as current user.
        /// </summary>
        /// <param name="processPath">The process path.</param>
        /// <param name="explorerWaitTimeout">Time in seconds to wait for explorer to start up. Defaults to 5 minutes.</param>
        /// <returns>The process id of the started process, or 0 on failure.</returns>
        /// <remarks>
        ///   This require that the owner of process doing the elevation is local admin. Normally. but not strictly, the process doing the
        ///   elevating is running in the <c>LOCAL_SYSTEM</c> context.
        /// </remarks>
        public async Task<int> StartUnElevatedProcessAsCurrentUserAsync(string processPath, int explorerWaitTimeout = 300)
        {
            var explorerPid = await this.WaitForExplorerAsync(explorerWaitTimeout).ConfigureAwait(false);

            if (explorerPid > 0)
            {
                return this.StartUnelevated(processPath, explorerPid);
            }

            this.logger.LogError("Timed out while waiting for {process} instance", "explorer");
            return 0;
        }

        /// <summary>
        ///   Gets the executeable path.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>The path of the executeable.</returns>
        public string GetExecuteablePath(uint processId)
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // No kernel32 off Windows: the program a process runs, as the pipe host tells its clients.
                return PipeAuthentication.GetExecutablePath((int)processId);
            }

            var nChars = 1024;
            var buffer = new System.Text.StringBuilder(nChars);

            string returnValue;
            if (OpenProcessSafe(
                    ProcessAccess.QueryLimitedInformation,
                    false,
                    processId, out var handle))
            {
                try
                {
                    returnValue = DllImports.QueryFullProcessImageName(handle, 0, buffer, ref nChars)
                        ? buffer.ToString(0, nChars)
                        : string.Empty;
                }
                finally
                {
                    handle?.Dispose();
                }
            }
            else
            {
                return string.Empty;
            }

            return returnValue;
        }

        /// <summary>
        ///   Gets the process.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <param name="throwOnError">if set to <see langword="true" /> exceptions are rethrown.</param>
        /// <returns>The processes.</returns>
        public Process[] GetProcessesByName(string processName, bool throwOnError = true)
        {
            try
            {
                return this.processHelperInternal.GetProcessesByName(processName);
            }
            catch (Exception exc)
            {
                if (throwOnError)
                {
                    throw;
                }

                this.logger.LogError(exc, "Exception waiting for process: {processName}", processName);
            }

            return Array.Empty<Process>();
        }

        /// <summary>
        ///   Gets the process by identifier.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>Process.</returns>
        public Process GetProcessById(int processId)
        {
            return Process.GetProcessById(processId);
        }

        /// <summary>
        ///   Determines whether the specified process is running.
        /// </summary>
        /// <param name="processId">The process identifier.</param>
        /// <returns>The specified process is running.</returns>
        public bool IsProcessRunning(int processId)
        {
            try
            {
                return Process.GetProcessById(processId)?.HasExited == false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        ///   Gets the processes.
        /// </summary>
        /// <returns>The processes.</returns>
        public Process[] GetProcesses()
        {
            return Process.GetProcesses();
        }

        /// <summary>
        ///   Determines whether the specified process has exited.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>The specified process has exited.</returns>
        public bool HasExited(Process process)
        {
            return process == null || process.HasExited;
        }

        /// <summary>
        ///   Gets the current process.
        /// </summary>
        /// <returns>The process.</returns>
        public Process GetCurrentProcess()
        {
            return Process.GetCurrentProcess();
        }

        /// <summary>
        ///   Starts the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The process.</returns>
        public Process Start(string fileName)
        {
            return Process.Start(fileName);
        }

        /// <summary>
        ///   Starts the specified file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The process.</returns>
        public Process Start(string fileName, string arguments)
        {
            return Process.Start(fileName, arguments);
        }

        /// <summary>
        ///   Starts the specified starting information.
        /// </summary>
        /// <param name="startInfo">The starting information.</param>
        /// <returns>The process.</returns>
        public Process Start(ProcessStartInfo startInfo)
        {
            return Process.Start(startInfo);
        }

        /// <summary>
        ///   Starts the specified process.
        /// </summary>
        /// <param name="process">The process.</param>
        public void Start(Process process)
        {
            process.Start();
        }

        /// <summary>
        ///   Tries the get session user token.
        /// </summary>
        /// <param name="phUserToken">The h user token.</param>
        /// <returns>Whether the user token was duplicated.</returns>
        public bool TryGetSessionUserToken(ref IntPtr phUserToken)
        {
            var userTokenDuplication = false;
            IntPtr systemToken = IntPtr.Zero;
            var isSystemAccount = this.dllImports.IsSystemContext;

            this.logger.LogDebug("Is system account {sysAccount}", isSystemAccount);
            if (isSystemAccount)
            {
                try
                {
                    if (this.helperInternal.TryGetLoggedInSessionAndUserToken(out var sessionId, ref systemToken, false))
                    {
                        var uname = this.GetUsernameBySessionId(sessionId);
                        this.logger.LogInformation("DuplicateTokenExWrapper: {user}", uname); 
                        userTokenDuplication = this.dllImports.DuplicateTokenExWrapper(
                            systemToken,
                            0,
                            IntPtr.Zero,
                            (int)SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                            (int)TOKEN_TYPE.Primary,
                            ref phUserToken);
                    }
                }
                finally
                {
                    this.dllImports.CloseHandleWrapper(systemToken);
                }
            }
            else
            {
                // The owner account is already an elevated user, so just duplicate that token
                WindowsIdentity currentIdentity = this.dllImports.CurrentIdentity;
                if (currentIdentity != null)
                {
                    this.logger.LogInformation("Not local system, trying to duplicate user's token.");
                    userTokenDuplication = this.dllImports.DuplicateTokenExWrapper(
                        currentIdentity.Token,
                        0,
                        IntPtr.Zero,
                        (int)SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                        (int)TOKEN_TYPE.Primary,
                        ref phUserToken);
                }
            }

            return userTokenDuplication;
        }

        /// <inheritdoc />
        public Task<bool> WaitForProcessExitAsync(
            string processName,
            TimeSpan timeout,
            bool killOnTimeout,
            CancellationToken waitCancellation = default(CancellationToken),
            bool shouldRefreshProcesses = true)
        {
            var processes = this.GetProcessesByName(processName);

            return this.WaitForProcessExitAsync(processName, processes, timeout, killOnTimeout, waitCancellation, shouldRefreshProcesses);
        }

        /// <inheritdoc />
        public async Task<bool> WaitForProcessExitAsync(
            string processName,
            Process[] processes,
            TimeSpan timeout,
            bool killOnTimeout,
            CancellationToken waitCancellation = default(CancellationToken),
            bool shouldRefreshProcesses = true)
        {
            using (var internalCancellation = CancellationTokenSource.CreateLinkedTokenSource(waitCancellation))
            {
                internalCancellation.CancelAfter(timeout);
                try
                {
                    if (processes.Length == 0)
                    {
                        this.logger.LogInformation("No running processes to wait for for: {processName}", processName);
                        return true;
                    }

                    var s = new Stopwatch();
                    s.Start();

                    var allProcesses = Task.Run(() => this.WaitForProcessExitAsync(processName, processes, internalCancellation.Token), internalCancellation.Token);

                    if (await this.WaitForProcessAsync(processName, processes, allProcesses, s, timeout, waitCancellation, shouldRefreshProcesses).ConfigureAwait(false) == 0)
                    {
                        this.logger.LogInformation("{processName} stopped in {elapsed:0.00} seconds.", processName, s.Elapsed.TotalSeconds);
                        return true;
                    }

                    if (waitCancellation.IsCancellationRequested)
                    {
                        this.logger.LogInformation("Wait cancelled for: {processName} stopped in {elapsed:0.00} seconds.", processName, s.Elapsed.TotalSeconds);
                        return false;
                    }

                    if (killOnTimeout && await this.KillProcessAsync(processName, processes, 0).ConfigureAwait(false))
                    {
                        this.logger.LogInformation("{processName} killed in {elapsed:0.00} seconds.", processName, s.Elapsed.TotalSeconds);
                        return true;
                    }

                    this.logger.LogInformation(
                        "Timed out waiting for process {processName} in {elapsed:0.00} seconds.",
                        processName,
                        s.Elapsed.TotalSeconds);
                    return false;
                }
                catch (TaskCanceledException)
                {
                    this.logger.LogWarning("Task was cancelled waiting for process: {processName}", processName);
                }
                catch (Exception exc)
                {
                    this.logger.LogError(exc, "Exception waiting for process: {processName}", processName);
                }

                return this.GetProcessRunningCount(processes) == 0;
            }
        }

        /// <inheritdoc />
        public async Task WaitForProcessExitAsync(string processName, Process[] processes, CancellationToken waitCancellation)
        {
            try
            {
                var tasks = new List<Task>();
                foreach (var proc in processes)
                {
                    if (!this.processHelperInternal.HasExited(proc))
                    {
                        tasks.Add(this.processHelperInternal.WaitForExitAsync(proc, waitCancellation));
                    }
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                this.logger.LogWarning("Task was cancelled waiting for process: {processName}", processName);
            }
            catch (Exception exc)
            {
                this.logger.LogError(exc, "Exception waiting for process: {processName}", processName);
            }
        }

        /// <summary>
        ///   Closes the specified process.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <param name="waitCloseTimeout">
        ///   The wait close timeout in milliseconds i.e the alloted time to close the main window. This is for that
        ///   certain process felaverdigheter.
        /// </param>
        /// <param name="killIfNeeded">If process is still not closed in the alloted time it will be killed.</param>
        /// <returns>If closed.</returns>
        public async Task<bool> CloseAsync(Process process, int waitCloseTimeout = 5000, bool killIfNeeded = true)
        {
            using (var cts = new CancellationTokenSource(waitCloseTimeout))
            {
                var cancelationToken = waitCloseTimeout > 0 ? cts.Token : CancellationToken.None;

                return await this.CloseAsync(process, cancelationToken, killIfNeeded).ConfigureAwait(false);
            }
        }

        /// <summary>
        ///   Closes the specified process.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <param name="cancellation">Custom cancellation token.</param>
        /// <param name="killIfNeeded">If process is still not closed in the alloted time it will be killed.</param>
        /// <remarks>
        ///   <see cref="CancellationToken" /> can be passed to specify the timeout for closing the window.
        /// </remarks>
        /// <returns>If closed.</returns>
        public async Task<bool> CloseAsync(Process process, CancellationToken cancellation, bool killIfNeeded = true)
        {
            var processId = this.processHelperInternal.Id(process);
            var processName = this.processHelperInternal.ProcessName(process);
            bool? hasExited = null;

            try
            {
                logger.LogDebug("Sending windows close to process {processName} ({processId})", processName, processId);

                if (this.processHelperInternal.CloseMainWindow(process))
                {
                    await this.processHelperInternal.WaitForExitAsync(process, cancellation).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug("Process does not support close message: {processName} ({processId})", processName, processId);
                }
            }
            catch (Exception exc)
            {
                hasExited = this.processHelperInternal.HasExited(process);
                if (hasExited.Value)
                {
                    logger.LogDebug(
                        "Close succeede with exception. {processName} ({processId}). Exception: {exception}",
                        processName,
                        processId,
                        exc.Message);
                    return true;
                }

                logger.LogWarning(exc, "Exception closing process: {processName} ({processId})", processName, processId);
            }

            hasExited ??= this.processHelperInternal.HasExited(process);

            if (!hasExited.Value && killIfNeeded)
            {
                this.logger.LogDebug("Process still running. Attempting kill: {processName} ({processId})", processName, processId);
                return this.Kill(process);
            }

            return hasExited.Value;
        }

        /// <summary>
        ///   Kills the specified process.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>
        ///   If the process is not running i.e already killed.
        /// </returns>
        /// <remarks>Kills the process if is still running.</remarks>
        public bool Kill(Process process)
        {
            var processName = this.processHelperInternal.ProcessName(process);

            try
            {
                this.logger.LogDebug("Killing process '{processName}' ({processId})", processName, this.processHelperInternal.Id(process));
                return this.processHelperInternal.Kill(process);
            }
            catch (Exception exc)
            {
                var processExited = this.processHelperInternal.HasExited(process);
                if (!processExited)
                {
                    this.logger.LogError(exc, "Exception killing process: {processName} ({processId})", processName, this.processHelperInternal.Id(process));
                }

                return processExited;
            }
        }

        /// <inheritdoc/>
        public Task<bool> KillProcessAsync(string processName)
        {
            return this.KillProcessAsync(processName, null);
        }

        /// <inheritdoc />
        public Task<bool> KillProcessAsync(string processName, int waitCloseTimeout)
        {
            return this.KillProcessAsync(processName, null, waitCloseTimeout);
        }

        /// <summary>
        ///   Kills the process by name.
        /// </summary>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processes"> Processes to kill </param>
        /// <param name="waitCloseTimeout">how long to wait for process to exit before killing the process.</param>
        /// <returns>
        ///   If all processes have been killed.
        /// </returns>
        public async Task<bool> KillProcessAsync(string processName, Process[] processes, int waitCloseTimeout = 5000)
        {
            var processesOwner = processes == null;

            if (processes == null)
            {
                processes = this.GetProcessesByName(processName, false);
            }

            this.logger.LogDebug(
                "Termniating process '{processName}'. Wait close timeout: {waitCloseTimeout}, Running count : {processCount}",
                processName,
                waitCloseTimeout,
                processes.Length);

            if (processes.Length == 0)
            {
                return true;
            }

            var tasks = new List<Task<bool>>();

            foreach (var process in processes)
            {
                var task = Task.Run(
                    async () =>
                        {
                            try
                            {
                                return waitCloseTimeout == 0 ? this.Kill(process) : await this.CloseAsync(process, waitCloseTimeout).ConfigureAwait(false);
                            }
                            catch (Exception exc)
                            {
                                this.logger.LogError(
                                    exc,
                                    "Exception stopping process: {processName} ({id})",
                                    processName,
                                    this.processHelperInternal.Id(process));
                            }

                            return false;
                        });

                tasks.Add(task);
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);

            var failure = tasks.Any(x => !x.IsCompleted || !x.Result);

            if (processesOwner)
            {
                // we created it. Dispose it
                foreach (var process in processes)
                {
                    process.Close();
                }
            }

            return !failure;
        }

        /// <summary>
        ///   Gets the process standard output.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>The standard output or <see langword="null" />.</returns>
        public StreamReader GetProcessStdOutput(Process process)
        {
            return process.StandardOutput;
        }

        /// <summary>
        ///   Gets the process standard error.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>The standard output or <see langword="null" />.</returns>
        public StreamReader GetProcessStdError(Process process)
        {
            return process.StandardError;
        }

        /// <summary>
        ///   Waits for explorer to start in the active user session.
        /// </summary>
        /// <param name="timeout">The explorer wait timeout.</param>
        /// <returns>The pid of the explorer process.</returns>
        public int WaitForExplorer(int timeout)
        {
            var startTime = DateTime.UtcNow;
            int processId;

            while ((DateTime.UtcNow - startTime).TotalSeconds < timeout)
            {
                processId = this.GetExplorerPid();
                if (processId != 0)
                {
                    return processId;
                }

                Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            return 0;
        }

        /// <summary>
        ///   Waits for explorer to start in the active user session.
        /// </summary>
        /// <param name="timeout">The explorer wait timeout.</param>
        /// <returns>The pid of the explorer process.</returns>
        public async Task<int> WaitForExplorerAsync(int timeout)
        {
            var startTime = DateTime.UtcNow;
            int processId;

            while ((DateTime.UtcNow - startTime).TotalSeconds < timeout)
            {
                processId = this.GetExplorerPid();
                if (processId != 0)
                {
                    return processId;
                }

                await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
            }

            return 0;
        }

        /// <summary>
        ///   Executes the command.
        /// </summary>
        /// <param name="childProcName">Name of the child proc.</param>
        /// <param name="workingDirectry">The working directry.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>A bool indicating success.</returns>
        public bool ExecuteCommand(string childProcName, string workingDirectry, string arguments)
        {
            return this.createProcessAsUserWrapper.ExecuteCommand(childProcName, workingDirectry, arguments);
        }

        /// <summary>
        ///   Gets the processes holding resource.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The list of processes that are using the specified resource.</returns>
        public List<IAwProcess> GetProcessesHoldingResource(string path)
        {
            var result = this.win32ProcessesInternal.GetProcessesHoldingResource(path);

            var list = new List<IAwProcess>();

            if (result?.Count > 0)
            {
                foreach (var item in result)
                {
                    var proc = this.awProcessFactory.GetNewAwProcessInstance();
                    proc.Assign(item);
                    list.Add(proc);
                }
            }

            return list;
        }

        private static bool OpenProcessSafe(
            ProcessAccess desiredAccess,
            bool inheritHandle,
            uint processId,
            out SafeProcessHandle handle)
        {
            var rawHandle = DllImports.OpenProcess(desiredAccess, inheritHandle, processId);
            handle = new SafeProcessHandle(rawHandle, true);

            return rawHandle != IntPtr.Zero && rawHandle != new IntPtr(-1);
        }

        /// <summary>
        ///   Gets the explorer pid.
        /// </summary>
        /// <returns>The explorer PID.</returns>
        private int GetExplorerPid()
        {
            try
            {
                var currentSessionId = this.helperInternal.GetActiveUserSessionId();

                // Find Explorer process running in the current user's session.
                var explorerProcs = this.processHelperInternal.GetProcessesByName("explorer");
                var process = explorerProcs?.FirstOrDefault(x => x.SessionId == currentSessionId);

                // Return it's PID.
                if (process != null)
                {
                    this.logger.LogDebug("Found {process} instance with pid {pid}", "explorer", process.Id);
                    return process.Id;
                }
            }
            catch (Exception e)
            {
                this.logger.LogTrace("Error while getting explorer pid : {error}", e);
            }

            return 0;
        }

        private async Task<int> WaitForProcessAsync(
            string processName,
            Process[] processes,
            Task allProcessesTask,
            Stopwatch s,
            TimeSpan timeout,
            CancellationToken waitCancellation,
            bool shouldRefreshProcesses = true)
        {
            while (!waitCancellation.IsCancellationRequested && !allProcessesTask.IsCompleted)
            {
                var timeRemaining = (timeout - s.Elapsed).ToString(@"hh\:mm\:ss");

                this.logger.LogInformation(
                    "Waiting {timeRemaining} hh:mm:ss for {processName} to stop. Still running count: {processRunningCount}",
                    timeRemaining,
                    processName,
                    processes.Length);

                if (this.GetProcessRunningCount(processes) == 0 && s.Elapsed < timeout && shouldRefreshProcesses)
                {
                    // If all processes that are awaited has exited but
                    // there are still processes running, re-fet processes. This may prevent unnecessary kill.
                    processes = this.GetProcessesByName(processName);
                }

                await Task.Delay(2000, waitCancellation).ConfigureAwait(false);
            }

            return this.GetProcessRunningCount(processes);
        }

        /// <summary>
        ///   Gets the process running count.
        /// </summary>
        /// <param name="processes">An array of processes.</param>
        /// <returns> the number of processes runing.</returns>
        private int GetProcessRunningCount(Process[] processes)
        {
            int count = 0;
            foreach (var process in processes)
            {
                if (!this.processHelperInternal.HasExited(process))
                {
                    this.logger.LogInformation("Process running: {processName} ({processId})", this.processHelperInternal.ProcessName(process), this.processHelperInternal.Id(process));
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        ///   Gets the name of the user based on session identifier.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <returns>The user name associated with session.</returns>
        private string GetUsernameBySessionId(uint sessionId)
        {
            IntPtr buffer = IntPtr.Zero;

            string userName = "SYSTEM";
            try
            {
                if (this.dllImports.WTSQuerySessionInformationWrapper(
                        IntPtr.Zero,
                        sessionId,
                        WtsInfoClass.WTSUserName,
                        out buffer,
                        out var strLen) && strLen > 1)
                {
                    userName = Marshal.PtrToStringAnsi(buffer);
                    this.dllImports.WTSFreeMemoryWrapper(buffer);
                    if (this.dllImports.WTSQuerySessionInformationWrapper(
                            IntPtr.Zero,
                            sessionId,
                            WtsInfoClass.WTSDomainName,
                            out buffer,
                            out strLen) && strLen > 1)
                    {
                        userName = Marshal.PtrToStringAnsi(buffer) + @"\" + userName;
                    }
                }
            }
            finally
            {
                this.dllImports.WTSFreeMemoryWrapper(buffer);
            }

            return userName;
        }

        /// <summary>
        ///   Starts the process provided.
        /// </summary>
        /// <param name="processPath">The process path.</param>
        /// <param name="explorerPid">The PID of explorer.</param>
        /// <returns>The process id of the started process, or 0 on failure.</returns>
        private int StartUnelevated(string processPath, int explorerPid)
        {
            // Based on https://devblogs.microsoft.com/oldnewthing/20190425-00/?p=102443
            var hDupPrimaryToken = IntPtr.Zero;
            IntPtr hExplorer = IntPtr.Zero;
            IntPtr hSelfToken = IntPtr.Zero;
            var startInfo = default(DllImports.STARTUPINFO);
            var procInfo = default(DllImports.PROCESS_INFORMATION);
            var pEnvBlk = IntPtr.Zero;

            try
            {
                hExplorer = this.dllImports.OpenProcessWrapper(ProcessAccess.QueryInformation, false, (uint)explorerPid);

                if (hExplorer == IntPtr.Zero)
                {
                    this.logger.LogError("Unable to get process handle for explorer {error}", this.dllImports.GetLastError());
                    return 0;
                }

                if (!this.dllImports.OpenProcessTokenWrapper(hExplorer, (uint)TOKEN_ACCESS.TOKEN_DUPLICATE, out hSelfToken))
                {
                    this.logger.LogError("Unable to open process token {error}", this.dllImports.GetLastError());
                    return 0;
                }

                if (!this.dllImports.DuplicateTokenExWrapper(
                        hSelfToken,
                        (uint)(TOKEN_ACCESS.TOKEN_QUERY | TOKEN_ACCESS.TOKEN_DUPLICATE | TOKEN_ACCESS.TOKEN_ASSIGN_PRIMARY | TOKEN_ACCESS.TOKEN_ADJUST_DEFAULT | TOKEN_ACCESS.TOKEN_ADJUST_SESSIONID),
                        IntPtr.Zero,
                        (int)SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                        (int)TOKEN_TYPE.Primary,
                        ref hDupPrimaryToken))
                {
                    this.logger.LogError("Unable to duplicate process token {error}", this.dllImports.GetLastError());
                    return 0;
                }

                if (!this.dllImports.CreateEnvironmentBlockWrapper(ref pEnvBlk, hDupPrimaryToken, false))
                {
                    this.logger.LogError("Unable to create environment block failed. {error}", this.dllImports.GetLastError());
                    return 0;
                }

                startInfo.cb = Marshal.SizeOf(startInfo);

                if (!this.dllImports.CreateProcessWithTokenWWrapper(
                        hDupPrimaryToken,
                        (int)EnumLogonFlags.LOGON_NETCREDENTIALS_ONLY,
                        null,
                        processPath,
                        (int)CreateProcessFlags.CREATE_NEW_CONSOLE,
                        pEnvBlk,
                        null,
                        ref startInfo,
                        out procInfo))
                {
                    this.logger.LogError("CreateProcessAsUser failed.  Error Code {error}", this.dllImports.GetLastError());
                    return 0;
                }

                return (int)procInfo.dwProcessId;
            }
            catch (Exception exc) // Fallback
            {
                this.logger.LogError(exc, "Failed to start process in user context");
                return 0;
            }
            finally
            {
                this.dllImports.CloseHandleWrapper(hDupPrimaryToken);
                this.dllImports.CloseHandleWrapper(hSelfToken);
                this.dllImports.CloseHandleWrapper(hExplorer);
                if (pEnvBlk != IntPtr.Zero)
                {
                    this.dllImports.DestroyEnvironmentBlockWrapper(pEnvBlk);
                }

                this.dllImports.CloseHandleWrapper(procInfo.hThread);
                this.dllImports.CloseHandleWrapper(procInfo.hProcess);
            }
        }
    }
}
