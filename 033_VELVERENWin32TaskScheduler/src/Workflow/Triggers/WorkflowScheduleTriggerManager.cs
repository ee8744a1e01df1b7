/*
 * Keeps timer subscriptions for Event and Schedule workflow triggers in step with stored workflow
 * configurations, and starts workflows that have startup triggers. Each scheduled trigger
 * subscribes with a start time derived from its stored last trigger time. Each firing runs
 * SaveTriggerTimeAndExecuteWorkflowAsync, which records the time, refreshes the access token and
 * starts the workflow. The static scheduleMap, guarded by lockObject, links trigger ids to
 * subscription ids for every instance. triggerLockObject serializes the bulk init and resume
 * paths. Pausing and resuming flip IsPaused, update the timers and persist the configuration.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.DSM;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;

namespace VELVEREN.Win32.TaskScheduler.Workflow.Triggers
{
    public class WorkflowScheduleTriggerManager : IWorkflowScheduleTriggerManager
    {
        private const string NoConfigOrTriggersLogMessage = "No Config or Triggers defined for the workflow {WorkflowUuid}";
        /// <summary>
        /// Maps TriggerId to the id returned by SubscribeAsyncFromTime; an entry exists only while
        /// that subscription is live, and its presence is what stops a second subscription for the
        /// same trigger.
        /// </summary>
        private static Dictionary<long, int> scheduleMap = [];
        /// <summary>
        /// Guards scheduleMap; SemaphoreSlim is not reentrant, so code already holding it must not
        /// call ScheduleTriggerAsync.
        /// </summary>
        private static SemaphoreSlim lockObject = new(1, 1);
        /// <summary>
        /// Taken only by InitScheduledAndEventTriggersAsync and
        /// ResumeTriggerSchedulesIfPausedAsync, each time before ScheduleTriggerAsync takes
        /// lockObject, never while lockObject is held.
        /// </summary>
        private static SemaphoreSlim triggerLockObject = new(1, 1);

        private readonly IWorfklowConfigRepositoryAsync workflowConfigDbProvider;
        private readonly IWorkflowEngine workflowEngine;
        private readonly IWorkflowTriggerSchedulerProvider workflowTriggerSchedulerProvider;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IEntitlementSynchronizerFactory entitlementSynchronizerFactory;
        private readonly ILogger<WorkflowScheduleTriggerManager> logger;
        private readonly ITimerTask timerTask;

        public WorkflowScheduleTriggerManager(IWorfklowConfigRepositoryAsync workflowConfigDbProvider, IWorkflowEngine workflowEngine,
             IWorkflowTriggerSchedulerProvider workflowTriggerScheduleProvider, IDeviceSettingsProvider deviceSettingsProvider,
             IEntitlementSynchronizerFactory entitlementSynchronizerFactory, ITimerTask timerTask,
             ILogger<WorkflowScheduleTriggerManager> logger)
        {
            this.workflowConfigDbProvider = workflowConfigDbProvider;
            this.workflowEngine = workflowEngine;
            this.workflowTriggerSchedulerProvider = workflowTriggerScheduleProvider;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.entitlementSynchronizerFactory = entitlementSynchronizerFactory;
            this.logger = logger;
            this.timerTask = timerTask;
        }

        /// <summary>
        /// Loads every configuration and every stored last trigger time once, then schedules each
        /// unpaused Event or Schedule trigger. A malformed DeviceId or a failed load is logged and
        /// schedules nothing; an exception partway leaves the triggers handled before it scheduled.
        /// </summary>
        public async Task InitScheduledAndEventTriggersAsync(DeviceSettings workflowDeviceSettings)
        {
            try
            {
                Guid deviceUuid = Guid.Parse(workflowDeviceSettings.DeviceId);
                IEnumerable<WorkflowConfig> configs = await workflowConfigDbProvider.LoadAllConfigAsync(default(TriggerType)).ConfigureAwait(false);
                IEnumerable<WorkflowTriggerSchedulerModel> lastTriggerTimes = await workflowTriggerSchedulerProvider.LoadAllAsync().ConfigureAwait(false);
                logger.LogDebug("Configs from DB {@Config}", configs);
                foreach (WorkflowConfig workflowConfig in configs)
                {
                    IEnumerable<WorkflowTrigger> scheduleTriggers = workflowConfig.Triggers.Where(x => x.TriggerType == TriggerType.Event || x.TriggerType == TriggerType.Schedule);
                    if (scheduleTriggers.Any())
                    {
                        // Taken per configuration, only when it has such triggers, and released
                        // before moving to the next configuration.
                        await triggerLockObject.WaitAsync().ConfigureAwait(false);
                        try
                        {
                            foreach (WorkflowTrigger trigger in scheduleTriggers)
                            {
                                if (trigger.IsPaused)
                                {
                                    continue;
                                }
                                // Null when the trigger has no stored record, in which case
                                // ScheduleTriggerAsync starts it from the current time.
                                WorkflowTriggerSchedulerModel lastExecutionTime = lastTriggerTimes.FirstOrDefault(x => x.WorkflowTriggerId == trigger.TriggerId);
                                await ScheduleTriggerAsync(trigger, timerTask, workflowConfig.WorkflowUuid, lastExecutionTime, deviceUuid).ConfigureAwait(false);
                            }
                        }
                        finally
                        {
                            triggerLockObject.Release();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to schedule triggers for workflows.");
            }
        }

        public async Task InitStartupTriggersAsync(Guid deviceUuid)
        {
            try
            {
                // Refresh the UEM access token before enumerating startup triggers.
                try
                {
                    // A null synchronizer or a failing refresh is only logged as a warning, so the
                    // startup workflows below still start.
                    IEntitlementSynchronizer synchronizer = entitlementSynchronizerFactory.Create();
                    if (synchronizer != null)
                    {
                        await synchronizer.RefreshAccessTokenIfRequiredAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        logger.LogWarning("Entitlement synchronizer unavailable; skipping token refresh on startup.");
                    }
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Attempt to refresh access token failed.");
                }

                // Start async triggers
                IEnumerable<WorkflowConfig> configs = await workflowConfigDbProvider.LoadAllConfigAsync(default(TriggerType)).ConfigureAwait(false);
                logger.LogDebug("Configs from DB {@Config}", configs);
                foreach (WorkflowConfig workflowConfig in configs)
                {
                    // Matches on TriggerEventValue alone, regardless of TriggerType or IsPaused;
                    // each match starts the workflow once, so a configuration with two startup
                    // triggers starts its workflow twice.
                    IEnumerable<WorkflowTrigger> startupAsync = workflowConfig.Triggers.Where(x => x.TriggerEventValue == TriggerEvent.Startup);
                    if (startupAsync.Any())
                    {
                        foreach (WorkflowTrigger startupTrigger in startupAsync)
                        {
                            logger.LogDebug("Triggering workflow {WorkflowUuid} for the event {TriggerEventValue}", workflowConfig.WorkflowUuid, startupTrigger.TriggerEventValue);
                            // Not awaited, so the loop moves on as soon as each start is launched.
                            workflowEngine.StartWorkflowAsync(workflowConfig.WorkflowUuid, deviceUuid, TriggerSource.STARTUP).Forget();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred starting workflow triggers of type startup.");
            }
        }

        /// <summary>
        /// Subscribes the Event and Schedule triggers of one workflow that are not yet in
        /// scheduleMap. It schedules inline instead of calling ScheduleTriggerAsync, because that
        /// method waits on lockObject, which is already held here. Unlike the init and resume
        /// paths, it does not check IsPaused.
        /// </summary>
        public async Task AddTriggersForWorkflowAsync(Guid workflowUuid)
        {
            await lockObject.WaitAsync().ConfigureAwait(false);
            try
            {
                WorkflowConfig workflowConfig = await workflowConfigDbProvider.LoadWorkflowConfigAsync(workflowUuid).ConfigureAwait(false);
                // A missing configuration or an empty trigger list is logged and nothing is
                // scheduled.
                if (workflowConfig == null || !workflowConfig.Triggers.Any())
                {
                    logger.LogWarning(NoConfigOrTriggersLogMessage, workflowUuid);
                    return;
                }

                logger.LogDebug("Config from DB {@Config}", workflowConfig);
                DeviceSettings deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                Guid deviceUuid = Guid.Parse(deviceSettings.DeviceId);
                IEnumerable<WorkflowTriggerSchedulerModel> lastTriggerTimes = await workflowTriggerSchedulerProvider.LoadAllAsync().ConfigureAwait(false);
                foreach (WorkflowTrigger trigger in workflowConfig.Triggers.Where(x => x.TriggerType == TriggerType.Event || x.TriggerType == TriggerType.Schedule).ToList())
                {
                    if (trigger.ScheduleTriggerValueInMins != 0)
                    {
                        if (scheduleMap.ContainsKey(trigger.TriggerId))
                        {
                            logger.LogDebug("Trigger for workflow {workflowUuid} already scheduled", workflowConfig.WorkflowUuid);
                            continue;
                        }
                        logger.LogDebug("Scheduling trigger for workflow {WorkflowUuid} with interval {ScheduleTriggerValueInMins} minutes", workflowConfig.WorkflowUuid, trigger.ScheduleTriggerValueInMins);
                        WorkflowTriggerSchedulerModel lastTriggerTime = lastTriggerTimes.FirstOrDefault(x => x.WorkflowTriggerId == trigger.TriggerId);
                        // Example: last trigger 10:00 with interval 30 gives a first firing at
                        // 10:30 and a repeat value of 30 * 60 = 1800; with no stored record the
                        // first firing is now. The lambda captures this trigger's id and the
                        // workflow and device ids.
                        int schedulerId = timerTask.SubscribeAsyncFromTime(EventKey.ScheduledTriggerWorkflowTask, lastTriggerTime == null ? DateTime.Now : lastTriggerTime.LastTriggerTime.AddMinutes(trigger.ScheduleTriggerValueInMins), (int)trigger.ScheduleTriggerValueInMins * 60,
                            Recurrence.FrequencyInterval, () => SaveTriggerTimeAndExecuteWorkflowAsync(workflowConfig.WorkflowUuid, deviceUuid, trigger.TriggerId, TriggerSource.SCHEDULE));
                        // Added only after the subscribe call returns, so a throwing subscribe
                        // leaves no entry.
                        scheduleMap.Add(trigger.TriggerId, schedulerId);
                    }
                    else
                    {
                        logger.LogWarning("Schedule for triggering workflow {WorkflowUuid} is {ScheduleTriggerValueInMins}. Cannot schedule for the specified interval.", workflowConfig.WorkflowUuid, trigger.ScheduleTriggerValueInMins);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to refresh scheduled triggers for workflow {WorkflowUuid}", workflowUuid);
            }
            finally
            {
                lockObject.Release();
            }
        }

        /// <summary>
        /// Unsubscribes each Event or Schedule trigger of the workflow that is found in scheduleMap
        /// and drops its entry; triggers absent from the map are skipped, and unlike pausing
        /// nothing is written back to the configuration.
        /// </summary>
        public async Task RemoveTriggersForWorkflowAsync(Guid workflowUuid)
        {
            await lockObject.WaitAsync().ConfigureAwait(false);
            try
            {
                WorkflowConfig workflowConfig = await workflowConfigDbProvider.LoadWorkflowConfigAsync(workflowUuid).ConfigureAwait(false);
                if (workflowConfig == null || !workflowConfig.Triggers.Any())
                {
                    logger.LogWarning(NoConfigOrTriggersLogMessage, workflowUuid);
                    return;
                }

                foreach (WorkflowTrigger trigger in workflowConfig.Triggers.Where(x => x.TriggerType == TriggerType.Event || x.TriggerType == TriggerType.Schedule).ToList())
                {
                    if (scheduleMap.TryGetValue(trigger.TriggerId, out int schedulerId))
                    {
                        timerTask.Unsubscribe(schedulerId);
                        scheduleMap.Remove(trigger.TriggerId);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to refresh scheduled triggers for workflow {WorkflowUuid}", workflowUuid);
            }
            finally
            {
                lockObject.Release();
            }
        }

        /// <summary>
        /// Returns false only when an exception is caught; a missing configuration or empty trigger
        /// list counts as success.
        /// </summary>
        public async Task<bool> PauseScheduleAndEventTriggersAsync(Guid workflowUuid)
        {
            await lockObject.WaitAsync().ConfigureAwait(false);
            try
            {
                WorkflowConfig workflowConfig = await workflowConfigDbProvider.LoadWorkflowConfigAsync(workflowUuid).ConfigureAwait(false);
                if (workflowConfig == null || !workflowConfig.Triggers.Any())
                {
                    logger.LogWarning(NoConfigOrTriggersLogMessage, workflowUuid);
                    return true;
                }

                bool triggerUpdated = false;
                foreach (WorkflowTrigger trigger in workflowConfig.Triggers)
                {
                    if (trigger.TriggerType == TriggerType.Event || trigger.TriggerType == TriggerType.Schedule)
                    {
                        if (!trigger.IsPaused)
                        {
                            // Marked paused even when no timer is found, so a trigger that was
                            // never scheduled is still saved as paused.
                            trigger.IsPaused = true;
                            triggerUpdated = true;
                            if (scheduleMap.ContainsKey(trigger.TriggerId))
                            {
                                logger.LogDebug("Paused trigger : {TriggerId} for Workflow : {WorkflowUuid}, {TriggerType}, {IsPaused}", trigger.TriggerId, workflowUuid, trigger.TriggerType, trigger.IsPaused);
                                timerTask.Unsubscribe(scheduleMap[trigger.TriggerId]);
                                scheduleMap.Remove(trigger.TriggerId);
                            }
                            else
                            {
                                logger.LogWarning("Trigger {TriggerId} for Workflow {WorkflowUuid} was not found in schedule map", trigger.TriggerId, workflowUuid);
                            }
                        }
                    }
                }
                // Saved only when some trigger changed state, e.g. pausing an already paused
                // workflow writes nothing.
                if (triggerUpdated)
                {
                    await workflowConfigDbProvider.SaveWorkflowConfigAsync(workflowConfig).ConfigureAwait(false);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to refresh scheduled triggers for workflow {WorkflowUuid}", workflowUuid);
                return false;
            }
            finally
            {
                lockObject.Release();
            }
        }

        /// <summary>
        /// Clears IsPaused on each paused Event or Schedule trigger and reschedules it from its
        /// stored last trigger time. ScheduleTriggerAsync skips triggers already in scheduleMap and
        /// those with a zero interval, so a zero-interval trigger ends up saved as unpaused but has
        /// no timer.
        /// </summary>
        public async Task<bool> ResumeTriggerSchedulesIfPausedAsync(Guid workflowUuid, DeviceSettings workflowDeviceSettings)
        {
            await triggerLockObject.WaitAsync().ConfigureAwait(false);
            try
            {
                Guid deviceUuid = Guid.Parse(workflowDeviceSettings.DeviceId);
                IEnumerable<WorkflowTriggerSchedulerModel> lastTriggerTimes = await workflowTriggerSchedulerProvider.LoadAllAsync().ConfigureAwait(false);
                WorkflowConfig workflowConfig = await workflowConfigDbProvider.LoadWorkflowConfigAsync(workflowUuid).ConfigureAwait(false);
                if (workflowConfig == null || !workflowConfig.Triggers.Any())
                {
                    logger.LogWarning(NoConfigOrTriggersLogMessage, workflowUuid);
                    // As with pausing, a missing configuration is reported as success.
                    return true;
                }
                bool triggerUpdated = false;
                foreach (WorkflowTrigger trigger in workflowConfig.Triggers)
                {
                    if (trigger.TriggerType == TriggerType.Event || trigger.TriggerType == TriggerType.Schedule)
                    {
                        if (trigger.IsPaused)
                        {
                            trigger.IsPaused = false;
                            triggerUpdated = true;
                            logger.LogDebug("Resumed trigger : {TriggerId} for Workflow : {WorkflowUuid}, {TriggerType}, {IsPaused}", trigger.TriggerId, workflowUuid, trigger.TriggerType, trigger.IsPaused);
                            WorkflowTriggerSchedulerModel lastExecutionTime = lastTriggerTimes.FirstOrDefault(x => x.WorkflowTriggerId == trigger.TriggerId);
                            await ScheduleTriggerAsync(trigger, timerTask, workflowConfig.WorkflowUuid, lastExecutionTime, deviceUuid).ConfigureAwait(false);
                        }
                    }
                }
                if (triggerUpdated)
                {
                    await workflowConfigDbProvider.SaveWorkflowConfigAsync(workflowConfig).ConfigureAwait(false);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to resume scheduled triggers for workflow {WorkflowUuid}", workflowUuid);
                return false;
            }
            finally
            {
                triggerLockObject.Release();
            }
        }

        /// <summary>
        /// Timer callback for scheduled triggers. The save of the last trigger time is not awaited,
        /// so the workflow start does not wait on it; the token refresh is awaited so it finishes
        /// before the workflow is launched, and the workflow itself is not awaited. The saved
        /// DateTime.Now becomes the lastTriggerTime used the next time this trigger is scheduled,
        /// e.g. a firing at 14:00 with interval 60 restarts at 15:00. Exceptions raised here are
        /// logged and not rethrown.
        /// </summary>
        private async Task SaveTriggerTimeAndExecuteWorkflowAsync(Guid workflowUuid, Guid deviceUuid, long triggerId, TriggerSource triggerSource)
        {
            try
            {
                logger.LogInformation("Triggering execution of workflow {WorkflowUuid} for the source {TriggerSource}", workflowUuid, triggerSource);
                workflowTriggerSchedulerProvider.SaveAsync(new WorkflowTriggerSchedulerModel()
                {
                    LastTriggerTime = DateTime.Now,
                    WorkflowTriggerId = triggerId
                }).Forget();

                IEntitlementSynchronizer synchronizer = entitlementSynchronizerFactory.Create();
                if (synchronizer != null)
                {
                    await synchronizer.RefreshAccessTokenIfRequiredAsync().ConfigureAwait(false);
                }
                else
                {
                    logger.LogWarning("Entitlement synchronizer unavailable; skipping token refresh for workflow trigger {WorkflowUuid}.", workflowUuid);
                }

                workflowEngine.StartWorkflowAsync(workflowUuid, deviceUuid, triggerSource).Forget();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to trigger execution of workflow {WorkflowUuid} for the source {TriggerSource}", workflowUuid, triggerSource);
            }
        }

        /// <summary>
        /// Shared scheduling step for the init and resume paths, whose callers hold
        /// triggerLockObject but must not hold lockObject. A zero interval is rejected before the
        /// lock is taken; the duplicate check runs under lockObject, so concurrent callers cannot
        /// both subscribe the same trigger.
        /// </summary>
        private async Task ScheduleTriggerAsync(WorkflowTrigger trigger, ITimerTask timer, Guid workflowUuid, WorkflowTriggerSchedulerModel lastTriggerTime, Guid deviceUuid)
        {
            if (trigger.ScheduleTriggerValueInMins == 0)
            {
                logger.LogWarning("Schedule for triggering workflow {WorkflowUuid} is {ScheduleTriggerValueInMins}. Cannot schedule for the specified interval.", workflowUuid, trigger.ScheduleTriggerValueInMins);
                return;
            }

            await lockObject.WaitAsync().ConfigureAwait(false);
            try
            {
                if (scheduleMap.ContainsKey(trigger.TriggerId))
                {
                    logger.LogDebug("Trigger for workflow {workflowUuid} already scheduled", workflowUuid);
                    return;
                }
                logger.LogDebug("Scheduling trigger for workflow {WorkflowUuid} with interval {ScheduleTriggerValueInMins} minutes.", workflowUuid, trigger.ScheduleTriggerValueInMins);
                // Same start rule as in AddTriggersForWorkflowAsync: with a record at 08:00 and
                // interval 15, the first firing is at 08:15 and the repeat value is 15 * 60 = 900;
                // with no record the first firing is now.
                int schedulerId = timer.SubscribeAsyncFromTime(EventKey.ScheduledTriggerWorkflowTask, lastTriggerTime == null ? DateTime.Now : lastTriggerTime.LastTriggerTime.AddMinutes(trigger.ScheduleTriggerValueInMins), (int)trigger.ScheduleTriggerValueInMins * 60,
                    Recurrence.FrequencyInterval, () => SaveTriggerTimeAndExecuteWorkflowAsync(workflowUuid, deviceUuid, trigger.TriggerId, TriggerSource.SCHEDULE));
                // Recorded under lockObject right after subscribing, so later calls for this
                // trigger find it and return early.
                scheduleMap.Add(trigger.TriggerId, schedulerId);
            }
            finally
            {
                lockObject.Release();
            }
        }
    }
}
