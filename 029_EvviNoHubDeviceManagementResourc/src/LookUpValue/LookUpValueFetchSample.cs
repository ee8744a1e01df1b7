/*
 * Refreshes the cached lookup values from the server as a scheduled sample, but only while the
 * workflow feature flag is on. The work is handed to the lookup handler. The boolean result
 * reports whether the refresh call ran without throwing.
 */
namespace EvviNo.Hub.DeviceManagementResources.LookUpValue
{
    using System;
    using Microsoft.Extensions.Logging;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.Samples;

    public class LookUpValueFetchSample : ISample
    {
        #region private variables

        private readonly IFeatureHelper featureHelper;
        private readonly ILookUpValueHandler lookUpValueHandler;
        private readonly ILogger<LookUpValueFetchSample> logger;

        #endregion

        public LookUpValueFetchSample(IFeatureHelper featureHelper, ILookUpValueHandler lookUpValueHandler, ILogger<LookUpValueFetchSample> logger)
        {
            this.featureHelper = featureHelper;
            this.lookUpValueHandler = lookUpValueHandler;
            this.logger = logger;
        }

        public async Task<bool> SendSampleAsync()
        {
            // A missing WORKFLOW key counts as disabled, because the default passed here is false.
            if (!this.featureHelper.GetFeatureKeyValue("WORKFLOW", false))
            {
                logger.LogDebug("Look-up value fetch sample skipped: Workflow feature is disabled.");
                return false;
            }

            try
            {
                // The handler's refresh logs and swallows its own failures, so true means the call
                // finished, not that any values arrived.
                await this.lookUpValueHandler.UpdateLookUpValuesAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to update look-up values.");
                return false;
            }
        }
    }
}
