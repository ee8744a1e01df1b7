/*
 * Schedules a recurring onboarding sample report and cancels it on reset. When the agent raises
 * Initialize_EnrolledStartup, the event handler registers ReportOnboardingSampleAsync with the
 * timer task to run from now and every 48 hours after. The returned id is kept in timerId, where 0
 * means nothing is scheduled. OnResetBusinessThreadsAsync unsubscribes that id and sets it back to
 * 0, so a later startup event can schedule again. A single-slot semaphore makes scheduling and
 * reset take turns, so the id is never read and written by both at once.
 */
namespace VELVEREN.Win32.TaskScheduler.Onboarding
{
    using System;
    using System.Reactive;
    using System.Reactive.Threading.Tasks;
    using System.Threading;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using Core.Provider.Onboarding;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.DeviceState;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using System.Reactive.Linq;

    public class OnboardingSampleReportingScheduler : Win32AgentEventSubscriberBase
    {
        private readonly ITimerTask timerTask;
        private readonly ILogger<OnboardingSampleReportingScheduler> logger;
        private readonly IOnboardingDetailProvider onboardingDetailProvider;
        private readonly IOnboardingSampleReporter onboardingSampleReporter;
        /// <summary>
        /// Id from the timer task; 0 means not scheduled, and any positive value is a live
        /// subscription.
        /// </summary>
        private int timerId;
        private IUnifiedHandler unifiedHandler;
        /// <summary>
        /// Count 1, max 1: lets only one of the schedule and reset paths touch timerId at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public OnboardingSampleReportingScheduler(
            IWin32TaskScheduler taskScheduler,
            ITimerTask timerTask,
            ILogger<OnboardingSampleReportingScheduler> logger,
            IOnboardingDetailProvider onboardingDetailProvider,
            IOnboardingSampleReporter onboardingSampleReporter,
            IUnifiedHandler unifiedHandler)
            : base(taskScheduler)
        {
            Enforce.NotNull(timerTask, nameof(timerTask));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(onboardingDetailProvider, nameof(onboardingDetailProvider));
            Enforce.NotNull(onboardingSampleReporter, nameof(onboardingSampleReporter));
            this.timerTask = timerTask;
            this.logger = logger;
            this.onboardingDetailProvider = onboardingDetailProvider;
            this.onboardingSampleReporter = onboardingSampleReporter;
            this.unifiedHandler = unifiedHandler;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            try
            {
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                // Other events return here; the finally block still releases the semaphore taken
                // above.
                if (agentContext.Event != Win32AgentEvent.Initialize_EnrolledStartup)
                {
                    return;
                }

                this.logger.LogInformation("Scheduling Onboarding Sample Reporting");
                // Skips a repeated startup event while a subscription is live, so only one timer
                // runs.
                if (this.timerId == 0)
                {
                    this.timerId = this.timerTask.SubscribeAsyncFromTime(EventKey.OnboardingSampleReportingScheduleKey, DateTimeOffset.UtcNow, recurrenceInterval: 48, Recurrence.Hours, actionMethod: this.ReportOnboardingSampleAsync);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception while scheduling Onboarding sample reporting scheduler.");
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        protected override async Task OnResetBusinessThreadsAsync()
        {
            // Cheap check outside the lock; it is repeated inside because a schedule or reset may
            // have run while waiting.
            if (this.timerId > 0)
            {
                try
                {
                    await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                    if (this.timerId > 0)
                    {
                        this.timerTask.Unsubscribe(this.timerId);
                        this.timerId = 0;
                    }
                }
                finally
                {
                    this.semaphoreSlim.Release();
                }
            }
        }

        #region Private Methods

        private async Task ReportOnboardingSampleAsync()
        {
            try
            {
                // A null detail means there is nothing to report, so nothing is sent this round
                // and the timer keeps running.
                var onboardingDetail = this.onboardingDetailProvider.GetOnboardingDetail();
                if (onboardingDetail != null)
                {
                    logger.LogInformation($"Reporting onboarding sample. OnboardingDetail: {{@onboardingDetail}}", onboardingDetail);
                    var uuid = await this.unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                    // Guid.Parse throws on a uuid that is not a GUID; like any other failure it is
                    // logged below, and the next 48-hour run tries again.
                    await this.onboardingSampleReporter.ReportOnboardingDetailSampleAsync(Guid.Parse(uuid), onboardingDetail).ConfigureAwait(false);
                }
                else
                {
                    logger.LogInformation("Onboarding detail is null or not available for this device. Skipping reporting onboarding sample.");
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Exception while reporting onboarding sample.");
            }
        }
        #endregion
    }
}
