/*
 * Implements a sample that refreshes enrollment-related state in three awaited steps. It fetches
 * and saves all agent settings from the settings endpoint, then refreshes the VIDM configuration,
 * then checks the catalog enabled state. SendSampleAsync reports true only when all three steps
 * finish without an exception.
 */
using VELVEREN.Win32.Unified.Hub.EnrollmentMode;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Business.Utilities;

namespace EvviNo.WUA.DorriVel.EnrollmentMode
{
    /// <summary>
    /// custom sample to test enrollment mode fetch
    /// </summary>
    public class CustomSampleForEnrollmentModeFetchSample : ISample
    {
        private readonly IAgentSettingsHandler agentSettingsHandler;
        private readonly IHandleEnrollmentMode enrollmentModeHandler;
        private readonly IWs1CatalogHelper ws1CatalogHelper;
        private readonly ILogger<CustomSampleForEnrollmentModeFetchSample> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomSampleForEnrollmentModeFetchSample"/> class.
        /// </summary>
        public CustomSampleForEnrollmentModeFetchSample(IAgentSettingsHandler agentSettingsHandler,
                IHandleEnrollmentMode enrollmentModeHandler,
                IWs1CatalogHelper ws1CatalogHelper,
                ILogger<CustomSampleForEnrollmentModeFetchSample> logger)
        {
            this.agentSettingsHandler = agentSettingsHandler;
            this.enrollmentModeHandler = enrollmentModeHandler;
            this.ws1CatalogHelper = ws1CatalogHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                // The steps run strictly in sequence. An exception in any step skips the remaining
                // ones, and the catch below turns it into a false result.
                await this.agentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync().ConfigureAwait(false);
                await this.enrollmentModeHandler.RefreshVidmConfigurationAsync().ConfigureAwait(false);
                await this.ws1CatalogHelper.CheckAndHandleCatalogEnabledAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged rather than rethrown, so callers see only the boolean.
                this.logger.LogError(ex, "Custom sample for enrollment mode fetch failed.");
                return false;
            }
        }
    }
}
