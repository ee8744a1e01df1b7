using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers.AbstractHandlers
{
    /// <summary>
    /// What the handlers that run a file (install, run command) share: parsing the command into the file
    /// and its arguments, and starting the file by its kind, in the signed-in user's session when the job
    /// runs as the current user, otherwise as this process.
    /// </summary>
    public abstract class BaseHandler
    {
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;
        private readonly ILogger logger;

        protected BaseHandler(IHelper helper, IIpcHelper ipcHelper, IFilePathHandler filePathHandler,
            IFileSystemWrapper fileSystemWrapper, IFileExecutionFactory fileExecutionFactory,
            ICreateProcessAsUserWrapper createProcessAsUserWrapper, ILogger logger)
        {
            Helper = helper;
            IpcHelper = ipcHelper;
            FilePathHandler = filePathHandler;
            FileSystemWrapper = fileSystemWrapper;
            FileExecutionFactory = fileExecutionFactory;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.logger = logger;
        }

        public static GlobalizationResource RM { get; } = new GlobalizationResource();

        protected IHelper Helper { get; }

        protected IIpcHelper IpcHelper { get; }

        protected IFilePathHandler FilePathHandler { get; }

        protected IFileSystemWrapper FileSystemWrapper { get; }

        protected IFileExecutionFactory FileExecutionFactory { get; }

        /// <summary>
        /// Whom the job runs as; set by the handler before a file is started.
        /// </summary>
        protected ProvisionJobExecutionContext Context { get; set; }

        /// <summary>
        /// Set by <see cref="GetParametersParsed"/>: the command names no file, or its quoted path is not closed.
        /// </summary>
        protected bool WrongInput { get; private set; }

        /// <summary>
        /// Splits a command into the file (quoted when it holds spaces) and the rest as its arguments
        /// (null when there are none).
        /// </summary>
        protected string[] GetParametersParsed(string input)
        {
            var command = input?.Trim() ?? string.Empty;
            var pathEnd = command.StartsWith("\"") ? command.IndexOf('"', 1) : command.IndexOf(' ');
            if (command.StartsWith("\"") && pathEnd < 0)
            {
                WrongInput = true;
                return new string[2];
            }

            var path = pathEnd < 0 ? command : command.Substring(0, pathEnd).Trim('"');
            var arguments = pathEnd < 0 ? string.Empty : command.Substring(pathEnd + 1).Trim();
            WrongInput = path.Length == 0;
            return new[] { path, arguments.Length == 0 ? null : arguments };
        }

        protected static string GetFileExtension(string filePath) => Path.GetExtension(filePath)?.ToLowerInvariant() ?? string.Empty;

        protected SafeAccessTokenHandle GetLoggedInUserToken() => Helper.GetLoggedInUserToken();

        protected Task ExecuteMSIorBATAsync(string[] input, bool wait) =>
            GetFileExtension(input[0]) == ".msi"
                ? ExecuteInContextAsync("msiexec.exe", $"/i \"{input[0]}\" {input[1]}", wait)
                : ExecuteInContextAsync("cmd.exe", $"/C \"\"{input[0]}\" {input[1]}\"", wait);

        protected Task ExecuteJARAsync(string[] input, bool wait) => ExecuteInContextAsync("java.exe", $"-jar \"{input[0]}\" {input[1]}", wait);

        protected Task ExecuteRegAsync(string[] input, bool wait) => ExecuteInContextAsync("regedit.exe", $"/s \"{input[0]}\"", wait);

        protected Task ExecuteAsync(string[] input, bool wait) => ExecuteInContextAsync(input[0], input[1] ?? string.Empty, wait);

        /// <summary>
        /// Starts the command in the signed-in user's session; to wait for it to end, the user's
        /// process starts it and answers when it has ended.
        /// </summary>
        protected async Task ExecuteCommandAsync(string command, string arguments, bool wait)
        {
            logger.LogDebug("Starting {command} in the user's session (wait: {wait}).", command, wait);
            if (wait)
            {
                var response = await IpcHelper.DelegateToIpcAsync(new IpcEntity { IpcTypes = IpcTypes.StartProcess, RequestObject = new IpcUiDetails { PathToExe = command, CommandString = arguments, WaitForExit = true } }).ConfigureAwait(false);
                if (JsonConvert.DeserializeObject<ExecutionResult>(response?.Response?.ToString() ?? "null")?.ExecutionStatus != ExecutionStatus.Success)
                {
                    throw new InvalidOperationException($"Unable to run {command} in the user's session.");
                }
            }
            else if (!createProcessAsUserWrapper.ExecuteCommand(command, Path.GetDirectoryName(command), arguments))
            {
                throw new InvalidOperationException($"Unable to start {command} in the user's session.");
            }
        }

        /// <summary>
        /// Starts the command hidden as this process; waits for it to end when asked to.
        /// </summary>
        protected async Task ExecuteCommandProcessInfoAsync(string command, string arguments, bool wait)
        {
            logger.LogDebug("Starting {command} {arguments} (wait: {wait}).", command, arguments, wait);
            var process = Helper.StartProcess(new ProcessStartInfo
            {
                FileName = command,
                Arguments = arguments,
                CreateNoWindow = true,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden,
            }) ?? throw new InvalidOperationException($"Unable to start {command}.");

            if (wait)
            {
                await process.WaitForExitAsync().ConfigureAwait(false);
                logger.LogDebug("{command} ended with {exitCode}.", command, process.ExitCode);
            }
        }

        private async Task ExecuteInContextAsync(string command, string arguments, bool wait)
        {
            using (var token = GetLoggedInUserToken())
            {
                if (Context == ProvisionJobExecutionContext.CurrentUser && token?.IsInvalid == false)
                {
                    await ExecuteCommandAsync(command, arguments, wait).ConfigureAwait(false);
                    return;
                }
            }

            await ExecuteCommandProcessInfoAsync(command, arguments, wait).ConfigureAwait(false);
        }
    }
}
