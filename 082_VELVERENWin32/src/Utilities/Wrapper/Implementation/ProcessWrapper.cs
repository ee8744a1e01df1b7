/*
 * Runs external programs through one injected process object and turns each run into a
 * ProcessResult. It also offers direct lookups and kills on System.Diagnostics processes.
 * StartProcess and StartProcessAsync both start the program, wait if the caller gave a timeout,
 * and read the exit code and redirected output only after the process has ended. The async form
 * also ends a process that is still running after the wait. KillAsync calls StartProcessAsync to
 * run taskkill when a whole tree must go, so both share the TimeOut constant and the injected
 * process object.
 */
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Wrapper.Implementation
{
    /// <summary>
    /// Description for ProcessWrapper
    /// </summary>
    public class ProcessWrapper : IProcessWrapper
    {
        /// <summary>
        /// Used twice: as the 30000 ms wait for the taskkill run in KillAsync, and divided by 1000
        /// to give the value 30 passed to KillProcessTreeAsync.
        /// </summary>
        private const int TimeOut = 30000;

        /// <summary>
        /// One instance backs every start, wait, read and kill in this class, so each StartProcess
        /// or StartProcessAsync call works on the same object as the calls before it.
        /// </summary>
        private readonly IAwProcess process;
        private readonly ILogger<ProcessWrapper> logger;

        /// <summary>
        /// Description for ProcessWrapper
        /// </summary>
        /// <param name="awProcess">processWrapper object</param>
        /// <param name="logger">logger Object</param>
        public ProcessWrapper(IAwProcess awProcess, ILogger<ProcessWrapper> logger)
        {
            process = awProcess;
            this.logger = logger;
        }

        /// <summary>
        /// Start external process
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">thrown when process object already disposed</exception>
        /// <exception cref="System.ComponentModel.Win32Exception">thrown when OS error happens</exception>
        /// <param name="processStartInfo">AwProcessStartInformation</param>
        public ProcessResult StartProcess(ProcessStartInformation processStartInfo)
        {
            // If Start returns false, nothing below runs and the method logs and returns null;
            // exceptions thrown by Start reach the caller.
            if (process.Start(processStartInfo.ProcessStartInfo))
            {
                var result = new ProcessResult();
                // Both reads start before the wait so the pipes are drained while the process runs.
                Task<string> standOutputReadTask = processStartInfo.ProcessStartInfo.RedirectStandardOutput ? process.StandardOutput.ReadToEndAsync() : Task.FromResult(string.Empty);
                Task<string> standErrorReadTask = processStartInfo.ProcessStartInfo.RedirectStandardError ? process.StandardError.ReadToEndAsync() : Task.FromResult(string.Empty);
                // With no timeout the method does not wait at all, so HasExited is usually still
                // false below and the result keeps its default values.
                if (processStartInfo.WaitforExitTimeOut != null)
                {
                    result.IsWaitForExitEnabled = true;

                    // A timeout is only logged; the process keeps running and the result is still
                    // returned, without output or exit code.
                    if (!process.WaitForExit(processStartInfo.WaitforExitTimeOut.Value))
                    {
                        logger.LogError("{0}, File name {1}, Argument {2} Timeout specified {3}", "Maximum timeout Exceeded.", processStartInfo.ProcessStartInfo.FileName, processStartInfo.ProcessStartInfo.Arguments, processStartInfo.WaitforExitTimeOut.Value);
                    }
                }

                // ExitCode is only available from an ended process, so output and exit code are
                // filled only in this branch.
                if (process.HasExited)
                {
                    // Only redirected streams are read; a stream that is not redirected yields an
                    // empty string rather than null.
                    result.StandardOutput = standOutputReadTask.GetAwaiter().GetResult();
                    result.StandardError = standErrorReadTask.GetAwaiter().GetResult();
                    result.ExitCode = process.ExitCode;
                }

                return result;
            }
            else
            {
                logger.LogError("{0}, File name {1}, Argument {2}", "Failed to start the process.", processStartInfo.ProcessStartInfo.FileName, processStartInfo.ProcessStartInfo.Arguments);
                return null;
            }
        }

        /// <summary>
        /// Start external process
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">thrown when process object already disposed</exception>
        /// <exception cref="System.ComponentModel.Win32Exception">thrown when OS error happens</exception>
        /// <param name="processStartInfo">AwProcessStartInformation</param>
        public async Task<ProcessResult> StartProcessAsync(ProcessStartInformation processStartInfo)
        {
            if (process.Start(processStartInfo.ProcessStartInfo))
            {
                var processResult = new ProcessResult();
                // Both reads start before the wait so the pipes are drained while the process
                // runs. A stream that is not redirected becomes a completed task holding an empty
                // string, so the awaits below treat both cases alike.
                Task<string> standOutputReadTask = processStartInfo.ProcessStartInfo.RedirectStandardOutput ? process.StandardOutput.ReadToEndAsync() : Task.FromResult(string.Empty);
                Task<string> standErrorReadTask = processStartInfo.ProcessStartInfo.RedirectStandardError ? process.StandardError.ReadToEndAsync() : Task.FromResult(string.Empty);

                if (processStartInfo.WaitforExitTimeOut != null)
                {
                    processResult.IsWaitForExitEnabled = true;

                    // A false result means the timeout passed with the process still alive; it is
                    // logged here and handled by the kill branch below.
                    if (!await process.WaitForExitAsync(processStartInfo.WaitforExitTimeOut.Value).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        logger.LogError("{Message}, File name {FileName} Timeout specified {Timeout}", "Maximum timeout Exceeded.", processStartInfo.ProcessStartInfo.FileName, processStartInfo.WaitforExitTimeOut.Value);
                    }
                }

                if (process.HasExited)
                {
                    processResult.StandardOutput = await standOutputReadTask.ConfigureAwait(continueOnCapturedContext: false);
                    processResult.StandardError = await standErrorReadTask.ConfigureAwait(continueOnCapturedContext: false);
                    processResult.ExitCode = process.ExitCode;
                }
                else if (processStartInfo.WaitforExitTimeOut != null)
                {
                    // This branch runs when a timeout was given and the process is still alive
                    // after the wait. ExitCode stays unset here.
                    if (processStartInfo.KillEntireProcessTreeOnTimeout)
                    {
                        logger.LogInformation("Initiate process tree kill for {Pid}.", process?.Id);
                        // The tree kill receives 30, which is TimeOut / 1000.
                        await process.KillProcessTreeAsync(TimeOut / 1000).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    else
                    {
                        // A failed single kill, for example because the process ended meanwhile,
                        // is logged and swallowed so the captured output is still returned.
                        try
                        {
                            logger.LogInformation("Initiate process kill for {Pid}.", process?.Id);
                            process.Kill();
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Failed to kill process for PID {Pid}.", process?.Id);
                        }
                    }
                    // Awaiting the read tasks after the kill collects whatever the process wrote
                    // before it ended.
                    processResult.StandardOutput = await standOutputReadTask.ConfigureAwait(continueOnCapturedContext: false);
                    processResult.StandardError = await standErrorReadTask.ConfigureAwait(continueOnCapturedContext: false);
                }

                return processResult;
            }
            else
            {
                logger.LogError("{Message}, File name:{Name}", "Failed to start the process.", processStartInfo.ProcessStartInfo.FileName);
                return null;
            }
        }

        public System.Diagnostics.Process GetCurrentProcess()
        {
            return System.Diagnostics.Process.GetCurrentProcess();
        }

        public System.Diagnostics.Process[] GetProcessesByName(string processName)
        {
            return System.Diagnostics.Process.GetProcessesByName(processName);
        }

        /// <summary>
        /// Only the first thread is checked. Its WaitReason is returned when it is waiting;
        /// otherwise the result is Unknown, so Unknown stands both for no data and for not waiting.
        /// A null process or an empty thread list also gives Unknown.
        /// </summary>
        public System.Diagnostics.ThreadWaitReason GetProcessState(System.Diagnostics.Process process)
        {
            if (process == null)
                return System.Diagnostics.ThreadWaitReason.Unknown;

            if (process.Threads == null || process.Threads.Count == 0 || process.Threads[0] == null)
                return System.Diagnostics.ThreadWaitReason.Unknown;

            if (process.Threads[0].ThreadState != System.Diagnostics.ThreadState.Wait)
                return System.Diagnostics.ThreadWaitReason.Unknown;

            return process.Threads[0].WaitReason;
        }

        public System.Diagnostics.Process GetProcessById(int processId)
        {
            return System.Diagnostics.Process.GetProcessById(processId);
        }

        /// <summary>
        /// There is no exited check here, unlike KillAsync, so errors from Process.Kill go to the
        /// caller.
        /// </summary>
        public void Kill(System.Diagnostics.Process process)
        {
            process.Kill();
        }

        /// <summary>
        /// Ends one process, or, when entireProcessTree is true, runs taskkill against its process
        /// id. Every exception is logged and none is thrown, and a process that has already ended
        /// is left alone.
        /// </summary>
        public async Task KillAsync(System.Diagnostics.Process process, bool entireProcessTree)
        {
            if (process.HasExited)
            {
                return;
            }

            try
            {
                if (!entireProcessTree)
                {
                    logger.LogInformation("Killing process : {processName}", process.ProcessName);
                    process.Kill();
                    return;
                }

                string fileName = "taskkill.exe";
                string taskKillExePath = System.IO.Path.Combine(Environment.SystemDirectory, fileName);
                string executableName = process.ProcessName + ".exe";

                // # /F Force Process Termination
                // # /T Terminates child process
                // # /PID Filtering option to get the process with this id
                var arguments = $"/F /T /PID {process.Id}";

                // The object initializer sets TimeOut, so StartProcessAsync waits up to 30000 ms
                // for taskkill and captures both redirected streams.
                ProcessResult processResult = await StartProcessAsync(new ProcessStartInformation()
                {
                    ProcessStartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                        FileName = taskKillExePath,
                        Arguments = arguments,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        Verb = "runas"
                    },
                    WaitforExitTimeOut = TimeOut
                }).ConfigureAwait(continueOnCapturedContext: false);
                // processResult is null when taskkill failed to start, hence the null-conditional
                // reads.
                logger.LogInformation("Launched taskkill process to kill entire process tree of Process {executableName} with exit code {ExitCode}, output {StandardOutput}, error {StandardError}.", executableName, processResult?.ExitCode, processResult?.StandardOutput, processResult?.StandardError);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error in Killing process: " + ex.Message);
            }
        }
    }
}
