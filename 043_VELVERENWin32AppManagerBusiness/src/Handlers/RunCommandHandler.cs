/*
 * Runs a command file described by a RunCommandEntity. ProcessCommandAsync expands and parses the
 * command, stores the entity's Context, and either treats a leading "LegacyExecution" token as a
 * request to run the PS1 script that follows through cmd.exe, or dispatches by extension. PS1
 * scripts go to an external PowerShell executor and batch files go to a handler from
 * FileExecutionFactory; in both cases the System context runs locally while Admin and CurrentUser
 * are sent over IPC. Those two paths return the real execution result. The other extensions use
 * base class executors and report completion once they return. Failure text may be read from an
 * error file in the temp folder, which is then emptied.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AppManagerBusiness.Handlers.AbstractHandlers;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// RunCommandHandler
    /// </summary>
    public class RunCommandHandler : BaseHandler, IProvisionHandler
    {
        /// <summary>
        /// Chosen by the bitness of the operating system, not of the current process, so a 32-bit
        /// process on 64-bit Windows still gets the 64-bit executor path.
        /// </summary>
        private string ExecutorFullPath => Environment.Is64BitOperatingSystem ? Helper.PowershellExecutor64ExePath : Helper.PowershellExecutor86ExePath;
        /// <summary>
        /// Kept alongside the copy passed to the base so that this class can log under its own
        /// category.
        /// </summary>
        private readonly ILogger<RunCommandHandler> logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="helper">Helper</param>
        /// <param name="ipcHelper">IPC Helper</param>
        /// <param name="filePathHandler">File Path Handler</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        /// <param name="fileExecutionFactory">File Execution Factory</param>
        public RunCommandHandler(IHelper helper, IIpcHelper ipcHelper, IFilePathHandler filePathHandler,
            IFileSystemWrapper fileSystemWrapper, IFileExecutionFactory fileExecutionFactory,
            ICreateProcessAsUserWrapper createProcessAsUserWrapper,
            ILogger<RunCommandHandler> logger) : base(helper, ipcHelper, filePathHandler, fileSystemWrapper, fileExecutionFactory, createProcessAsUserWrapper, logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Starts the process with standard output redirected and reads it line by line to the end,
        /// so that the child cannot block on a full output buffer, and then waits for exit with no
        /// time limit. The result is false only when a process started and exited with code 3; any
        /// other exit code, or no process returned, gives true. Exceptions are logged and rethrown.
        /// </summary>
        public bool ExecuteCommandProcessInfoAndReturnOutput(string command, string args)
        {
            try
            {
                var processStartInfo = new ProcessStartInfo()
                {
                    FileName = command,
                    Arguments = args,
                    CreateNoWindow = false,
                    Verb = "runas",
                    ErrorDialog = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };

                var process = Helper.StartProcess(processStartInfo);
                if (process is not null)
                {
                    // The lines are read only to drain the pipe and are not kept.
                    while (process.StandardOutput != null && !process.StandardOutput.EndOfStream)
                    {
                        process.StandardOutput.ReadLine();
                    }

                    // WaitForExit(-1) waits indefinitely, and it must come after draining the
                    // output so that ExitCode is available.
                    process.WaitForExit(-1);
                    if (process.ExitCode == 3)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Exception");
                throw;
            }
        }

        /// <summary>
        /// To Execute ps1 command through Legacy Execution
        /// </summary>
        /// <param name="input">File Path and Arguments</param>
        /// <param name="wait">wait</param>
        /// <returns>Task</returns>
        public async Task ExecuteLegacyPs1Async(string[] input, bool wait)
        {
            // The script's own PowerShell process bypasses the execution policy; the machine's
            // policy is left as it is.
            string powershellCommand = "/C powershell.exe -ExecutionPolicy Bypass -File \"" + input[0] + "\" " + input[1];
            // Whether a logged-in user token can be obtained decides which of the two launch paths
            // is taken.
            var token = GetLoggedInUserToken();

            try
            {
                // Both branches get the same "/C"-prefixed string; only the launch method differs
                // with the token's validity.
                if (token.IsInvalid == false)
                {
                    await ExecuteCommandAsync("cmd.exe", powershellCommand, wait).ConfigureAwait(false);
                }
                else
                {
                    await ExecuteCommandProcessInfoAsync("cmd.exe", powershellCommand, wait).ConfigureAwait(false);
                }
            }
            finally
            {
                // The token is released in finally, so it is freed even when the launch throws.
                token?.Dispose();
            }
        }

        /// <summary>
        /// To Execute PowerShell Scripts through new execution
        /// </summary>
        /// <param name="commandExe">Command Exe</param>
        /// <param name="arguments">arguments</param>
        /// <returns>Response</returns>
        public async Task<ProcessResponse> ExecutePowerShellScriptsAsync(string commandExe, string arguments)
        {
            try
            {
                // Becomes false only when an IPC reply deserialises to null; a Fail status returns
                // early with the error file's text instead.
                var isSuccess = true;
                logger.LogDebug("Executing PowerShell ({context}): {command}, Args: {args}", Context, commandExe, arguments);

                // Context values other than these three skip execution entirely and still return
                // success.
                switch (Context)
                {
                    case ProvisionEntity.ProvisionJobExecutionContext.System:
                        // In the System context the executor runs in this process's own session,
                        // and a false result, meaning exit code 3, is read as failure.
                        if (!ExecuteCommandProcessInfoAndReturnOutput(commandExe, arguments))
                        {
                            logger.LogError("PowerShell Execution Failed.");
                            return GetErrorsFromTheLogFile();
                        }

                        break;
                    case ProvisionEntity.ProvisionJobExecutionContext.Admin:
                        // Admin runs the executor over IPC with RunAsAdmin and WaitForExit set, so
                        // the reply comes after the process ends.
                        var ipcDetails = new IpcUiDetails
                        {
                            CommandString = arguments,
                            RunAsAdmin = true,
                            PathToExe = commandExe,
                            WaitForExit = true,
                        };

                        var ipcEntity = new IpcEntity
                        {
                            IpcTypes = IpcTypes.StartProcess,
                            RequestObject = ipcDetails
                        };
                        var ipcResp = await IpcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);

                        // The IPC reply is turned back into an ExecutionResult from its string
                        // form; a null reply or Response throws and ends in the catch below.
                        var executionResult = JsonConvert.DeserializeObject<ExecutionResult>(ipcResp.Response.ToString());

                        if (executionResult == null)
                        {
                            isSuccess = false;
                        }
                        else if (executionResult.ExecutionStatus == ExecutionStatus.Pass)
                        {
                            logger.LogDebug("Response {ipcResp}", ipcResp.Response.ToString());
                        }
                        else
                        {
                            logger.LogError("PowerShell execution failed.");
                            return GetErrorsFromTheLogFile();
                        }

                        break;
                    case ProvisionEntity.ProvisionJobExecutionContext.CurrentUser:
                        // CurrentUser starts the process over IPC and monitors its output instead
                        // of running it elevated.
                        var launchProcessDetails = new IpcLaunchProcessAndMonitorOutputObject
                        {
                            Arguments = arguments,
                            PathToExe = commandExe,
                            OperationType = OperationType.Default,
                        };

                        var launchProcessEntity = new IpcEntity
                        {
                            IpcTypes = IpcTypes.LaunchProcessAndMonitorOutput,
                            RequestObject = launchProcessDetails
                        };
                        ipcResp = await IpcHelper.DelegateToIpcAsync(launchProcessEntity).ConfigureAwait(false);
                        // Reuses the variables declared in the Admin case, which C# allows because
                        // all switch sections share one scope.
                        executionResult = JsonConvert.DeserializeObject<ExecutionResult>(ipcResp.Response.ToString());

                        if (executionResult == null)
                        {
                            isSuccess = false;
                        }
                        else if (executionResult.ExecutionStatus == ExecutionStatus.Pass)
                        {
                            logger.LogDebug("Response: {ipcResp}", ipcResp.Response.ToString());
                        }
                        else
                        {
                            return GetErrorsFromTheLogFile();
                        }

                        break;
                }

                // Only the outcomes that did not return early reach this point: Pass, a null
                // result, or a context that matched no case.
                return new ProcessResponse()
                {
                    Success = isSuccess,
                    Description = isSuccess ? RM.GetString(ResourceConstants.InstallationComplete) : "Failed to execute command",
                };
            }
            catch (Exception exception)
            {
                logger.LogError("{Exception}", exception);
                return new ProcessResponse()
                {
                    Success = false,
                    Description = $"Failed to execute command. Message : {exception.Message}",
                };
            }
        }

        /// <summary>
        /// To Execute ps1 commands Through Execution
        /// </summary>
        /// <param name="input">FilePath and Parameters</param>
        public Task<ProcessResponse> ExecutePs1Async(string[] input)
        {
            // The array must have at least two elements; element 1 holds the script parameters.
            string powershellFilePath = input[0];
            string powershellFileParameters = input[1];
            // Only the script path is quoted, so a path with spaces stays one argument, while the
            // parameters are passed on as they are.
            var filePathQuotes = "\"" + powershellFilePath + "\"";

            // The executor gets the verb "ProductPsScriptExecution" followed by the quoted path
            // and the parameters, for example: ProductPsScriptExecution "C:\s.ps1" -x 1.
            return ExecutePowerShellScriptsAsync(ExecutorFullPath, $"ProductPsScriptExecution {filePathQuotes} {powershellFileParameters}");
        }

        /// <summary>
        /// Process the run command
        /// </summary>
        /// <param name="baseProvisionEntity">Base provide entity</param>
        /// <returns> Returns Response</returns>
        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            logger.LogDebug("Processing RunCommandHandler command");
            var processResponse = new ProcessResponse();

            try
            {
                // A null entity passes this cast and is handled below, while an entity of another
                // type throws and ends in the catch.
                var runCommandEntity = (RunCommandEntity)baseProvisionEntity;

                if (runCommandEntity == null)
                {
                    processResponse.Description = "Json parsing error!";
                    return processResponse;
                }

                bool wait = runCommandEntity.Wait;
                var input = FilePathHandler.ReturnEnvironment(runCommandEntity.Command);
                var inputArray = GetParametersParsed(input);

                // Context is stored before any executor runs, because
                // ExecutePowerShellScriptsAsync and ExecuteFilesAsync branch on it.
                Context = runCommandEntity.Context;

                if (WrongInput)
                {
                    logger.LogError("Wrong input.");
                    processResponse.Description = RM.GetString(ResourceConstants.RunCommand) + " : " + RM.GetString(ResourceConstants.WrongCommand);
                    return processResponse;
                }

                // The existence check is skipped for the LegacyExecution keyword, since in that
                // case element 0 is not a file path.
                if (!inputArray[0].Equals("LegacyExecution", StringComparison.OrdinalIgnoreCase) && FileSystemWrapper.IsFileExists(inputArray[0]) == false)
                {
                    logger.LogError("File not file: {file}", inputArray[0]);
                    processResponse.Description = RM.GetString(ResourceConstants.RunCommand) + " : " + RM.GetString(ResourceConstants.SourceFileNotPresent);
                    return processResponse;
                }

                if (inputArray[0].Equals("LegacyExecution", StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogDebug("PS1 execution mode : Legacy Execution.");
                    // For "LegacyExecution C:\a.ps1 -x", the remainder "C:\a.ps1 -x" is parsed
                    // again, so element 0 becomes the script path.
                    inputArray = GetParametersParsed(inputArray[1].Trim());

                    // This comparison ignores case, unlike the switch below.
                    if (!GetFileExtension(inputArray[0]).Equals(".ps1", StringComparison.OrdinalIgnoreCase))
                    {
                        processResponse.Description = $"{RM.GetString(ResourceConstants.RunCommand)} : Legacy execution supported only for PS1 files.";
                        return processResponse;
                    }
                    await ExecuteLegacyPs1Async(inputArray, wait).ConfigureAwait(false);
                }
                else
                {
                    var extension = GetFileExtension(inputArray[0]);

                    logger.LogDebug("Choosing file execution for file: {extension}", inputArray[0]);
                    switch (extension)
                    {
                        case ".ps1":
                            // PS1 and BAT return the execution's own response, while the other
                            // branches fall through to the generic completion message.
                            return await ExecutePs1Async(inputArray).ConfigureAwait(false);
                        case ".jar":
                            await ExecuteJARAsync(inputArray, wait).ConfigureAwait(false);
                            break;
                        case ".bat":
                            // The batch file runs through the factory handler with the entity's
                            // timeout, and this is the only branch that passes TimeOut.
                            return await ExecuteFilesAsync(inputArray, Helper.GetFileTypeFromExtension(extension), runCommandEntity.TimeOut).ConfigureAwait(false);
                        case ".msi":
                            await ExecuteMSIorBATAsync(inputArray, wait).ConfigureAwait(false);
                            break;
                        case ".reg":
                            logger.LogDebug("Executing Registry.");
                            await ExecuteRegAsync(inputArray, wait).ConfigureAwait(false);
                            break;
                        default:
                            await ExecuteAsync(inputArray, wait).ConfigureAwait(false);
                            break;
                    }
                }

                // Reached only by the legacy path and by the branches that break, so it shows only
                // that the executor returned without throwing.
                processResponse.Description = RM.GetString(ResourceConstants.InstallationComplete);
                processResponse.Success = true;
            }
            catch (Exception exception)
            {
                logger.LogError("{Exception}", exception);
                processResponse.Description = RM.GetString(ResourceConstants.RunCommand) + " : " + exception.Message;
            }

            return processResponse;
        }

        /// <summary>
        /// Execute files asynchronously
        /// </summary>
        /// <param name="input">input for file execution</param>
        /// <param name="fileType">file type</param>
        /// <returns>Response</returns>
        private async Task<ProcessResponse> ExecuteFilesAsync(string[] input, FileType fileType, int timeOut = 0)
        {
            var filePath = input[0];
            // When element 1 is null the argument list stays empty; otherwise every element after
            // the path is passed on, so ["a.bat","x","y"] gives ["x","y"].
            string[] arguments = { };
            if (input[1] != null)
            {
                arguments = input.Skip(1).ToArray();
            }

            logger.LogDebug("Execute Files For File : {filePath} Arguments :{arguments}", filePath, string.Join(" ", arguments));
            var executionHandler = FileExecutionFactory.GetHandler(fileType);
            // A failed Validate gives a "File Not Found" response without running anything.
            if (executionHandler.Validate(filePath, arguments))
            {
                ExecutionResult executionResult = null;
                switch (Context)
                {
                    // System runs the handler directly; Admin and CurrentUser go through IPC, and
                    // any other Context leaves the result null.
                    case ProvisionEntity.ProvisionJobExecutionContext.System:
                        executionResult = await executionHandler.ExecuteAsync(filePath, arguments, timeOut).ConfigureAwait(false);
                        break;
                    case ProvisionEntity.ProvisionJobExecutionContext.Admin:
                    case ProvisionEntity.ProvisionJobExecutionContext.CurrentUser:
                        executionResult = await InvokeIpcAndGetReultForFileExecutionAsync(filePath, arguments, fileType, Context, timeOut).ConfigureAwait(false);
                        break;
                }

                if (executionResult == null)
                {
                    return new ProcessResponse()
                    {
                        Success = false,
                        Description = "Execution Failed. Please check device logs for more details.",
                    };
                }

                if (executionResult.ExecutionStatus == ExecutionStatus.Pass)
                {
                    return new ProcessResponse()
                    {
                        Success = true,
                        Description = string.IsNullOrEmpty(executionResult.Logs) ? "Job Executed Successfully" : executionResult.Logs,
                    };
                }
                else
                {
                    // When the result names an error log file, the handler's own log reader
                    // supplies the message; otherwise the result's Logs are used, and an empty
                    // message falls back to a generic text.
                    var executionFailMessage = !string.IsNullOrEmpty(executionResult.ErrorLogFilePath) ? executionHandler.GetErrorFromLogFile() : executionResult.Logs;
                    return new ProcessResponse()
                    {
                        Success = false,
                        Description = string.IsNullOrEmpty(executionFailMessage) ? "Execution Failed. Please check device logs for more details." : executionFailMessage
                    };
                }
            }
            else
            {
                return new ProcessResponse()
                {
                    Success = false,
                    Description = "Execution Failed. File Not Found.",
                };
            }
        }

        /// <summary>
        /// Reads the fixed "producterror.txt" in the temp folder and then empties it, so that the
        /// next failure does not show this run's text. A missing or empty file gives a generic
        /// message. The response is always a failure.
        /// </summary>
        private ProcessResponse GetErrorsFromTheLogFile()
        {
            var filePath = Helper.TempFolderPath() + "\\producterror.txt";
            var content = string.Empty;
            if (FileSystemWrapper.IsFileExists(filePath))
            {
                content = FileSystemWrapper.ReadAllText(filePath);

                //// Emptying the existing error file.
                FileSystemWrapper.WriteAllText(filePath, string.Empty);
            }

            logger.LogDebug("Failed reason: {errorLogs}", string.IsNullOrEmpty(content) ? "Please check PowerShell executor logs." : content);
            return new ProcessResponse
            {
                Success = false,
                Description = string.IsNullOrEmpty(content) ? "Error Executing Script. Please check PowerShell executor logs on the device." : content
            };
        }

        /// <summary>
        /// Packs the file, arguments, type and timeout into a FileExecution IPC request and returns
        /// the deserialised ExecutionResult. RunAsAdmin is set only for the Admin context. A null
        /// IPC reply throws, which reaches the catch in ProcessCommandAsync.
        /// </summary>
        private async Task<ExecutionResult> InvokeIpcAndGetReultForFileExecutionAsync(string filePath, string[] arguments, FileType fileType, ProvisionEntity.ProvisionJobExecutionContext context, int timeOut = 0)
        {
            logger.LogDebug("Invoking IPC for File {filePath} Execution ", filePath);
            var ipcData = new IpcFileExecutionDetails
            {
                Arugments = arguments,
                FilePath = filePath,
                FileType = fileType,
                TimeOut = timeOut
            };

            IpcEntity entity = new IpcEntity()
            {
                RequestObject = ipcData,
                IpcTypes = IpcTypes.FileExecution,
                RunAsAdmin = context == ProvisionEntity.ProvisionJobExecutionContext.Admin
            };

            var ipcResp = await IpcHelper.DelegateToIpcAsync(entity).ConfigureAwait(false);

            if (ipcResp is null)
            {
                throw new NullReferenceException("Execution Failed. Please Check Device Logs for more Details.");
            }

            return JsonConvert.DeserializeObject<ExecutionResult>(ipcResp.Response.ToString());
        }
    }
}
