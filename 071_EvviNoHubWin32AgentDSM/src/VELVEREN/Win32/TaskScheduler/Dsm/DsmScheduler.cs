/*
 * Schedules the DSM sync on a shared timer service in three ways: a recurring hourly schedule
 * whose interval comes from an agent setting, a series of follow-up syncs after enrollment, and a
 * one-off immediate sync. Each run reads the DSM feature flag and does the entitlement or workflow
 * sync, switching the flag and running the other sync when the result says the device is in the
 * other mode. A single-slot semaphore serialises scheduling changes. Only the recurring schedule's
 * id is kept, so unscheduling cancels only that one.
 */
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.TaskScheduler.Dsm;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Model;
using Core.Provider;
using Core.Business;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.DeviceManagementResources;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.DSM;
using EvviNo.Hub.Win32Agent.DSM.Entities;
using EvviNo.Hub.Win32Agent.Workflow;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;

namespace VELVEREN.Win32.TaskScheduler.Dsm
{
    public class DsmScheduler : IDsmScheduler
    {
        /// <summary>
        /// Fallback recurring interval, used when WinRTDsmSyncInterval is missing or not an
        /// integer. It is in hours because SubscribeWithIntervalAsync pairs it with
        /// Recurrence.EveryHour.
        /// </summary>
        public static readonly int DefaultInterval = 4;

        public static readonly int MaxRandomInterval = 300;

        private readonly ILogger<DsmScheduler> logger;
        private readonly IAgentSettingBusiness agentSettingsBusiness;
        private readonly IServiceProvider serviceProvider;
        private readonly ITimerTask timerTask;
        /// <summary>
        /// An initial count of 1 makes this a mutex. It is not reentrant, so a method holding it
        /// must not call another method that waits on it.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// Minutes before each post-enrollment sync, indexed by enrollmentSyncCounter. Once the
        /// counter passes the last index, 15 is reused.
        /// </summary>
        private readonly List<int> enrollmentSyncIntervals = [2, 3, 5, 8, 13, 15];
        /// <summary>
        /// Caps post-enrollment scheduling at 13 runs. SchedulePostEnrollmentAsync schedules the
        /// first, and each run schedules the next while the counter is below this value.
        /// </summary>
        private readonly int maxEnrollmentSyncCount = 13;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        /// <summary>
        /// Zero means no recurring schedule is held. ScheduleAsync and SubscribeWithIntervalAsync
        /// both test it before subscribing.
        /// </summary>
        private int subscriptionId;
        private int enrollmentSyncCounter;

        public DsmScheduler(IServiceProvider serviceProvider, ILogger<DsmScheduler> logger, ITimerTask timerTask, IAgentSettingBusiness agentSettingBusiness, IWorkflowEventPublisher workflowEventPublisher)
        {
            this.serviceProvider = serviceProvider;
            this.logger = logger;
            this.timerTask = timerTask;
            this.agentSettingsBusiness = agentSettingBusiness;
            this.workflowEventPublisher = workflowEventPublisher;
        }

        /// <summary>
        /// Compares the live timer entry with the parsed setting and acts on the first matching
        /// case. An unchanged interval returns; a changed one resubscribes with it; an unparsed
        /// setting resets a non-default timer to the default; with no subscription it subscribes
        /// with the parsed or default value. Example: a timer at 4 with setting 6 becomes 6, and a
        /// timer at 6 with no setting goes back to 4. It takes no lock itself because its callees
        /// take the semaphore.
        /// </summary>
        public async Task ScheduleAsync()
        {
            // fetch the current schedule setting
            var existingSetting = this.timerTask.GetEventInfoBySubscriptionId(this.subscriptionId);

            // get Interval latest
            logger.LogInformation("Retrieving WinRTDsmSyncInterval data from Agent Setting.");
            // A missing setting gives a null value, which TryParse rejects, so it counts as
            // unparsed rather than throwing.
            var isIntervalParsed = int.TryParse((await agentSettingsBusiness.GetSettingsAsync("WinRTDsmSyncInterval").ConfigureAwait(false))?.Value, out var newInterval);

            // Only an entry with a positive id and the DSM event key counts as an existing DSM
            // timer.
            var timerExists = existingSetting is not null && existingSetting.Id > 0 && existingSetting.EventKey == EventKey.DirectSkuManagement;
            var noChangeInTimeDetected = timerExists && isIntervalParsed && existingSetting.RecurrenceInterval == newInterval;

            if (noChangeInTimeDetected)
            {
                logger.LogInformation("noChangeInTimeDetected is true going to return without doing anything");
                return;
            }

            var timerExistsBut_TimeChanged = timerExists && isIntervalParsed && existingSetting.RecurrenceInterval != newInterval;

            if (timerExistsBut_TimeChanged)
            {
                await UnscheduleAsync().ConfigureAwait(false);
                await SubscribeWithIntervalAsync(newInterval).ConfigureAwait(false);
                return;
            }

            var timerExistsWithCustomInterval_TimeResetToDefault = timerExists && !isIntervalParsed && existingSetting.RecurrenceInterval != DefaultInterval;

            if (timerExistsWithCustomInterval_TimeResetToDefault)
            {
                await UnscheduleAsync().ConfigureAwait(false);
                await SubscribeWithIntervalAsync(DefaultInterval).ConfigureAwait(false);
                return;
            }

            if (!timerExists && subscriptionId == 0 && isIntervalParsed)
            {
                await SubscribeWithIntervalAsync(newInterval).ConfigureAwait(false);
                return;
            }

            // Any state not matched by the cases above is left as it is. One example is a timer
            // already at the default interval with no parsable setting.
            if (subscriptionId == 0 && !isIntervalParsed)
            {
                await SubscribeWithIntervalAsync(DefaultInterval).ConfigureAwait(false);
                return;
            }
        }

        public async Task UnscheduleAsync()
        {
            if (subscriptionId > 0)
            {
                await semaphoreSlim.WaitAsync().ConfigureAwait(false);

                try
                {
                    // Checked again after acquiring the lock, because another caller may have
                    // cleared the id while this one waited.
                    if (subscriptionId > 0)
                    {
                        logger.LogInformation("Un scheduling DSM from timer thread");
                        timerTask.Unsubscribe(subscriptionId);
                        subscriptionId = 0;
                    }
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            }
        }

        public async Task SchedulePostEnrollmentAsync()
        {
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                var dsmSchedule = await this.agentSettingsBusiness.GetSettingsAsync("EnrollmentDsmSyncScheduled").ConfigureAwait(false);
                this.logger.LogDebug("The enrollment Dsm Sync setting is {@EnrollmentDsmSyncSetting}", dsmSchedule);
                // Schedules only when the setting is absent or parses as false; any unparseable
                // value counts as already scheduled. The setting is then saved as True, so later
                // calls do nothing.
                if (dsmSchedule == null || (bool.TryParse(dsmSchedule.Value, out var value) && !value))
                {
                    // The first call, with the counter at 0, gives a delay of 2 minutes and moves
                    // the counter to 1.
                    var startInterval = GetEnrollmentSyncInterval();
                    timerTask.SubscribeAsyncFromTime(
                        EventKey.DirectSkuManagement,
                        DateTime.Now.AddMinutes(startInterval),
                        startInterval,
                        Recurrence.EveryMinute,
                        this.DsmEnrollmentSyncExecutorAsync);

                    this.logger.LogInformation("DSM initial enrollment sync for fresh enrollment sync schedule is scheduled for {Interval} minutes from now with {TryCount} tries left", startInterval, this.maxEnrollmentSyncCount - this.enrollmentSyncCounter);
                    dsmSchedule = new AgentSettingModel()
                    {
                        Key = "EnrollmentDsmSyncScheduled",
                        Value = true.ToString(),
                    };
                    await this.agentSettingsBusiness.SaveAgentSettingAsync(dsmSchedule).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, and the semaphore is still released in
                // finally.
                this.logger.LogError(ex, $"Exception while scheduling DSM in {nameof(SchedulePostEnrollmentAsync)}");
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        public async Task ScheduleImmediateOnceOnlyDsmSyncAsync()
        {
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                // A recurrence interval of Int32.MaxValue minutes keeps the job from repeating in
                // any practical time. The returned id is not stored, so UnscheduleAsync cannot
                // cancel it.
                timerTask.SubscribeAsyncFromRandomInterval(EventKey.DirectSkuManagement, Int32.MaxValue, Recurrence.EveryMinute, this.DsmExecutorAsync, DsmScheduler.MaxRandomInterval);
                this.logger.LogInformation("Scheduled DSM sync for immediate sync");
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception while scheduling DSM in ScheduleImmediateAsync");
            }
            finally
            {
                this.semaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Returns the interval for the current counter, then increments it. Counters 0 to 5 give
        /// 2, 3, 5, 8, 13 and 15; any higher counter is clamped to the last index and gives 15.
        /// </summary>
        private int GetEnrollmentSyncInterval()
        {
            var maxIndex = Math.Min(enrollmentSyncCounter, enrollmentSyncIntervals.Count - 1);
            var result = enrollmentSyncIntervals[maxIndex];
            enrollmentSyncCounter++;
            return result;
        }

        /// <summary>
        /// Schedules the next run only after the sync finishes, so each delay counts from the end
        /// of the previous sync. As the counter goes from 1 to 12, this adds 12 follow-ups to the
        /// first run.
        /// </summary>
        private async Task DsmEnrollmentSyncExecutorAsync()
        {
            await this.DsmExecutorAsync().ConfigureAwait(false);
            if (this.enrollmentSyncCounter < this.maxEnrollmentSyncCount)
            {
                var startInterval = GetEnrollmentSyncInterval();
                timerTask.SubscribeAsyncFromTime(
                       EventKey.DirectSkuManagement,
                       DateTime.Now.AddMinutes(startInterval),
                       startInterval,
                       Recurrence.EveryMinute,
                       this.DsmEnrollmentSyncExecutorAsync);

                this.logger.LogInformation("DSM initial enrollment sync for fresh enrollment sync schedule is scheduled for {Interval} minutes from now with {TryCount} tries left", startInterval, this.maxEnrollmentSyncCount - this.enrollmentSyncCounter);
            }
        }

        private async Task DsmExecutorAsync()
        {
            try
            {
                // Services are resolved from the provider on each run rather than held in fields.
                var deviceSettingProvider = serviceProvider.GetService<IDeviceSettingsProvider>();
                var featureHelper = serviceProvider.GetService<IFeatureHelper>();
                // The flag defaults to false, so a device without the key runs the workflow sync.
                var isDsmFeatureEnabled = featureHelper.GetFeatureKeyValue("DSM", false);
                var entitlementSynchronizer = serviceProvider.GetService<IEntitlementSynchronizer>();
                var workflow = serviceProvider.GetService<ISyncWorkflow>();
                var deviceSettings = await deviceSettingProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

                if (isDsmFeatureEnabled)
                {
                    var result = await entitlementSynchronizer.SyncEntitlementAsync(new SyncOptions()
                    {
                        SyncSource = VELVEREN.Win32.Agent.Entity.Ipc.SyncSource.SkuBasedNotification
                    }).ConfigureAwait(false);

                    // Feature flag mismatch, device rolled back to WF mode
                    // Set DSM feature flag to Workflow(WF)
                    // And start the worflow sync immediately
                    if (result.IsFailure && result.ErrorInfo.ErrorCode == ResultErrorCode.DsmWsDeviceInWf)
                    {
                        // Flipping the flag first makes later runs take the workflow branch
                        // directly.
                        featureHelper.SetFeatureKeyValue("DSM", false);
                        await workflow.SyncWorkflowAsync(deviceSettings).ConfigureAwait(false);
                    }
                }
                else
                {
                    var result = await workflow.SyncWorkflowAsync(deviceSettings).ConfigureAwait(false);

                    // Feature flag mismatch, device change over in DSM
                    // Set DSM feature flag to DSM
                    // And start the dsm sync immediately
                    if (result.IsFailure && result.ErrorInfo.ErrorCode == ResultErrorCode.SwitchToDsm)
                    {
                        // Later runs then go straight to the entitlement sync. The result of this
                        // second sync is not checked.
                        featureHelper.SetFeatureKeyValue("DSM", true);
                        await entitlementSynchronizer.SyncEntitlementAsync(new SyncOptions()
                        {
                            SyncSource = VELVEREN.Win32.Agent.Entity.Ipc.SyncSource.SkuBasedNotification
                        }).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception from resolving services or from either sync is logged and published
                // as a workflow error event instead of being rethrown.
                this.logger.LogError(ex, "Exception while scheduling DSM in DsmExecutor");
                await this.workflowEventPublisher.PublishWorkflowErrorEventAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Subscribes with an hourly recurrence only when no subscription is held, checking again
        /// inside the lock; the timer service's returned id becomes subscriptionId. On an exception
        /// the id stays zero, so a later ScheduleAsync can subscribe again.
        /// </summary>
        private async Task SubscribeWithIntervalAsync(int schedulerIntervalInHours)
        {
            // Check whether the subscription id is set to default value.
            if (subscriptionId == default)
            {
                await semaphoreSlim.WaitAsync().ConfigureAwait(false);
                try
                {
                    if (subscriptionId == default)
                    {
                        subscriptionId = timerTask.SubscribeAsyncFromRandomInterval(EventKey.DirectSkuManagement, schedulerIntervalInHours, Recurrence.EveryHour, DsmExecutorAsync, 3600);
                        logger.LogInformation("DSM Executor is scheduled {time}", schedulerIntervalInHours);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Exception while scheduling DSM ");
                }
                finally
                {
                    semaphoreSlim.Release();
                }
            }
        }
    }
}
