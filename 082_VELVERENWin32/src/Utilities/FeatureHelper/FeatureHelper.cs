using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Business;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.FeatureHelper
{
    /// <summary>
    /// The agent's feature switches: local ones in HKLM\SOFTWARE\LANVAREN\Feature, the SFD agent's in its
    /// own feature store, the server's among the agent settings, and the resource types that DSM
    /// handles (recorded under HKLM\SOFTWARE\LANVAREN\DSM).
    /// </summary>
    public class FeatureHelper : IFeatureHelper
    {
        public const string SfdFeatureBaseRegKey = @"Software\LanvaRenMDM\AppDeploymentAgent\Common\{00000000-0000-0000-0000-000000000000}";
        public const string DsmRegKey = "SOFTWARE\\LANVAREN\\DSM";

        private readonly IFeatureHelperInternal featureHelperInternal;
        private readonly IRegistryManager registryManager;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<FeatureHelper> logger;

        public FeatureHelper(IFeatureHelperInternal featureHelperInternal, IRegistryManager registryManager, IAgentSettingBusiness agentSettingBusiness, ILogger<FeatureHelper> logger)
        {
            this.featureHelperInternal = featureHelperInternal;
            this.registryManager = registryManager;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Whether the server enabled the feature for this device (its "EnabledFeatureFlags" setting).
        /// </summary>
        public Task<bool> IsFeatureEnabledAsync(string featureKey) => agentSettingBusiness.IsServerFeatureEnabledAsync(featureKey);

        /// <summary>
        /// Whether the local feature value is set (absent is off).
        /// </summary>
        public bool IsFeatureEnabled(string featureKey) => GetFeatureKeyValue(featureKey, false);

        public bool GetFeatureKeyValue(string featureKey, bool defaultValue = false) => featureHelperInternal.GetFeatureKeyValue(featureKey, defaultValue);

        public T GetFeatureKeyValue<T>(string featureKey, T defaultValue) => featureHelperInternal.GetFeatureKeyValue(featureKey, defaultValue);

        public bool TryGetFeatureKeyValue<T>(string featureKey, out T value) => featureHelperInternal.TryGetFeatureKeyValue(featureKey, out value);

        public T GetSfdFeatureKeyValue<T>(string featureKey, T defaultValue) => featureHelperInternal.GetFeatureKeyValue(SfdFeatureBaseRegKey, featureKey, defaultValue);

        public bool SetSfdFeatureKeyValue(string featureKey, object value) => featureHelperInternal.SetFeatureKeyValue(SfdFeatureBaseRegKey, featureKey, value);

        /// <summary>
        /// A diagnostic mode number kept as a feature value (0 when absent).
        /// </summary>
        public int GetFeatureModeValue(string featureModeKey) => featureHelperInternal.GetFeatureKeyValue(featureModeKey, 0);

        public bool SetFeatureKeyValue(string featureKey, object value) => featureHelperInternal.SetFeatureKeyValue(featureKey, value);

        /// <summary>
        /// Whether the agent's DSM handles the type (the "DsmSupportedTypes" list it records).
        /// </summary>
        public bool IsSupportedTypeOnDsm(ResourceType resourceType) => ReadDsmTypes(RegistryConstant.DsmSupportedTypes).Contains(resourceType);

        /// <summary>
        /// Whether the server serves the type through DSM (the "DsmServerSupportedTypes" list the agent records).
        /// </summary>
        public bool IsResourceTypeSupportedOnServer(ResourceType resourceType) => ReadDsmTypes(RegistryConstant.DsmServerSupportedTypes).Contains(resourceType);

        /// <summary>
        /// Hands the server's "SfdRefreshContentManifest" feature on to the SFD agent, which reads it among the local feature values.
        /// </summary>
        public async Task SetSfdRefreshContentManifestFeatureFlagAsync()
        {
            var enabled = await IsFeatureEnabledAsync(FeatureConstant.SfdRefreshContentManifest).ConfigureAwait(false);
            SetFeatureKeyValue(FeatureConstant.SfdRefreshContentManifest, enabled);
        }

        private ICollection<ResourceType> ReadDsmTypes(string valueName)
        {
            try
            {
                var json = registryManager.GetValue<string>(DsmRegKey, valueName);
                return string.IsNullOrWhiteSpace(json)
                    ? new List<ResourceType>()
                    : JsonConvert.DeserializeObject<List<ResourceType>>(json) ?? new List<ResourceType>();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to read {valueName}.", valueName);
                return new List<ResourceType>();
            }
        }
    }
}
