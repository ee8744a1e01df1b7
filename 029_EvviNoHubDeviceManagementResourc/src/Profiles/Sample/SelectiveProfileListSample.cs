/*
 * Sends the selective profile status sample through the profile status reporter, but only when the
 * WORKFLOW or DSM feature flag is on. SendSampleAsync reports the outcome as a bool instead of
 * throwing: true after the reporter finishes, and false when both flags are off or when anything
 * fails.
 */
using VELVEREN.Win32.NortaRia.Profiles;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Profiles.Sample
{
    /// <summary>
    /// SelectiveProfileListSample.
    /// </summary>
    /// <seealso cref="ISample" />
    public class SelectiveProfileListSample : ISample
    {
        private readonly IProfileStatusReporter profileStatusReporter;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<SelectiveProfileListSample> logger;

        /// <summary>
        /// initializes a new instance of the <see cref="SelectiveProfileListSample"/> class.
        /// </summary>
        /// <param name="profileStatusReporter">The profile status reporter.</param>
        /// <param name="featureHelper">The feature helper.</param>
        /// <param name="logger">The logger.</param>
        public SelectiveProfileListSample(IProfileStatusReporter profileStatusReporter, IFeatureHelper featureHelper, ILogger<SelectiveProfileListSample> logger)
        {
            this.profileStatusReporter = profileStatusReporter;
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Implementation of send sample method.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                // Both flags default to false when the feature key is absent, so a device with
                // neither key configured skips the sample.
                var isWorkflowEnabled = featureHelper.GetFeatureKeyValue("WORKFLOW", false);
                var isDsmEnabled = featureHelper.GetFeatureKeyValue("DSM", false);

                // Either flag alone is enough; only the case where both are off returns early
                // without calling the reporter.
                if (!isWorkflowEnabled && !isDsmEnabled)
                {
                    logger.LogDebug("Selective profile sample skipped: Workflow and DSM features are disabled.");
                    return false;
                }

                await profileStatusReporter.SendSelectiveProfileStatusSampleAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception exception)
            {
                // Any exception from the flag lookups or the reporter is logged and turned into
                // false, so callers never see it.
                logger.LogError(exception, "Failed to send selective profile list sample.");
                return false;
            }
        }
    }
}
