namespace VELVEREN.WinPC.Updater
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.CertificateWrapper;
    using VELVEREN.Win32.Utilities.Helper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Common;
    using EvviNo.Hub.Shared;
    using EvviNo.Hub.UpdateManager;

    /// <summary>
    /// Installs the agent package staged in the agent's Update folder: checks its signature, stops
    /// the agent's processes, runs the installer and records the outcome in the update context.
    /// </summary>
    public class UpdateWindowsAgent : IUpdateWindowsAgent
    {
        private const string UpdateFileName = "LanvarenAgent.msi";
        private static readonly TimeSpan InstallTimeout = TimeSpan.FromMinutes(5);

        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IRegistryManager registryManager;
        private readonly IStopAgentHelper stopAgentHelper;
        private readonly IProcessHelper processHelper;
        private readonly ICertificateWrapper certificateWrapper;
        private readonly IUpdateContextProvider updateContextProvider;
        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly ILogger<UpdateWindowsAgent> logger;

        public UpdateWindowsAgent(
            IFileSystemWrapper fileSystemWrapper,
            IRegistryManager registryManager,
            IStopAgentHelper stopAgentHelper,
            IProcessHelper processHelper,
            ICertificateWrapper certificateWrapper,
            IUpdateContextProvider updateContextProvider,
            IProcessCancellationProvider processCancellationProvider,
            ILogger<UpdateWindowsAgent> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.registryManager = registryManager;
            this.stopAgentHelper = stopAgentHelper;
            this.processHelper = processHelper;
            this.certificateWrapper = certificateWrapper;
            this.updateContextProvider = updateContextProvider;
            this.processCancellationProvider = processCancellationProvider;
            this.logger = logger;
        }

        /// <summary>
        /// The AgentUI folder under the install directory the installer wrote to HKLM\SOFTWARE\LANVAREN
        /// (INSTALLDIR), or under the default install path when that value is missing.
        /// </summary>
        public string AgentBinaryPath
        {
            get
            {
                string installDir = null;
                try
                {
                    using (var subKey = this.registryManager.OpenSubKey("SOFTWARE\\LANVAREN", false))
                    {
                        if (subKey != null)
                        {
                            installDir = this.registryManager.GetValue(subKey, "INSTALLDIR")?.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Error retrieving install location. Defaulting to default install location.");
                }

                if (string.IsNullOrEmpty(installDir))
                {
                    installDir = CommonConstants.DefaultAgentInstallPath;
                }

                return Path.Combine(installDir, "AgentUI");
            }
        }

        private string UpdateFilePath => Path.Combine(this.AgentBinaryPath, "Update", UpdateFileName);

        public bool CopyMsiToUpdateFolder(string path)
        {
            try
            {
                string updateFilePath = this.UpdateFilePath;
                this.logger.LogInformation("Copying {path} to {updateFilePath}", path, updateFilePath);
                this.fileSystemWrapper.CreateDirectory(Path.GetDirectoryName(updateFilePath));
                this.fileSystemWrapper.CopyFile(path, updateFilePath, true);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to copy {path} to the update folder", path);
            }

            return false;
        }

        public async Task UpdateAgentAsync(bool imageScenario)
        {
            string updateFilePath = this.UpdateFilePath;
            this.logger.LogInformation("UpdateAgentAsync: {imageScenario}, {updateFilePath}", imageScenario, updateFilePath);

            if (!this.fileSystemWrapper.IsFileExists(updateFilePath))
            {
                this.logger.LogError("Update file does not exist: {updateFilePath}", updateFilePath);
                return;
            }

            try
            {
                if (!this.certificateWrapper.VerifySignedCertificate(updateFilePath))
                {
                    throw new UpdateContextException(UpdateError.InvalidSignature, "Update package is not signed by trusted CA");
                }

                this.updateContextProvider.SetState(UpdateState.Executing, UpdateStatus.Started);
                await this.stopAgentHelper.StopAgentNonServicesAsync().ConfigureAwait(false);

                string logFilePath = Path.Combine(CommonConstantsBase.DefaultLogsPath, "HubMSIUpdate.log");
                var startInfo = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "msiexec.exe"), $"/i \"{updateFilePath}\" /quiet /l*v \"{logFilePath}\"")
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                this.logger.LogInformation("Launching agent update: {fileName} {arguments}", startInfo.FileName, startInfo.Arguments);
                var process = this.processHelper.Start(startInfo);
                if (!await this.processHelper.WaitForProcessExitAsync("msiexec", new[] { process }, InstallTimeout, true, this.processCancellationProvider.Cancellation, false).ConfigureAwait(false))
                {
                    throw new UpdateContextException(UpdateError.Execution, "Updater stuck");
                }

                this.logger.LogInformation("Agent update has been completed.");
                this.updateContextProvider.SetState(UpdateState.Executing, UpdateStatus.Completed);

                if (imageScenario)
                {
                    await this.stopAgentHelper.RestartAgentServiceAsync().ConfigureAwait(false);
                }
            }
            catch (UpdateContextException ex)
            {
                this.logger.LogError(ex, "Agent update failed");
                this.SetFailed(ex.ErrorType, ex.Message);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception while updating the agent");
                this.SetFailed(UpdateError.Execution, "Exception on running or waiting for msi to complete.");
            }
        }

        private void SetFailed(UpdateError errorType, string description)
        {
            this.updateContextProvider.ErrorType = errorType;
            this.updateContextProvider.ErrorDescription = description;
            this.updateContextProvider.SetState(UpdateState.Executing, UpdateStatus.Failed);
        }
    }
}
