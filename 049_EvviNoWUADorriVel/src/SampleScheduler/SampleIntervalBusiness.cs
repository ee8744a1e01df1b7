/*
 * Works out the sampling interval for a sample type by trying, in order, a local override config
 * value, then an agent setting under the type's mapped key, then a fixed per-type table, and
 * finally a shared default read from the "Win32DataSampleInterval" setting. At each of the first
 * two stages a value of 0 counts as "not set" and moves the lookup on to the next stage. The
 * default is kept in a static field after its first successful read, so later calls from any
 * instance reuse it without querying settings again.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.Utilities.OverrideConfig;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;

namespace EvviNo.WUA.DorriVel.SampleScheduler
{
    public class SampleIntervalBusiness : ISampleIntervalBusiness
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IOverrideConfig overrideConfig;
        private readonly ILogger<SampleIntervalBusiness> logger;


        public SampleIntervalBusiness(IAgentSettingBusiness agentSettingBusiness,
            IOverrideConfig overrideConfig, ILogger<SampleIntervalBusiness> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(overrideConfig, nameof(overrideConfig));
            Enforce.NotNull(logger, nameof(logger));

            this.agentSettingBusiness = agentSettingBusiness;
            this.overrideConfig = overrideConfig;
            this.logger = logger;
        }

        /// <summary>
        /// Example: UnmanagedDevice has no key mapping, so it returns 1440 with no config or
        /// setting lookups. Bios has a mapping; if its override and setting are both 0 and it has
        /// no CustomIntervals entry, it falls through to the shared default.
        /// </summary>
        public async Task<int> GetSampleIntervalAsync(SampleType sampleType)
        {
            if (SampleKeyMappings.TryGetValue(sampleType, out var sampleKey))
            {
                // 0 is both the fallback and the "unset" marker, so an override explicitly
                // configured as 0 cannot be told apart from a missing one and falls through. Any
                // other value, including a negative one, is returned as it is.
                var configOverrideSampleInterval = overrideConfig.GetValue(sampleKey, 0);
                if (configOverrideSampleInterval != 0)
                {
                    logger.LogDebug("The config override value {config} for sample interval found for sample : {sampleType} ", configOverrideSampleInterval, sampleType);
                    return configOverrideSampleInterval;
                }

                // Only 0 is treated as unset here as well, so a negative setting value is returned
                // unchanged rather than replaced by the default.
                var settingSampleInterval = await agentSettingBusiness.GetSettingAsync(sampleKey, 0).ConfigureAwait(false);
                if (settingSampleInterval != 0)
                {
                    return settingSampleInterval;
                }
            }

            // Reached for types with no key mapping, and for mapped types whose override and
            // setting were both 0.
            if (CustomIntervals.TryGetValue(sampleType, out var customSampleInterval))
            {
                return customSampleInterval;
            }
            
            // 0 means the default has not been loaded yet. After the first load it is always
            // positive, so this branch is skipped from then on.
            if (defaultInterval == 0)
            {
                defaultInterval = await agentSettingBusiness.GetSettingAsync("Win32DataSampleInterval", 360).ConfigureAwait(false);
                // A setting of 0 or below is replaced by 360. For example, a stored -5 becomes
                // 360.
                defaultInterval = defaultInterval > 0 ? defaultInterval : 360;
            }
            
            return defaultInterval;
        }

        private static readonly Dictionary<SampleType, int> CustomIntervals = new()
        {
            [SampleType.UnmanagedDevice] = 1440,
            [SampleType.PrinterInventoryWatson] = 240,
            [SampleType.AppwizCplDirectoryUpdate] = 1440

        };

        /// <summary>
        /// Several types share a key: Memory and CustomAttributeSample share one, and the two
        /// update-policy types share another. Types that share a key always resolve to the same
        /// interval. Three keys come from the names of interrogator enum values.
        /// </summary>
        private static readonly Dictionary<SampleType, string> SampleKeyMappings = new()
        {
            [SampleType.Oem] = "OEMUpdateSample",
            [SampleType.Bios] = "BiosSample",
            [SampleType.CertificatesSample] = InterrogatorEnumerations.CertificateSample.ToString(),
            [SampleType.CustomAttributeSample] = "CustomAttributeSample",
            [SampleType.DiskEncryption] = "DiskEncryptionSample",
            [SampleType.UnmanagedAppList] = "UnmanagedAppListSample",
            [SampleType.BaselineReport] = "BaselineReportSample",
            [SampleType.Usage] = InterrogatorEnumerations.UsageInterrogator.ToString(),
            [SampleType.WindowsCertificates] = "CertificateListSampleInterval",
            [SampleType.WindowsFeatures] = InterrogatorEnumerations.WindowsFeatureSample.ToString(),
            [SampleType.WindowsUpdatePolicyInterval] = "WindowsUpdatesPolicyInterval",
            [SampleType.Memory] = "CustomAttributeSample",
            [SampleType.LookupValue] = "LookUpValueFetch",
            [SampleType.Script] = "ScriptSample",
            [SampleType.InventoriedApplicationsUpdatePolicyInterval] = "WindowsUpdatesPolicyInterval",
            [SampleType.WindowsServerFeatureInterval] = "WindowsServerFeaturesSampleInterval",
            [SampleType.WindowsServicesInterval] = "WindowsServicesSampleInterval",
            [SampleType.AiSensor] = "SensorSyncInterval",
            [SampleType.BaselineV2] = "BaselineSampleV2Interval"
        };
        
        /// <summary>
        /// Static, so the cached default is shared by every instance in the process.
        /// </summary>
        private static int defaultInterval = 0;
    }
}
