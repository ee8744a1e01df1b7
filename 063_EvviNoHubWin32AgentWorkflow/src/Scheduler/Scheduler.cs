/*
 * Keeps workflow step schedules both in a persisted store reached through schedulerProvider and in
 * a static in-memory map of ScheduleWrapper entries, and ties most of them to timer subscriptions.
 * ScheduleAsync persists a schedule, optionally subscribes a recurring timer and records the
 * wrapper. OnInitAsync reloads every persisted schedule, rewrites older type names and
 * re-subscribes timers or hands profile schedules to the profile event store. Each timer tick
 * calls OnMessageReceivedAsync, which updates the stored run times and dispatches through
 * ScheduleHandler to an IWorkflowStepScheduleHandler<T> found by reflection. RemoveAsync and
 * OnUnInitAsync unsubscribe timers by the shared uuid + step name + type name key.
 */
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using LanvaRen.UEM.Logging;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

namespace EvviNo.Hub.Win32Agent.Workflow.Scheduler
{
    using EvviNo.Hub.Common.Extensions;

    /// <summary>
    /// Schedullar for in memory schedule event.
    /// </summary>
    public class Scheduler : IScheduler
    {
        /// <summary>
        /// Type-name migration markers used by OnInitAsync: a stored type name containing EvteTo
        /// has that text replaced, by EvviNo when it also contains EvteToHub and by LanvaRen
        /// otherwise.
        /// </summary>
        private const string EvteTo = "EvteTo";
        private const string EvteToHub = "EvteTo.Hub"; 
        private const string EvviNo = "EvviNo";
        private const string LanvaRen = "LanvaRen";
                
        /// <summary>
        /// Static, so one gate is shared by every Scheduler instance; OnInitAsync holds it around
        /// its check-then-subscribe step so a key is subscribed only once.
        /// </summary>
        private static readonly SemaphoreSlim LockObject = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Static map of live schedules keyed by workflow Guid text + step name + schedule message
        /// type full name; a TrackingId above zero marks an entry that owns a timer subscription.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ScheduleWrapper> ScheduledEvents = new ConcurrentDictionary<string, ScheduleWrapper>();
        /// <summary>
        /// One semaphore per workflow, so timer callbacks for the same workflow run
        /// OnMessageReceivedAsync one at a time; RemoveAsync(Guid) drops the workflow's entry.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, SemaphoreSlim> ScheduleMessageLocks = new ConcurrentDictionary<Guid, SemaphoreSlim>();
        /// <summary>
        /// Shared source for the random extra seconds GetScheduleInterval adds to application
        /// schedules.
        /// </summary>
        private static readonly RandomNumberGenerator Randomizer = RandomNumberGenerator.Create();

        private readonly IInMemoryProfileScheduleEventStore inmemoryProfileScheduleEvents;
        private readonly ILogger<Scheduler> logger;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly IServiceProvider serviceProvider;
        private readonly ITimerTask timerTask;
        private readonly ApplicationProvider.IHubCacheFFCheck hubCacheFFCheck;
        private readonly IWorkflowScheduleDeletedEventPublisher workflowScheduleDeletedEventPublisher;

        /// <summary>
        /// Initializes a new instance of the <see cref="Scheduler"/> class.
        /// </summary>
        /// <param name="timerTask">ITimerTask.</param>
        /// <param name="schedulerProvider">ISchedulerProvider.</param>
        /// <param name="inmemoryProfileScheduleEvents">IInMemoryProfileScheduleEventStore.</param>
        /// <param name="serviceProvider">IServiceProvider.</param>
        /// <param name="workflowScheduleDeletedEventPublisher">IWorkflowScheduleDeletedEventPublisher.</param>
        /// <param name="logger">ILogger<Scheduler>.</param>
        public Scheduler(
            ITimerTask timerTask,
            ISchedulerProvider schedulerProvider,
            IInMemoryProfileScheduleEventStore inmemoryProfileScheduleEvents,
            IServiceProvider serviceProvider,
            IWorkflowScheduleDeletedEventPublisher workflowScheduleDeletedEventPublisher,
            IHubCacheFFCheck hubCacheFFCheck,
            ILogger<Scheduler> logger)
        {
            this.timerTask = timerTask;
            this.schedulerProvider = schedulerProvider;
            this.inmemoryProfileScheduleEvents = inmemoryProfileScheduleEvents;
            this.serviceProvider = serviceProvider;
            this.workflowScheduleDeletedEventPublisher = workflowScheduleDeletedEventPublisher;
            this.hubCacheFFCheck = hubCacheFFCheck;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<bool> IsStepScheduledAsync(Guid workGuid, string stepName)
        {
            // Timeout schedules are left out, so a pending timeout alone never counts as the step
            // being scheduled.
            var scheduleMessages = (await this.schedulerProvider.GetAllAsync(workGuid, stepName).ConfigureAwait(false)).Where(s => !s.StepScheduleMessageTypeName.Equals(typeof(WorkflowStepTimeoutSchedule).FullName)).ToList();
            if (scheduleMessages.Any())
            {
                foreach (var m in scheduleMessages)
                {
                    // The key is built as in ScheduleAsync, so a step counts as scheduled only
                    // when a persisted record also has a live in-memory entry; with no records or
                    // no matching entry the result is false.
                    var stepKey = workGuid + stepName + m.StepScheduleMessageTypeName;
                    ScheduledEvents.TryGetValue(stepKey, out var get);
                    if (get != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <inheritdoc />
        public virtual async Task<bool> OnInitAsync()
        {
            // Each record is handled in its own try block: a failure is logged, makes the result
            // false, and the loop moves on to the next record.
            var scheduleMessages = await this.schedulerProvider.GetAllAsync().ConfigureAwait(false);
            bool allScheduled = true;
            foreach (SchedulerModel scheduleMessage in scheduleMessages)
            {
                try
                {
                    bool wasJobUpdated = false;
                    
                    //EvteTo.Hub >>>EvviNo 
                    if (scheduleMessage.StepScheduleMessageTypeName.Contains(EvteTo))
                    {
                        // Example: a name containing EvteToHub has its EvteTo text replaced by
                        // EvviNo; a name containing EvteTo but not EvteToHub gets LanvaRen
                        // instead.
                        string newStepScheduleMessageTypeName = scheduleMessage.StepScheduleMessageTypeName.Replace(EvteTo, scheduleMessage.StepScheduleMessageTypeName.Contains(EvteToHub) ? EvviNo : LanvaRen);
                        logger.LogDebug("Migrating StepScheduleMessageTypeName for {@Job} from {@OldName} to {@NewName}", scheduleMessage, scheduleMessage.StepScheduleMessageTypeName, newStepScheduleMessageTypeName);
                        scheduleMessage.StepScheduleMessageTypeName = newStepScheduleMessageTypeName;
                        wasJobUpdated = true;
                    }

                    // The wrapper's Type is migrated the same way and reserialized into
                    // ActionAndContext; the record is written back once if either name changed, so
                    // later loads see the new names.
                    ScheduleWrapper scheduleWrapper = JsonConvert.DeserializeObject<ScheduleWrapper>(scheduleMessage.ActionAndContext);
                    if (scheduleWrapper.Type.Contains(EvteTo))
                    {
                        string newType = scheduleWrapper.Type.Replace(EvteTo, scheduleWrapper.Type.Contains(EvteToHub) ? EvviNo : LanvaRen);
                        logger.LogDebug("Migrating ActionAndContext for {@Job} from {@OldName} to {@NewName}", scheduleWrapper, scheduleWrapper.Type, newType);
                        scheduleWrapper.Type = newType;
                        scheduleMessage.ActionAndContext = JsonConvert.SerializeObject(scheduleWrapper);
                        wasJobUpdated = true;
                    }

                    if (wasJobUpdated)
                    {
                        await this.schedulerProvider.AddOrUpdateAsync(scheduleMessage).ConfigureAwait(false);
                    }
                    //EvteTo.Hub >>>EvviNo


                    this.logger.LogDebug("Scheduling step : {@ScheduleMessage}", scheduleMessage);
                    
                    // Built after the migration, so the key uses the updated type name and matches
                    // the keys built by ScheduleAsync and OnMessageReceivedAsync.
                    string stepKey = scheduleMessage.Uuid + scheduleMessage.StepName + scheduleMessage.StepScheduleMessageTypeName;

                    // Profile schedules are handed to the profile event store and get no timer
                    // here.
                    if (scheduleWrapper.Type.Equals(typeof(Win32Agent.Workflow.ProfileProvider.ProfileSchedule).FullName, StringComparison.OrdinalIgnoreCase))
                    {
                        this.inmemoryProfileScheduleEvents.AddProfileSchedule(stepKey, scheduleWrapper);
                        continue;
                    }
                    else if (await hubCacheFFCheck.IsExAppStatusEventsEnabledAsync().ConfigureAwait(false) && (scheduleWrapper.Type.Equals(typeof(ApplicationProvider.ApplicationSchedule).FullName, StringComparison.OrdinalIgnoreCase) || scheduleWrapper.Type.Equals(typeof(RemoveApplicationSchedule).FullName, StringComparison.OrdinalIgnoreCase)))
                    {
                        // With the application status events flag on, application and
                        // remove-application schedules are dispatched at once and stored with the
                        // TrackingId read from the persisted wrapper, without subscribing a new
                        // timer.
                        this.ScheduleHandler(scheduleWrapper);
                        ScheduledEvents.AddOrUpdate(stepKey, scheduleWrapper, (k, w) => scheduleWrapper);
                        continue;
                    }

                    // Unlocked fast path; the same check is repeated under LockObject so only one
                    // caller subscribes a timer for a key. An entry with TrackingId 0, as from a
                    // zero-delay ScheduleAsync, is not treated as subscribed.
                    if (ScheduledEvents.ContainsKey(stepKey) && ScheduledEvents[stepKey].TrackingId > 0)
                    {
                        this.logger.LogDebug("Schedule {@ScheduleMessage} already subscribed already present not re-subscribing.", scheduleMessage);
                        continue;
                    }

                    try
                    {
                        await LockObject.WaitAsync().ConfigureAwait(false);
                        if (ScheduledEvents.ContainsKey(stepKey) && ScheduledEvents[stepKey].TrackingId > 0)
                        {
                            this.logger.LogDebug("Schedule {@ScheduleMessage} already subscribed already present not re-subscribing.", scheduleMessage);
                            // The finally block still runs on continue, so the lock is released on
                            // this path too.
                            continue;
                        }

                        // IntervalInMins is turned into seconds, with random extra seconds for
                        // application schedules, to match Recurrence.OnceInSeconds below.
                        int interval = GetScheduleInterval(scheduleMessage.IntervalInMins, scheduleWrapper.Type);

                        // For future ones create timers accordingly
                        int id = this.timerTask.SubscribeAsyncFromTime(
                           eventKey: EventKey.WorkFlowSchedular,
                           dateTime: scheduleMessage.NextRunTime,
                           recurrenceInterval: interval,
                           recurrence: Recurrence.OnceInSeconds,
                           actionMethod: () => this.OnMessageReceivedAsync(scheduleMessage.Uuid, scheduleMessage.StepName, scheduleMessage.StepScheduleMessageTypeName));

                        // The timer first fires at the persisted NextRunTime and then repeats
                        // every interval seconds, calling OnMessageReceivedAsync; the returned id
                        // is kept on the wrapper so removal can unsubscribe it.
                        scheduleWrapper.TrackingId = id;

                        ScheduledEvents.AddOrUpdate(stepKey, scheduleWrapper, (k, w) => scheduleWrapper);
                    }
                    finally
                    {
                        LockObject.Release();
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Failed to schedule step : {@ScheduleMessage}", scheduleMessage);
                    allScheduled = false;
                }
            }

            return allScheduled;
        }

        /// <inheritdoc />
        public async Task OnMessageReceivedAsync(Guid workflowUuid, string stepName, string scheduleMessageTypeName)
        {
            try
            {
                // Locks per workflow, so ticks for different steps of one workflow never overlap
                // here, while different workflows proceed in parallel.
                var scheduleMessageLock = ScheduleMessageLocks.GetOrAdd(workflowUuid, new SemaphoreSlim(1, 1));
                await scheduleMessageLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    this.logger.LogDebug("Scheduled step message received for execution of workflow {WorkflowUuid} with step name {StepName}", workflowUuid, stepName);
                
                    // Only keys present in the in-memory map are dispatched; a tick for a key that
                    // was removed just logs an error.
                    if (ScheduledEvents.TryGetValue(workflowUuid + stepName + scheduleMessageTypeName, out var scheduleWrapper))
                    {
                        var get = await this.schedulerProvider.GetAsync(workflowUuid, stepName, scheduleMessageTypeName).ConfigureAwait(false);
                        if (get != null)
                        {
                            // Example: IntervalInMins 5 on the stored record gives a new record
                            // with state Triggered, LastRunTime now and NextRunTime now plus 5
                            // minutes; with no stored record nothing is written but the handler
                            // still runs.
                            await this.schedulerProvider.AddOrUpdateAsync(new SchedulerModel { Uuid = workflowUuid, StepName = stepName, State = SchedulerState.Triggered, LastRunTime = DateTime.Now, NextRunTime = DateTime.Now.AddMinutes(get.IntervalInMins), StepScheduleMessageTypeName = scheduleMessageTypeName }).ConfigureAwait(false);
                        }

                        // ScheduleHandler starts the handler in the background and returns, so the
                        // workflow lock is released before the handler finishes.
                        this.ScheduleHandler(scheduleWrapper);
                        return;
                    }

                    this.logger.LogError("No schedule step found for workflow '{WorkflowUuid}' with step name '{StepName}'", workflowUuid, stepName);
                }
                finally
                {
                    scheduleMessageLock.Release();
                }
            }
            catch (Exception ex)
            {
                // Errors, including store failures, are logged and not rethrown, so the returned
                // task completes normally.
                this.logger.LogError(ex, "Failed to execute scheduled step for workflow {WorkflowUuid} with step name {StepName}", workflowUuid, stepName);
            }
        }

        /// <inheritdoc />
        public virtual async Task OnUnInitAsync()
        {
            // Unschedules every persisted record without deleting it from the store, so a later
            // OnInitAsync can subscribe the same schedules again.
            var scheduleMessages = await this.schedulerProvider.GetAllAsync().ConfigureAwait(false);
            foreach (var scheduleMessage in scheduleMessages)
            {
                var scheduleWrapper = JsonConvert.DeserializeObject<ScheduleWrapper>(scheduleMessage.ActionAndContext);
                this.logger.LogDebug("Unscheduling step : {@ScheduleMessage}", scheduleMessage);
                // Profile schedules live in the profile event store and own no timer, so they are
                // removed from there only.
                if (scheduleWrapper.Type.Equals(typeof(Win32Agent.Workflow.ProfileProvider.ProfileSchedule).FullName, StringComparison.OrdinalIgnoreCase))
                {
                    this.inmemoryProfileScheduleEvents.Remove(scheduleMessage.Uuid, scheduleMessage.StepName);
                }
                else
                {
                    var key = scheduleMessage.Uuid + scheduleMessage.StepName + scheduleMessage.StepScheduleMessageTypeName;
                    if (ScheduledEvents.ContainsKey(key))
                    {
                        ScheduledEvents.TryRemove(key, out var removed);
                        // The removed wrapper's TrackingId identifies the timer subscription made
                        // when the schedule was subscribed.
                        this.timerTask.Unsubscribe(removed.TrackingId);
                    }
                }
            }
        }

        /// <inheritdoc />
        public async Task<bool> RemoveAsync(Guid workflowUuid, string stepName)
        {
            try
            {
                this.logger.LogInformation("Remove the scheduler for workflow {Workflow} and Step {stepName}", workflowUuid, stepName);
                // Matches entries whose key equals workflow Guid + step name + the entry's own
                // Type, which covers this step for any message type; enumerating a
                // ConcurrentDictionary while removing from it does not throw.
                var key = workflowUuid + stepName;
                foreach (var stepKey in ScheduledEvents.Where(e => e.Key == key + e.Value.Type).Select(e => e.Key))
                {
                    if (ScheduledEvents.TryGetValue(stepKey, out var scheduleWrapper))
                    {
                        this.logger.LogInformation("Removing the time thread for tracking Id of {@ScheduleWrapper}, StepKey : {StepKey}", scheduleWrapper, stepKey);
                        this.timerTask.Unsubscribe(scheduleWrapper.TrackingId);
                        ScheduledEvents.TryRemove(stepKey, out var _);
                    }
                }

                // Persisted records are deleted and the deletion published only after the
                // in-memory timers are gone; any exception yields false.
                await this.schedulerProvider.DeleteAsync(workflowUuid, stepName).ConfigureAwait(false);
                await workflowScheduleDeletedEventPublisher.WorkflowScheduleDeletedAsync(workflowUuid, stepName);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to remove step schedule of workflow {WorkflowUuid} with step name {StepName}", workflowUuid, stepName);
                return false;
            }
        }

        /// <inheritdoc />
        public async Task<bool> RemoveAsync(Guid workflowUuid)
        {
            try
            {
                this.logger.LogInformation("Remove the workflow {workflowUuid}", workflowUuid);
                // Selects every key containing the workflow Guid text, which covers all steps and
                // message types of that workflow.
                foreach (var key in ScheduledEvents.Keys.Where(key => key.Contains(workflowUuid.ToString())))
                {
                    if (ScheduledEvents.TryGetValue(key, out var scheduleWrapper))
                    {
                        this.timerTask.Unsubscribe(scheduleWrapper.TrackingId);
                        ScheduledEvents.TryRemove(key, out var _);
                    }
                }

                // Dropping the workflow's semaphore lets a later OnMessageReceivedAsync create a
                // fresh one; the publisher gets null as the step name for a whole-workflow
                // removal.
                ScheduleMessageLocks.TryRemove(workflowUuid, out var _);
                await this.schedulerProvider.DeleteAsync(workflowUuid).ConfigureAwait(false);
                await workflowScheduleDeletedEventPublisher.WorkflowScheduleDeletedAsync(workflowUuid, null);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to remove all schedules for workflow {WorkflowUuid}", workflowUuid);
                return false;
            }
        }

        /// <inheritdoc />
        public async Task<bool> ScheduleAsync(IWorkflowStepScheduleMessage scheduleMessage, TimeSpan delaySpan)
        {
            string scheduleMessageTypeName;
            ScheduleWrapper scheduleWrapper;
            try
            {
                // The runtime type's full name is stored so ScheduleHandler can later rebuild the
                // message type and its handler from persisted text.
                scheduleMessageTypeName = scheduleMessage.GetType().FullName;
                var key = scheduleMessage.WorkflowUuid + scheduleMessage.StepName + scheduleMessageTypeName;
                // An existing entry for the same workflow, step and type makes the call a no-op
                // that still returns true; the new delay is ignored.
                if (ScheduledEvents.ContainsKey(key))
                {
                    return true;
                }

                // Example: a 90 second delay gives NextRunTime now + 90 s, but (int)TotalMinutes
                // truncates to 1, so the timer repeats every 60 seconds (plus random seconds for
                // application schedules) and IntervalInMins is stored as 1.
                DateTime nextRunTime = DateTime.Now.AddTicks(delaySpan.Ticks);
                int trackingId;
                int interval = GetScheduleInterval((int)delaySpan.TotalMinutes, scheduleMessageTypeName);

                scheduleWrapper = new ScheduleWrapper();
                // A zero delay creates no timer, so the wrapper keeps TrackingId 0 yet is still
                // persisted and added to the map.
                if (delaySpan != TimeSpan.Zero)
                {
                    // if recurring is not 0 then we need to add an event that reoccurs.
                    this.logger.LogInformation("Scheduling step {@ScheduleMessage} which executes every {Interval} seconds until it is finished", scheduleMessage, interval);

                    // For future ones create timers accordingly
                    trackingId = this.timerTask.SubscribeAsyncFromTime(
                        eventKey: EventKey.WorkFlowSchedular,
                        dateTime: nextRunTime,
                        recurrenceInterval: interval,
                        recurrence: Recurrence.OnceInSeconds,
                        actionMethod: () => this.OnMessageReceivedAsync(scheduleMessage.WorkflowUuid, scheduleMessage.StepName, scheduleMessageTypeName));
                    scheduleWrapper = new()
                    {
                        TrackingId = trackingId,
                        Type = scheduleMessageTypeName,
                        Body = JsonConvert.SerializeObject(scheduleMessage)
                    };
                }
                else
                {
                    // Else schedule it normally which will run once and done.
                    scheduleWrapper = new()
                    {
                        Type = scheduleMessageTypeName,
                        Body = JsonConvert.SerializeObject(scheduleMessage)
                    };
                }

                // ActionAndContext holds the whole wrapper as JSON, which OnInitAsync deserializes
                // to restore Type, Body and TrackingId.
                SchedulerModel schedulerModel = new()
                {
                    Uuid = scheduleMessage.WorkflowUuid,
                    ActionAndContext = JsonConvert.SerializeObject(scheduleWrapper),
                    IntervalInMins = (int)delaySpan.TotalMinutes,
                    State = SchedulerState.Added,
                    NextRunTime = nextRunTime,
                    StepName = scheduleMessage.StepName,
                    StepScheduleMessageTypeName = scheduleMessageTypeName
                };

                // Any schedule added will be empty off an event so we create an inprogress event.
                await this.schedulerProvider.AddOrUpdateAsync(schedulerModel).ConfigureAwait(false);
                // The map is updated only after the store write succeeds, so a failed write leaves
                // no map entry and the method returns false.
                ScheduledEvents.AddOrUpdate(key, scheduleWrapper, (k, w) => scheduleWrapper);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to schedule step : {@ScheduleMessage}", scheduleMessage);
                return false;
            }

            return true;
        }

        private void ScheduleHandler(ScheduleWrapper scheduleWrapper)
        {
            // Fully dynamic. only runtime knows the signature with the type name.      
            this.logger.LogDebug("Creating IWorkflowStepScheduleHandler<> for: {ScheduleWrapperType},EvviNo.Hub.Win32Agent.Workflow", scheduleWrapper.Type);
            // The stored name carries no assembly, so this workflow assembly is tried first and
            // the workflow engine assembly second.
            Type scheduleMessageType = Type.GetType(scheduleWrapper.Type + ",EvviNo.Hub.Win32Agent.Workflow");
            if (scheduleMessageType == null)
            {
                this.logger.LogDebug("Creating IWorkflowStepScheduleHandler<> for: {ScheduleWrapperType},LanvaRen.UEM.WorkflowEngine", scheduleWrapper.Type);
                scheduleMessageType = Type.GetType(scheduleWrapper.Type + ",LanvaRen.UEM.WorkflowEngine");
            }

            // Builds IWorkflowStepScheduleHandler<T> for the resolved message type and resolves
            // that closed type from the service provider.
            var handlerType = typeof(IWorkflowStepScheduleHandler<>).MakeGenericType(scheduleMessageType);
            var handler = this.serviceProvider.GetService(handlerType);

            // The Body JSON is turned back into the concrete message type, so the reflective
            // HandleAsync lookup in CallHandle finds the overload for that type.
            object parameter = JsonConvert.DeserializeObject(scheduleWrapper.Body, scheduleMessageType);
            // Fire-and-forget: the caller does not wait, and the continuation runs only when the
            // task faults, logging its aggregate exception.
            Task.Run(() => this.CallHandle(handler, parameter)).ContinueWith(t => this.logger.LogError(t.Exception, t.Exception.Message), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        private Task<WorkflowStepExecutionResult> CallHandle(object handler, object parameter)
        {
            // The message is read as IWorkflowStepScheduleMessage to set the logging context
            // before the handler runs; an empty CorrelationId is replaced by a new Guid.
            var scheduleMsg = (IWorkflowStepScheduleMessage)parameter;
            this.SetLoggingContext(scheduleMsg.WorkflowUuid, scheduleMsg.ContextIdentifier, scheduleMsg.CorrelationId == Guid.Empty ? Guid.NewGuid() : scheduleMsg.CorrelationId);

            // HandleAsync is looked up by the exact runtime parameter type, and the invoked result
            // is cast to Task<WorkflowStepExecutionResult>.
            return (Task<WorkflowStepExecutionResult>)handler.GetType()
                .GetRuntimeMethod("HandleAsync", new[] { parameter.GetType() })
                .Invoke(handler, new[] { parameter });
        }

        /// <summary>
        /// GetScheduleInterval will add randomtship (1-60) if the execution is ApplicationSchedule/RemoveApplicationSchedule to minimize overwhelming server load of status update.
        /// </summary>
        private int GetScheduleInterval(int totalMinutes, string scheduleMessageTypeName)
        {
            // Example: 5 minutes gives 300 seconds; for ApplicationSchedule or
            // RemoveApplicationSchedule the value from GetRandomNumber(1, 60) is added, so a draw
            // of 17 makes 317.
            int interval = totalMinutes * 60;
            if (scheduleMessageTypeName.Equals(typeof(ApplicationProvider.ApplicationSchedule).FullName, StringComparison.OrdinalIgnoreCase)
                     || scheduleMessageTypeName.Equals(typeof(RemoveApplicationSchedule).FullName, StringComparison.OrdinalIgnoreCase))
            {
                interval += Randomizer.GetRandomNumber(1, 60);
            }

            return interval;
        }

        private void SetLoggingContext(Guid workflowUuid, Guid deviceUuid, Guid correlationId)
        {
            // ContextIdentifier from CallHandle arrives as deviceUuid and is logged under
            // DeviceUuid next to WorkflowUuid.
            var loggingContextAttributes = new List<KeyValuePair<string, object>>
            {
                new("WorkflowUuid", workflowUuid.ToString()),
                new("DeviceUuid", deviceUuid.ToString())
            };

            // The same correlation id is put on the resolved correlator provider, the current
            // LogContext and CorrelationContext.
            var correlatorProvider = serviceProvider.GetService<global::LanvaRen.UEM.CorrelationManager.Correlator.ICorrelatorProvider>();

            correlatorProvider.Correlator = new global::LanvaRen.UEM.CorrelationManager.Correlator.Correlator(correlationId);
            
            // Set the Logs Category and additional context
            LogContext.Current = new LogContext(correlatorProvider.Correlator.CorrelationId, loggingContextAttributes);
            CorrelationContext.Set(correlationId);
        }
    }
}
