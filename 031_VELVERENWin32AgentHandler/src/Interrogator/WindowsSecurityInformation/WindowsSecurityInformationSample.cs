/*
 * Builds the binary Windows security information sample sent to the device manager, with a version
 * chosen from the server version and from which fields get written. PrepareSamplesAsync appends
 * fields to one byte list in a fixed order. First comes a zero byte marked as the sample version,
 * then the device guard flag and, for newer servers, a length-prefixed domain computer SID. Next
 * comes a length-prefixed JSON array of provider identifiers; the BIOS attestation processor then
 * gets the same buffer before the header with the final version is added.
 * GetThirdPartyProviderConfigurationsAsync and AddProviderConfigurationIfEnabled build the
 * provider list from agent settings, and WriteString encodes each string field.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using VELVEREN.Win32.AgentHandler.Common;
    using VELVEREN.Win32.Agent.Entity.Sample;
    using VELVEREN.Win32.Utilities.SID;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core.Business;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;

    public class WindowsSecurityInformationSample : IWindowsSecurityInformationSample
    {
        /// <summary>
        /// DeviceGuardData
        /// </summary>
        private readonly IDeviceGuardData deviceGuardData;

        /// <summary>
        /// BiosAttestationProcessor
        /// </summary>
        private readonly IBiosAttestationProcessor biosAttestationProcessor;

        private readonly IDeviceSidExtractor deviceSidExtractor;

        private readonly IThirdPartyProviderExtractor thirdPartyProviderExtractor;

        /// <summary>
        /// Agent Setting Provider
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// Executable Helper
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Logger
        /// </summary>
        private readonly ILogger<WindowsSecurityInformationSample> logger;

        public object SampleObject { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsSecurityInformationSample"/> class.
        /// </summary>
        /// <param name="deviceGuardData">The device guard data.</param>
        /// <param name="biosAttestationProcessor">The bios attestation processor.</param>
        /// <param name="deviceSidExtractor">The device SID extractor.</param>
        /// <param name="thirdPartyProviderExtractor">The third party provider extractor.</param>
        /// <param name="agentSettingBusiness">The agent setting business.</param>
        /// <param name="helper">The helper.</param>
        /// <param name="logger">The logger.</param>
        public WindowsSecurityInformationSample(
            IDeviceGuardData deviceGuardData,
            IBiosAttestationProcessor biosAttestationProcessor,
            IDeviceSidExtractor deviceSidExtractor,
            IThirdPartyProviderExtractor thirdPartyProviderExtractor,
            IAgentSettingBusiness agentSettingBusiness,
            IHelper helper,
            ILogger<WindowsSecurityInformationSample> logger)
        {
            // Set the Class attributes.
            this.deviceGuardData = deviceGuardData;
            this.biosAttestationProcessor = biosAttestationProcessor;
            this.deviceSidExtractor = deviceSidExtractor;
            this.thirdPartyProviderExtractor = thirdPartyProviderExtractor;
            this.agentSettingBusiness = agentSettingBusiness;
            this.helper = helper;
            this.logger = logger;
        }

        
        /// <summary>
        /// Prepare Samples to send to device manager.
        /// </summary>
        /// <returns>Returns sample message.</returns>
        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            var sampleMessage = new SampleMessageEntity();
            try
            {
                var windowsSecurityInfoSample = new List<byte>();
                // The version starts at V3 and only moves up as optional fields are written, so
                // the header tells which fields are present. V3 means no SID, V4 or V5 means the
                // SID is included, and V6 adds the provider section after it.
                var sampleVersion = InterrogatorEnumerations.WindowsSecurityInformationSampleV3;

                //Sample Version
                windowsSecurityInfoSample.Add((byte)0);

                //Device guard is enabled or not.
                var isDeviceGuardEnabledBytes = BitConverter.GetBytes(this.deviceGuardData.IsDeviceGuardEnabled());
                windowsSecurityInfoSample.AddRange(isDeviceGuardEnabledBytes);

                var serverVersion = await this.helper.GetServerVersionAsync().ConfigureAwait(false);
                if (serverVersion.IsVersionGreaterThanOrEqualToUemPatch("26.2.0.0"))
                {
                    var domainComputerSid = await this.deviceSidExtractor.GetDomainComputerSidAsync().ConfigureAwait(false) ?? string.Empty;
                    WriteString(windowsSecurityInfoSample, domainComputerSid);
                    sampleVersion = InterrogatorEnumerations.WindowsSecurityInformationSampleV5;
                }
                else if (serverVersion.IsVersionGreaterThanOrEqualToUemPatch("25.06.0.5"))
                {
                    var domainComputerSid = await this.deviceSidExtractor.GetDomainComputerSidAsync().ConfigureAwait(false) ?? string.Empty;
                    WriteString(windowsSecurityInfoSample, domainComputerSid);
                    sampleVersion = InterrogatorEnumerations.WindowsSecurityInformationSampleV4;
                }
                else
                {
                    this.logger.LogInformation("Server version {ServerVersion} < 25.6.*.5, NOT including computer SID in sample for backward compatibility.", serverVersion);
                }

                // Third-party providers data
                try
                {
                    var providerConfigurations = await this.GetThirdPartyProviderConfigurationsAsync().ConfigureAwait(false);
                    // The provider section follows the SID field, so it is written only when the
                    // SID field is present.
                    if (providerConfigurations.Count > 0 && sampleVersion != InterrogatorEnumerations.WindowsSecurityInformationSampleV3)
                    {
                        // Extraction and serialization finish before anything is written. If
                        // either throws, the catch below leaves the buffer and the version
                        // untouched, and the sample continues without the provider section. The
                        // JSON is an array with one object per enabled provider, in the order the
                        // settings list was built.
                        var identifierData = this.thirdPartyProviderExtractor.GetThirdPartyProviderDetails(providerConfigurations);
                        var thirdPartyJson = JsonConvert.SerializeObject(identifierData);
                        WriteString(windowsSecurityInfoSample, thirdPartyJson);
                        sampleVersion = InterrogatorEnumerations.WindowsSecurityInformationSampleV6;
                    }
                    else
                    {
                        this.logger.LogInformation("No third-party providers are enabled for identifier collection, skipping third-party provider details.");
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Error collecting Vuln Defense (third-party provider) details. Continuing with remaining sample data.");
                }

                // Called after every field above has been written, with the whole buffer, so its
                // input already holds the version byte, flag, SID and provider section as
                // applicable.
                await this.biosAttestationProcessor.ProcessAsync(windowsSecurityInfoSample).ConfigureAwait(false);

                if (windowsSecurityInfoSample.Count > 0)
                {
                    sampleMessage.SampleMessage = windowsSecurityInfoSample.AddHeaderToSample(sampleVersion);
                }
            }
            catch (Exception exception)
            {
                // A failure outside the provider block yields an empty sample rather than a
                // partial one, and the error is logged.
                sampleMessage.SampleMessage = new byte[] { };
                this.logger.LogError(exception, "Error on creating Windows Security Information Sample");
            }

            return sampleMessage;
        }

        /// <summary>
        /// BinaryWriter writes a 7-bit encoded length prefix followed by the UTF-8 bytes, so "abc"
        /// becomes 0x03 0x61 0x62 0x63. Strings of 128 or more encoded bytes get a two-byte prefix.
        /// The flush before ToArray makes sure the writer's buffered bytes reach the stream.
        /// </summary>
        private static void WriteString(List<byte> target, string value)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(value ?? string.Empty);
                writer.Flush();
                target.AddRange(stream.ToArray());
            }
        }

        /// <summary>
        /// A provider is added only when its flag setting exists and parses as boolean true;
        /// bool.TryParse accepts "true" in any letter case. A missing or unparsable flag skips the
        /// provider. The registry path setting is optional: if it is absent, Registry is null, and
        /// the extractor later reports that provider with a null identifier.
        /// </summary>
        private static void AddProviderConfigurationIfEnabled(
            List<ThirdPartyProviderRegistryConfig> providerConfigurations,
            IDictionary<string, string> settings,
            string providerName,
            string shouldCollectKey,
            string registryPathKey)
        {
            if (settings.TryGetValue(shouldCollectKey, out var shouldCollectRaw) &&
                bool.TryParse(shouldCollectRaw, out var shouldCollect) &&
                shouldCollect)
            {
                settings.TryGetValue(registryPathKey, out var registryPath);
                providerConfigurations.Add(new ThirdPartyProviderRegistryConfig
                {
                    ThirdPartyProvider = providerName,
                    Registry = registryPath,
                });
            }
        }

        private async Task<List<ThirdPartyProviderRegistryConfig>> GetThirdPartyProviderConfigurationsAsync()
        {
            // The flag and path keys for all three providers are fetched in one settings call. The
            // list is then built in a fixed order, so it holds zero to three entries, and the
            // serialized array follows that order.
            var keys = new[]
            {
                "ShouldCollectCrowdStrikeIdentifierInfo",
                "CrowdStrikeRegistryPath",
                "ShouldCollectTenableIdentifierInfo",
                "TenableRegistryPath",
                "ShouldCollectMicrosoftDefenderIdentifierInfo",
                "MicrosoftDefenderRegistryPath",
            };

            var settings = await this.agentSettingBusiness.GetSettingsAsync(keys).ConfigureAwait(false);
            var providerConfigurations = new List<ThirdPartyProviderRegistryConfig>();

            AddProviderConfigurationIfEnabled(providerConfigurations, settings, "CrowdStrike", "ShouldCollectCrowdStrikeIdentifierInfo", "CrowdStrikeRegistryPath");
            AddProviderConfigurationIfEnabled(providerConfigurations, settings, "Tenable", "ShouldCollectTenableIdentifierInfo", "TenableRegistryPath");
            AddProviderConfigurationIfEnabled(providerConfigurations, settings, "MicrosoftDefenderAtp", "ShouldCollectMicrosoftDefenderIdentifierInfo", "MicrosoftDefenderRegistryPath");

            return providerConfigurations;
        }
    }
}
