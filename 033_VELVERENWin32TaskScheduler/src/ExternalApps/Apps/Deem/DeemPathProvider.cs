/*
 * Resolves the Deem installer executable under the agent install path. A configured override wins
 * and is returned unchecked. Otherwise a previously validated path is returned from the cache, or
 * the default path is checked for existence and signature and cached only if both checks pass. The
 * version is always read from the default path, even when an override is set. Every failure yields
 * an empty string rather than an exception.
 */
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.OverrideConfig;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using EvviNo.Hub.Sdk.Communication.Security;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Deem
{
    internal class DeemPathProvider : IDeemPathProvider
    {
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IAssemblyChecker assemblyChecker;
        private readonly IOverrideConfig configOverride;
        private readonly ILogger<DeemPathProvider> logger;
        /// <summary>
        /// Holds the default path once it has passed both checks; it stays null until then, so
        /// failed lookups are retried on every call.
        /// </summary>
        private string deemInstallerPath;

        public DeemPathProvider(
            IHelper helper,
            IFileSystemWrapper fileSystemWrapper,
            IAssemblyChecker assemblyChecker,
            IOverrideConfig configOverride,
            ILogger<DeemPathProvider> logger)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(fileSystemWrapper, nameof(fileSystemWrapper));
            Enforce.NotNull(assemblyChecker, nameof(assemblyChecker));
            Enforce.NotNull(configOverride, nameof(configOverride));
            Enforce.NotNull(logger, nameof(logger));
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.assemblyChecker = assemblyChecker;
            this.configOverride = configOverride;
            this.logger = logger;
        }

        public string GetDeemInstallerPath()
        {
            try
            {
                // The override is read on every call, bypasses the cache and skips the existence
                // and signature checks.
                var overriddenPath = configOverride.GetValue("DeemInstallerPath")?.ToString();
                if (!string.IsNullOrEmpty(overriddenPath))
                {
                    logger
                        .LogInformation(
                            "Overridden Deem installer path {overriddenDeemInstallerPath} is applied.",
                            overriddenPath);
                    return overriddenPath;
                }

                // Once a validated path is cached, later calls skip the file system and signature
                // checks.
                if (!deemInstallerPath.IsNullOrEmpty())
                {
                    return deemInstallerPath;
                }

                var installerFilePath = GetInstallerFilePath();
                logger.LogInformation("Deem installer file path : {path}", installerFilePath);

                if (!fileSystemWrapper.IsFileExists(installerFilePath))
                {
                    logger.LogError("Could not find Deem installer executable at {path}.", installerFilePath);
                    // Returns empty without caching, so a later call checks the file again.
                    return string.Empty;
                }

                if (!assemblyChecker.IsValidDll(installerFilePath))
                {
                    logger.LogError("Deem installer file signature validation failure.");
                    // A file that fails signature validation is not cached either, so each call
                    // validates it again.
                    return string.Empty;
                }

                deemInstallerPath = installerFilePath;
                return deemInstallerPath;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Get Deem installer Path");
            }

            return string.Empty;
        }

        public string GetDeemInstallerVersion()
        {
            try
            {
                // The version is read from the default location, not any override; a missing file
                // or read error logs and returns empty.
                return fileSystemWrapper.GetFileVersion(GetInstallerFilePath());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Get Deem installer File Version");
            }

            return string.Empty;
        }

        private string GetInstallerFilePath()
        {
            // Example: an install path of C:\Agent gives
            // C:\Agent\Deem\Renvivan-Telemetry-Agent.exe.
            return Path.Combine(
                    helper.InstallPath,
                    "Deem",
                    "Renvivan-Telemetry-Agent.exe");
        }
    }
}
