/*
 * Retries saving agent settings that are still marked as pending. On a ConfigurationChangedEvent
 * it reads the stored IsAgentSettingsPending flag, and if that flag is true it subscribes a timer
 * job that fetches and saves all agent settings. After each run, the job rechecks the flag and
 * reschedules itself with a growing delay, for at most four runs in total. The event handler, the
 * reset handler and the timer callback share subscriptionId and attemptsLeft, and they change both
 * only while holding the semaphore.
 */
namespace VELVEREN.Win32.TaskScheduler.AgentSettingsChanged
{
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using VELVEREN.Win32.Utilities;
    using Core.Business;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Monitor pending agent settings in device agent DB that arrived not able to be save via the settings changed watcher.
    /// </summary>
    public class PendingAgentSettingsMonitor : Win32AgentEventSubscriberBase
    {
        /// <summary>
        /// Agent setting business instance.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// AgentSettings reader instance.
        /// </summary>
        private readonly IAgentSettingsHandler agentSettingsHandler;

        private readonly ILogger<PendingAgentSettingsMonitor> logger;

        /// <summary>
        /// Binary semaphore (initial 1, max 1) that serializes access to subscriptionId and
        /// attemptsLeft across concurrent event, reset and timer callbacks.
        /// </summary>
        private readonly SemaphoreSlim lockObject;

        /// <summary>
        /// TimerTask of the VELVEREN WinAgent.
        /// </summary>
        private readonly ITimerTask timerTask;

        /// <summary>
        /// Counts down once per run and is reset to 4 whenever no further run is scheduled.
        /// </summary>
        private int attemptsLeft;

        /// <summary>
        /// Zero means no run is scheduled. A positive id means a run is already scheduled, which
        /// blocks new scheduling until the id is cleared.
        /// </summary>
        private int subscriptionId;

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingAgentSettingsMonitor"/> class.
        /// </summary>
        /// <param name="agentSettingBusiness">AgentSetting business instance.</param>
        /// <param name="timerTask">TimerTask instance.</param>
        /// <param name="agentSettingsHandler">AgentSettings reader instance.</param>
        /// <param name="logger">Logger instance.</param>
        /// <param name="taskScheduler">Task scheduler instance.</param>
        public PendingAgentSettingsMonitor(
            IAgentSettingBusiness agentSettingBusiness,
            ITimerTask timerTask,
            IAgentSettingsHandler agentSettingsHandler,
            ILogger<PendingAgentSettingsMonitor> logger,
            IWin32TaskScheduler taskScheduler)
            : base(taskScheduler)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(timerTask, nameof(timerTask));
            Enforce.NotNull(agentSettingsHandler, nameof(agentSettingsHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.subscriptionId = 0;
            this.attemptsLeft = 4;
            this.lockObject = new SemaphoreSlim(1, 1);
            this.agentSettingsHandler = agentSettingsHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.timerTask = timerTask;
            this.logger = logger;
        }

        /// <inheritdoc/>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            // A cheap check done without taking the lock: a run is already scheduled, or the event
            // is not a configuration change.
            if (this.subscriptionId > 0 || agentContext.Event != Win32AgentEvent.ConfigurationChangedEvent)
            {
                return;
            }

            try
            {
                await this.lockObject.WaitAsync().ConfigureAwait(false);
                bool isAgentSettingsPending = await this.agentSettingBusiness.GetSettingAsync("IsAgentSettingsPending", false).ConfigureAwait(false);

                if (isAgentSettingsPending)
                {
                    // The first run is subscribed without a start time, so it runs immediately.
                    // Later runs are delayed by ExecuteAsync.
                    this.subscriptionId = this.timerTask.Subscribe(
                            EventKey.Execute_Pending_Agent_Settings_Monitor,
                            recurrenceInterval: 0,
                            recurrence: Recurrence.EveryTimeSpan,
                            this.ExecuteAsync);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception while scheduling pending agent settings monitor.");
                // The finally block still releases the semaphore on this path.
                return;
            }
            finally
            {
                this.lockObject.Release();
            }
        }

        /// <inheritdoc/>
        protected override async Task OnResetBusinessThreadsAsync()
        {
            // Checks once outside the lock and again inside it, because ExecuteAsync may clear the
            // id between the two checks.
            if (this.subscriptionId > 0)
            {
                try
                {
                    await this.lockObject.WaitAsync().ConfigureAwait(false);
                    if (this.subscriptionId > 0)
                    {
                        this.timerTask.Unsubscribe(this.subscriptionId);
                        this.subscriptionId = 0;
                        // Restoring the counter means the next configuration change starts a full
                        // new cycle of four runs.
                        this.attemptsLeft = 4;
                    }
                }
                finally
                {
                    this.lockObject.Release();
                }
            }
        }

        /// <summary>
        /// The fetch and flag read run outside the lock. Only the bookkeeping that follows them
        /// runs inside it.
        /// </summary>
        private async Task ExecuteAsync()
        {
            // fetch the agent settings, retrying at growing intervals for a maximum of 4 attempts
            await this.agentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync().ConfigureAwait(false);
            // Removes every subscription under this key, so the current subscription cannot fire
            // again before the rescheduling decision.
            this.timerTask.UnsubscribeAllEvents(EventKey.Execute_Pending_Agent_Settings_Monitor);
            bool isAgentSettingsPending = await this.agentSettingBusiness.GetSettingAsync("IsAgentSettingsPending", false).ConfigureAwait(false);
            try
            {
                await this.lockObject.WaitAsync().ConfigureAwait(false);
                // The id is cleared first, so a run that does not reschedule leaves zero behind.
                // This lets the event handler subscribe again later.
                this.subscriptionId = 0;
                if (isAgentSettingsPending)
                {
                    // Starting from 4, the runs leave 3, 2 and 1 attempts and reschedule each
                    // time. The fourth run reaches 0 and stops.
                    if (--this.attemptsLeft > 0)
                    {
                        this.subscriptionId = this.timerTask.SubscribeAsyncFromTime(
                            EventKey.Execute_Pending_Agent_Settings_Monitor,
                            this.GetNextAttemptTime(this.attemptsLeft),
                            recurrenceInterval: 0,
                            recurrence: Recurrence.EveryTimeSpan,
                            this.ExecuteAsync);
                    }
                }

                // Covers both the case where the settings were saved and the case where the
                // attempts ran out.
                if (this.subscriptionId == 0)
                {
                    this.attemptsLeft = 4;
                }
            }
            finally
            {
                this.lockObject.Release();
            }
        }

        /// <summary>
        /// Return the next attempt time based on the number of attempts left.
        /// </summary>
        /// <param name="attemptsLeft">number of attempts left.</param>
        private DateTimeOffset GetNextAttemptTime(int attemptsLeft)
        {
            // With 3, 2 or 1 attempts left, the delay is 8, 16 or 24 minutes. The whole sequence
            // is therefore an immediate run followed by runs after 8, 16 and 24 more minutes.
            var time = Math.Abs(4 - attemptsLeft);
            return DateTimeOffset.UtcNow.AddMinutes(8 * time);
        }
    }
}
