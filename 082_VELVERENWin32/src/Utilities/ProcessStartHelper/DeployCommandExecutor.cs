using System.IO;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.ProcessStartHelper
{
    /// <summary>
    /// Runs the SFD agent's DeployCmd with the given arguments.
    /// </summary>
    public class DeployCommandExecutor : IDeployCommandExecutor
    {
        private readonly IPathHelper pathHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IProcessWrapper processWrapper;
        private readonly ILogger<DeployCommandExecutor> logger;

        public DeployCommandExecutor(IPathHelper pathHelper, IFileSystemWrapper fileSystemWrapper, IProcessWrapper processWrapper, ILogger<DeployCommandExecutor> logger)
        {
            this.pathHelper = pathHelper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.processWrapper = processWrapper;
            this.logger = logger;
        }

        public bool CheckIfDeployCmdExists() => this.fileSystemWrapper.IsFileExists(this.pathHelper.SfdDeployCmdPath);

        public async Task<ProcessResult> ExecuteProcessAsync(string commandLineArgs)
        {
            var deployCmdPath = this.pathHelper.SfdDeployCmdPath;
            if (!this.fileSystemWrapper.IsFileExists(deployCmdPath))
            {
                this.logger.LogError("DeployCmd not found at {DeployCmdPath}", deployCmdPath);
                return new ProcessResult { StandardError = "DeployCmd not found." };
            }

            this.logger.LogInformation("Executing DeployCmd with arguments: {Arguments}", commandLineArgs);
            var startInformation = new ProcessStartInformation(deployCmdPath, Path.GetDirectoryName(deployCmdPath), commandLineArgs, timeOut: Constants.DefaultDeployCmdTimeoutMilliSeconds);
            var result = await this.processWrapper.StartProcessAsync(startInformation).ConfigureAwait(false);
            this.logger.LogInformation("DeployCmd exited with code {ExitCode}", result?.ExitCode);
            return result;
        }
    }
}
