/*
 * Decides whether the scheduled baseline V2 report goes out: when the baseline helper says
 * baselines cannot be applied without a user session, it logs at debug level and reports false;
 * otherwise it hands the reporter the scheduled sample source name and reports true.
 */
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using static EvviNo.Hub.Common.Constants;

namespace VELVEREN.Win32.AgentHandler.BaselineV2Sample
{
    /// <summary>
    /// Sends the baseline V2 samples when baselines can be applied without a user session.
    /// Returns true if the samples were sent.
    /// </summary>
    public class BaselineV2Sample : ISample
    {
        private readonly IBaselineHelper baselineHelper;
        private readonly IBaselineSampleV2Reporter baselineSampleV2Reporter;
        private readonly ILogger<BaselineV2Sample> logger;

        public BaselineV2Sample(IBaselineHelper baselineHelper, IBaselineSampleV2Reporter baselineSampleV2Reporter, ILogger<BaselineV2Sample> logger)
        {
            this.baselineHelper = baselineHelper;
            this.baselineSampleV2Reporter = baselineSampleV2Reporter;
            this.logger = logger;
        }

        public async Task<bool> SendSampleAsync()
        {
            // The helper check runs before any reporter call, so a disabled state sends nothing at
            // all.
            if (!await baselineHelper.CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(false))
            {
                logger.LogDebug("Baseline V2 sample skipped: Baseline NoUser FF is disabled.");
                return false;
            }

            // The source is passed as the enum member's name string, not its number; true
            // afterwards only means this call returned without throwing, since no result from the
            // reporter is inspected.
            await baselineSampleV2Reporter.SendBaselineSamples(BaselineSampleSource.ScheduledSample.ToString(), false).ConfigureAwait(false);
            return true;
        }
    }
}
