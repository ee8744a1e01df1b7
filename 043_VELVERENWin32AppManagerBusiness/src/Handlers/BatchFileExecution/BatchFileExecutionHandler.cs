// Batch File Execution Handler
namespace VELVEREN.Win32.AppManagerBusiness.Handlers.BatchFileExecution
{
    using System;
    using System.Diagnostics;

    using System.IO;
    using System.Text;
    using System.Threading.Tasks;

    using Agent.Entity.ProvisionJob.Conditions;

    using VELVEREN.Win32.AppManagerBusiness.Helpers;
    using VELVEREN.Win32.Utilities.ProcessStartHelper;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Batch File Execution Handler.
    /// </summary>
    /// <seealso cref="IExecuteFile" />
    public class BatchFileExecutionHandler : IExecuteFile
    {
        private readonly IAwProcess awProcess;
        private readonly IFileExecutionHelper fileExecutionHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<BatchFileExecutionHandler> logger;
        /// <summary>
        /// Set afresh by every ExecuteAsync call and read later by GetErrorFromLogFile, so that
        /// method always refers to the most recent execution on this instance; it is empty until
        /// the first call.
        /// </summary>
        private string errorLogFilePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchFileExecutionHandler" /> class.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="fileExecutionHelper">The file execution helper.</param>
        /// <param name="fileSystemWrapper">The file system wrapper.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="System.ArgumentNullException">
        /// handler cannot be null.
        /// or
        /// fileExecutionHelper
        /// or
        /// fileSystemWrapper.
        /// </exception>
        public BatchFileExecutionHandler(
            IAwProcess handler,
            IFileExecutionHelper fileExecutionHelper,
            IFileSystemWrapper fileSystemWrapper,
            ILogger<BatchFileExecutionHandler> logger)
        {
            // Every dependency, including the logger, is checked before any field is assigned, so
            // a constructed handler never holds a null dependency.
            Enforce.NotNull(handler, nameof(handler));
            Enforce.NotNull(fileExecutionHelper, nameof(fileExecutionHelper));
            Enforce.NotNull(fileSystemWrapper, nameof(fileSystemWrapper));
            Enforce.NotNull(logger, nameof(logger));
            this.awProcess = handler;
            this.fileExecutionHelper = fileExecutionHelper;
            this.fileSystemWrapper = fileSystemWrapper;
            // Starting empty lets GetErrorFromLogFile return its generic message when no execution
            // has run yet.
            this.errorLogFilePath = string.Empty;
            this.logger = logger;
        }

        /// <summary>
        /// Executes the asynchronous.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="arguments">The arguments.</param>
        /// <param name="timeOut">The time out.</param>
        /// <returns><see cref="Task{TResult}"/>.</returns>
        public async Task<ExecutionResult> ExecuteAsync(string filePath, string[] arguments, int timeOut = 0)
        {
            // Any exception in the steps below, including creating the error path or writing the
            // error file, becomes a Failed result instead of propagating to the caller.
            try
            {
                // A new error path is produced on every call, even when the run later succeeds;
                // the handler writes to it only when standard error has text.
                this.errorLogFilePath = this.fileExecutionHelper.CreateErrorFilePath();
                this.logger.LogDebug("Log file for file execution {filePath} at {errorLogFilePath}", filePath, this.errorLogFilePath);
                this.logger.LogDebug("Time Out for the execution : {timeOut}", timeOut);
                // Arguments are joined with single spaces and no quoting, so ["a b", "c"] becomes
                // "a b c" and the first argument splits in two; null arguments give an empty
                // string. Output is redirected only when timeOut is not zero, because only then is
                // it read.
                var processStartInfo = new ProcessStartInfo(filePath)
                {
                    Arguments = string.Join(" ", arguments ?? Array.Empty<string>()),
                    RedirectStandardOutput = timeOut != 0,
                    RedirectStandardError = timeOut != 0,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false
                };

                // Output is redirected unless the run is fire and forget, and UseShellExecute is false, as the redirection requires;
                // a missing process helper or a failed start returns a failure result.
                if (this.awProcess is { } && this.awProcess.Start(processStartInfo))
                {
                    // A timeOut of zero means fire and forget: success here only says the process
                    // started, and no output or exit is checked.
                    if (timeOut == 0)
                    {
                        return new ExecutionResult()
                        {
                            ExecutionStatus = ExecutionStatus.Success,
                            Logs = "Job Executed Successfully"
                        };
                    }

                    var output = string.Empty;
                    var outputStringBuilder = new StringBuilder();
                    var error = string.Empty;
                    var errorStringBuilder = new StringBuilder();
                    // The streams are taken from the same wrapper after Start, so they belong to
                    // the process it just launched.
                    var stdOutput = this.awProcess.StandardOutput;
                    var errorOutput = this.awProcess.StandardError;

                    // Standard output and standard error are drained on separate tasks at the same
                    // time, so the child is not stalled by one full pipe while the other is being
                    // read.
                    var outputReadTask = Task.Run(
                        async () =>
                        {
                            // Each line read is appended with a newline, so the captured text ends
                            // with a line break whenever anything was read.
                            while (!stdOutput.EndOfStream)
                            {
                                outputStringBuilder.AppendLine(await stdOutput.ReadLineAsync().ConfigureAwait(false));
                            }
                        });

                    var errorReadTask = Task.Run(
                        async () =>
                        {
                            while (!errorOutput.EndOfStream)
                            {
                                errorStringBuilder.AppendLine(await errorOutput.ReadLineAsync().ConfigureAwait(false));
                            }
                        });

                    // timeOut is in minutes and any negative value means 86,400,000 ms (24 hours);
                    // for example, timeOut 3 gives 180,000 ms, which the loop spends in three
                    // 60-second waits.
                    var executionTimeout = timeOut < 0 ? 86400000 : timeOut * 60 * 1000;
                    // With timeOut 3, the waits return false and the budget goes 180,000, 120,000,
                    // 60,000, 0, so the loop stops with hasExited still false; an exit inside any
                    // slice sets it true and ends the loop at once.
                    var hasExited = false;
                    // hasExited becomes true when WaitForExitAsync
                    // reports exit within the 60-second slice.
                    while (executionTimeout > 0 && !(hasExited = await this.awProcess.WaitForExitAsync(60000).ConfigureAwait(false)))
                    {
                        // Logged once for each full minute the process is still running.
                        this.logger.LogInformation("Waiting for batch file execution to complete.");
                        executionTimeout -= 60000;
                    }

                    // A false value here means the whole budget has run out. The method returns
                    // Failed without reading whatever output has been captured so far.
                    if (!hasExited)
                    {
                        this.logger.LogError("The process could not be monitored for execution status, as the max time out has been reached.");

                        return new ExecutionResult()
                        {
                            ExecutionStatus = ExecutionStatus.Failed,
                            Logs = "The process could not be monitored for execution status, as the max time out has been reached."
                        };
                    }

                    // The reader tasks are awaited once the process has exited, before the builders
                    // are read; a process the file started and left running can keep the output open,
                    // so the wait ends after a few seconds.
                    await Task.WhenAny(Task.WhenAll(outputReadTask, errorReadTask), Task.Delay(5000)).ConfigureAwait(false);
                    // The builders are read only after the readers have finished or the 5-second
                    // cap has passed.
                    output = outputStringBuilder.ToString();
                    error = errorStringBuilder.ToString();
                    this.logger.LogDebug("Output of executing file {filePath} - {output}", filePath, output);

                    // Any text on standard error makes the run Failed, even if the process wrote
                    // output as well. The exit code is not consulted.
                    if (!string.IsNullOrEmpty(error))
                    {
                        this.logger.LogError("Error executing file {filePath} - {error}", filePath, error);
                        // The StreamWriter creates the file at the error path, or overwrites it if
                        // it exists, so GetErrorFromLogFile later returns exactly this error text.
                        using (StreamWriter file = new StreamWriter(this.errorLogFilePath))
                        {
                            await file.WriteAsync(error).ConfigureAwait(false);
                        }

                        // The error text is returned in Logs and is also reachable through
                        // ErrorLogFilePath.
                        return new ExecutionResult()
                        {
                            ExecutionStatus = ExecutionStatus.Failed,
                            Logs = "Error : " + error,
                            ErrorLogFilePath = this.errorLogFilePath
                        };
                    }

                    // On success the captured standard output becomes the result's log text.
                    return new ExecutionResult()
                    {
                        ExecutionStatus = ExecutionStatus.Success,
                        Logs = output
                    };
                }
                else
                {
                    // Reached when the process wrapper is null or when Start returns false.
                    return new ExecutionResult()
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                        Logs = "Failed to start the process. Please check Device Logs."
                    };
                }
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log; the caller gets a generic message.
                this.logger.LogError(ex, "Error occurred while executing the batch file.");
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failed,
                    Logs = "Execution Failed. Please check device logs for more details."
                };
            }
        }

        /// <summary>
        /// Gets the error from log file.
        /// </summary>
        /// <returns> the string.</returns>
        public string GetErrorFromLogFile()
        {
            // This returns the file's text only when the latest call produced a path and a file
            // exists there. Otherwise it gives the same generic message that ExecuteAsync uses for
            // exceptions.
            if (!string.IsNullOrEmpty(this.errorLogFilePath) && this.fileSystemWrapper.IsFileExists(this.errorLogFilePath))
            {
                return this.fileSystemWrapper.ReadAllText(this.errorLogFilePath);
            }

            return "Execution Failed. Please check device logs for more details.";
        }

        /// <summary>
        /// Validates the specified file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns><see cref="bool"/>.</returns>
        public bool Validate(string filePath, string[] arguments)
        {
            // A missing file fails validation before the arguments are checked.
            if (!this.fileSystemWrapper.IsFileExists(filePath))
            {
                this.logger.LogError("File Does not exist : {filePath}", filePath);
                return false;
            }

            // A null or empty argument array is valid; otherwise every element must be non-null,
            // so ["x", null] fails.
            return (arguments == null || arguments.Length == 0) || Array.TrueForAll(arguments, argument => argument != null);
        }
    }
}
