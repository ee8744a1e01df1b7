/*
 * Hands settings to a provisioning client through the registry and removes them again after a
 * delay. UpdateSettingsAsync first checks that the requesting process id belongs to a running
 * process whose executable path contains one of two tool names. It then writes the response,
 * protobuf-serialized and Base64-encoded, as the HubClientSettings value under a fixed HKLM key,
 * creating the key if needed. After a successful write it starts a detached task that waits
 * DeleteClientSettingsTimeoutMs and then calls DeleteClientSettings. The work runs synchronously,
 * so the returned task is already complete.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    public class ConnectedProvisioningSettingsHandler : IClientSettingsHandler
    {
        /// <summary>
        /// Subkey of HKLM, relative to the hive, that holds the HubClientSettings value; both
        /// writing and deleting open this same path.
        /// </summary>
        private const string ConnectedProvisioningRegistryKeyPath =
            @"SOFTWARE\LANVAREN\ConnectedProvisioning";

        private const string LegacyFactoryProvisioningToolExecutableName =
            "EvteToWS1ProvisioningTool";

        private const string FactoryProvisioningToolExecutableName =
            "WS1ProvisioningTool";

        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IRegistryManager registryManager;
        private readonly ILogger<ConnectedProvisioningSettingsHandler> logger;

        /// <summary>
        /// Gets or sets the time (in ms) to wait before deleting any client settings on disk for the Connected Provisioning client.
        /// </summary>
        public int DeleteClientSettingsTimeoutMs { get; set; } = 20 * 1000; // 20 seconds;

        public ConnectedProvisioningSettingsHandler(
            IRegistryManager registryManager,
            IDeviceManagementProvider deviceManagementProvider,
             ILogger<ConnectedProvisioningSettingsHandler> logger)
        {
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(
                deviceManagementProvider,
                nameof(deviceManagementProvider));

            this.registryManager = registryManager;
            this.deviceManagementProvider = deviceManagementProvider;
            this.logger = logger;
        }
        /// <summary>
        /// Returns false for an unverified caller or for any registry or serialization failure, and
        /// true once the value is written.
        /// </summary>
        public Task<bool> UpdateSettingsAsync(
           ClientSettingsResponse settingsResponse,
           uint clientProcessId)
        {
            Enforce.NotNull(settingsResponse, nameof(settingsResponse));

            try
            {
                if (!this.VerifyConnectedProvisioningClientRequest(clientProcessId))
                {
                    this.logger.LogError(
                        "Invalid Connected Provisioning Hub client settings request.");
                    return Task.FromResult(false);
                }

                this.logger.LogInformation(
                    "Saving settings for Connected Provisioning client at {connectedProvisioningPath}.",
                    $@"{ConnectedProvisioningRegistryKeyPath}\HubClientSettings");
                // The registry view follows the OS bitness, so a 32-bit process still reaches the
                // 64-bit hive on a 64-bit system; the delete below uses the same view so it finds
                // the same value.
                var localMachineKey = this.registryManager.OpenBaseKey(
                    RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                var connectedProvisioningKey = this.registryManager.OpenSubKey(
                    localMachineKey,
                    ConnectedProvisioningRegistryKeyPath,
                    true);
                // When the key does not exist yet it is created, so the first write on a machine
                // still succeeds.
                if (null == connectedProvisioningKey)
                {
                    connectedProvisioningKey = this.registryManager.CreateSubKey(
                        localMachineKey,
                        ConnectedProvisioningRegistryKeyPath);
                }

                // The whole response is stored as one Base64 string of its protobuf bytes, so a
                // reader has to decode Base64 and then parse a ClientSettingsResponse.
                var encodedSettings = Convert.ToBase64String(settingsResponse.ToByteArray());
                this.registryManager.SetValue(
                    connectedProvisioningKey, "HubClientSettings", encodedSettings);
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Failed to save settings for the Connected Provisioning client.");
                return Task.FromResult(false);
            }

            this.logger.LogInformation(
                "Successfully saved settings for the Connected Provisioning client.");

            // Delete the stored settings after a period of time, which should be long enough
            // for the Connected Provisioning client to have pulled them.
            EvviNo.Hub.Win32Agent.Common.TaskExtensions.Forget(Task.Run(async () =>
            {
                // With the default of 20000 ms the value stays about 20 seconds after a successful
                // write; each successful call starts its own independent timer on a thread-pool
                // task that nobody awaits.
                await Task.Delay(this.DeleteClientSettingsTimeoutMs).ConfigureAwait(false);
                this.DeleteClientSettings();
            }));

            return Task.FromResult(true);
        }

        /// <summary>
        /// Reopens the same key in the same view and removes only the HubClientSettings value,
        /// leaving the key itself. A missing key is skipped, and any error is logged here, so the
        /// detached task that calls this does not end on an unhandled exception from it.
        /// </summary>
        private void DeleteClientSettings()
        {
            try
            {
                var localMachineKey = this.registryManager.OpenBaseKey(
                    RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                var connectedProvisioningKey = this.registryManager.OpenSubKey(
                    localMachineKey,
                    ConnectedProvisioningRegistryKeyPath,
                    true);
                if (connectedProvisioningKey != null)
                {
                    this.registryManager.DeleteValue(
                        connectedProvisioningKey,
                        "HubClientSettings",
                        false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Failed to delete settings for the Connected Provisioning client.");
                return;
            }

            this.logger.LogInformation(
                "Successfully deleted settings for the Connected Provisioning client.");
        }

        private bool VerifyConnectedProvisioningClientRequest(
            uint processId)
        {
            if (processId == 0)
            {
                this.logger.LogError("Invalid client process ID: {processId}.", processId);
                return false;
            }

            // Matches the id against the current process list; an id with no running process, for
            // example one that has already exited, yields false, as does id 0 above.
            var process = this.deviceManagementProvider.GetProcesses()
                .FirstOrDefault(p => p.ProcessId == processId);

            if (process != null)
            {
                // The test is an ordinal, case-sensitive substring match on the full executable
                // path, not a comparison of the file name alone.
                var path = process.ExecutablePath;
                // Checking both the current and the legacy tool name
                return path.Contains(FactoryProvisioningToolExecutableName) ||
                       path.Contains(LegacyFactoryProvisioningToolExecutableName);
            }

            return false;
        }
    }
}
