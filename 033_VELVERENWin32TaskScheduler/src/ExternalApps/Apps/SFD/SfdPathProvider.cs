/*
 * Locates the bundled MSI package for this machine's architecture and reads its product version.
 * Both public methods build the same path through GetSfdInstallerFilePath: the install path, an
 * Sfd folder, and a file name containing the lowercased OS architecture. Both catch exceptions,
 * log them and return an empty string. The path method also returns an empty string when the file
 * is missing, and its caller treats that as not found.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Sfd
{
    public class SfdPathProvider : ISfdPathProvider
    {
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IMsiUtility msiUtility;
        private readonly ILogger<SfdPathProvider> logger;
        public SfdPathProvider(IHelper helper, IFileSystemWrapper fileSystemWrapper, IMsiUtility msiUtility, ILogger<SfdPathProvider> logger)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(fileSystemWrapper, nameof(fileSystemWrapper));
            Enforce.NotNull(msiUtility, nameof(msiUtility));
            Enforce.NotNull(logger, nameof(logger));
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.msiUtility = msiUtility;
            this.logger = logger;
        }
        public string GetSfdInstallerPath()
        {
            try
            {
                var sfdInstallerPath = GetSfdInstallerFilePath();
                logger.LogInformation("SFD installer file path: {path}", sfdInstallerPath);

                // Existence is checked so that a missing package yields an empty string rather
                // than a path msiexec would then be given.
                if (fileSystemWrapper.IsFileExists(sfdInstallerPath))
                {
                    logger.LogInformation("SFD installer exists at: {path}", sfdInstallerPath);
                    return sfdInstallerPath;
                }

                logger.LogError("Could not find SFD installer executable at {installerPath}.", sfdInstallerPath);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get SFD installer path");
            }

            return string.Empty;
        }

        public string GetSfdInstallerVersion()
        {
            try
            {
                // Reads the product version stored in the MSI package file itself, not the version
                // installed on the device.
                var version = msiUtility.GetMsiProductVersion(GetSfdInstallerFilePath());
                logger.LogInformation("GetSfdInstallerVersion found SFD version {version} on the device.", version);
                return version;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Get SFD installer File Version");
            }

            return string.Empty;
        }

        private string GetSfdInstallerFilePath()
        {
            // The enum name is lowercased, so X64 becomes x64 and the file name becomes
            // AppDeploymentAgent-x64.msi.
            var arch = RuntimeInformation.OSArchitecture.ToString().ToLower();

            var sfdInstallerPath = Path.Combine(helper.InstallPath, "Sfd", $"AppDeploymentAgent-{arch}.msi");

            logger.LogInformation("Sfd installer path: {path}", sfdInstallerPath);

            return sfdInstallerPath;
        }
    }
}
