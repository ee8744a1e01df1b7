/*
 * Schedules a migration of profile statuses for the active user, retried on a timer until it
 * succeeds. On Initialize_StartupDelayed, unless a timer is already registered, it reads the
 * IsProfileStatusMigrationRequired setting. Unless that setting says false, it registers
 * PerformMigrationAsync with the timer task at a 4-hour recurrence from a random interval. A
 * success unsubscribes the timer, while a failure leaves it to run again. A single-slot semaphore
 * makes scheduling and reset take turns over timerId.
 */
namespace VELVEREN.Win32.TaskScheduler.ProfileMigrationScheduler
{
    using System;
    using System.Reactive;
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using Core.Business;
    using VELVEREN.Win32.Utilities;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.DeviceManagementResources.Profiles;
    using System.Reactive.Threading.Tasks;
    using System.Threading.Tasks;
    using System.Threading;

    public class ProfileStatusMigrationScheduler : Win32AgentEventSubscriberBase, IProfileStatusMigrationScheduler
    {
        private readonly IProfileStatusMigration profileStatusMigration;
        private readonly IAgentSettingBusiness agentSettingsBusiness;
        private readonly ITimerTask timerTask;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly ILogger<ProfileStatusMigrationScheduler> logger;
        private int timerId;
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public ProfileStatusMigrationScheduler(
            IProfileStatusMigration profileStatusMigration,
            IAgentSettingBusiness agentSettingsBusiness,
            ITimerTask timerTask,
            IWin32TaskScheduler taskScheduler,
            IUserMapBusiness userMapBusiness,
            ILogger<ProfileStatusMigrationScheduler> logger)
            : base(taskScheduler)
        {
            this.logger = logger;
            this.timerTask = timerTask;
            this.userMapBusiness = userMapBusiness;
            this.profileStatusMigration = profileStatusMigration;
            this.agentSettingsBusiness = agentSettingsBusiness;
        }

        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // Only the delayed startup event schedules; a positive timerId means a subscription
            // already exists.
            if (agentContext.Event != Win32AgentEvent.Initialize_StartupDelayed || timerId > 0)
            {
                return;
            }

            try
            {
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                var settings = await this.agentSettingsBusiness.GetSettingsAsync("IsProfileStatusMigrationRequired").ConfigureAwait(false);
                // A missing setting counts as required, so migration is scheduled; only a value
                // Convert.ToBoolean reads as false stops it, and a value it cannot read throws and
                // is logged below.
                if (!(settings is null) && !Convert.ToBoolean(settings.Value))
                {
                    this.logger.LogDebug("Profile Status Migration not Required.");
                    return;
                }

                if (this.timerId == 0)
                {
                    this.logger.LogDebug($"Adding Profile Status Migration to Timer thread.");
                    // The id is kept so that reset and a successful run can unsubscribe it.
                    this.timerId = this.timerTask.SubscribeAsyncFromRandomInterval(EventKey.ProfileStatusMigration, 4, Recurrence.Hours, this.PerformMigrationAsync, 3600);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error while scheduling profile status migration.");
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        protected override async Task OnResetBusinessThreadsAsync()
        {
            if (this.timerId > 0)
            {
                try
                {
                    await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                    // Checked again under the lock, since a concurrent schedule or reset may have
                    // changed the id while waiting.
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

        private async Task PerformMigrationAsync()
        {
            try
            {
                var userSid = await this.userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                var status = await this.profileStatusMigration.PerformProfileStatusMigrationAsync(userSid).ConfigureAwait(false);
                // On success the timer is unsubscribed but timerId keeps its value, so a later
                // delayed startup event returns early and reset unsubscribes the same id again.
                if (status)
                {
                    this.timerTask.Unsubscribe(this.timerId);
                }
                else
                {
                    // On false the subscription stays, so the migration runs again at the next
                    // 4-hour recurrence.
                    this.logger.LogError("Profile status migration failed. Will be retried after 4 hours.");
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Profile status migration failed. Will be retried after 4 hours.");
            }
        }
    }
}
