/*
 * Reacts to agent events by scheduling a daily SFD details report when unified app sampling is
 * enabled. For each event delivered by the base subscriber, it checks the sampling flag. If the
 * flag is set, it registers sfdDetailsHandler.SendInstalledSfdDetailsAsync with the timer under
 * the SFDVantageAppSampleCollection key. The event's type is never inspected, so every delivered
 * event repeats the check and the subscription.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.UnifiedAppSample;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Business.Events.SfdDetails;
using EvviNo.Hub.Win32Agent.Common;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.SFD
{
    /// <inheritdoc />
    public class SfdAgentSampleReportingScheduler : Win32AgentEventSubscriberBase
    {
        private readonly ITimerTask timerTask;
        private readonly ISfdDetailsHandler sfdDetailsHandler;
        private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;
        private readonly ILogger<SfdAgentSampleReportingScheduler> logger;

        /// <inheritdoc />
        public SfdAgentSampleReportingScheduler(
            IWin32TaskScheduler taskScheduler,
            ITimerTask timerTask,
            ISfdDetailsHandler sfdDetailsHandler,
            IUnifiedAppSampleUtility unifiedAppSampleUtility,
            ILogger<SfdAgentSampleReportingScheduler> logger)
            : base(taskScheduler)
        {
            this.timerTask = timerTask;
            this.sfdDetailsHandler = sfdDetailsHandler;
            this.unifiedAppSampleUtility = unifiedAppSampleUtility;
            this.logger = logger;
        }

        /// <inheritdoc />
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // When sampling is disabled nothing is scheduled, and this method does not remove any
            // subscription made earlier.
            if (await this.unifiedAppSampleUtility.IsUnifiedAppSamplingEnabledAsync().ConfigureAwait(false))
            {
                // The first run is UTC now plus 60 seconds; the repeat is described by Daily
                // recurrence with interval 60, a pair that the timer task interprets.
                this.timerTask.SubscribeAsyncFromTime(
                    EventKey.SFDVantageAppSampleCollection,
                    dateTime: DateTimeOffset.UtcNow.AddSeconds(60),
                    recurrenceInterval: 60,
                    recurrence: Recurrence.Daily,
                    this.sfdDetailsHandler.SendInstalledSfdDetailsAsync);
            }
        }
    }
}
