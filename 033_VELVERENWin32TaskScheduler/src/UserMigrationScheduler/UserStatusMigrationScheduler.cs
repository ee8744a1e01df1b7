/*
 * Schedules a one-time user status migration when the agent reports a check-in in progress, unless
 * the "IsUserStatusMigrated" agent setting already converts to true. The migration runs through
 * the timer task. UnSubscribeTimer is passed to the handler as its callback, and a true result or
 * a reset of business threads removes the timer subscription and clears timerId. A single-slot
 * semaphore keeps scheduling and unsubscribing from interleaving.
 */
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.WUA.DorriVel.UserStatusMigration;

namespace VELVEREN.Win32.TaskScheduler.UserMigrationScheduler
{
    public class UserStatusMigrationScheduler : Win32AgentEventSubscriberBase
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUserStatusMigrationHandler userStatusMigrationHandler;
        private readonly ILogger<UserStatusMigrationScheduler> logger;
        private readonly ITimerTask timerTask;
        private readonly SemaphoreSlim semaphoreSlim = new(1, 1);

        /// <summary>
        /// Zero means no migration timer is subscribed; a positive value is the id returned by
        /// SubscribeAsyncFromTime.
        /// </summary>
        private int timerId = 0;

        public UserStatusMigrationScheduler(IAgentSettingBusiness agentSettingBusiness, IUserStatusMigrationHandler userStatusMigrationHandler, ITimerTask timerTask, IWin32TaskScheduler taskScheduler, ILogger<UserStatusMigrationScheduler> logger) : base(taskScheduler)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.userStatusMigrationHandler = userStatusMigrationHandler;
            this.timerTask = timerTask;
            this.logger = logger;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // Unlocked pre-check: events other than CheckinInProgress, or an already subscribed
            // timer, do nothing.
            if (agentContext.Event != Win32AgentEvent.CheckinInProgress || timerId > 0)
            {
                return;
            }
            try
            {
                await semaphoreSlim.WaitAsync().ConfigureAwait(false);
                // Get IsUserStatusMigrated from the agent settings
                var agentSettings = await agentSettingBusiness.GetSettingsAsync("IsUserStatusMigrated").ConfigureAwait(false);
                if (agentSettings != null)
                {
                    // A Value that converts to true returns here, and the finally still releases
                    // the semaphore; a Value that cannot be converted throws and is logged below.
                    if (Convert.ToBoolean(agentSettings.Value))
                    {
                        logger.LogDebug("User Status migration is already performed.");
                        return;
                    }
                }

                // Re-checked under the semaphore because another check-in may have subscribed
                // after the unlocked test above.
                if (timerId == 0)
                {
                    logger.LogDebug("Adding User Status migration to Timer thread.");
                    // The first run is five minutes after this check-in, e.g. an event at 09:00
                    // schedules 09:05.
                    timerId = timerTask.SubscribeAsyncFromTime(
                         EventKey.UserStatusMigrationTask,
                         DateTime.Now.AddMinutes(5),
                         1,
                         Recurrence.NumberOfRepeats,
                         () => userStatusMigrationHandler.PerformMigrationAsync(UnSubscribeTimer));
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while scheduling user status migration job.");
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        protected override Task OnResetBusinessThreadsAsync()
        {
            UnSubscribeTimer(true);
            return Task.CompletedTask;
        }

        private void UnSubscribeTimer(bool success)
        {
            if (!success)
            {
                return;
            }

            if (timerId > 0)
            {
                try
                {
                    // Blocking wait, because this method is synchronous; the inner test repeats
                    // the outer one because the id may change while waiting.
                    semaphoreSlim.Wait();
                    if (timerId > 0)
                    {
                        timerTask.Unsubscribe(timerId);
                        timerId = 0;
                    }
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            }
        }
    }
}
