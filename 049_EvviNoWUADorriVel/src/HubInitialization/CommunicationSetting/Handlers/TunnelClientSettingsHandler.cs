/*
 * Writes the host's settings response for the tunnel client into the LocalMachine registry. Before
 * writing, it confirms that the requesting process runs from one of two known tunnel install
 * folders, passes the assembly check and has a verified signing certificate. UpdateSettingsAsync
 * calls ValidateTunnelClient with the caller's pid. Only on success does it pick a registry path
 * by whether the newer executable exists, open that subkey and store the serialized response under
 * a fixed value name. When validation fails, it returns false and writes nothing.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using EvviNo.Hub.Device.Management;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using Google.Protobuf;
using EvviNo.Hub.Sdk.Communication.Security;
using VELVEREN.Win32.Utilities.CertificateWrapper;
using Microsoft.Win32;
using EvviNo.Hub.Win32Agent.Common.Util;
using Microsoft.Extensions.Logging;
using System;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    /// <summary>
    /// Handler which updates Tunnel settings from ClientSettings sent by host.
    /// </summary>
    public class TunnelClientSettingsHandler : IClientSettingsHandler
    {
        /// <summary>
        /// Install folders of the newer and older tunnel; a requesting executable must sit directly
        /// in one of them.
        /// </summary>
        private const string TunnelV2Path = @"C:\Program Files\Renvivan\EvviNo Tunnel";
        private const string TunnelV2ExeName = "EvviNoTunnel.exe";
        private const string OldTunnelPath = @"C:\Program Files\EvteTo\EvviNo Tunnel";
        /// <summary>
        /// Paths relative to the LocalMachine base key; the newer one is used when TunnelV2ExeName
        /// exists in TunnelV2Path.
        /// </summary>
        private const string TunnelLatestInstallationRegPath = @"Software\EvviNo Tunnel\Tunnel\HubCommunication";
        private const string OldTunnelInstallationRegPath = @"Software\EvteTo, Inc.\EvteTo Tunnel\HubCommunication";
        private const string HubClientSettingRegKeyName = "HubClientSettings";

        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IRegistryManager registryManager;
        private readonly IAssemblyChecker assemblyChecker;
        private readonly ICertificateWrapper certificateWrapper;
        private readonly ILogger<TunnelClientSettingsHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TunnelClientSettingsHandler"/> class.
        /// </summary>
        /// <param name="deviceManagementProvider">Device management instance.</param>
        /// <param name="fileSystemWrapper">FileSystem wrapper instance.</param>
        /// <param name="registryManager">Registry Manager instance.</param>
        /// <param name="assemblyChecker">Assembly checker instance.</param>
        /// <param name="certificateWrapper">Certificate wrapper instance.</param>
        /// <param name="logger">Logger instance.</param>
        public TunnelClientSettingsHandler(
                IDeviceManagementProvider deviceManagementProvider,
                IFileSystemWrapper fileSystemWrapper,
                IRegistryManager registryManager,
                IAssemblyChecker assemblyChecker,
                ICertificateWrapper certificateWrapper,
                ILogger<TunnelClientSettingsHandler> logger)
        {
            Enforce.NotNull(deviceManagementProvider, nameof(deviceManagementProvider));
            Enforce.NotNull(fileSystemWrapper, nameof(fileSystemWrapper));
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(assemblyChecker, nameof(assemblyChecker));
            Enforce.NotNull(certificateWrapper, nameof(certificateWrapper));
            Enforce.NotNull(logger, nameof(logger));

            this.deviceManagementProvider = deviceManagementProvider;
            this.fileSystemWrapper = fileSystemWrapper;
            this.registryManager = registryManager;
            this.assemblyChecker = assemblyChecker;
            this.certificateWrapper = certificateWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Updates Tunnel Client Settings from Client Settings received.
        /// </summary>
        /// <param name="settingsResponse">Client settings response.</param>
        /// <param name="clientProcessId">Client process id.</param>
        /// <returns>Boolean status indicating success or failure.</returns>
        public Task<bool> UpdateSettingsAsync(ClientSettingsResponse settingsResponse, uint clientProcessId)
        {
            logger.LogInformation("Updating Settings for Tunnel client.");
            Enforce.NotNull(settingsResponse, nameof(settingsResponse));

            // Nothing is written unless the requesting process passes every validation step.
            if (this.ValidateTunnelClient(clientProcessId))
            {
                // Registry errors are not caught here. Because the method is not async, they reach
                // the caller as exceptions rather than as a faulted task.
                using var baseKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine);
                // The choice depends only on whether the newer executable is installed. For
                // example, when C:\Program Files\Renvivan\EvviNo Tunnel\EvviNoTunnel.exe exists,
                // the HubCommunication key under the newer tunnel key is used; otherwise the one
                // under the older vendor key is used.
                string subkeyPath = this.fileSystemWrapper.IsFileExists(TunnelV2Path, TunnelV2ExeName)
                    ? TunnelLatestInstallationRegPath : OldTunnelInstallationRegPath;

                using var subKey = this.registryManager.CreateSubKey(baseKey, subkeyPath, true);
                // ToByteArray serializes the whole protobuf response, certificates included, into
                // a single binary value named HubClientSettings.
                this.registryManager.SetValue(subKey, HubClientSettingRegKeyName, settingsResponse.ToByteArray());
                logger.LogInformation("Written settings for Tunnel client in registry.");
                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// Confirms that the pid belongs to a process whose executable lies directly in a known
        /// tunnel folder, passes the assembly check and has a verified signature. Each failure
        /// returns false with a log entry, except a folder mismatch, which returns false without
        /// logging.
        /// </summary>
        private bool ValidateTunnelClient(uint pid)
        {
            logger.LogInformation("Validating Tunnel settings request with pid {pid}", pid);
            // The pid is cast to int for the lookup, and a null result is treated as no process
            // found.
            var process = deviceManagementProvider.GetProcess((int)pid);

            if (process == null)
            {
                logger.LogError("No process found with PID {pid}", pid);
                return false;
            }

            var tunnelPath = process.ExecutablePath;
            logger.LogInformation("Tunnel client path : {path}", tunnelPath);
            if (string.IsNullOrWhiteSpace(tunnelPath))
            {
                logger.LogError("Tunnel client path is invalid");
                return false;
            }

            // The comparison ignores case but needs an exact folder. C:\PROGRAM
            // FILES\EvteTo\EvviNo Tunnel\EvviNoTunnel.exe matches the older folder, while an
            // executable in a subfolder such as ...\EvviNo Tunnel\bin\ does not.
            var tunnelDirectory = this.fileSystemWrapper.GetDirectoryName(tunnelPath);
            if (TunnelV2Path.Equals(tunnelDirectory, StringComparison.InvariantCultureIgnoreCase) ||
                OldTunnelPath.Equals(tunnelDirectory, StringComparison.InvariantCultureIgnoreCase))
            {
                if (this.assemblyChecker.IsValidDll(tunnelPath))
                {
                    // The signature check runs only after the assembly check passes, and both take
                    // the full executable path.
                    if (this.certificateWrapper.VerifySignedCertificate(tunnelPath))
                    {
                        return true;
                    }
                    else
                    {
                        logger.LogError("Tunnel client's cert is not signed by trusted CA");
                    }
                }
                else
                {
                    logger.LogError("Tunnel client's cert is invalid");
                }
            }

            return false;
        }
    }
}
