/*
 * Collects Windows update entries from every registered update source and has the sanitizer reduce
 * the per-source lists to one list. It then attaches device and OS details and the kind of update
 * server, and sends the result as a single sample. SendSampleAsync is the entry point: it checks a
 * server feature flag and builds the sample through GetSampleDataAsync, which calls
 * GetDeviceInformationAsync and GetUpdateServerDetails. It sends only when at least one entry
 * remains after sanitizing. Any exception on that path is logged and turned into false, so callers
 * only ever see a bool.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.DeviceSampling.Models.V2.SystemUpdates;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Business;
using Core.Provider;
using VELVEREN.Win32.Agent.Entity.WindowsUpdates;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Management.Automation;
using VELVEREN.Win32.Utilities.Powershell;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.DeviceInformationProvider;
using VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources
{
    public class WindowsUpdateSample : ISample
    {
        /// <summary>
        /// PowerShell command whose OsHardwareAbstractionLayer property is split into the OS build
        /// and revision in GetDeviceInformationAsync.
        /// </summary>
        private const string OsHardwareAbstractionLayer = "Get-ComputerInfo -Property \"OsHardwareAbstractionLayer\"";

        /// <summary>
        /// Each source's lists are stored under its UpdateSource value, so two sources reporting
        /// the same value make Dictionary.Add throw, which SendSampleAsync catches and reports as
        /// false.
        /// </summary>
        private readonly IEnumerable<IWindowsUpdateSource> windowsUpdateSources;

        private readonly IRegistryManager registryManager;

        private readonly ILogger<WindowsUpdateSample> logger;

        private readonly IInterrogatorCollectionSender sender;

        private readonly IWindowsUpdateSampleSanitizer windowsUpdateSampleSanitizer;

        private readonly IAgentSettingsProvider agentSettingsProvider;

        private readonly IDeviceInformationProvider deviceInformationProvider;

        private readonly ILookUpValueProvider lookUpValueProvider;

        private IPowershellExecutionHelper PowershellExecutionHelper { get; }

        public WindowsUpdateSample(IEnumerable<IWindowsUpdateSource> windowsUpdateSources,
            IRegistryManager registryManager,
            IInterrogatorCollectionSender sender,
            IWindowsUpdateSampleSanitizer windowsUpdateSampleSanitizer,
            IAgentSettingsProvider agentSettingsProvider,
            IDeviceInformationProvider deviceInformationProvider,
            ILookUpValueProvider lookUpValueProvider,
            IPowershellExecutionHelper powershellExecutionHelper,
            ILogger<WindowsUpdateSample> logger)
        {
            this.windowsUpdateSources = windowsUpdateSources;
            this.registryManager = registryManager;
            this.sender = sender;
            this.windowsUpdateSampleSanitizer = windowsUpdateSampleSanitizer;
            this.agentSettingsProvider = agentSettingsProvider;
            this.deviceInformationProvider = deviceInformationProvider;
            this.lookUpValueProvider = lookUpValueProvider;
            this.PowershellExecutionHelper = powershellExecutionHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true only when the sender reports success; a disabled flag, an empty sample or
        /// any exception gives false.
        /// </summary>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                if (!await this.agentSettingsProvider.IsServerFeatureEnabledAsync("CipherWindowsUpdateSampleFeatureFlag").ConfigureAwait(false))
                {
                    this.logger.LogWarning("CipherWindowsUpdateSampleFeature is disabled, Hence not reporting system update sample.");
                    return false;
                }

                var systemUpdateSample = await this.GetSampleDataAsync().ConfigureAwait(false);

                // An empty list after sanitizing means nothing is sent at all.
                if (systemUpdateSample.SystemUpdateEntries.Count <= 0)
                {
                    this.logger.LogWarning("No system update sample data to report");
                    return false;
                }

                // The device type matches the Platform value both shown sources write into each
                // entry.
                var interrogatorCollection = new InterrogatorCollection() { DeviceType = "WIN_RT" };
                interrogatorCollection.Add(systemUpdateSample);
                return await sender.SendSampleAsync(interrogatorCollection, false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception during sending system update sample");
            }

            return false;
        }

        private async Task<SystemUpdateSample> GetSampleDataAsync()
        {
            // Device information is gathered before any source is queried; the sources are then
            // awaited one at a time in enumeration order.
            var systemSampleDictionary = new Dictionary<WindowsUpdateSource, IList<SystemUpdateEntry>>();
            var deviceInformation = await this.GetDeviceInformationAsync().ConfigureAwait(false);
            foreach (var updateSource in this.windowsUpdateSources)
            {
                systemSampleDictionary.Add(updateSource.UpdateSource, await updateSource.GetAllWindowsUpdatesAsync().ConfigureAwait(false));
            }

            // The sanitizer receives the lists keyed by source and decides which entries reach the
            // sample.
            var sanitizedDataSamples = this.windowsUpdateSampleSanitizer.SanitizeData(systemSampleDictionary);
            return new SystemUpdateSample
            {
                SystemUpdateEntries = sanitizedDataSamples.ToList(),
                DeviceFriendlyName = deviceInformation.DeviceFriendlyName,
                DeviceModel = deviceInformation.DeviceModel,
                DeviceManufacturer = deviceInformation.DeviceManufacturer,
                OSProcessorArchitecture = deviceInformation.OSProcessorArchitecture,
                OSDisplayName = deviceInformation.OSDisplayName,
                OSVersionBuild = (uint)deviceInformation.OSVersionBuild,
                OSVersionRevision = deviceInformation.OSVersionRevision,
                OSVersionDisplayName = deviceInformation.OSVersionDisplayName,
                UpdateServer = this.GetUpdateServerDetails()
            };
        }

        /// <summary>
        /// A null computer system or operating system leaves the related fields null rather than
        /// failing.
        /// </summary>
        private async Task<UpdateDeviceInformation> GetDeviceInformationAsync()
        {
            IComputerSystem computerSystem = this.deviceInformationProvider.GetComputerSystem();
            IOperatingSystem operatingSystem = this.deviceInformationProvider.GetOperatingSystem();
            // The DisplayVersion value from the CurrentVersion key becomes OSVersionDisplayName.
            string updateVersion = this.registryManager.GetLocalMachineRegistrySettingValue("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "DisplayVersion");
            var deviceFriendlyName = await this.lookUpValueProvider.GetLookUpValueAsync("{DeviceFriendlyName}").ConfigureAwait(false);
            string osVersionBuildString = string.Empty;
            int osVersionBuild = 0;
            // Build defaults to 0 and revision to an empty string, and both keep those values when
            // the command fails or returns no value.
            var powershellResult = await this.PowershellExecutionHelper.ExecutePowershellAsync(OsHardwareAbstractionLayer).ConfigureAwait(false);
            if (powershellResult is not null && powershellResult.ExecutionStatus == ExecutionStatus.Success)
            {
                var osVersion = powershellResult.PsObjects?.FirstOrDefault()?.Properties["OsHardwareAbstractionLayer"]?.Value?.ToString();
                if (!string.IsNullOrWhiteSpace(osVersion))
                {
                    // For example "10.0.19041.3636" splits into four parts, giving build 19041 and
                    // revision "3636".
                    var osVersionSplitted = osVersion.Split('.');
                    // ElementAtOrDefault yields null when there are fewer than three parts, so
                    // TryParse fails and the build stays 0.
                    bool isBuildValid = int.TryParse(osVersionSplitted.ElementAtOrDefault(2), out osVersionBuild);
                    bool isRevisionAvailable = false;
                    if (!string.IsNullOrWhiteSpace(osVersionSplitted.ElementAtOrDefault(3)))
                    {
                        // The revision is kept as the raw fourth part and is not checked to be
                        // numeric.
                        osVersionBuildString = osVersionSplitted.ElementAtOrDefault(3);
                        isRevisionAvailable = true;
                    }

                    // Missing parts only log a warning; the sample still goes out with 0 or an
                    // empty string in their place.
                    if (!isBuildValid || !isRevisionAvailable)
                    {
                        this.logger.LogWarning("OsHardwareAbstractionLayer did not report build and/or revision: {osVersion}", osVersion);
                    }
                }
            }

            return new UpdateDeviceInformation()
            {
                DeviceFriendlyName = deviceFriendlyName,
                DeviceManufacturer = computerSystem?.Manufacturer,
                DeviceModel = computerSystem?.Model,
                OSProcessorArchitecture = operatingSystem?.OSArchitecture,
                OSDisplayName = operatingSystem?.Caption,
                OSVersionBuild = osVersionBuild,
                OSVersionRevision = osVersionBuildString,
                OSVersionDisplayName = updateVersion
            };
        }

        /// <summary>
        /// Reports MICROSOFT_UPDATE only when neither the WUServer policy nor the UpdateServiceUrl
        /// policy is set; if either is set, WSUS is reported.
        /// </summary>
        private UpdateServer GetUpdateServerDetails()
        {
            // WUServer is read from the Windows Update policy key and UpdateServiceUrl from the
            // PolicyManager Update key; a value that reads as null or empty counts as unset.
            string wuServer = this.registryManager.GetLocalMachineRegistrySettingValue("SOFTWARE\\Policies\\Microsoft\\Windows\\WindowsUpdate", "WUServer");
            string updateServiceUrlServer = this.registryManager.GetLocalMachineRegistrySettingValue("SOFTWARE\\Microsoft\\PolicyManager\\current\\device\\Update", "UpdateServiceUrl");
            return wuServer.IsNullOrEmpty() && updateServiceUrlServer.IsNullOrEmpty() ? UpdateServer.MICROSOFT_UPDATE : UpdateServer.WSUS;
        }
    }
}
