/*
 * Runs PowerShell text by writing it to a uniquely named .ps1 file, choosing an executor path from
 * the requested architecture, and then running it in the way the execution context selects.
 * ExecutePowershellCommandWithUiAsync is the entry point. In the logged-in user context it sends
 * the paths over IPC and deserializes the JSON reply. In the system context it launches a helper
 * executable through LaunchWindowsPowershellExecutorAsync. Both contexts first require a
 * logged-on, valid user session. Outcomes are reported through PowershellExecutionResponse status
 * and error codes rather than exceptions, and the script file is deleted in a finally block once
 * the call ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity;
using System.Text;

namespace VELVEREN.Win32.Utilities.Powershell
{
    /// <summary>
    /// Stateless apart from its injected collaborators, except that every launch through one
    /// instance goes through the same awProcess object: it is started, waited on, queried for
    /// HasExited, Id and ExitCode, and then killed.
    /// </summary>
    public class WindowsPowershellExecutor : IWindowsPowershellExecutor
    {
        private readonly ILogger<WindowsPowershellExecutor> logger;
        private readonly IHelper helper;
        private readonly IIpcHelper ipcHelper;
        /// <summary>
        /// Process wrapper that LaunchWindowsPowershellExecutorAsync drives in a fixed order:
        /// Start, then WaitForExitAsync, then the exit properties, and finally KillProcessTreeAsync
        /// in its finally block.
        /// </summary>
        private readonly IAwProcess awProcess;
        private readonly IFileSystemWrapper fileSystemWrapper;

        public WindowsPowershellExecutor(IFileSystemWrapper fileSystemWrapper, IIpcHelper ipcHelper, IHelper helper,
            IAwProcess awProcess, ILogger<WindowsPowershellExecutor> logger)
        {
            this.ipcHelper = ipcHelper;
            this.helper = helper;
            this.logger = logger;
            this.fileSystemWrapper = fileSystemWrapper;
            this.awProcess = awProcess;
        }

        /// <summary>
        /// Executes Powershell command according to the specified parameters and returns the result as a PowershellExecutionResponse instance.
        /// </summary>
        /// <returns>PowershellExecutionResponse</returns>
        /// <param name="command">The powershell content to be executed</param>
        /// <param name="timeout">The time in which the execution should be completed.</param>
        /// <param name="architecture">The machine architecture for which to execute</param>
        /// <param name="context">The context in which to execute</param>
        /// <param name="commandData">Additional metadata about the command, including type, UUID, and name for logging purposes.</param>
        /// <exception cref="Exception">Any exception the occurs during the execution</exception>
        public async Task<PowershellExecutionResponse> ExecutePowershellCommandWithUiAsync(string command,
            int timeout, ExecutionArchitecture architecture, ExecutionContext context, PowershellCommandData commandData = null)
        {
            // The default is Failed with exit code -1, so every early return reports a failure
            // unless a branch overwrites these fields.
            PowershellExecutionResponse result = new PowershellExecutionResponse
            {
                ExecutionStatus = ExecutionStatus.Failed,
                ExitCode = -1
            };
            // A missing commandData is treated as a sensor group request, which also selects the
            // shorter log message below.
            if (commandData == null)
            {
                commandData = new PowershellCommandData { Type = PowershellExecutorSourceType.SensorGroup };
            }
            // execution Id for unique per execution to create different scipt files for each execution
            string executionId = Guid.NewGuid().ToString();
            // Starts as a successful empty path so the finally block never sees null; an exception
            // thrown before file creation leaves the value empty, and the IsNullOrWhiteSpace check
            // then skips deletion.
            Result<string> scriptPathResult = Result.Ok(string.Empty);
            if (commandData.Type == PowershellExecutorSourceType.SensorGroup)
            {
                logger.LogInformation("Executing powershell command : {command}, timeout: {timeout}, architecture: {architecture}, context: {context}, executionId: {ExecutionId}", command, timeout, architecture, context, executionId);
            }
            else
            {
                logger.LogInformation("Executing powershell command for {CommandType}: (UUID:{Uuid}, Name:{Name}) Args- Timeout:{Timeout} Architecture:{Architecture} Context:{Context} ExecutionId:{ExecutionId}", commandData.Type, commandData.Uuid, commandData.Name, timeout, architecture, context, executionId);
            }
            try
            {
                // Create the file for execution of the given command
                scriptPathResult = await CreateScriptFileForExecutionAsync(command, executionId).ConfigureAwait(false);
                // When creation fails there is no file to remove, and the finally block skips
                // deletion because IsSuccess is false.
                if (scriptPathResult.IsFailure)
                {
                    logger.LogError("Failed to create Script file for execution for {ExecutionId}", executionId);
                    result.Errors = scriptPathResult.Error.ToString();
                    result.ErrorCode = PowershellErrorCode.ScriptFileCreationFailure;
                    return result;
                }
                //Resolve the powershell executor path for work with the command given
                Result<string> windowsPowershellExecutorPathResult = ResolveWindowsPowershellExecutorPath(architecture);
                if (windowsPowershellExecutorPathResult.IsFailure)
                {
                    logger.LogError("Failed to resolve executor path for the execution {ExecutionId}", executionId);
                    result.Errors = windowsPowershellExecutorPathResult.Error.ToString();
                    result.ErrorCode = PowershellErrorCode.ScriptFileCreationFailure;
                    return result;
                }
                // Any context value not listed here falls out of the switch and returns the
                // default Failed result after the script file is deleted.
                switch (context)
                {
                    case ExecutionContext.UserLoggedIn:
                        // Because of the short-circuit, IsValidUserSessionAsync is awaited only
                        // when a user is logged on.
                        bool isloggedOn = helper.IsLoggedOn();
                        bool isValidUserSession = isloggedOn && await helper.IsValidUserSessionAsync().ConfigureAwait(false);
                        if (isValidUserSession)
                        {
                            // delegate to ipc
                            var powershellTask = await ipcHelper.DelegateToIpcAsync(new IpcEntity
                            {
                                IpcTypes = IpcTypes.ExecutePowerShellAsUser,
                                RequestObject = new PowershellExecutionInput
                                {
                                    PowershellCommand = command,
                                    ExecutionArchitecture = architecture,
                                    TimeOut = timeout,
                                    IsUserInteractive = true,
                                    WindowsPowershellExecutorFilePath = windowsPowershellExecutorPathResult.Value,
                                    ScriptFilePath = scriptPathResult.Value
                                }
                            }).ConfigureAwait(false);
                            // A null reply from the IPC delegation is reported as a failure with a
                            // generic message that points to the device logs.
                            if (powershellTask == null)
                            {
                                result.ExecutionStatus = ExecutionStatus.Failed;
                                result.ErrorCode = PowershellErrorCode.ScriptFileCreationFailure;
                                result.Errors = "Error occurred during execution of the script, Please check logs on the device for more information of the error";
                                return result;
                            }

                            // Replaces the default result entirely with whatever the IPC side
                            // serialized, so its status, exit code and errors are passed through
                            // unchanged.
                            result =
                                JsonConvert.DeserializeObject<PowershellExecutionResponse>(powershellTask.Response?.ToString());

                            if (result == null)
                            {
                                // Deserialization produced no object, for example when the JSON
                                // literal null came back, so a fresh failure response is built.
                                result = new PowershellExecutionResponse { ExecutionStatus = ExecutionStatus.Failed, ExitCode = -1 };
                                result.ExecutionStatus = ExecutionStatus.Failed;
                                result.ErrorCode = PowershellErrorCode.ScriptFileCreationFailure;
                                result.Errors = "Error occurred during execution of the script, Please check logs on the device for more information of the error";
                                return result;
                            }

                            logger.LogInformation("Powershell command run completed for {ExecutionId}", executionId);
                            return result;
                        }
                        else
                        {
                            logger.LogWarning("Either User session not available or User session is not valid for execution. IsLoggedOn: {isLoggedOn}, IsValidUserSession: {isValidUserSession}", isloggedOn, isValidUserSession);
                            // Skipped rather than Failed, because nothing ran; control breaks to
                            // the final return, and the finally block still deletes the script.
                            result.ExecutionStatus = ExecutionStatus.Skipped;
                            result.ErrorCode = PowershellErrorCode.NoUserLoggedIn;
                            result.Errors = "Either User session not available or User session is not valid for execution";
                        }
                        break;

                    case ExecutionContext.System:
                        isloggedOn = helper.IsLoggedOn();
                        isValidUserSession = isloggedOn && await helper.IsValidUserSessionAsync().ConfigureAwait(false);
                        if (isValidUserSession)
                        {
                            // The helper executable is chosen by the operating system's bitness
                            // alone; the requested architecture only affects
                            // WindowsPowershellExecutorFilePath.
                            string filenameUsed = Environment.Is64BitOperatingSystem ? helper.PowershellExecutor64ExePath : helper.PowershellExecutor86ExePath;
                            PowershellExecutionInput powershellInput = new PowershellExecutionInput
                            {
                                ExecutionArchitecture = architecture,
                                IsUserInteractive = true,
                                TimeOut = timeout,
                                RunAsAdmin = true,
                                PowershellExecutorFileNameForAdminFlow = filenameUsed,
                                ScriptFilePath = scriptPathResult.Value,
                                WindowsPowershellExecutorFilePath = windowsPowershellExecutorPathResult.Value
                            };
                            // The admin flow runs in this process, so the response comes directly
                            // from the launched helper's exit and timing.
                            result =
                                await LaunchWindowsPowershellExecutorAsync(powershellInput).ConfigureAwait(false);
                            logger.LogInformation("Powershell command run completed with admin and UI completed. Execution Result : {@PowershellExecutionResult}", result);
                            return result;
                        }
                        else
                        {
                            logger.LogWarning("Either User session not available or User session is not valid for execution. IsLoggedOn: {isLoggedOn}, IsValidUserSession: {isValidUserSession}", isloggedOn, isValidUserSession);
                            result.ErrorCode = PowershellErrorCode.NoUserLoggedIn;
                            result.ExecutionStatus = ExecutionStatus.Skipped;
                            result.Errors = "Either User session not available or User session is not valid for execution";
                        }
                        break;
                    // This method only handles scripts meant to show UI, so the system-without-UI
                    // context is refused with a new response; the finally block still removes the
                    // script file.
                    case ExecutionContext.SystemWithoutUi:
                        logger.LogWarning("Script created as UI enabled but execution context is set to system. Unable to execute.");
                        return new PowershellExecutionResponse
                        {
                            ExecutionStatus = ExecutionStatus.Skipped,
                            Errors = "Script created as UI enabled but execution context is set to system. Unable to execute.",
                            ExitCode = -1,
                            ExecutionTime = 0,
                            ErrorCode = PowershellErrorCode.InvalidExecutionContext
                        };
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to execute Powershell script with UI for the Execution Id : {executionId}.", executionId);
                // The catch keeps whatever ExecutionStatus and ExitCode the result already held
                // and overwrites only Errors and ErrorCode.
                if (result == null)
                {
                    result = new PowershellExecutionResponse
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                        ExitCode = -1,
                    };

                }
                // The execution id is embedded in the message so it can be matched against the log
                // lines written above.
                result.Errors = $"Script execution failed, Id:{executionId}.Error:{ex.Message}";
                result.ErrorCode = PowershellErrorCode.ScriptFileCreationFailure;
            }
            finally
            {
                // Attempt cleanup of script file
                if (scriptPathResult != null && scriptPathResult.IsSuccess && !string.IsNullOrWhiteSpace(scriptPathResult.Value))
                {
                    // A failed deletion is only logged, so the response already computed is still
                    // returned.
                    try
                    {
                        fileSystemWrapper.DeleteFile(scriptPathResult.Value, false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to delete script at path {ScriptPath}", scriptPathResult.Value);
                    }
                }
            }
            // Reached after the skipped-context breaks, after the catch, and for contexts the
            // switch does not list.
            return result;
        }

        /// <summary>
        /// Executes Powershell script with UI Enabled according to the specified parameters and returns the result as a PowershellExecutionResponse instance.
        /// </summary>
        /// <returns>PowershellExecutionResponse</returns>
        /// <param name="powershellInput">entity class instance holds all input</param>
        /// <exception cref="Exception">Any exception the occurs during the execution</exception>
        public async Task<PowershellExecutionResponse> LaunchWindowsPowershellExecutorAsync(PowershellExecutionInput powershellInput)
        {
            // Defaults to Failed with -1; success fields are set only after the process is
            // confirmed to have exited.
            var result = new PowershellExecutionResponse
            {
                ExecutionStatus = ExecutionStatus.Failed,
                ExitCode = -1
            };
            // The outer try exists only so the process cleanup in finally runs after both success
            // and the inner catch.
            try
            {
                try
                {
                    logger.LogInformation("Starting execution of Powershell using Windows Powershell executor with the following details : {@PowershellExecutionInput}", powershellInput);

                    ProcessStartInfo processStartInfo;

                    // The admin flow passes four space-separated arguments: the verb
                    // ExecutePowershellAdminV2, a quoted command line built on
                    // WindowsPowershellExecutorDefaultPath rather than the resolved path, the
                    // current user's SID, and the timeout. For a script at C:\T\a.ps1, the second
                    // argument becomes "<default path>  -executionpolicy bypass -File
                    // "C:\T\a.ps1"", with two spaces because commandArgument begins with one.
                    if (powershellInput.RunAsAdmin)
                    {
                        string commandArgument = " -executionpolicy bypass -File " + "\"" + powershellInput.ScriptFilePath + "\"";
                        string commandParameter1 = "\"" + helper.WindowsPowershellExecutorDefaultPath + " " + commandArgument + "\"";
                        string commandParameter2 = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);

                        processStartInfo = new ProcessStartInfo
                        {
                            FileName = powershellInput.PowershellExecutorFileNameForAdminFlow,
                            Arguments = string.Format("{0} {1} {2} {3}", "ExecutePowershellAdminV2", commandParameter1, commandParameter2, powershellInput.TimeOut),
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            CreateNoWindow = true,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true
                        };
                    }
                    else
                    {
                        // The non-admin flow runs the resolved executor directly against the
                        // script file and does not redirect its output.
                        processStartInfo = new ProcessStartInfo
                        {
                            FileName = powershellInput.WindowsPowershellExecutorFilePath,
                            Arguments = "-executionpolicy bypass -File " + "\"" + powershellInput.ScriptFilePath + "\"",
                        };
                    }
                    // When Start reports false, nothing is waited on; the finally block still
                    // attempts cleanup and logs any error it meets.
                    if (!awProcess.Start(processStartInfo))
                    {
                        logger.LogError("Could not launch windows powershell process from file {WindowsPowershellExecutorFilePath} with Start Infor {@ProcessStartInfo}.", powershellInput.WindowsPowershellExecutorFilePath, processStartInfo);
                        result.Errors = $"Could not start the powershell process from file {powershellInput.WindowsPowershellExecutorFilePath}";
                        result.ErrorCode = PowershellErrorCode.ExecutorUnableToCreateProcess;
                        return result;
                    }
                    var watch = System.Diagnostics.Stopwatch.StartNew();
                    // TimeOut is in seconds, and one extra second is allowed for the executor
                    // itself.
                    int additionalBufferForExecutor = 1;
                    int timeoutToWaitForExit = powershellInput.TimeOut + additionalBufferForExecutor;

                    // Create both tasks
                    Task<bool> exitedNormallyTask = awProcess.WaitForExitAsync(timeoutToWaitForExit * 1000);
                    int hardTimeout = 30;
                    Task timeoutTask = Task.Delay((timeoutToWaitForExit + hardTimeout) * 1000);
                    await Task.WhenAny(exitedNormallyTask, timeoutTask).ConfigureAwait(false);
                    // The decision rests on HasExited rather than on the wait task's bool, so a
                    // wait that returns for any reason still counts as a timeout while the process
                    // is running.
                    if (!awProcess.HasExited)
                    {
                        // Process did not exit within the timeout
                        string errorMessage = $"Error occured while launching powershell executor process with ProcessId {awProcess.Id} : TimeOut has been reached before the response could be obtained. Timeout Value {powershellInput.TimeOut}";
                        watch.Stop();
                        logger.LogError("{Error}", errorMessage);
                        result.Errors = errorMessage;
                        result.ErrorCode = PowershellErrorCode.ExecutorProcessFailure;
                        return result;
                    }
                    logger.LogInformation("Powershell executor process with ProcessId {ProcessId} has completed.", awProcess.Id);
                    watch.Stop();
                    // Elapsed time is measured from just after Start until the wait ends, in
                    // milliseconds.
                    result.ExecutionTime = watch.ElapsedMilliseconds;
                    result.ExecutionStatus = ExecutionStatus.Completed;
                    // In the admin flow this is the helper executable's exit code, not one read
                    // from PowerShell directly.
                    result.ExitCode = awProcess.ExitCode;
                }
                catch (Exception ex)
                {
                    // Covers failures anywhere in building arguments, obtaining the SID, starting
                    // or waiting; the process cleanup still follows in finally.
                    logger.LogError(ex, "Failed to launch windows powershell executor.");
                    result.ErrorCode = PowershellErrorCode.ExecutorUnableToCreateProcess;
                    result.Errors = "windows powershell executor launch fail :" + ex.Message;
                }
            }
            finally
            {
                try
                {
                    // Cleanup runs on every path, including after a normal exit. It kills the
                    // process tree and waits up to 30 seconds, and any error is only logged so the
                    // result computed above is not replaced.
                    await awProcess.KillProcessTreeAsync(30).ConfigureAwait(false);
                    await awProcess.WaitForExitAsync(30 * 1000).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error during powershell executor process cleanup.");
                }
            }
            return result;
        }


        /// <summary>
        /// Resolves the Powershell Executor Path
        /// </summary>
        /// <param name="executionArchitecture">Execution Architecture</param>
        /// <returns>Return the pathurl for the Windows power shell executor to use</returns>
        private Result<string> ResolveWindowsPowershellExecutorPath(ExecutionArchitecture executionArchitecture)
        {
            // Mapping: Bit64 or Both on a 64-bit OS returns the 64-bit path for a 32-bit process.
            // Bit32, a 32-bit OS and any other value return the default path. Every branch returns
            // Ok.
            string windowsPowerShellExecutorFilePath = helper.WindowsPowershellExecutorDefaultPath;
            string windowsPowerShell64ExecutorFilePath = helper.WindowsPowershellExecutor64bitPathFor32bitProcessPath;
            var is64BitOperatingSystem = Environment.Is64BitOperatingSystem;

            switch (executionArchitecture)
            {
                case ExecutionArchitecture.Bit64:
                    if (is64BitOperatingSystem)
                    {
                        return Result.Ok(windowsPowerShell64ExecutorFilePath);
                    }
                    break;
                case ExecutionArchitecture.Bit32:
                    return Result.Ok(windowsPowerShellExecutorFilePath);
                case ExecutionArchitecture.Both:
                    if (is64BitOperatingSystem)
                    {
                        return Result.Ok(windowsPowerShell64ExecutorFilePath);
                    }
                    break;
            }
            return Result.Ok(windowsPowerShellExecutorFilePath);
        }

        /// <summary>
        /// Creates the file in the temp folder with the content provided and returns the full path at which the file is written
        /// </summary>
        /// <param name="scriptCommand">Script command to be written to the file</param>
        /// <param name="executionId">Execution Id</param>
        /// <returns>Returns the script filepath as result of the executable flow upon completion</returns>
        private async Task<Result<string>> CreateScriptFileForExecutionAsync(string scriptCommand, string executionId)
        {
            try
            {
                // Ensures the temp script directory exists before the file is created in it.
                fileSystemWrapper.CreateDirectory(helper.PowershellExecutionTempSciptDirectory);
                // The file is named after the per-call GUID, so concurrent executions write
                // separate files; the path is built with a literal backslash separator.
                var scriptPath = helper.PowershellExecutionTempSciptDirectory + "\\" + executionId + ".ps1";
                // If script already exists, delete it to ensure fresh script is used
                if (fileSystemWrapper.IsFileExists(scriptPath))
                {
                    // A leftover file with the same name is removed so stale content is never run.
                    fileSystemWrapper.DeleteFile(scriptPath);
                }
                logger.LogInformation("Script execution path for the {ExecutionId} is {FilePath}.", executionId, scriptPath);
                // The stream returned by CreateFile is closed at once so the writer below can open
                // the same path.
                fileSystemWrapper.CreateFile(scriptPath).Close();
                // UTF8Encoding(true) writes a byte order mark, which lets Windows PowerShell read
                // the script as UTF-8 instead of the system ANSI code page.
                using (StreamWriter streamWriter = fileSystemWrapper.GetStreamWriter(scriptPath, false, new UTF8Encoding(true)))
                    await streamWriter.WriteAsync(scriptCommand).ConfigureAwait(false);
                logger.LogInformation("Script file {FilePath} created.", scriptPath);
                return Result.Ok(scriptPath);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to create the file for script execution with {executionId}", executionId);
                // Exceptions become a failed Result carrying the message, which the caller copies
                // into the response's Errors.
                return Result.Fail<string>("File creation failed for UI script:" + ex.Message);
            }
        }
    }
}
