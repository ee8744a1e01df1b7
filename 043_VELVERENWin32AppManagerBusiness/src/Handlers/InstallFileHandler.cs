/*
 * Runs an install command by expanding environment references in the entity's File string and
 * parsing it into a path and arguments, then dispatching the file to one of the base class
 * executors by its extension. ProcessCommandAsync checks the parse result and that the file exists
 * before it stores the entity's Context on the handler and starts execution. Every failure,
 * including any exception, comes back as a ProcessResponse whose Description carries the reason;
 * only a run that finishes without throwing sets Success.
 */
using VELVEREN.Win32.AppManagerBusiness.Handlers.AbstractHandlers;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// InstallHandler Class
    /// </summary>
    public class InstallFileHandler : BaseHandler, IProvisionHandler
    {
        /// <summary>
        /// Kept alongside the copy passed to the base so that this class can log under its own
        /// category.
        /// </summary>
        private readonly ILogger<InstallFileHandler> logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="helper">Helper</param>
        /// <param name="ipcHelper">IPC Helper</param>
        /// <param name="filePathHandler">File Path Handler</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        /// <param name="fileExecutionFactory">File Execution Factory</param>
        public InstallFileHandler(IHelper helper, IIpcHelper ipcHelper, IFilePathHandler filePathHandler,
            IFileSystemWrapper fileSystemWrapper, IFileExecutionFactory fileExecutionFactory,
            ICreateProcessAsUserWrapper createProcessAsUserWrapper,
            ILogger<InstallFileHandler> logger) : base(helper, ipcHelper, filePathHandler, fileSystemWrapper, fileExecutionFactory, createProcessAsUserWrapper, logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Process the install file Command
        /// </summary>
        /// <param name="baseProvisionEntity">Base provide entity</param>
        /// <returns>Response</returns>
        public async Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity)
        {
            // Each early return below leaves Success unset; only the end of the try block sets it
            // to true.
            var provisionResponse = new ProcessResponse();

            try
            {
                // A null entity passes this cast and is handled by the check below, while an
                // entity of another type throws InvalidCastException and ends in the catch.
                var installEntity = (InstallEntity)baseProvisionEntity;

                if (installEntity == null)
                {
                    provisionResponse.Description = "Install Entity Json parsing error!";
                    return provisionResponse;
                }

                var input = FilePathHandler.ReturnEnvironment(installEntity.File);
                var inputArray = GetParametersParsed(input);

                // WrongInput is read straight after GetParametersParsed, so this check has to stay
                // after the parse.
                if (WrongInput)
                {
                    provisionResponse.Description = RM.GetString("InstallCommand") + " : " +
                                                    RM.GetString(ResourceConstants.WrongCommand);
                    return provisionResponse;
                }

                // Element 0 of the parsed array is the file path, and it is checked before Context
                // is changed so that a missing file leaves the handler's state alone.
                if (FileSystemWrapper.IsFileExists(inputArray[0]) == false)
                {
                    provisionResponse.Description = RM.GetString("InstallCommand") + " : " +
                                                    RM.GetString(ResourceConstants.SourceFileNotPresent);
                    return provisionResponse;
                }

                // Context is held on the handler instance and lasts between calls, so it is set
                // from each entity before any executor runs.
                Context = installEntity.Context;

                // An exception from the executor goes to the catch, so reaching the next line
                // means only that the executor returned normally.
                await ExecuteByExtensionAsync(inputArray, installEntity.Wait).ConfigureAwait(false);

                provisionResponse.Description = RM.GetString(ResourceConstants.InstallationComplete);
                provisionResponse.Success = true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while installing file command.");
                // The exception message is shown after the localised command name, for example
                // "<InstallCommand text> : Access denied".
                provisionResponse.Description = RM.GetString("InstallCommand") + " : " + ex.Message;
            }

            return provisionResponse;
        }

        /// <summary>
        /// Execute files as async by running different command based on extension
        /// </summary>
        /// <param name="input">Command Input</param>
        /// <param name="wait">Status to wait</param>
        public async Task ExecuteByExtensionAsync(string[] input, bool wait)
        {
            // Only element 0, the file path, decides the executor, and the whole array is passed
            // on so that the executor also gets the arguments.
            var extension = GetFileExtension(input[0]);

            // A C# string switch compares ordinally and is case sensitive, so the extension must
            // exactly match these lowercase literals or it falls to the default branch.
            switch (extension)
            {
                case ".ps1":
                    await ExecutePS1Async(input, wait).ConfigureAwait(false);
                    break;
                case ".jar":
                    await ExecuteJARAsync(input, wait).ConfigureAwait(false);
                    break;
                case ".bat":
                // Batch files and MSI packages share one executor.
                case ".msi":
                    await ExecuteMSIorBATAsync(input, wait).ConfigureAwait(false);
                    break;
                case ".reg":
                    logger.LogDebug("Executing Registry.");
                    await ExecuteRegAsync(input, wait).ConfigureAwait(false);
                    break;
                default:
                    // Any other extension, including an empty one, goes to the generic executor.
                    await ExecuteAsync(input, wait).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// Execute PS1 command asynchronously
        /// </summary>
        /// <param name="input">Input for the command</param>
        /// <param name="wait">wait or not</param>
        /// <returns>Task</returns>
        private async Task ExecutePS1Async(string[] input, bool wait)
        {
            // The script's own PowerShell process bypasses the execution policy; the machine's
            // policy is left as it is.
            // input[1] holds the script arguments and is appended unquoted. The array must
            // therefore have at least two elements.
            string powershellCommand = "powershell.exe -ExecutionPolicy Bypass -File \"" + input[0] + "\" " + input[1];
            // Whether a logged-in user token can be obtained decides which of the two launch paths
            // is taken.
            var token = GetLoggedInUserToken();

            try
            {
                // With a valid token the command goes through ExecuteCommandAsync without a "/C"
                // prefix; without one, ExecuteCommandProcessInfoAsync gets "/C " + command so that
                // cmd.exe runs the line and exits.
                if (token.IsInvalid == false)
                {
                    await ExecuteCommandAsync("cmd.exe", powershellCommand, wait).ConfigureAwait(false);
                }
                else
                {
                    await ExecuteCommandProcessInfoAsync("cmd.exe", "/C " + powershellCommand, wait).ConfigureAwait(false);
                }
            }
            finally
            {
                // The token is released in finally, so it is freed even when the launch throws.
                token?.Dispose();
            }
        }
    }
}
