/*
 * Decides whether applications should be tracked through ExAppStatus events by checking three
 * feature flags in a fixed order: a local SFD setting, a workflow feature flag, and a server-side
 * setting. The checks short-circuit, so a later flag is queried only when every earlier one is on.
 * Each disabled flag is logged by name before false is returned, and true comes back only when all
 * three are enabled.
 */
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Business;

namespace EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider
{
    public class HubCacheFFCheck : IHubCacheFFCheck
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly ILogger<HubCacheFFCheck> logger;

        public HubCacheFFCheck(
            IFeatureHelper featureHelper,
            IAgentSettingsProvider agentSettingsProvider,
            ILogger<HubCacheFFCheck> logger)
        {
            this.featureHelper = featureHelper;
            this.agentSettingsProvider = agentSettingsProvider;
            this.logger = logger;
        }

        public async Task<bool> IsExAppStatusEventsEnabledAsync()
        {
            // This is a synchronous read that passes false as the default value, unlike the two
            // awaited checks that follow.
            var sfdFlag = this.featureHelper.GetSfdFeatureKeyValue<bool>("Feature.ExtendedAppStatus", false);
            if (!sfdFlag)
            {
                logger.LogInformation( "SFD feature flag {FeatureFlagName} is not enabled, cannot subscribe to ExAppStatus events.", "Feature.ExtendedAppStatus");
                return false;
            }

            bool isWorkflowAppHCFIntegrationFeatureFlagEnabled = await featureHelper.IsFeatureEnabledAsync("WorkflowAppHCFIntegrationFeatureFlag").ConfigureAwait(false);
            if (!isWorkflowAppHCFIntegrationFeatureFlagEnabled)
            {
                logger.LogInformation( "Workflow feature flag {FeatureFlagName} is not enabled, cannot subscribe to ExAppStatus events.", "WorkflowAppHCFIntegrationFeatureFlag");
                return false;
            }

            // This check runs last, so the server setting is only consulted when both local flags
            // are already on.
            bool isServerFFEnabled = await agentSettingsProvider.IsServerFeatureEnabledAsync("WindowsHubCacheEventsForAppInstallFeatureFlag").ConfigureAwait(false);
            if (!isServerFFEnabled)
            {
                logger.LogInformation( "Server side feature flag {FeatureFlagName} is not enabled, cannot subscribe to ExAppStatus events.", "WindowsHubCacheEventsForAppInstallFeatureFlag");
                return false;
            }

            logger.LogInformation( "All required feature flags are enabled. tracking applications via ExAppStatus events.");

            return true;
        }
    }
}
