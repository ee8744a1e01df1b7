/*
 * Keeps one recurring timer subscription per instance that runs the workflow sync every few hours.
 * ScheduleAsync and UnscheduleAsync share timerId, where 0 means no subscription, and guard
 * changes to it with one semaphore; each tick runs WorkflowExecutorAsync, which loads device
 * settings and passes them to the sync workflow.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.Scheduler
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using EvviNo.Hub.Win32Agent.Workflow.Entities;
    using TimerEvent = VELVEREN.Win32.Agent.Entity.TimerThread.EventKey;
    using Recurrence = VELVEREN.Win32.Agent.Entity.TimerThread.Recurrence;

    /// <summary>
    /// The Schedular for workflow sync.
    /// </summary>
    public class WorkflowSchedular : IWorkflowSchedular
    {
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<WorkflowSchedular> logger;
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        private readonly ITimerTask timerTask;
        private readonly ISyncWorkflow workflow;
        /// <summary>
        /// 0 means not subscribed; set by ScheduleAsync, reset by UnscheduleAsync, and read without
        /// the lock in their fast-path checks.
        /// </summary>
        private int timerId;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowSchedular"/> class.
        /// </summary>
        /// <param name="workflow">Sync workflow object.</param>
        /// <param name="timerTask">The Timer task.</param>
        /// <param name="deviceSettingsProvider">Device settings provider.</param>
        /// <param name="logger">Logger.</param>
        public WorkflowSchedular(ISyncWorkflow workflow, ITimerTask timerTask, IDeviceSettingsProvider deviceSettingsProvider, ILogger<WorkflowSchedular> logger)
        {
            this.workflow = workflow;
            this.logger = logger;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.timerTask = timerTask;
        }

        /// <summary>
        /// Schedule the synchronization which executes every <paramref name="schedulerIntervalInHours"/>.
        /// </summary>
        /// <param name="schedulerIntervalInHours">Application synchronization interval.</param>
        /// <returns>Task to await.</returns>
        public async Task ScheduleAsync(int schedulerIntervalInHours = 4)
        {
            // Unlocked fast path; the check is repeated under the semaphore so concurrent calls
            // subscribe only once.
            if (this.timerId > 0)
            {
                this.logger.LogDebug("Already scheduled a workflow synchronizer");
                return;
            }

            await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                if (this.timerId == 0)
                {
                    try
                    {
                        // schedulerIntervalInHours with Recurrence.OnceInHour makes the sync
                        // repeat every that many hours, 4 by default; 3600 is passed as
                        // randomInterval.
                        this.timerId = this.timerTask.SubscribeAsyncFromRandomInterval(
                            eventKey: TimerEvent.WorkFlowSchedular,
                            recurrenceInterval: schedulerIntervalInHours,
                            recurrence: Recurrence.OnceInHour,
                            actionMethod: this.WorkflowExecutorAsync,
                            randomInterval: 3600);

                        this.logger.LogDebug("Scheduling a new syncworkflow");
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and not rethrown; timerId stays 0, so a later
                        // ScheduleAsync call can try again.
                        this.logger.LogError(ex, "Exception while scheduling Workflow ");
                    }
                }
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Unschedule the synchronization.
        /// </summary>
        /// <returns>Task to await.</returns>
        public async Task UnscheduleAsync()
        {
            if (this.timerId > 0)
            {
                // Same double check as ScheduleAsync, so two concurrent calls unsubscribe only
                // once.
                await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
                try
                {
                    if (this.timerId > 0)
                    {
                        this.timerTask.Unsubscribe(this.timerId);
                        // Resetting to 0 lets a later ScheduleAsync subscribe again.
                        this.timerId = 0;
                    }
                }
                finally
                {
                    this.semaphoreSlim.Release();
                }
            }
        }

        private async Task<Result<Resources>> WorkflowExecutorAsync()
        {
            DeviceSettings deviceSettings;
            try
            {
               // If the full settings fail, device-only settings are used instead; an exception
               // from that second call is not caught here.
               deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to fetch device settings with user details. Attempting with only device level settings.");
                deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsWithOnlyDeviceDetailsAsync().ConfigureAwait(false);
            }

            // The sync result is handed back to the timer as the action's result.
            return await this.workflow.SyncWorkflowAsync(deviceSettings);
        }
    }
}
