/*
 * Reports whether targeted system updates may run. It requires both a server-side feature flag,
 * read through the agent settings business layer, and a local device feature flag, read from the
 * feature helper. Any failure in either lookup is logged and treated as disabled.
 */
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Business;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.TSU
{
    /// <summary>
    /// Targeted system update Feature flag check
    /// </summary>
    public class TargetedSystemUpdateUtility : ITargetedSystemUpdateUtility
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<TargetedSystemUpdateUtility> logger;

        /// <summary>
        /// Targeted system update class constructor
        /// </summary>
        /// <param name="featureHelper">Implementation of feature flag helper</param>
        /// <param name="agentSettingBusiness">Interface to DB to store settings values</param>
        /// <param name="logger">logger</param>
        public TargetedSystemUpdateUtility(
            IFeatureHelper featureHelper,
            IAgentSettingBusiness agentSettingBusiness,
            ILogger<TargetedSystemUpdateUtility> logger)
        {
            this.featureHelper = featureHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }
       
        /// <summary>
        /// Check if targeted system update is enabled at Device or Console or both level.
        /// </summary>
        /// <returns>true if targeted system update is enabled in both Device and Console false else</returns>
        public async Task<bool> IsTargetedSystemUpdateEnabledAsync()
        {
            try
            {
                // The server flag is awaited first, so if this call throws, the device flag is
                // never read and the method falls through to return false.
                var isConsoleUpdateFFEnabled = await agentSettingBusiness
                .IsServerFeatureEnabledAsync("WindowsUpdatesEmergencyPatchFeatureFlag")
                .ConfigureAwait(false);

                // The second argument is the value used when the device flag has no entry, so an
                // absent key counts as disabled.
                var isDeviceUpdateFFEnabled = featureHelper.GetFeatureKeyValue(
                    "TargetedSystemUpdateFeatureFlag", false);

                logger.LogDebug("Targeted system update FF on Hub : {HubFF} and Server : {ServerFF}", isDeviceUpdateFFEnabled, isConsoleUpdateFFEnabled);

                // Both flags must be true; for example, device true and server false gives false.
                return isDeviceUpdateFFEnabled && isConsoleUpdateFFEnabled;
            }
            catch (System.Exception e)
            {
                logger.LogError(e, "Unable to obtain FF status for targeted system updates.");
            }

            // Reached only after an exception has been logged.
            return false;
        }
    }
}
