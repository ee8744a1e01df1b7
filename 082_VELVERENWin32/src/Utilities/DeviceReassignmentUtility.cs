using System.Threading.Tasks;
using Core.Business;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Reassignment;
using VELVEREN.Win32.Utilities.FeatureHelper;

namespace VELVEREN.Win32.Utilities
{
    public interface IDeviceReassignmentUtility
    {
        /// <summary>True when device reassignment is on both on the server and on the device.</summary>
        Task<bool> MultiUserCapableAsync();

        /// <summary>True when the device is capable and operates in multi-user mode.</summary>
        Task<bool> MultiUserEnabledAsync();

        /// <summary>Whether the server paused device reassignment.</summary>
        Task<bool> GetReassignmentPausedStatusAsync();

        /// <summary>Puts the device in multi-user mode; false when it could not be saved.</summary>
        Task<bool> SetMultiUserModeAsync();

        /// <summary>The reassignment feature flags, or null when they could not be read.</summary>
        Task<ReassignmentFeatureFlagsContext> GetReassignmentFeatureFlagsContextAsync();
    }

    /// <summary>
    /// Multi-user and reassignment state of the device, from the feature flags and the agent settings.
    /// </summary>
    public class DeviceReassignmentUtility : IDeviceReassignmentUtility
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<DeviceReassignmentUtility> logger;

        public DeviceReassignmentUtility(IFeatureHelper featureHelper, IAgentSettingBusiness agentSettingBusiness, ILogger<DeviceReassignmentUtility> logger)
        {
            this.featureHelper = featureHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        public async Task<bool> MultiUserCapableAsync()
        {
            var flags = await GetReassignmentFeatureFlagsContextAsync().ConfigureAwait(false);
            return flags != null && flags.IsServerSideDeviceReassignmentFFEnabled && flags.IsClientSideDeviceReassignmentFFEnabled;
        }

        public async Task<bool> MultiUserEnabledAsync()
        {
            return await MultiUserCapableAsync().ConfigureAwait(false)
                && await agentSettingBusiness.GetSettingAsync(AgentSettingKeys.IsMultiUserDevice, false).ConfigureAwait(false);
        }

        public Task<bool> GetReassignmentPausedStatusAsync()
        {
            return agentSettingBusiness.GetSettingAsync(AgentSettingKeys.IsDeviceReassignmentPaused, false);
        }

        public async Task<bool> SetMultiUserModeAsync()
        {
            var saved = await agentSettingBusiness.SetSettingAsync(AgentSettingKeys.IsMultiUserDevice, true).ConfigureAwait(false);
            logger.LogInformation("Multi-user mode set: {saved}", saved);
            return saved;
        }

        public async Task<ReassignmentFeatureFlagsContext> GetReassignmentFeatureFlagsContextAsync()
        {
            try
            {
                return new ReassignmentFeatureFlagsContext
                {
                    IsServerSideDeviceReassignmentFFEnabled = await featureHelper.IsFeatureEnabledAsync(FeatureConstant.WindowsDeviceReassignmentFeatureFlag).ConfigureAwait(false),
                    IsClientSideDeviceReassignmentFFEnabled = featureHelper.IsFeatureEnabled(FeatureConstant.WindowsDeviceReassignmentFeatureFlag),
                    IsMultiUserFeatureEnabled = await featureHelper.IsFeatureEnabledAsync(FeatureConstant.MultiUserPhase1EnrollmentSupportFeatureFlag).ConfigureAwait(false),
                };
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Failed to read the reassignment feature flags.");
                return null;
            }
        }
    }
}
