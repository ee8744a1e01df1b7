/*
 * Drives the agent's baseline schedule from agent events and timer callbacks. When the
 * delayed-startup event arrives, it updates pending-reboot baselines and registers one recurring
 * baseline timer. That timer's callback schedules a reapply timer when an interval is configured,
 * schedules a LGPO check timer, and runs the machine baseline. A logon event updates
 * pending-logout baselines and applies user baselines, while a reset removes the baseline, reapply
 * and LGPO subscriptions so the next startup event can schedule again. The startup, logon and
 * reset handlers serialize on one semaphore; the timer callbacks do not take it.
 */
namespace VELVEREN.Win32.TaskScheduler
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using VELVEREN.Win32.BaselineGPO.Handlers;
    using BaselineSchedulerBusinessInterface = EvviNo.WUA.DorriVel.BaselineScheduler.Interfaces.IBaselineSchedulerBusiness;
    using ScheduleRecurrence = VELVEREN.Win32.Agent.Entity.TimerThread.Recurrence;
    using TimerEventKey = VELVEREN.Win32.Agent.Entity.TimerThread.EventKey;
    using Utilities = VELVEREN.Win32.Utilities;
    using Wrapper = VELVEREN.Win32.Utilities.Wrapper;
    using VELVEREN.Win32.Utilities.Wrapper.Implementation;

    /// <summary>
    /// This class is used to schedule baseline.
    /// </summary>
    public class BaselineScheduler : Utilities.Win32AgentEventSubscriberBase, Interfaces.IBaselineScheduler
    {
        /// <summary>
        /// Lets one handler in at a time, so startup, logon and reset handling never overlap and
        /// timerId is read and written consistently inside it.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        private readonly BaselineSchedulerBusinessInterface baselineSchedulerBusiness;
        private readonly NotificationHandler baselineHandler;
        private readonly Utilities.GenericHelper.IHelper helper;
        private readonly ILogger<BaselineScheduler> logger;
        private readonly Utilities.ITimerTask timerTask;
        /// <summary>
        /// Seconds between LGPO checks. It starts at 900, doubles on each check that finds no LGPO
        /// file, and goes back to 900 only on reset.
        /// </summary>
        private int lgpoInterval;
        /// <summary>
        /// Id of the recurring baseline timer. 0 means none is registered, which lets the startup
        /// handler schedule one and lets the reset handler skip its work.
        /// </summary>
        private int timerId;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaselineScheduler" /> class.
        /// </summary>
        /// <param name="baselineSchedulerBusiness">The Baseline Scheduler Business.</param>
        /// <param name="baselineHandler">The Baseline Handler.</param>
        /// <param name="helper">The Helper.</param>
        /// <param name="timerTask">The Timer Task.</param>
        /// <param name="taskScheduler">The task scheduler.</param>
        /// <param name="logger">The logger.</param>
        public BaselineScheduler(BaselineSchedulerBusinessInterface baselineSchedulerBusiness, NotificationHandler baselineHandler, Utilities.GenericHelper.IHelper helper, Utilities.ITimerTask timerTask, Utilities.IWin32TaskScheduler taskScheduler, ILogger<BaselineScheduler> logger) : base(taskScheduler)
        {
            this.baselineSchedulerBusiness = baselineSchedulerBusiness;
            this.baselineHandler = baselineHandler;
            this.helper = helper;
            this.lgpoInterval = 900;
            this.logger = logger;
            this.timerTask = timerTask;
        }

        #region Internal Methods

        /// <summary>
        /// Schedules LGPO.
        /// </summary>
        /// <returns>TaskScheduledStatus.</returns>
        public Task<bool> ScheduleLgpoCheckAsync()
        {
            bool result = true;
            try
            {
                // Registers CheckLgpoAsync to run every lgpoInterval seconds, so a new
                // subscription starts at whatever value earlier checks have grown the field to.
                this.timerTask.Subscribe(TimerEventKey.Lgpo, this.lgpoInterval, ScheduleRecurrence.Seconds, this.CheckLgpoAsync);
            }
            catch (Exception exception)
            {
                this.logger.LogError("Failed to schedule Baseline policies");
                this.logger.LogError(exception, "ScheduleLgpoCheckAsync");
                // Failure is reported only through the returned value; the task is already
                // completed because the work here is synchronous.
                result = false;
            }
            
            return Task.FromResult(result);
        }

        /// <summary>
        /// Get Reapply Feature Key Value.
        /// </summary>
        /// <returns>feature key value.</returns>
        internal int GetReApplyFeatureKeyValue()
        {
            // The minute setting takes precedence, and the hour setting is read only when it is
            // missing.
            var feature = this.baselineHandler.GetReApplyFeatureKeyValue("intervalminutes");
            if (feature == null)
            {
                this.logger.LogDebug("Baseline reapply minute interval was not available, will check ReapplyInterval.");
                feature = this.baselineHandler.GetReApplyFeatureKeyValue("interval");
                if (feature != null)
                {
                    this.logger.LogDebug("Baseline reapply hour interval is set as {ReapplyInterval}.", feature);
                    // Hours are converted to minutes so both sources return the same unit; for
                    // example, an interval of 2 gives 120.
                    feature = feature * 60;
                }
                else
                {
                    this.logger.LogDebug("Baseline reapply hour interval was not available.");
                }
            }
            else
            {
                this.logger.LogDebug("Baseline reapply minute interval is set as {ReapplyInterval}.", feature);
            }

            // With neither setting present this yields 0, which ExecuteBaselineAsync treats as
            // reapply disabled.
            var resolvedInterval = feature ?? 0;
            this.logger.LogDebug("Baseline reapply interval resolved to {ActualReapplyInterval} minutes. Reapply will be skipped if value is 0.", resolvedInterval);
            return resolvedInterval;
        }
        #endregion

        /// <summary>
        /// Handle win32 agent event async.
        /// </summary>
        /// <param name="agentContext">Win32 agent context.</param>
        /// <returns>Task.</returns>
        protected override Task OnWin32AgentEventAsync(Utilities.Win32AgentContext agentContext)
        {
            // Only delayed startup and logon trigger work; every other agent event completes at
            // once.
            switch (agentContext.Event)
            {
                case Utilities.Win32AgentEvent.Initialize_StartupDelayed:
                    return this.HandleStartupDelayedAsync();

                case Utilities.Win32AgentEvent.SessionChange_Logon:
                    return this.HandleUserSessionStartedAsync();

                default:
                    return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Handle startup delayed event async.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task HandleStartupDelayedAsync()
        {
            // A quick check without the semaphore lets repeated startup events return once the
            // timer exists. The value is checked again under the lock because a reset may change
            // timerId in the meantime.
            if (this.timerId > 0)
            {
                return;
            }

            try
            {
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                // Pending-reboot baselines are updated even when the timer turns out to exist by
                // the time the lock is taken.
                await this.baselineSchedulerBusiness.UpdatePendingRebootBaselinesAsync().ConfigureAwait(false);

                if (this.timerId == 0)
                {
                    var sampleInterval = await this.baselineSchedulerBusiness.GetDataSampleIntervalAsync().ConfigureAwait(false);
                    // The sample interval is multiplied by 60 because the recurrence is in
                    // seconds, so a value of 15 becomes a 900-second period. The returned id is
                    // kept so a reset can unsubscribe it.
                    this.timerId = this.timerTask.SubscribeAsyncFromRandomInterval(TimerEventKey.Baseline, sampleInterval * 60, ScheduleRecurrence.Seconds, this.ExecuteBaselineAsync, 3600);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception while scheduling Baseline policies");
            }
            finally
            {
                // Released in finally so a failure in either business call does not leave later
                // handlers waiting.
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Handle User Session Started event async.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task HandleUserSessionStartedAsync()
        {
            try
            {
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                // Pending-logout baselines are updated before user baselines are applied, both
                // under the semaphore so they cannot run alongside startup or reset handling.
                await this.baselineSchedulerBusiness.UpdatePendingLogoutBaselinesAsync().ConfigureAwait(false);
                await this.baselineSchedulerBusiness.ApplyUserBaselineAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception while trying to apply user baselines on user session start.");
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Resets business threads on apply policy command.
        /// </summary>
        /// <returns>task.</returns>
        protected override async Task OnResetBusinessThreadsAsync()
        {
            // There is nothing to undo when no baseline timer is registered, and the check repeats
            // under the lock. Exceptions from the timer calls are not caught here; they reach the
            // caller after the semaphore is released.
            if (this.timerId > 0)
            {
                try
                {
                    await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                    if (this.timerId > 0)
                    {
                        this.timerTask.Unsubscribe(this.timerId);
                        // Reapply and LGPO subscriptions are created from the baseline callback,
                        // so they are removed along with it. Clearing timerId and resetting
                        // lgpoInterval lets the next delayed-startup event schedule afresh from
                        // 900 seconds.
                        this.timerTask.UnsubscribeAllEvents(TimerEventKey.ReapplyBaseline);
                        this.timerTask.UnsubscribeAllEvents(TimerEventKey.Lgpo);
                        this.timerId = 0;
                        this.lgpoInterval = 900;
                    }
                }
                finally
                {
                    this.semaphoreSlim.Release();
                }
            }
        }

        /// <summary>
        /// Executes the baseline.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ExecuteBaselineAsync()
        {
            try
            {
                var tasks = new List<Task>();
                // A result of 0 means neither reapply setting exists, so no reapply timer is
                // created in this cycle.
                var reapplyInterval = this.GetReApplyFeatureKeyValue();


                if (reapplyInterval != 0)
                {
                    tasks.Add(this.ScheduleReapplyBaselineAsync(reapplyInterval));
                }
                else
                {
                    this.logger.LogInformation("Reapply feature is not enabled, not scheduling reapply baseline.");
                }

                // Both scheduling calls finish synchronously and return completed tasks, so the
                // machine baseline execution is the only work WhenAll actually waits on.
                tasks.Add(this.ScheduleLgpoCheckAsync());

                // Apply machine baselines in this cycle.
                tasks.Add(this.baselineSchedulerBusiness.ExecuteBaselineAsync());

                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any failure is logged here, so the exception does not leave this timer callback.
                this.logger.LogError(e, "Failed to Execute Baseline");
            }
        }

        #region Private Methods

        /// <summary>
        /// This method checks the LGPO file existence and at regular interval until it exists.
        /// </summary>
        /// <returns> task. </returns>
        private async Task CheckLgpoAsync()
        {
            // Declared before the try so the catch can decide whether to log. Errors are logged
            // only when a baseline exists, which keeps the check quiet on devices without
            // baselines.
            bool isBaselineExist = false;

            try
            {
                isBaselineExist = await this.baselineSchedulerBusiness.IsBaselineExistAsync();
                var lgpoPath = this.helper.GetLGPOPath();
                Wrapper.Abstract.IFileSystemWrapper fileSystemWrapperHelper = new FileSystemWrapper();
                var isLgpoPresent = fileSystemWrapperHelper.IsFileExists(lgpoPath);

                if (!isLgpoPresent)
                {
                    // Each miss applies the current value to the timer and then doubles it: 900,
                    // 1800, 3600, 7200. Once the field reaches 14400, the next miss removes the
                    // LGPO subscription instead.
                    if (this.lgpoInterval >= 14400)
                    {
                        this.timerTask.UnsubscribeAllEvents(TimerEventKey.Lgpo);
                        return;
                    }

                    this.timerTask.UpdateEventTimeInterval(TimerEventKey.Lgpo, this.lgpoInterval);
                    this.lgpoInterval += this.lgpoInterval;

                    if (isBaselineExist)
                    {
                        // The logged interval is the doubled value, which the next miss will
                        // apply.
                        this.logger.LogError("LGPO does not exist in the folder {lgpoPath}, with interval set at {lgpoInterval}", lgpoPath, this.lgpoInterval.ToString());
                    }
                }
                else
                {
                    // With LGPO present, the check keeps repeating only while a failed custom
                    // baseline remains, retrying the apply on each tick. Once none has failed, the
                    // subscription is removed.
                    var isFailedBaselineExist = await this.baselineSchedulerBusiness.IsFailedCustomBaselineExistAsync().ConfigureAwait(false);
                    if (isFailedBaselineExist)
                    {
                        await this.baselineSchedulerBusiness.ApplyBaselineOnceLgpoExecutableInstalled();
                    }
                    else
                    {
                        this.timerTask.UnsubscribeAllEvents(TimerEventKey.Lgpo);
                    }
                }
            }
            catch (Exception e)
            {
                if (isBaselineExist)
                {
                    this.logger.LogError(e, "Exception while checking LGPO");
                }
            }
        }

        /// <summary>
        /// Process reapply baseline action.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ProcessReapplyBaselineAsync()
        {
            try
            {
                // When reapply is no longer configured, the callback removes its own subscription,
                // so the timer stops calling this method.
                if (this.baselineHandler.IsReapplyConfigured())
                {
                    await this.baselineSchedulerBusiness.ReapplyBaselineAsync(false).ConfigureAwait(false);
                }
                else
                {
                    this.logger.LogInformation("No values set for ReapplyIntervalInMinutes.");
                    this.timerTask.UnsubscribeAllEvents(TimerEventKey.ReapplyBaseline);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError("Failed to reapply baseline");
                this.logger.LogError(e, "ProcessReapplyBaselineAsync");
            }
        }

        /// <summary>
        /// Schedules reapply baseline.
        /// </summary>
        /// <param name="reapplyInterval">The reapply interval value in minutes.</param>
        /// <returns>Task.</returns>
        private Task ScheduleReapplyBaselineAsync(int reapplyInterval)
        {
            try
            {
                // Removing existing reapply subscriptions first keeps a single reapply timer even
                // though every baseline cycle calls this method. The interval is in minutes,
                // matching GetReApplyFeatureKeyValue.
                this.timerTask.UnsubscribeAllEvents(TimerEventKey.ReapplyBaseline);
                this.timerTask.Subscribe(TimerEventKey.ReapplyBaseline, reapplyInterval, ScheduleRecurrence.Minute, this.ProcessReapplyBaselineAsync);
            }
            catch (Exception exception)
            {
                this.logger.LogError("Failed to schedule Reapply baseline policies");
                this.logger.LogError(exception, "ScheduleReapplyBaselineAsync");
            }

            // Errors are only logged, so the caller always receives a completed task.
            return Task.CompletedTask;
        }
        #endregion
    }
}
