/*
 * Launches deployment and patch commands as native child processes under a chosen user token, and
 * turns each outcome into a result code plus a set of status bits. RunAsync builds one
 * ExecutionInfo from a property dictionary, optionally writes a script file, and passes the
 * context to ExecuteAsync. When the Patch flag is set, it instead builds one context per manifest
 * content, runs them in order and picks one of them as the main result. ExecuteAsync starts each
 * process suspended inside a job object tied to an I/O completion port, resumes it, and waits
 * until the job reports no active processes, a timeout or cancellation. Job notifications feed a
 * shared PID-to-process dictionary used for timeout reports, and outcomes are also recorded in the
 * mutable ExStatus object.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Utils;
using Process = System.Diagnostics.Process;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    ///     Execution handler class
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ExecutionHandler : IExecutionHandler
    {
        /// <summary>
        /// Source of process tokens, SID lookups, elevated-token creation and CreateProcessAsUser,
        /// all used throughout the handler.
        /// </summary>
        private readonly IWindowsIdentity windowsIdentity;
        /// <summary>
        /// Provides environment-variable expansion and the WOW64 environment conversion used while
        /// an execution context is built.
        /// </summary>
        private readonly ISys sys;

        /// <summary>
        ///     List of currently tracked child processes
        /// </summary>
        private readonly ConcurrentDictionary<uint, JobProcessInfo> jobProcesses = new ConcurrentDictionary<uint, JobProcessInfo>();

        /// <summary>
        ///     Default application execution timeout (for safety) = 2 hours
        /// </summary>
        private const int DefaultPatchExecutionTimeoutMs = 2 * 60 * 60 * 1000; // 7,200,000

        /// <summary>
        ///     Creates a new instance of <see cref="ExecutionHandler" />
        /// </summary>
        /// <param name="sys"></param>
        /// <param name="windowsIdentity"></param>
        public ExecutionHandler(ISys sys, IWindowsIdentity windowsIdentity)
        {
            // Both dependencies are stored exactly as given, without null checks.
            this.sys = sys;
            this.windowsIdentity = windowsIdentity;
        }

        #region IExecutionHandler Members

        /// <summary>
        ///     Gets the current <see cref="ExExecStatus" />
        /// </summary>
        public ExExecStatus ExStatus { get; set; } = new ExExecStatus();

        /// <summary>
        ///     Runs the specified <see cref="PluginFlags" />
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="properties"></param>
        /// <param name="serviceProvider"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<(uint, uint)> RunAsync(PluginFlags flags,
            IDictionary<string, object> properties,
            IServiceProvider serviceProvider,
            CancellationToken cancellationToken)
        {
            // The deployment logger is obtained before anything else because the later paths write
            // their progress to it; without it the call ends with E_NOINTERFACE and no status
            // bits.
            if (!serviceProvider.GetService<IDeploymentLogger>(out var logger))
            {
                Logger.TraceSource.Error("Unable to get logger interface");
                ExStatus.Description = "Failed to get deployment logger";
                // Failure paths record a Description first and then seal the timestamp; the same
                // pair appears wherever ExStatus is finalized.
                ExStatus.SealTimestamp();
                return (0x80004002U, 0); // E_NOINTERFACE
            }

            // Route to patch-specific execution when Patch flag is set
            if ((flags & PluginFlags.Patch) == PluginFlags.Patch)
            {
                // Patch deployments bypass GetExecutionContext, the script file and the caller's
                // retry settings; ExecutePatchDeploymentAsync builds its own contexts from the
                // ContentManifest property.
                Logger.TraceSource.Information("Executing patch deployment commands");

                return await ExecutePatchDeploymentAsync(properties, serviceProvider, logger, cancellationToken).ConfigureAwait(false);
            }

            // Builds the token, environment block, expanded paths, timeout, flags and exit-code
            // lists from the properties. This call sits outside the try block, so an exception it
            // rethrows leaves RunAsync without reaching the finally below.
            if (!GetExecutionContext(flags, properties, serviceProvider, out var execInfo))
            {
                Logger.TraceSource.Error("GetExecutionContext failed");
                ExStatus.Description = "Failed to get execution context";
                ExStatus.SealTimestamp();
                return (0x80004005U, 0); // E_FAIL
            }

            // The try/finally closes the environment block held in execInfo on every exit,
            // including an exception thrown by File.WriteAllText inside WriteCommandLineFile.
            try
            {
                // Write command line file if needed
                if (!WriteCommandLineFile(logger, execInfo))
                {
                    Logger.TraceSource.Error("WriteCommandLineFile failed");
                    ExStatus.Description = "Failed to write commane line file";
                    ExStatus.SealTimestamp();
                    return (0x80004005U, 0); // E_FAIL
                }

                // The interval and count are narrowed before packing. In an unchecked context an
                // interval of 70000 becomes 4464 (70000 − 65536) as a ushort, and a count of 300
                // becomes 44 as a byte.
                var status = RetryStatus.GetRetryInfo((ushort) execInfo.RetryInterval, (byte) execInfo.RetryCount);

                // The packed retry value is the starting status, so the bits ExecuteAsync ORs in
                // are added on top of it and returned together.
                return await ExecuteAsync(execInfo, logger, status, cancellationToken)
                    .SuppressContextFlow();
            }
            finally
            {
                // Only the environment block is freed here; ExecuteAsync itself closes the token
                // after its retry loop.
                FreeExecutionContext(execInfo);
            }
        }

        /// <summary>
        ///     Runs the specified <see cref="ExecutionInfo" />
        /// </summary>
        /// <param name="execInfo"></param>
        /// <param name="logger"></param>
        /// <param name="status"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<(uint operationResult, uint operationStatus)> ExecuteAsync(ExecutionInfo execInfo,
            IDeploymentLogger logger,
            uint status,
            CancellationToken cancellationToken)
        {
            // Create the startup info structure
            using var si = new StartupInfo();

            // The StartupInfo is created before this check, so the using declaration disposes it
            // even on this early E_INVALIDARG return.
            if (execInfo == null)
            {
                return (0x80070057U, status); // E_INVALIDARG
            }

            // Hide window if cmd/powershell
            try
            {
                // A parsing failure costs only the hidden-window setting; the process is still
                // launched with a default window.
                HideWindowIfNeeded(execInfo.CommandLine, si);
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error($"Problem checking command line: {execInfo.CommandLine}, exception: {exception.Message}.");
            }

            // Check if the token is elevated and current process is not - that means the operation was done with UAC
            if (windowsIdentity.GetProcessToken(TokenAccessLevels.AllAccess, out var processToken) &&
                processToken.GetSid(out var processSid) &&
                execInfo.Token.GetSid(out var execSid) &&
                !string.Equals(execSid.Value, processSid.Value))
            {
                // Reached only when both the agent's token and the execution token resolve to SIDs
                // and those SIDs differ, meaning the command runs under an account other than the
                // agent's.
                Logger.TraceSource.Information($"Execute command in user context {execSid}");

                // If this is a process from user context, we should launch it on default desktop
                // so that the user can see it
                si.Desktop = @"winsta0\default";
            }

            // GetProcessToken can fail and leave processToken null, hence the null-conditional
            // dispose; the agent token was needed only for the SID comparison.
            processToken?.Dispose();

            // Create the environment for the child process
            if (!UserEnv.CreateEnvironmentBlock(execInfo.Token, false, out var environment))
            {
                // The block created here from execInfo.Token is the one handed to the child
                // process. The possibly WOW64-converted execInfo.Environment is used in
                // GetExecutionContext for variable expansion. On failure the raw Win32 error code
                // is returned as the result.
                ExStatus.Description = "Failed to create evnironment block";
                ExStatus.SealTimestamp();
                return (unchecked((uint) Marshal.GetLastWin32Error()), status);
            }

            // Makes the rest of the method run as a continuation, so the caller gets its Task back
            // before the blocking job setup and WaitAny calls below.
            await Task
                .Yield();

            // hr stays 0 unless a native step sets it, and it becomes the first element of the
            // returned tuple. The handles are kept as raw IntPtr values so ReleaseHandles can
            // close and clear them between attempts.
            var hr = 0U;
            var hJob = IntPtr.Zero;
            var hCompletionPort = IntPtr.Zero;
            var hProcess = IntPtr.Zero;
            var hThread = IntPtr.Zero;

            // Retry loop; leaving it goes on to the clean-up below
            while (true)
            {
                // Release handles left from a previous attempt
                ReleaseHandles(ref hThread, ref hProcess, ref hJob, ref hCompletionPort);

                // Create/open job object for this command-line
                hJob = Kernel32.CreateJobObject(null, null);
                // Each attempt gets a fresh job. On failure, break skips straight to handle
                // release and the reboot-flag logic; hr is still 0 here, so the failure shows only
                // as a missing Successful bit.
                if (hJob == IntPtr.Zero)
                {
                    Logger.TraceSource.Error($"CreateJobObject failed err={Marshal.GetLastWin32Error()}");
                    ExStatus.Description = $"Failed to create job object, err = {Marshal.GetLastWin32Error()}";
                    ExStatus.SealTimestamp();
                    break;
                }

                // Create completion port for this job
                hCompletionPort = Kernel32.CreateIoCompletionPort(new IntPtr(-1), IntPtr.Zero, UIntPtr.Zero, 1);
                if (hCompletionPort == IntPtr.Zero)
                {
                    Logger.TraceSource.Error($"CreateIoCompletionPort failed err={Marshal.GetLastWin32Error()}");
                    ExStatus.Description = $"Failed to create I/O completion port, err = {Marshal.GetLastWin32Error()}";
                    ExStatus.SealTimestamp();
                    break;
                }

                // set completion port
                var port = new JobObjectAssociateCompletionPort
                {
                    CompletionKey = hJob,
                    CompletionPort = hCompletionPort
                };

                // Using hJob as the completion key lets the wait loop recognise this job's packets
                // by comparing each dequeued key with hJob.
                if (!Kernel32.SetInformationJobObject(hJob, JOBOBJECTINFOCLASS.JobObjectAssociateCompletionPortInformation, port))
                {
                    Logger.TraceSource.Error($"SetInformationJobObject(completionport) failed err={Marshal.GetLastWin32Error()}");
                    ExStatus.Description = $"Failed to set completion port info, err = {Marshal.GetLastWin32Error()}";
                    ExStatus.SealTimestamp();
                    break;
                }

                // Configure the job object to kill all child processes if the parent exits
                var extendedLimits = new JobObjectExtendedLimitInformation
                {
                    BasicLimitInformation = new JobObjectBasicLimitInformation
                    {
                        LimitFlags = 0x2000 // JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE
                    }
                };

                // With kill-on-close set, closing hJob in ReleaseHandles terminates any processes
                // still in the job. This is how a timed-out or cancelled command gets ended.
                if (!Kernel32.SetInformationJobObject(hJob, JOBOBJECTINFOCLASS.JobObjectExtendedLimitInformation, extendedLimits))
                {
                    Logger.TraceSource.Error($"SetInformationJobObject(kill) failed err={Marshal.GetLastWin32Error()}");
                    ExStatus.Description = $"Failed to set extended limit info, err = {Marshal.GetLastWin32Error()}";
                    ExStatus.SealTimestamp();
                    break;
                }

                // A token created in this block belongs to this attempt and is closed right after
                // CreateProcessAsUser; the fallback execInfo.Token is not closed inside the loop.
                SafeAccessTokenHandle token = null;

                // there is currently no way to start process as different user with admin privilege when using
                // LSA_LOGON_TYPE.LOGON32_LOGON_INTERACTIVE
                // see here:
                // http://social.msdn.microsoft.com/Forums/en-US/windowssecurity/thread/55162ded-ac71-496c-94c5-a961ad01f3d7/
                // CreateProcessWithLogonW() will create new console and does not work with noninteractive processes
                // LSA will strip admin privileges from Admin user anyway unless elevation requested
                if (execInfo.Flags.HasFlag(ExecutionFlags.CreateElevatedToken))
                {
                    // SetExecutionToken sets this flag for a different account that asked for
                    // elevation. A new elevated token is built on every attempt, retries included.
                    logger.Log(0, "Creating standard user elevation token");
                    Logger.TraceSource.Information("Creating standard user elevation token");

                    try
                    {
                        token = windowsIdentity.CreateElevatedUserTokenUnsafe(execInfo.Token);
                    }
                    catch (Exception ex)
                    {
                        // A creation failure is logged but is not fatal: token stays null, and the
                        // command runs with the unelevated user token.
                        logger.Log(0, $"Elevated token creation failed. Error '{ex.Message}', {ex.HResult}");
                        Logger.TraceSource.Error($"Elevated token creation failed. Error {ex.HResult}: {ex}");
                    }
                }

                if (token == null)
                {
                    // fallback to execInfo token
                    token = execInfo.Token;
                }

                // The whole command line goes into the deployment log, so any arguments it carries
                // appear there as well.
                logger.Log(0, "Running command: '" + execInfo.CommandLine + "', Working directory: '" + execInfo.WorkingDirectory + "'");

                try
                {
                    // The process starts suspended so it can be placed in the job before it runs
                    // any code; a child spawned before assignment would not belong to the job or
                    // its kill-on-close limit. Each process also gets a new console.
                    var created = windowsIdentity.CreateProcessAsUser(token,
                        null,
                        execInfo.CommandLine,
                        null,
                        null,
                        false,
                        (uint) ProcessCreationFlags.CREATE_UNICODE_ENVIRONMENT | (uint) ProcessCreationFlags.CREATE_SUSPENDED |
                        (uint) ProcessCreationFlags.CREATE_NEW_CONSOLE,
                        environment,
                        execInfo.WorkingDirectory,
                        si,
                        out var processInfo);

                    // Only a token created in this attempt is closed; execInfo.Token must stay
                    // open for later retries and is closed once after the loop.
                    if (!ReferenceEquals(token, execInfo.Token))
                    {
                        token?.Close();
                    }

                    if (!created)
                    {
                        // The Win32 error is read first because later calls may overwrite the
                        // last-error value. hr holds its HRESULT form; for example, error 2
                        // becomes 0x80070002.
                        var win32Error = Marshal.GetLastWin32Error();
                        hr = unchecked((uint) Marshal.GetHRForLastWin32Error());
                        logger.Log(0, $"Exec failed, error {win32Error} {hr}");
                        Logger.TraceSource.Error($"CreateProcessAsUser failed, err={win32Error} hr:{hr}");
                        ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecOtherError;
                        ExStatus.Description = $"Exec failed (CreateProcessAsUser), error {win32Error} {hr}";
                        ExStatus.SealTimestamp();

                        // Obtain more detailed debug info on the file which is expected to result in ERROR_FILE_NOT_FOUND
                        if (win32Error == ErrorCodes.FileNotFound)
                        {
                            // ReportFileExists only traces whether the first token of the command
                            // line exists; it does not change the result.
                            ReportFileExists(execInfo);
                        }

                        break;
                    }

                    // POSIX implementation pattern:
                    //  fork()			-- CreateProcessAsUser w/ suspended flag
                    //  setpgrp()		-- AssignProcessToJobObject()
                    //  exec()  		-- ResumeThread()

                    hProcess = processInfo.ProcessHandle;
                    // Both handles stay in locals so that ReleaseHandles closes them at the next
                    // attempt or after the loop. The thread is resumed only after job assignment,
                    // so the process and every descendant count toward the job's active-process
                    // total.
                    hThread = processInfo.ThreadHandle;

                    // assign process to newly created job object
                    if (!Kernel32.AssignProcessToJobObject(hJob, hProcess))
                    {
                        // The process is still suspended at this point, so terminating it (with hr
                        // as its exit code) means it never runs outside the job.
                        hr = unchecked((uint) Marshal.GetHRForLastWin32Error());
                        Logger.TraceSource.Error($"AssignProcessToJobObject failed, err={Marshal.GetLastWin32Error()}");
                        logger.Log(0, $"Exec failed (internal), error {Marshal.GetLastWin32Error()}");
                        TerminateProcess(hProcess, hr);
                        break;
                    }

                    // start/resume process
                    Kernel32.ResumeThread(hThread);

                    // RUNNING: wait for all processes in job to exit. This monitors child processes
                    var runningTimeoutMs = (int) execInfo.MaxExecuteTime;
                    // MaxExecuteTime is in milliseconds, and the 7,200,000 ms default fits in an
                    // int. bSuccess becomes true only when the job reports that no active
                    // processes remain.
                    var bSuccess = false;

                    logger.Log(0, $"Starting execution thread. Timeout seconds: {(int) TimeSpan.FromMilliseconds(runningTimeoutMs).TotalSeconds}");

                    // For timeout responsiveness, prefer an IOCP-based wait (we already configured JOBOBJECT_ASSOCIATE_COMPLETION_PORT).
                    using var jobCompletionPortHandle = new SafeIOWaitHandle(hCompletionPort, false);
                    // WaitAny returns 0 when the port handle signals and 1 when the token is
                    // cancelled; the checks below rely on these indexes.
                    var waitHandles = new WaitHandle[] { jobCompletionPortHandle, cancellationToken.WaitHandle };

                    while (true)
                    {
                        // TickCount is sampled around the wait alone, so only time spent inside
                        // WaitAny is charged against the timeout budget.
                        var tickBeforeWaitMs = Environment.TickCount;
                        var waitResult = (uint) WaitHandle.WaitAny(waitHandles, runningTimeoutMs);

                        // A timeout, a cancellation or a failed wait each leave bSuccess false.
                        // Only the timeout records a reason here; a cancellation gets the generic
                        // abort text further down.
                        if (waitResult == uint.MaxValue || // WaitFailed
                            waitResult == WaitHandle.WaitTimeout || // WaitTimeout
                            waitResult == 1 /*index of cancellationToken.WaitHandle*/)
                        {
                            Logger.TraceSource.Information($"WaitForMultipleObjects exit code -- {waitResult}.");
                            if (waitResult == WaitHandle.WaitTimeout)
                            {
                                // The summary lists the entries still in jobProcesses, for example
                                // "Active processes (2): setup.exe(1204), msiexec.exe(3320)",
                                // which shows which children kept the job alive.
                                var processName = GetActiveProcessesSummary();
                                logger.Log(0, $"Execution has timed out after {(int) TimeSpan.FromMilliseconds(execInfo.MaxExecuteTime).TotalSeconds} seconds. The command will be terminated.");
                                logger.Log(0, processName ?? "");
                                ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecTimedOut;
                                ExStatus.Description = $"Exec timed out after {(int) TimeSpan.FromMilliseconds(execInfo.MaxExecuteTime).TotalSeconds} seconds. {processName}";
                                ExStatus.SealTimestamp();
                            }
                            break;
                        }

                        // Deduct remaining time, retry
                        var elapsedMs = Environment.TickCount - tickBeforeWaitMs;
                        // Subtracts the elapsed time without going below zero. With 7,200,000 left
                        // and 1,500 elapsed, the budget becomes 7,198,500; with 300 left and 1,500
                        // elapsed, it becomes 0, and the next zero-length wait times out unless
                        // the handle is already signalled.
                        runningTimeoutMs -= runningTimeoutMs > elapsedMs ? elapsedMs : runningTimeoutMs;

                        // Dequeues one job packet, waiting at most one second. Error 258 is
                        // WAIT_TIMEOUT, meaning no packet arrived yet, so the outer wait repeats;
                        // any other failure ends the wait with bSuccess false.
                        if (!Kernel32.GetQueuedCompletionStatus(hCompletionPort, out var completionCode, out var key, out var pid, 1000))
                        {
                            if (Marshal.GetLastWin32Error() == 258)
                            {
                                continue;
                            }
                            Logger.TraceSource.Error($"GetQueuedCompletionStatus failed, err={Marshal.GetLastWin32Error()}");
                            logger.Log(0, $"Exec failed (internal), error {Marshal.GetLastWin32Error()}");
                            break;
                        }

                        // The key was set to hJob when the port was associated, so a packet with
                        // any other key is skipped and waiting continues.
                        if ((long) key.ToUInt64() != hJob.ToInt64())
                        {
                            continue;
                        }

                        // The completion code carries the job message type. pid receives the
                        // overlapped value, which holds the process ID for process start and exit
                        // messages.
                        var msgId = (JobObjectMessageIdentifier) completionCode;
                        LogJobNotificationEvents(msgId, pid);

                        // Active-process-zero is the only normal way out: the launched process and
                        // all of its descendants have ended.
                        if (msgId == JobObjectMessageIdentifier.ActiveProcessZero)
                        {
                            Logger.TraceSource.Information("Job has no more active processes.");
                            bSuccess = true;
                            break;
                        }

                        Logger.TraceSource.Information($"Waiting for all child processes in job to exit. Remaining seconds: {(int) TimeSpan.FromMilliseconds(runningTimeoutMs).TotalSeconds}");
                        // Pauses briefly before waiting again. Other notifications, such as
                        // process start or exit, only update tracking before the loop repeats.
                        await Task
                            .Delay(100)
                            .SuppressContextFlow();
                    }

                    logger.Log(0, $"Execution complete. ok = {bSuccess}");

                    if (bSuccess)
                    {
                        // Query exit code while process handle is still valid
                        var exitCodeOk = Kernel32.GetExitCodeProcess(processInfo.ProcessHandle, out var exitCode);
                        if (exitCodeOk)
                        {
                            ExStatus.ProcessExitCode = exitCode;
                        }
                        else
                        {
                            Logger.TraceSource.Warning($"GetExitCodeProcess failed, err={Marshal.GetLastWin32Error()}. ProcessExitCode will not be set.");
                        }

                        // Deferral codes are checked first and end the attempt with only the
                        // Deferred bit added; the success, reboot and retry lists are not
                        // consulted for such a code.
                        if (execInfo.DeferralExitCodes?.Contains(exitCode) ?? false)
                        {
                            status |= (uint) ExecutionStatus.Deferred;
                            logger.Log(0, $"Exec deferred, ExitCode={exitCode} (deferral code)");
                            ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecDeferred;
                            ExStatus.Description = $"Exec deferred, ExitCode={exitCode} (deferral code)";
                            ExStatus.SealTimestamp();
                            break;
                        }

                        // If another msiexec is running, the result is Deferred. If not, ExStatus
                        // is filled in, but control falls through to the CheckExitCode rules,
                        // which can overwrite it.
                        if (exitCode == ExecutionInfo.MsiAlreadyRunningExitCode) // ERROR_INSTALL_ALREADY_RUNNING
                        {
                            // Any running process named msiexec counts here, whatever its session
                            // or owner.
                            var exists = Process.GetProcessesByName("msiexec").Length > 0;
                            if (exists)
                            {
                                status |= (uint) ExecutionStatus.Deferred;
                                logger.Log(0, $"Exited with MsiAlreadyRunningExitCode {exitCode} and found another msiexec process running");
                                Logger.TraceSource.Information($"Exited with MsiAlreadyRunningExitCode {exitCode} and found another msiexec process running");
                                ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecMsiAlreadyRun;
                                ExStatus.Description = $"Exec exited with MsiAlreadyRunningExitCode {exitCode} and found another msiexec process running";
                                ExStatus.SealTimestamp();
                                break;
                            }
                            else
                            {
                                logger.Log(0, $"Exited with MsiAlreadyRunningExitCode {exitCode}, but msiexec process not found");
                                Logger.TraceSource.Information($"Exited with MsiAlreadyRunningExitCode {exitCode}, but msiexec process not found");
                                ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecMsiAlreadyRun;
                                ExStatus.Description = $"Exec exited with MsiAlreadyRunningExitCode {exitCode} without finding another running msiexec process";
                                ExStatus.SealTimestamp();
                            }
                        }

                        // With CheckExitCode, the lists are tried in the order success, reboot,
                        // retry, and a code in several lists takes the first match. For example,
                        // with success {0} and reboot {3010}, code 3010 gives Successful|Reboot.
                        if (execInfo.Flags.HasFlag(ExecutionFlags.CheckExitCode))
                        {
                            // Without a readable exit code, no Successful bit is added, so the
                            // attempt counts as failed.
                            if (!exitCodeOk)
                            {
                                hr = unchecked((uint) Marshal.GetHRForLastWin32Error());
                                logger.Log(0, $"Exec failed (internal), error {Marshal.GetLastWin32Error()} {hr}");
                                ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecOtherError;
                                ExStatus.Description = $"Exec failed (internal), error {Marshal.GetLastWin32Error()} {hr}";
                                ExStatus.SealTimestamp();
                            }
                            else if (execInfo.SuccessExitCodes?.Contains(exitCode) ?? false)
                            {
                                // hard-coded success code
                                status |= (uint) ExecutionStatus.Successful;
                                logger.Log(0, $"Exec completed, ExitCode={exitCode} (success code)");
                                ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.Exec;
                                ExStatus.Description = $"Exec completed, ExitCode={exitCode} (success code)";
                                ExStatus.SealTimestamp();
                            }
                            else if (execInfo.RebootExitCodes?.Contains(exitCode) ?? false)
                            {
                                // hard-coded reboot code
                                status |= (uint) (ExecutionStatus.Successful | ExecutionStatus.Reboot);
                                logger.Log(0, $"Exec completed, ExitCode={exitCode} (reboot code)");
                                ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecReboot;
                                ExStatus.Description = $"Reboot requested by application installer with exit code {exitCode}";
                                ExStatus.SealTimestamp();
                            }
                            else if (execInfo.RetryExitCodes?.Contains(exitCode) ?? false)
                            {
                                // hard-coded retry code
                                logger.Log(0, $"Exec completed, ExitCode={exitCode} (static retry code). Will try again in 5 seconds.");
                                // Yield 5 seconds and retry
                                await Task
                                    .Delay(5 * 1000)
                                    .SuppressContextFlow();
                                // A retry code sends control back to the top of the loop, which
                                // releases this attempt's handles and relaunches the same command
                                // after five seconds. This repeats as long as the command keeps
                                // returning a retry code and nothing else ends the loop.
                                continue;
                            }
                            else
                            {
                                // app failed
                                logger.Log(0, $"Exec completed, ExitCode={exitCode} (failure code)");
                                // hr stays 0 on this path, so the failure shows as a missing
                                // Successful bit rather than in the result code.
                                ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecExitCodeMismatch;
                                ExStatus.Description = $"Exec failed with exit code: {exitCode}, expected exit code: {String.Join(", ", execInfo.SuccessExitCodes ?? Array.Empty<uint>())}";
                                ExStatus.SealTimestamp();
                            }
                        }
                        else
                        {
                            // Without CheckExitCode, the attempt is marked Successful even when
                            // the exit code could not be read.
                            if (!exitCodeOk)
                            {
                                hr = unchecked((uint) Marshal.GetHRForLastWin32Error());
                                logger.Log(0, $"Exec failed (internal), error {Marshal.GetLastWin32Error()}");
                            }

                            // just log the exit code
                            logger.Log(0, $"Exec completed, ExitCode={exitCode} (ignored)");
                            status |= (uint) ExecutionStatus.Successful; // CheckExitCode==False always success
                            ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecExitCodeIgnored;
                            ExStatus.Description = $"Exec completed with exit code {exitCode} (ignored)";
                            ExStatus.SealTimestamp();
                        }
                    }
                    else
                    {
                        // appeared to succeed, but in fact aborted
                        hr = unchecked((uint) Marshal.GetHRForLastWin32Error());
                        // Reached after a timeout, a cancellation, a failed wait or a
                        // GetQueuedCompletionStatus error; hr is taken from the current last-error
                        // value.
                        logger.Log(0, $"Exec aborted, error ({Marshal.GetLastWin32Error()})");

                        // An existing description, such as the timeout text, is kept; otherwise a
                        // generic abort reason is recorded.
                        if (ExStatus.Description.IsNullOrEmpty())
                        {
                            ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecOtherError;
                            ExStatus.Description = $"Exec aborted, error ({Marshal.GetLastWin32Error()})";
                            ExStatus.SealTimestamp();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from process creation or from the wait ends the loop without a
                    // Successful bit, and hr keeps whatever value it already had.
                    logger.Log(0, $"Exception creating process '{ex.Message}', {ex.HResult}");
                    Logger.TraceSource.Error($"Exception creating process {ex}");
                    ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecOtherError;
                    ExStatus.Description = $"Exception creating process {ex}";
                    ExStatus.SealTimestamp();
                }

                // Every path that does not explicitly continue leaves the retry loop after a
                // single attempt.
                break;
            }

            // With kill-on-close set, closing hJob here also terminates any processes still left
            // in the job, for example after a timeout.
            ReleaseHandles(ref hThread, ref hProcess, ref hJob, ref hCompletionPort);
            // The execution token is closed here, so the same ExecutionInfo cannot launch a
            // process again after this call.
            execInfo.Token?.Close();

            // Allow reboot, force reboot
            if (ExecutionStatus.Successful.IsIn(status))
            {
                // Reboot bits are added only to a successful result. ForceReboot turns on Reboot,
                // and PerformReboot then adds the request to carry the reboot out; with both flags
                // set, a success gives Successful|Reboot|PerformReboot.
                if (execInfo.Flags.HasFlag(ExecutionFlags.ForceReboot))
                {
                    status |= (uint) ExecutionStatus.Reboot;
                }

                if (ExecutionStatus.Reboot.IsIn(status) && execInfo.Flags.HasFlag(ExecutionFlags.PerformReboot))
                {
                    status |= (uint) ExecutionStatus.PerformReboot;
                }
            }

            // Closes the block created at the start of this call; IsZeroOrMinusOne skips a null or
            // invalid pointer.
            if (!environment.IsZeroOrMinusOne())
            {
                UserEnv.CloseEnvironmentBlock(environment);
            }

            // The result is 0 unless a native step set hr. The status carries the incoming retry
            // bits plus any Successful, Deferred, Reboot and PerformReboot bits added above.
            return (hr, status);
        }

        #endregion

        /// <summary>
        ///     Writes a script/command file from in-memory info provided in the execution info data structure
        /// </summary>
        /// <param name="pLogger"></param>
        /// <param name="info"></param>
        private static bool WriteCommandLineFile(IDeploymentLogger pLogger, ExecutionInfo info)
        {
            // Script writing is optional. With neither a name nor data there is nothing to write,
            // and the method returns success.
            if ((pLogger == null) || (info == null))
            {
                Logger.TraceSource.Error("ILogger or ExecutionInfo cannot be null");
                return false;
            }

            // Check null command FileName/Data
            if (string.IsNullOrEmpty(info.CommandLineFileName) && string.IsNullOrEmpty(info.CommandLineFileData))
            {
                Logger.TraceSource.Information("No script FileName/Data found, skipping.");
                return true;
            }
            // Having exactly one of name or data is an error, because a file would be written
            // without content or the content would have no file.
            if (string.IsNullOrEmpty(info.CommandLineFileName) || string.IsNullOrEmpty(info.CommandLineFileData))
            {
                Logger.TraceSource.Error("Either script FileName/Data found, but not both.");
                return false;
            }

            // GetExecutionContext fills CacheDirectory from the current directory, so on the
            // RunAsync path this check fails only if that value came back empty.
            if (string.IsNullOrEmpty(info.CacheDirectory))
            {
                Logger.TraceSource.Error("Bad cache directory length");
                return false;
            }

            // Get command file full path name
            var fullFilePath = Path.Combine(info.CacheDirectory, info.CommandLineFileName);

            Logger.TraceSource.Information($"Creating script file '{fullFilePath}'...");

            // The data is written as ASCII, so each non-ASCII character becomes '?', and an
            // existing file with the same name is overwritten. IO exceptions propagate out of
            // RunAsync after its finally frees the context.
            var data = info.CommandLineFileData;

            // Write data
            File.WriteAllText(fullFilePath, data, Encoding.ASCII);

            Logger.TraceSource.Information($"Wrote CommandLineFileData to file '{fullFilePath}' OK");
            pLogger.Log(0, $"Created '{fullFilePath}' OK");
            return true;
        }

        /// <summary>
        ///     Frees some previously allocated contents such as environment block and token
        /// </summary>
        /// <param name="info"></param>
        private static void FreeExecutionContext(ExecutionInfo info)
        {
            // A null context is ignored. The pointer is reset after closing, so a second call does
            // not close the same block again. The token is left for ExecuteAsync to close.
            if (info == null)
            {
                return;
            }

            if (!info.Environment.IsZeroOrMinusOne())
            {
                UserEnv.CloseEnvironmentBlock(info.Environment);
                info.Environment = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Splits the list on the given separators and keeps only the pieces that parse as uint;
        /// the rest are dropped without notice. "[1602,1618]" split on ',', '[' and ']' gives "",
        /// "1602", "1618" and "", which yields {1602, 1618}. "0, 3010" yields {0, 3010} because
        /// uint.TryParse accepts surrounding spaces, while "-1" is dropped.
        /// </summary>
        private static IEnumerable<uint> ParseExitCodes(string exitCodes, params char[] separator)
        {
            if (string.IsNullOrEmpty(exitCodes))
            {
                return Array.Empty<uint>();
            }

            return exitCodes
                .Split(separator)
                .Select(s =>
                {
                    var isSuccess = uint.TryParse(s, out var code);
                    return (success: isSuccess, value: code);
                })
                .Where(c => c.success)
                .Select(c => c.value)
                .ToList();
        }

        /// <summary>
        /// Diagnostic only: it traces whether the first space-separated token of the command line
        /// exists relative to the working directory. "setup.exe /s" checks
        /// WorkingDirectory\setup.exe, while a rooted first token is checked as is, because
        /// Path.Combine returns the second path when it is rooted. Exceptions are logged and
        /// swallowed.
        /// </summary>
        private void ReportFileExists(ExecutionInfo execInfo)
        {
            try
            {
                var result = execInfo.CommandLine.Split(' ');
                // Split returns at least one element for any non-null string, so this holds
                // whenever CommandLine is set.
                if (result.Length >= 1)
                {
                    Logger.TraceSource.Information(string.Format("Files exists = {0} for: {1}",
                        File.Exists(Path.Combine(execInfo.WorkingDirectory, result[0])), result[0]));
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"File not exits. Error {e.HResult}: {e}");
            }
        }

        /// <summary>
        /// Hides the console window only for cmd and powershell launches. The line is lowercased
        /// and split on spaces, quotes are stripped from the first token, and its file name without
        /// extension is compared. "C:\Windows\System32\cmd.exe /c x.bat" is hidden, "powershell
        /// -windowstyle normal -file a.ps1" stays visible, and "powershell -file a.ps1" is hidden.
        /// </summary>
        private void HideWindowIfNeeded(string cmdLine, StartupInfo si)
        {
            if (cmdLine.IsNullOrEmpty())
            {
                Logger.TraceSource.Error("Invalid cmdLine parameter.");
                return;
            }

            Logger.TraceSource.Information("Parsing command line: " + cmdLine);

            var commandLineParts = cmdLine.ToLower().Split(new [] { " " }, StringSplitOptions.RemoveEmptyEntries);
            var hideWindow = false;

            var path = commandLineParts[0].Replace("\"", string.Empty);
            var fileName = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);

            Logger.TraceSource.Information($"Parsing result for '{commandLineParts[0]}' - fileName: {fileName}, extension: {extension}.");

            // Only a first token with no extension or .exe qualifies; any other extension leaves
            // the window as it is.
            if (extension.IsNullOrEmpty() || extension == ".exe")
            {
                if (fileName == "cmd")
                {
                    hideWindow = true;
                }
                else if (fileName == "powershell")
                {
                    hideWindow = true;
                    // The loop stops one token short of the end, so commandLineParts[i + 1] always
                    // exists, and a trailing -windowstyle with no value is ignored. Only the full
                    // -windowstyle spelling is recognised, and any value other than hidden keeps
                    // the window visible.
                    for (var i = 1; i < commandLineParts.Length - 1; ++i)
                    {
                        if (commandLineParts[i] == "-windowstyle" && commandLineParts[i + 1] != "hidden")
                        {
                            hideWindow = false;
                            break;
                        }
                    }
                }
            }

            if (hideWindow)
            {
                // STARTF_USESHOWWINDOW makes process creation honour ShowWindow; without it,
                // SW_HIDE would have no effect.
                si.Flags = StartupInfo.STARTF_USESHOWWINDOW;
                si.ShowWindow = (ushort) PROCESS_SHOWWINDOW.SW_HIDE;

                Logger.TraceSource.Information($"Hide the window for command line: {cmdLine}.");
            }
        }

        /// <summary>
        ///     Gets one execution context. This is a helper method that builds a <see cref="PluginParameters" />
        ///     structure
        /// </summary>
        /// <param name="flags"></param>
        /// <param name="properties"></param>
        /// <param name="services"></param>
        /// <param name="execInfo"></param>
        /// <returns></returns>
        private bool GetExecutionContext(PluginFlags flags, IDictionary<string, object> properties, IServiceProvider services, out ExecutionInfo execInfo)
        {
            // execInfo stays null for the early failures; FreeExecutionContext in RunAsync accepts
            // that null.
            execInfo = null;

            // Get properties
            if ((properties == null) || (services == null))
            {
                return false;
            }

            execInfo = new ExecutionInfo
            {
                Environment = IntPtr.Zero,
                Flags = 0,
                MaxExecuteTime = 0
            };

            // Without an ITargetUser service no token can be chosen, so the context fails before
            // any native resource is allocated.
            if (!services.GetService<ITargetUser>(out var targetUserService))
            {
                return false;
            }

            // Sets execInfo.Token and possibly the CreateElevatedToken flag; the environment block
            // below is built from that token.
            SetExecutionToken(properties, execInfo, targetUserService);

            if (!UserEnv.CreateEnvironmentBlock(execInfo.Token, false, out var env))
            {
                Logger.TraceSource.Error($"CreateEnvironmentBlock failed");
                return false;
            }

            execInfo.Environment = env;

            try
            {
                // On x64 OS use correct architecture from patch detection flags
                // Others will always use the Environment String for the local account
                if (Environment.Is64BitOperatingSystem && (flags & PluginFlags.ArchitectureWoW64) == PluginFlags.ArchitectureWoW64)
                {
                    // The block is converted in place, and the possibly new pointer is stored back
                    // so FreeExecutionContext closes the right block.
                    sys.Amd64EnvironmentBlockToWow64(ref env);
                    execInfo.Environment = env;
                }

                // CacheDirectory is the process's current directory at this moment. It is also the
                // default working directory and the place where a script file is written.
                execInfo.CacheDirectory = Directory.GetCurrentDirectory();
                if (!properties.TryGetValue<string>("WorkingDirectory", out var tmpValue))
                {
                    tmpValue = execInfo.CacheDirectory;
                }

                // The working directory, script name and command line are expanded against the
                // target user's environment block, so variables resolve to that user's values.
                if (!sys.ExpandEnvVars(execInfo.Environment, tmpValue, out tmpValue))
                {
                    Logger.TraceSource.Error($"ExpandEnvVars('{execInfo.WorkingDirectory}')");
                    FreeExecutionContext(execInfo);
                    return false;
                }

                execInfo.WorkingDirectory = tmpValue;

                // CommandLineFileName is optional; when absent it stays null, and
                // WriteCommandLineFile then skips or fails depending on whether data is present.
                if (properties.TryGetValue<string>("CommandLineFileName", out tmpValue))
                {
                    if (!sys.ExpandEnvVars(execInfo.Environment, tmpValue, out tmpValue))
                    {
                        Logger.TraceSource.Error($"ExpandEnvVars('{execInfo.CommandLineFileName}')");
                        FreeExecutionContext(execInfo);
                        return false;
                    }

                    execInfo.CommandLineFileName = tmpValue;
                }

                // CommandLineFileData is not expanded because it is not in memory yet
                properties.TryGetValue("CommandLineFileData", out string s);
                execInfo.CommandLineFileData = s;

                // CommandLine is the one required property; without it the whole context fails.
                if (!properties.TryGetValue<string>("CommandLine", out tmpValue))
                {
                    Logger.TraceSource.Error($"Unable to read CommandLine string");
                    FreeExecutionContext(execInfo);
                    return false;
                }

                if (!sys.ExpandEnvVars(execInfo.Environment, tmpValue, out tmpValue))
                {
                    Logger.TraceSource.Error($"ExpandEnvVars('{execInfo.CommandLine}')");
                    FreeExecutionContext(execInfo);
                    return false;
                }

                execInfo.CommandLine = tmpValue;

                // MaxExecuteTimeout is given in seconds and stored in milliseconds, so 600 becomes
                // 600,000. Without it, the two-hour default of 7,200,000 ms applies.
                if (properties.TryGetValue<uint>("MaxExecuteTimeout", out var maxExecTimeout))
                {
                    execInfo.MaxExecuteTime = maxExecTimeout;
                    execInfo.MaxExecuteTime *= 1000;
                }
                else
                {
                    execInfo.MaxExecuteTime = DefaultPatchExecutionTimeoutMs;
                }

                // The return value is ignored, so whatever TryGetValue leaves in the out variable
                // is stored, for both the interval and the count.
                properties.TryGetValue("RetryInterval", out uint retryIntv);
                execInfo.RetryInterval = retryIntv;

                properties.TryGetValue("RetryCount", out uint retryCnt);
                execInfo.RetryCount = retryCnt;
                bool boolValue;
                // Each boolean option adds its flag only when it is present and true; when absent
                // or false, Flags is unchanged.
                if (properties.TryGetValue<bool>("ForceReboot", out boolValue))
                {
                    execInfo.Flags |= boolValue ? ExecutionFlags.ForceReboot : 0;
                }

                if (properties.TryGetValue<bool>("PerformReboot", out boolValue))
                {
                    execInfo.Flags |= boolValue ? ExecutionFlags.PerformReboot : 0;
                }

                if (properties.TryGetValue<bool>("CheckExitCode", out boolValue))
                {
                    execInfo.Flags |= boolValue ? ExecutionFlags.CheckExitCode : 0;
                }

                // Exit-code lists stay null when their property is missing; ExecuteAsync treats a
                // null list as containing no codes.
                if (properties.TryGetValue<string>("SuccessExitCodeList", out tmpValue))
                {
                    execInfo.SuccessExitCodes = ParseExitCodes(tmpValue, ',');
                }

                if (properties.TryGetValue<string>("RetryExitCodeList", out tmpValue))
                {
                    execInfo.RetryExitCodes = ParseExitCodes(tmpValue, ',');
                }

                if (properties.TryGetValue<string>("RebootExitCodeList", out tmpValue))
                {
                    execInfo.RebootExitCodes = ParseExitCodes(tmpValue, ',');
                }

                if (properties.TryGetValue<string>("DeferralExitCodeList", out tmpValue))
                {
                    // Deferral lists may be written in brackets, so '[' and ']' act as extra
                    // separators.
                    execInfo.DeferralExitCodes = ParseExitCodes(tmpValue, ',', '[', ']');
                }

                return true;
            }
            catch (Exception ex)
            {
                // On an exception the environment block is freed here, and the exception is
                // rethrown out of RunAsync, which calls this method before its try block.
                Logger.TraceSource.Error(ex);
                FreeExecutionContext(execInfo);
                throw;
            }
        }

        /// <summary>
        ///     Logs lpOverlapped based on JobObjects notification event type. LpOverlapped only contains
        ///     an address and it's useless in Managed code.
        /// </summary>
        /// <param name="msgId"></param>
        /// <param name="lpOverlappedIO"></param>
        private void LogJobNotificationEvents(JobObjectMessageIdentifier msgId, IntPtr lpOverlappedIO)
        {
            // Handle possibly null pointer
            if (lpOverlappedIO == IntPtr.Zero)
            {
                Logger.TraceSource.Information($"Job notification: {msgId} (Code={(uint) msgId})");
                return;
            }

            // Only process start and exit messages update tracking; every other message,
            // active-process-zero included, is just traced.
            switch (msgId)
            {
                case JobObjectMessageIdentifier.NewProcess:
                    // For these messages the overlapped value is the process ID, narrowed through
                    // int to uint; 0x1F40 gives PID 8000.
                    var pid = (uint) (int) lpOverlappedIO;
                    TrackNewProcess(pid);
                    break;

                case JobObjectMessageIdentifier.ExitProcess:
                case JobObjectMessageIdentifier.AbnormalExitProcess:
                    pid = (uint) (int) lpOverlappedIO; // Background exe pid
                    TrackExitedProcess(pid);
                    break;

                default:
                    Logger.TraceSource.Information($"Job notification: {msgId} (Code={(uint) msgId})");
                    break;
            }
        }

        /// <summary>
        ///     Tracks a newly created child process and stores its information in the shared queue
        /// </summary>
        /// <param name="pid">Process ID</param>
        private void TrackNewProcess(uint pid)
        {
            // Records the PID with its image name and path, so a timeout can report which
            // processes are still running. If the process has already exited or denies access, it
            // is logged and not tracked; finally disposes the handle on every path.
            SafeProcessHandle processHandle = null;
            try
            {
                var processPath = string.Empty;
                var win32ErrorCode = 0;

                // PROCESS_QUERY_LIMITED_INFORMATION is enough access for
                // QueryFullProcessImageName.
                if (!Kernel32.OpenProcess(ProcessAccess.PROCESS_QUERY_LIMITED_INFORMATION, false, pid, out processHandle) || processHandle == null || processHandle.IsInvalid)
                {
                    win32ErrorCode = Marshal.GetLastWin32Error();
                    Logger.TraceSource.Warning($"Started: PID={pid} Win32Error={win32ErrorCode} (OpenProcess failed)");
                    return;
                }

                if (!Kernel32.QueryFullProcessImageName(processHandle, PathFormats.Win32, out processPath))
                {
                    win32ErrorCode = Marshal.GetLastWin32Error();
                    Logger.TraceSource.Warning($"Started: PID={pid} Win32Error={win32ErrorCode} (QueryFullProcessImageName failed)");
                    return;
                }

                var processName = Path.GetFileName(processPath);
                // TryAdd keeps the existing entry if the PID is already tracked.
                jobProcesses.TryAdd(pid, new JobProcessInfo(pid, processName, processPath));
                Logger.TraceSource.Information($"Started: {processName} (PID={pid}) Path='{processPath}'");
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }
            finally
            {
                processHandle?.Dispose();
            }
        }

        /// <summary>
        ///     Tracks an exited child process and removes it from the tracked process list
        /// </summary>
        /// <param name="pid">Process ID</param>
        private void TrackExitedProcess(uint pid)
        {
            try
            {
                // This is the only place entries leave jobProcesses; an exit for an untracked PID,
                // such as one whose open failed, is only logged.
                if (jobProcesses.TryRemove(pid, out var pInfo))
                {
                    Logger.TraceSource.Information($"Exited: {pInfo.ProcessName} (PID={pid})");
                }
                else
                {
                    Logger.TraceSource.Information($"Exited: PID={pid} (Not found in tracked processes)");
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }
        }

        /// <summary>
        ///     Gets a summary of all currently active processes in the job
        /// </summary>
        /// <returns></returns>
        private string GetActiveProcessesSummary()
        {
            try
            {
                // Called on timeout; an empty dictionary yields a fixed message instead of an
                // empty list.
                if (jobProcesses.IsEmpty)
                {
                    return "No active processes.";
                }

                // A snapshot array is taken so that the count and the joined names come from the
                // same set of entries.
                var processes = jobProcesses.Values.ToArray();
                var summary = String.Join(", ", processes.OrderBy(p => p.ProcessId).Select(p => $"{p.ProcessName}({p.ProcessId})"));

                return $"Active processes ({processes.Length}): {summary}";
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
                return "Active processes: <error building list>";
            }
        }

        /// <summary>
        ///     Executes all patch content LocalName commands in ContentManifest.
        /// </summary>
        private async Task<(uint operationResult, uint operationStatus)> ExecutePatchDeploymentAsync(IDictionary<string, object> properties, IServiceProvider serviceProvider, IDeploymentLogger logger, CancellationToken cancellationToken)
        {
            // Fails with E_FAIL when no runnable content could be built, for example a manifest
            // holding only compdb cabs or unsupported extensions.
            if (!GetPatchExecutionContexts(properties, serviceProvider, out var patchExecInfoList))
            {
                Logger.TraceSource.Error("GetPatchExecutionContexts failed");
                ExStatus.Description = "Failed to get patch execution context";
                ExStatus.SealTimestamp();
                return (0x80004005U, 0); // E_FAIL
            }

            // This default is replaced once a main patch is chosen, and the fallbacks below always
            // choose one when any result exists.
            var mainResult = 0x80004005U; // E_FAIL
            var mainStatus = 0u;
            ExExecStatus mainPatchStatus = null;
            var patchResults = new List<(ExecutionInfo execInfo, uint operationResult, uint operationStatus, ExExecStatus patchStatus)>();

            foreach (var execInfo in patchExecInfoList)
            {
                Logger.TraceSource.Information("Executing patch command line: " + execInfo.CommandLine);
                // Each patch gets a fresh ExStatus so that its exit code and reason are captured
                // separately. The object is stored with the result, and the main patch's object is
                // restored at the end.
                ExStatus = new ExExecStatus();

                // Each patch runs with the same fixed retry info built from 300 and 3, regardless
                // of any RetryInterval or RetryCount property.
                var retryStatus = RetryStatus.GetRetryInfo(300, 3);

                // Patches run one after another, and a failed patch does not stop the remaining
                // ones.
                var (operationResult, operationStatus) = await ExecuteAsync(execInfo, logger, retryStatus, cancellationToken).SuppressContextFlow();

                Logger.TraceSource.Information($"Patch command line {execInfo.CommandLine} result: {operationResult}, status: 0x{operationStatus:X}, exitCode: {ExStatus.ProcessExitCode}");
                patchResults.Add((execInfo, operationResult, operationStatus, ExStatus));
                // ExecuteAsync has already closed the token; this call releases any environment
                // block the context still holds.
                FreeExecutionContext(execInfo);
            }

            // Use the content whose LocalName equals ArticleID as the primary result.
            var mainPatch = patchResults.FirstOrDefault(p => ContainsArticleIdInCommandLine(p.execInfo, properties));

            // Fallback: if ArticleID doesn't match any command line (e.g. URL filename encoding
            // like "NDP35_Win10DotNet35_x64-KB90_0019905.exe" vs baseline "NDP35-Win10DotNet35-x64-KB90_0019905"),
            // use the first patch whose process exit code is not non-retryable.
            if (mainPatch.execInfo == null)
            {
                // Without an ArticleID match, the first patch that has an exit code outside the
                // non-retryable set is chosen. If every patch lacks an exit code or has a
                // non-retryable one, the first patch in manifest order is used.
                mainPatch = patchResults.FirstOrDefault(p => p.patchStatus?.ProcessExitCode != null && !InteropConstants.IsPatchNonRetryableExitCode(p.patchStatus.ProcessExitCode.Value));
                if (mainPatch.execInfo != null)
                {
                    Logger.TraceSource.Information($"ArticleID not found in any command line. Using first applicable patch as main: {mainPatch.execInfo.CommandLine}");
                }
                else
                {
                    // No patch with an applicable exit code - use first patch as main
                    mainPatch = patchResults.FirstOrDefault();
                    Logger.TraceSource.Warning($"ArticleID not found and all patches returned non-retryable exit codes. Falling back to first patch as main: {mainPatch.execInfo?.CommandLine}");
                }
            }

            // Always true once patchResults has entries, because the last fallback takes the first
            // result.
            if (mainPatch.execInfo != null)
            {
                mainResult = mainPatch.operationResult;
                mainStatus = mainPatch.operationStatus;
                mainPatchStatus = mainPatch.patchStatus;
                Logger.TraceSource.Information($"The main patch installer command line {mainPatch.execInfo.CommandLine} result: {mainPatch.operationResult}, status: 0x{mainPatch.operationStatus:X}");

                // If any patch returned a non-retryable exit code, clear the retry count
                // (keeping the retry interval and the low status bits) to suppress retries.
                var nonRetryablePatch = patchResults.FirstOrDefault(p => p.patchStatus?.ProcessExitCode != null && InteropConstants.IsPatchNonRetryableExitCode(p.patchStatus.ProcessExitCode.Value));
                if (nonRetryablePatch.execInfo != null)
                {
                    var exitCode = nonRetryablePatch.patchStatus.ProcessExitCode.Value;
                    Logger.TraceSource.Information($"Patch {nonRetryablePatch.execInfo.CommandLine} returned non-retryable exit code 0x{exitCode:X}. Suppressing retries.");
                    // Rebuilds the retry info with the same interval and a count of zero, then ORs
                    // back the low eight bits of the previous status.
                    mainStatus = RetryStatus.GetRetryInfo(RetryStatus.GetRetryInterval(mainStatus), 0) | (mainStatus & 0xFF);
                }
            }

            if (mainPatchStatus != null)
            {
                ExStatus = mainPatchStatus;
            }

            // Reboot handling mirrors ExecuteAsync but spans all patches: any patch status with
            // Reboot, or a true ForceReboot property, adds Reboot, and PerformReboot then adds its
            // bit. This happens only when the main patch succeeded.
            if (ExecutionStatus.Successful.IsIn(mainStatus))
            {
                var force = properties.TryGetValue("ForceReboot", out bool boolValue) && boolValue;
                var forceReboot = patchResults.Any(p => ExecutionStatus.Reboot.IsIn(p.operationStatus)) || force;
                if (forceReboot)
                {
                    mainStatus |= (uint) ExecutionStatus.Reboot;
                }

                if (ExecutionStatus.Reboot.IsIn(mainStatus) && properties.TryGetValue("PerformReboot", out bool performReboot) && performReboot)
                {
                    mainStatus |= (uint) ExecutionStatus.PerformReboot;
                }
            }

            return (mainResult, mainStatus);
        }

        /// <summary>
        ///     Gets one or more execution contexts for patch LocalName files in ContentManifest.
        /// </summary>
        private bool GetPatchExecutionContexts(IDictionary<string, object> properties, IServiceProvider services, out List<ExecutionInfo> execInfoList)
        {
            // The list is created before any check, so callers get a non-null list even on
            // failure.
            execInfoList = new List<ExecutionInfo>();

            if ((properties == null) || (services == null) || !services.GetService<ITargetUser>(out var targetUserService))
            {
                return false;
            }

            if (!properties.TryGetValue<ContentManifest>("ContentManifest", out var manifest))
            {
                Logger.TraceSource.Error("ContentManifest property not found for patch execution.");
                return false;
            }

            if (manifest.Contents == null || manifest.Contents.Length == 0)
            {
                Logger.TraceSource.Error("No patch contents found in ContentManifest.");
                return false;
            }

            // Each usable LocalName becomes one context in manifest order, and that order decides
            // which patch counts as first in the fallbacks.
            foreach (var localName in manifest.Contents.Select(c => c.LocalName))
            {
                if (string.IsNullOrWhiteSpace(localName))
                {
                    Logger.TraceSource.Warning("Skipping patch content with null or empty LocalName.");
                    continue;
                }

                // "x-compdb.cab" is skipped, while "x-compdb.msu" and "update.cab" are kept; both
                // the substring test and the extension test ignore case.
                if (localName.IndexOf("compdb", StringComparison.OrdinalIgnoreCase) >= 0 &&
                    Path.GetExtension(localName).Equals(".cab", StringComparison.OrdinalIgnoreCase))
                {
                    Logger.TraceSource.Information($"Skipping compdb patch content: {localName}");
                    continue;
                }

                Logger.TraceSource.Information("Creating patch execution context for " + localName);

                // Patch contexts always check exit codes and use the two-hour limit; no retry,
                // deferral or reboot-flag properties are read here.
                var execInfo = new ExecutionInfo
                {
                    Flags = ExecutionFlags.CheckExitCode,
                    MaxExecuteTime = DefaultPatchExecutionTimeoutMs
                };

                // Each context gets its own token from the target user service, because
                // ExecuteAsync closes the token after the run.
                SetExecutionToken(properties, execInfo, targetUserService);

                try
                {
                    execInfo.CacheDirectory = Directory.GetCurrentDirectory();
                    // Contents are expected in the current directory, which serves as both cache
                    // and working directory; the command lines refer to each file by its bare
                    // name.
                    execInfo.WorkingDirectory = execInfo.CacheDirectory;
                    execInfo.CommandLine = GetPatchCommandLine(localName);

                    // Only .msu and .cab names produce a command; other extensions are skipped
                    // with a warning.
                    if (string.IsNullOrWhiteSpace(execInfo.CommandLine))
                    {
                        Logger.TraceSource.Warning($"Skipping execution for patch content with unsupported LocalName: {localName}.");
                        continue;
                    }

                    execInfo.SuccessExitCodes = GetPatchSuccessExitCodes(localName);
                    execInfo.RebootExitCodes = GetPatchRebootExitCodes(localName);
                    execInfoList.Add(execInfo);
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error($"Exception creating patch execution context for {localName}: {ex}");
                }
            }

            // Succeeds only if at least one context was built; contexts whose setup threw are left
            // out.
            return execInfoList.Count > 0;
        }

        /// <summary>
        ///     Maps the patch LocalName extension to the fixed deterministic install command.
        /// </summary>
        private static string GetPatchCommandLine(string localName)
        {
            if (string.IsNullOrWhiteSpace(localName))
            {
                return string.Empty;
            }

            var extension = Path.GetExtension(localName).ToLowerInvariant();
            switch (extension)
            {
                case ".msu":
                    return $"wusa.exe .\\{localName} /quiet /norestart";
                case ".cab":
                    return $"dism.exe /online /add-package /packagepath:\"{localName}\" /quiet /norestart";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        ///     Returns exit codes that indicate success when checking MSU/CAB install results.
        /// </summary>
        /// <param name="localName"></param>
        /// <returns></returns>
        private static List<uint> GetPatchSuccessExitCodes(string localName)
        {
            if (string.IsNullOrWhiteSpace(localName))
            {
                return new List<uint>();
            }

            var extension = Path.GetExtension(localName).ToLowerInvariant();
            // Both package types treat plain success and the already-installed code as success.
            // Any other extension yields an empty list, so under CheckExitCode every exit code
            // would count as a failure.
            if (extension == ".msu" || extension == ".cab")
            {
                return new List<uint>
                {
                    ErrorCodes.Ok,
                    InteropConstants.WuAlreadyInstalledSuccessCode
                };
            }

            return new List<uint>();
        }

        /// <summary>
        ///     Returns exit codes that require rebooting after MSU/CAB install results.
        /// </summary>
        /// <param name="localName"></param>
        /// <returns></returns>
        private static List<uint> GetPatchRebootExitCodes(string localName)
        {
            if (string.IsNullOrWhiteSpace(localName))
            {
                return new List<uint>();
            }

            var extension = Path.GetExtension(localName).ToLowerInvariant();
            // These codes map to Successful|Reboot in ExecuteAsync, and they are reached only when
            // the success list did not match first.
            if (extension == ".msu" || extension == ".cab")
            {
                return new List<uint>
                {
                    InteropConstants.ErrorSuccessRebootRequired,
                    InteropConstants.WuRebootRequiredSuccessCode
                };
            }

            return new List<uint>();
        }

        /// <summary>
        ///     Determines whether a patch command line references the ArticleID from the policy.
        /// </summary>
        /// <param name="execInfo"></param>
        /// <param name="properties"></param>
        /// <returns></returns>
        private static bool ContainsArticleIdInCommandLine(ExecutionInfo execInfo, IDictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(execInfo?.CommandLine))
            {
                return false;
            }

            // With ArticleID missing or empty, no command line can be chosen by ID, and the
            // fallback rules in ExecutePatchDeploymentAsync apply.
            if (!properties.TryGetValue<string>("ArticleID", out var articleId) || string.IsNullOrEmpty(articleId))
            {
                return false;
            }

            // Case-insensitive substring test: ArticleID "KB123" matches a command line containing
            // "kb123".
            return execInfo.CommandLine.IndexOf(articleId, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        ///     Sets token to execute process as user/system
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="execInfo"></param>
        /// <param name="targetUserService"></param>
        private void SetExecutionToken(IDictionary<string, object> properties, ExecutionInfo execInfo, ITargetUser targetUserService)
        {
            // Chooses among three tokens: the admin's linked elevated token, when requested and
            // available; the target user's token with CreateElevatedToken set, when that user
            // differs from the agent's account and elevation was requested; or the target user's
            // token as is.
            var elevatedTokenHandle = false;
            var useElevatedToken = false;

            // prefer elevated token if available
            if (targetUserService.GetAccessToken(out var processToken) && properties.TryGetValue("UseElevatedToken", out useElevatedToken) && useElevatedToken)
            {
                // useElevatedToken is read only after GetAccessToken succeeds, because of
                // short-circuit evaluation; if no token is obtained, it stays false.
                if (windowsIdentity.GetElevatedTokenForAdmin(processToken, out var token))
                {
                    // The original token is disposed once the linked token replaces it.
                    processToken.Dispose();
                    execInfo.Token = token;
                    if (execInfo.Token.GetSid(out var sid))
                    {
                        Logger.TraceSource.Information($"Got linked token handle. Deploy in user context for an admin user {sid}");
                        elevatedTokenHandle = true;
                    }
                }
            }

            if (!elevatedTokenHandle)
            {
                execInfo.Token = processToken;
                SecurityIdentifier processSid = null;
                // The target user's SID is compared with the agent's own. Only a different account
                // with UseElevatedToken set gets CreateElevatedToken, which makes ExecuteAsync
                // build an elevated token before each launch.
                if (windowsIdentity.GetProcessToken(TokenAccessLevels.AllAccess, out var currProcessToken) &&
                    currProcessToken.GetSid(out processSid) &&
                    execInfo.Token.GetSid(out var execSid) &&
                    execSid.Value != processSid.Value &&
                    useElevatedToken)
                {
                    // User isn't admin, but setup wants to install with elevated privilege
                    Logger.TraceSource.Information($"Deploy in user context for a standard user {execSid} with elevated privileges");
                    execInfo.Flags |= ExecutionFlags.CreateElevatedToken;
                    currProcessToken?.Dispose();
                    return;
                }

                currProcessToken?.Dispose();

                // no elevated token available : using target user token
                string sidValue = null;
                // processSid is filled only when both GetProcessToken and GetSid succeeded, so the
                // log line may carry no SID.
                if (processSid != null && processSid.IsValid())
                {
                    sidValue = processSid.Value;
                }

                Logger.TraceSource.Information("Deploy in current process context " + sidValue);
            }
        }

        /// <summary>
        /// Native close for the raw handles that the retry loop keeps in IntPtr locals.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Ends a process that could not be placed in its job while it is still suspended.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool TerminateProcess(IntPtr process, uint exitCode);

        /// <summary>
        ///     Closes the given native handles if set and clears them
        /// </summary>
        private static void ReleaseHandles(ref IntPtr hThread, ref IntPtr hProcess, ref IntPtr hJob, ref IntPtr hCompletionPort)
        {
            // Closes each non-zero handle, then zeroes all four through the ref parameters, so a
            // later call cannot close the same value twice.
            foreach (var handle in new[] { hThread, hProcess, hJob, hCompletionPort })
            {
                if (handle != IntPtr.Zero)
                {
                    CloseHandle(handle);
                }
            }

            hThread = hProcess = hJob = hCompletionPort = IntPtr.Zero;
        }
    }
}
