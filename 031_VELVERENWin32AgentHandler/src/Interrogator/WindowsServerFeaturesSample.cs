using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServerFeatures;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.Powershell;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Sample for collecting Windows Server Roles and Features.
    /// </summary>
    public class WindowsServerFeaturesSample : ISample
    {
        /// <summary>
        /// Property of a feature that has its identifier.
        /// </summary>
        private const string FeatureName = "Name";

        /// <summary>
        /// Property of a feature that has its display name.
        /// </summary>
        private const string FeatureDispayName = "DisplayName";

        /// <summary>
        /// Property of a feature that has its path.
        /// </summary>
        private const string FeaturePath = "Path";

        /// <summary>
        /// Property of a feature that has its type.
        /// </summary>
        private const string FeatureType = "FeatureType";

        /// <summary>
        /// Property of a feature that has its install state.
        /// </summary>
        private const string FeatureInstallState = "InstallState";

        /// <summary>
        /// Powershell command to get the windows server features.
        /// </summary>
        private const string GetWindowsServerFeaturePSCmd = @"
            Import-Module -Name ServerManager;
            Get-WindowsFeature |
            Where-Object {$_.InstallState -in @('Installed','InstallPending','UninstallPending')} |
            Select-Object Name, DisplayName, Path, FeatureType, @{Name='InstallState';Expression={$_.InstallState.ToString()}} |
            ConvertTo-Json -Compress";

        private readonly ILogger<WindowsServerFeaturesSample> logger;
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        private readonly IInterrogatorCollectionSender sender;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;

        /// <summary>
        /// constructor for WindowsServerFeaturesSample.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="powershellExecutionHelper">Interface object containing implementation to execute powershell.</param>
        /// <param name="sender">Interface object containing implementation to send data.</param>
        /// <param name="unifiedHandler">The interface object containing implementation to call Connector APIs.</param>
        /// <param name="enrollmentStatusManager">The interface object containing implementation to get device platform type.</param>
        public WindowsServerFeaturesSample(
            ILogger<WindowsServerFeaturesSample> logger,
            IPowershellExecutionHelper powershellExecutionHelper,
            IInterrogatorCollectionSender sender,
            IUnifiedHandler unifiedHandler,
            IEnrollmentStatusManager enrollmentStatusManager)
        {
            this.logger = logger;
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.sender = sender;
            this.unifiedHandler = unifiedHandler;
            this.enrollmentStatusManager = enrollmentStatusManager;
        }

        /// <summary>
        /// Method to collect and send Windows Server Roles and Features samples.
        /// </summary>
        /// <returns>If send sample was successful.</returns>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                // Only devices enrolled as an app report roles and features; any other agent
                // behaviour ends here with false and nothing is sent.
                AgentBehaviourType agentBehaviour = await this.unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                if (agentBehaviour != AgentBehaviourType.EnrolledApp)
                {
                    this.logger.LogDebug("Agent behavior is {agentBehaviour}. Skipping Windows Server Roles and Features sample.", agentBehaviour);
                    return false;
                }

                // Get-WindowsFeature comes from the ServerManager module, which only Windows
                // Server hosts provide, so other hosts stop before any PowerShell runs.
                AgentHostType agentHostType = await enrollmentStatusManager.GetAgentHostTypeAsync().ConfigureAwait(false);
                if (agentHostType != AgentHostType.WindowsServer)
                {
                    logger.LogDebug(
                        "Device is not a Windows Server. Skipping Windows Server Roles and Features sample.");
                    return false;
                }

                WindowsServerFeatureListSample sample = await this.GetSampleDataAsync().ConfigureAwait(false);
                // An empty list also results when the command failed or its output could not be
                // parsed, since those errors are logged and swallowed below, so a failed query and
                // a server with nothing installed both return false here.
                if (sample.WindowsServerFeatureEntities.Count <= 0)
                {
                    this.logger.LogDebug("No Windows Server Roles and Features sample data to report.");
                    return false;
                }

                // Both samples send under the same device type, and the false argument is passed
                // unchanged to the sender.
                InterrogatorCollection interrogatorCollection = new InterrogatorCollection { DeviceType = "WIN_RT" };
                interrogatorCollection.Add(sample);
                return await this.sender.SendSampleAsync(interrogatorCollection, false).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Any exception, including one thrown by the sender, is logged and turned into
                // false so the caller never sees it.
                this.logger.LogError(exception, "Exception during sending Windows Server Roles and Features sample.");
            }

            return false;
        }

        /// <summary>
        /// Method to get the Windows Server Roles and Features sample data.
        /// </summary>
        /// <returns>Task of type <see cref="WindowsServerFeatureListSample"/>.</returns>
        private async Task<WindowsServerFeatureListSample> GetSampleDataAsync()
        {
            var sample = new WindowsServerFeatureListSample();
            sample.WindowsServerFeatureEntities = await this.GetAllWindowsServerFeaturesAsync().ConfigureAwait(false);
            return sample;
        }

        /// <summary>
        /// Get all installed Windows Server Roles and Features.
        /// </summary>
        /// <returns>The list of installed Windows Server Roles and Features.</returns>
        private async Task<IList<WindowsServerFeatureEntity>> GetAllWindowsServerFeaturesAsync()
        {
            // This list is filled in place, so features parsed before an exception is caught are
            // still returned.
            List<WindowsServerFeatureEntity> windowsServerFeatures = new List<WindowsServerFeatureEntity>();

            try
            {
                // The query runs as System in a 64-bit host and may take up to 300 seconds;
                // cmdlets such as Get-WindowsFeature are often unavailable to a 32-bit host.
                var response = await this.powershellExecutionHelper
                    .ExecutePowershellCommandAsync(
                        GetWindowsServerFeaturePSCmd,
                        timeout: 300,
                        executionArchitecture: ExecutionArchitecture.x64,
                        executionContext: VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext.System)
                    .ConfigureAwait(false);

                // A failed run is logged only at debug level and yields an empty list rather than
                // an error.
                if (response.ExecutionStatus == ExecutionStatus.Success)
                {
                    // Only the first result string is read, because the script pipes everything
                    // through a single ConvertTo-Json -Compress call.
                    string resultText = response.Results?.FirstOrDefault() ?? string.Empty;
                    this.logger.LogDebug("Get-WindowsFeature cmdlet succeeded and returned {result}.", resultText);

                    // The JSON is read as a list of string maps, so every property must come
                    // through as a JSON string or null; the script converts InstallState with
                    // ToString() for that reason. If ConvertTo-Json emits one object instead of an
                    // array, or returns no text at all, deserialization throws and the catch below
                    // ends up returning an empty list.
                    foreach (Dictionary<string, string> feature in JsonSerializer.Deserialize<List<Dictionary<string, string>>>(resultText)!)
                    {
                        // A feature is kept only when Name is present and both InstallState and
                        // FeatureType parse to their enums; DisplayName and Path are optional and
                        // fall back to an empty string.
                        if (feature.TryGetValue(FeatureName, out string name) &&
                            feature.TryGetValue(FeatureInstallState, out string installState) &&
                            Enum.TryParse(installState, ignoreCase: true, out WindowsServerFeatureInstallState installStateValue) &&
                            feature.TryGetValue(FeatureType, out string featureType) &&
                            this.TryParseFeatureType(featureType, out WindowsServerFeatureType featureTypeValue))
                        {
                            windowsServerFeatures.Add(new WindowsServerFeatureEntity
                            {
                                Name = name,
                                DisplayName = feature.TryGetValue(FeatureDispayName, out string displayName) ? displayName : string.Empty,
                                Path = feature.TryGetValue(FeaturePath, out string path) ? path : string.Empty,
                                FeatureType = featureTypeValue,
                                InstallState = installStateValue
                            });
                        }
                        else
                        {
                            // A single bad entry is logged and skipped so the other features are
                            // still reported.
                            logger.LogWarning(
                                "Skip Windows Server Feature {@feature} because Name, InstallState or FeatureType is missing.",
                                feature);
                        }
                    }
                }
                else
                {
                    this.logger.LogDebug(
                        "Error occured while executing Get-WindowsFeature cmdlet. It failed with error code \"{errorCode}\" and error message \"{errors}\".",
                        response.ErrorCode,
                        response.Errors);
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed so the caller gets whatever was collected, which
                // may be an empty list.
                this.logger.LogError(exception, "Error while collecting Windows Server Roles and Features data.");
            }

            return windowsServerFeatures;
        }

        /// <summary>
        /// Parses the feature type value to <see cref="WindowsServerFeatureType"/> enum.
        /// </summary>
        /// <param name="featureTypeValue">The string value of the feature type to parse.</param>
        /// <param name="featureType">The parsed <see cref="WindowsServerFeatureType"/> enum output.</param>
        /// <returns>If the feature type was parsed successfully.</returns>
        private bool TryParseFeatureType(string featureTypeValue, out WindowsServerFeatureType featureType)
            => Enum.TryParse(featureTypeValue?.Replace(" ", string.Empty), ignoreCase: true, out featureType);
    }
}
