/*
 * Runs stored, recurring desired-state tasks on the timer task and sends each run to a handler
 * resolved from the dependency container. ScheduleAsync subscribes a new message and saves a
 * wrapper with its type name and JSON body, both in the store and in a static in-memory map.
 * InitAsync rebuilds that map and the timer subscriptions from the store. On each tick,
 * OnMessageReceivedAsync takes a per-schedule lock, updates the stored run times, rebuilds the
 * message as its concrete type, calls ITaskScheduleHandler<T>.HandleAsync through reflection and
 * passes the result to ITaskScheduleResultHandler. RemoveAsync and UnInitAsync cancel
 * subscriptions, but only RemoveAsync deletes stored records.
 */
namespace EvviNo.Hub.Win32Agent.DSM.Scheduler
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.CorrelationManager.Correlator;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;
    using LanvaRen.UEM.DesiredStateManagement.Scheduler;
    using LanvaRen.UEM.Logging;
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using VELVEREN.Win32.Utilities;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Common.Extensions;
    using EvviNo.Hub.Logging;

    public class DsmTaskScheduler : ITaskScheduler
    {
        /// <summary>
        /// Shared by all instances. It supplies the random offset that is added to app task
        /// intervals.
        /// </summary>
        private static readonly RandomNumberGenerator Randomizer = RandomNumberGenerator.Create();
        /// <summary>
        /// Static, so every instance sees the same map. Each key is the schedule id joined to the
        /// message type's full name. Each value holds the tracking id needed to unsubscribe.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DsmTaskScheduleMessageWrapper> ScheduledEvents =
            new ConcurrentDictionary<string, DsmTaskScheduleMessageWrapper>();
        /// <summary>
        /// One semaphore per schedule id, not per type, so runs under the same id wait for each
        /// other. RemoveAsync disposes the entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> ScheduleMessageLocks =
            new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// InitAsync holds this lock for each stored schedule while it checks and fills
        /// ScheduledEvents.
        /// </summary>
        private static readonly SemaphoreSlim LockObject = new SemaphoreSlim(1);

        private readonly ITimerTask timerTask;
        private readonly Core.Business.IDsmTaskSchedulerBusiness taskSchedulerBusiness;
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<DsmTaskScheduler> logger;

        public DsmTaskScheduler(
            ITimerTask timerTask,
            Core.Business.IDsmTaskSchedulerBusiness taskSchedulerBusiness,
            IServiceProvider serviceProvider,
            ILogger<DsmTaskScheduler> logger)
        {
            this.timerTask = timerTask;
            this.taskSchedulerBusiness = taskSchedulerBusiness;
            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        public async Task<bool> InitAsync()
        {
            // ActionContext in each stored record holds the wrapper JSON that ScheduleAsync wrote,
            // so the wrapper can be rebuilt from it.
            var schedules = await this.taskSchedulerBusiness.GetAllAsync().ConfigureAwait(false);
            foreach (var scheduleMessage in schedules)
            {
                await LockObject.WaitAsync().ConfigureAwait(false);
                try
                {
                    var scheduleMessageWrapper = JsonConvert.DeserializeObject<DsmTaskScheduleMessageWrapper>(scheduleMessage.ActionContext);

                    this.logger.LogDebug("Scheduling step : {@ScheduleMessage}", scheduleMessage);
                    var key = scheduleMessage.ScheduleId + scheduleMessage.ScheduleMessageTypeName;
                    // A key that is already tracked with a positive tracking id is skipped, so
                    // calling InitAsync twice does not subscribe the same schedule twice.
                    if (ScheduledEvents.ContainsKey(key) && ScheduledEvents[key].TrackingId > 0)
                    {
                        this.logger.LogDebug("Schedule {@ScheduleMessage} already subscribed already present not re-subscribing.", scheduleMessage);
                        continue;
                    }

                    // IntervalInMins becomes seconds here. Type is the full type name, and it
                    // decides whether the app-task random offset is added.
                    var scheduleInterval = this.GetScheduleInterval(
                        scheduleMessage.IntervalInMins,
                        scheduleMessageWrapper.Type);
                    
                    // Starts at the stored NextRunTime and repeats at the interval. The callback
                    // captures only the id and type name, so the wrapper is looked up again on
                    // every tick.
                    var trackingId = this.timerTask.SubscribeAsyncFromTime(
                        EventKey.DsmTaskScheduler,
                        scheduleMessage.NextRunTime,
                        scheduleInterval,
                        Recurrence.EveryMin,
                        () => this.OnMessageReceivedAsync(
                            scheduleMessage.ScheduleId,
                            scheduleMessage.ScheduleMessageTypeName));
                    
                    // The tracking id saved from the earlier run is replaced by the id of the new
                    // subscription.
                    scheduleMessageWrapper.TrackingId = trackingId;

                    ScheduledEvents.AddOrUpdate(key, scheduleMessageWrapper, (k, w) => scheduleMessageWrapper);
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Failed to schedule step : {@ScheduleMessage}", scheduleMessage);
                    // Returning inside the loop stops at the first schedule that fails, so the
                    // schedules after it are not subscribed. The finally block still releases the
                    // lock.
                    return false;
                }
                finally
                {
                    LockObject.Release();
                }
            }

            return true;
        }

        public async Task<bool> ScheduleAsync(ITaskSchedulerMessage scheduleMessage, TimeSpan period)
        {
            string scheduleMessageTypeName;
            DsmTaskScheduleMessageWrapper scheduleWrapper;

            try
            {
                scheduleMessageTypeName = scheduleMessage.GetType().FullName;
                var key = scheduleMessage.ScheduleMetadata.ScheduleId +
                          scheduleMessageTypeName;

                // A key already in memory counts as success, and the existing schedule and its
                // period are left unchanged.
                if (ScheduledEvents.ContainsKey(key))
                {
                    return true;
                }

                // The first run comes one period from now, in local time, which is the same clock
                // OnMessageReceivedAsync uses for LastRunTime.
                var scheduleTime = DateTime.Now.AddTicks(period.Ticks);

                // The cast to int truncates TotalMinutes. A 90-second period gives 1 minute, so a
                // 60-second timer interval. A period under one minute gives 0.
                var scheduleInterval = this.GetScheduleInterval((int)period.TotalMinutes, scheduleMessageTypeName);

                this.logger.LogInformation(
                    "Scheduling {@ScheduleMessage} which executes every {Interval} minute until it is finished",
                    scheduleMessage,
                    scheduleInterval);

                var trackingId = this.timerTask.SubscribeAsyncFromTime(
                    EventKey.DsmTaskScheduler,
                    scheduleTime,
                    scheduleInterval,
                    Recurrence.EveryMin,
                    () => this.OnMessageReceivedAsync(scheduleMessage.ScheduleMetadata.ScheduleId, scheduleMessageTypeName));

                // Body keeps the message as JSON so OnMessageReceivedAsync can rebuild it with its
                // concrete type.
                scheduleWrapper =
                    new DsmTaskScheduleMessageWrapper
                    {
                        TrackingId = trackingId,
                        Type = scheduleMessageTypeName,
                        Body = JsonConvert.SerializeObject(scheduleMessage)
                    };

                // ActionContext stores the whole wrapper as JSON, with Body as a nested JSON
                // string, so InitAsync can rebuild both the wrapper and its type name.
                var scheduleEntity = new Core.Model.DsmTaskSchedulerModel
                {
                    ScheduleId = scheduleMessage.ScheduleMetadata.ScheduleId,
                    ActionContext = JsonConvert.SerializeObject(scheduleWrapper),
                    IntervalInMins = (int)period.TotalMinutes,
                    State = Core.Model.DsmTaskSchedulerState.Running,
                    NextRunTime = scheduleTime,
                    ScheduleMessageTypeName = scheduleMessageTypeName
                };

                await this.taskSchedulerBusiness.AddOrUpdateAsync(scheduleEntity).ConfigureAwait(false);

                // Added to memory only after the store write succeeds. That makes the key visible
                // to the duplicate check above and to the timer callback.
                ScheduledEvents.AddOrUpdate(key, scheduleWrapper, (k, w) => scheduleWrapper);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to schedule step : {@ScheduleMessage}", scheduleMessage);
                return false;
            }

            return true;
        }

        public async Task<bool> RemoveAsync(string scheduleId)
        {
            try
            {
                this.logger.LogInformation("Remove the scheduleUuId {scheduleId}", scheduleId);
                // Keys are matched with Contains, so every tracked key whose text includes
                // scheduleId is removed, one per message type registered under that id.
                // ConcurrentDictionary.Keys returns a snapshot, so removing entries inside the
                // loop is allowed.
                foreach (var key in ScheduledEvents.Keys.Where(key => key.Contains(scheduleId)))
                {
                    if (ScheduledEvents.TryGetValue(key, out DsmTaskScheduleMessageWrapper scheduleWrapper))
                    {
                        this.timerTask.Unsubscribe(scheduleWrapper.TrackingId);
                        ScheduledEvents.TryRemove(key, out DsmTaskScheduleMessageWrapper value);
                        // The lock is keyed by scheduleId alone. A run may still hold it when it
                        // is disposed, which is why OnMessageReceivedAsync ignores
                        // ObjectDisposedException on release.
                        if (ScheduleMessageLocks.TryRemove(scheduleId, out var removedLock))
                        {
                            removedLock.Dispose();
                        }
                    }
                }

                // Stored records are deleted even when no in-memory key matched.
                await this.taskSchedulerBusiness.DeleteAsync(scheduleId).ConfigureAwait(false);

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to remove schedule for {scheduleUuId}", scheduleId);
                return false;
            }
        }

        public async Task UnInitAsync()
        {
            // Cancels only the schedules found in the store. Their records are kept, so a later
            // InitAsync can subscribe them again.
            foreach (var schedule in await this.taskSchedulerBusiness.GetAllAsync().ConfigureAwait(false))
            {
                this.logger.LogDebug("Unscheduling step : {@ScheduleMessage}", schedule);
                var key = schedule.ScheduleId + schedule.ScheduleMessageTypeName;
                if (ScheduledEvents.ContainsKey(key))
                {
                    ScheduledEvents.TryRemove(key, out DsmTaskScheduleMessageWrapper scheduleWrapper);
                    this.timerTask.Unsubscribe(scheduleWrapper.TrackingId);
                }
            }
        }

        private async Task OnMessageReceivedAsync(string scheduleId, string scheduleMessageTypeName)
        {
            // GetOrAdd returns the one semaphore shared under this schedule id, so overlapping
            // ticks of the same schedule run one after another.
            var scheduleMessageLock = ScheduleMessageLocks.GetOrAdd(scheduleId, new SemaphoreSlim(1));
            await scheduleMessageLock.WaitAsync().ConfigureAwait(false);
            try
            {
                this.logger.LogDebug("Scheduled message received for execution of schedule {scheduleId}", scheduleId);

                // A tick can arrive after RemoveAsync or UnInitAsync removed the key. In that case
                // nothing runs, and finally still releases the lock.
                if (!ScheduledEvents.TryGetValue(scheduleId.ToString() + scheduleMessageTypeName, out DsmTaskScheduleMessageWrapper scheduleWrapper))
                {
                    this.logger.LogError("No schedule found for schedule '{scheduleUuId}'", scheduleId);
                    return;
                }

                // Only an existing record is refreshed. Example: with IntervalInMins set to 15,
                // NextRunTime becomes local now plus 15 minutes.
                var schedule = await this.taskSchedulerBusiness.GetAsync(scheduleId, scheduleMessageTypeName).ConfigureAwait(false);
                if (schedule != null)
                {
                    await this.taskSchedulerBusiness.AddOrUpdateAsync(new Core.Model.DsmTaskSchedulerModel()
                    {
                        ScheduleId = scheduleId,
                        State = Core.Model.DsmTaskSchedulerState.Running,
                        LastRunTime = DateTime.Now,
                        NextRunTime = DateTime.Now.AddMinutes(schedule.IntervalInMins),
                        ScheduleMessageTypeName = scheduleMessageTypeName
                    }).ConfigureAwait(false);
                }

                this.logger.LogDebug("Creating ITaskScheduleHandler<> for: {Type},EvviNo.Hub.Win32Agent.DSM", scheduleWrapper.Type);

                // The type name is resolved with an assembly suffix: first in this agent's
                // assembly, then in the desired-state-management library. If both lookups return
                // null, MakeGenericType throws and the catch below logs the error.
                var scheduleType = Type.GetType($"{scheduleWrapper.Type},EvviNo.Hub.Win32Agent.DSM");

                if (scheduleType == null)
                {
                    this.logger.LogDebug("Creating ITaskScheduleHandler<> for: {Type},LanvaRen.UEM.DesiredStateManagement", scheduleWrapper.Type);
                    scheduleType = Type.GetType($"{scheduleWrapper.Type},LanvaRen.UEM.DesiredStateManagement");
                }

                var taskScheduleHandlerType = typeof(ITaskScheduleHandler<>)
                    .MakeGenericType(scheduleType);

                // GetService returns null when no handler is registered for this T. CallHandle
                // then throws, and the catch below logs the failure.
                var handler = this.serviceProvider.GetService(taskScheduleHandlerType);

                // Deserialized to the concrete type, so reflection can find the HandleAsync
                // overload that takes exactly that type.
                var parameter = JsonConvert.DeserializeObject(scheduleWrapper.Body, scheduleType);

                this.logger.LogDebug("Executing schedule with parameter {@Parameter} and {Body}", parameter, scheduleWrapper.Body);

                var result = await this.CallHandle(handler, parameter);

                this.logger.LogInformation("Execution result for {scheduleId} is {@TaskResult}", scheduleId, result);

                await this.serviceProvider.GetService<ITaskScheduleResultHandler>().HandleTaskScheduleResultAsync(
                    result,
                    CancellationToken.None).ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed run does not propagate into
                // the timer task.
                this.logger.LogError(ex, "Failed to execute scheduler for {scheduleId}", scheduleId);
            }
            finally
            {
                try
                {
                    scheduleMessageLock.Release();
                }
                catch (ObjectDisposedException)
                {
                    //Ignore when semaphore is disposed
                }
            }
        }

        /// <summary>
        /// Sets the logging and correlation context from the message metadata, using a new GUID
        /// when CorrelationId is empty. It then invokes the handler's HandleAsync(T) through
        /// reflection and casts the returned object to the result task. A missing method or a
        /// failed cast throws into the caller's catch.
        /// </summary>
        private Task<TaskSchedulerExecutionResult> CallHandle(object handler, object parameter)
        {
            var action = (ITaskSchedulerMessage)parameter;
            this.SetLoggingContext(action.ScheduleMetadata.ScheduleId, action.ScheduleMetadata.DeviceUuid, action.ScheduleMetadata.CorrelationId == Guid.Empty ? Guid.NewGuid() : action.ScheduleMetadata.CorrelationId);

            return (Task<TaskSchedulerExecutionResult>)handler.GetType().GetRuntimeMethod("HandleAsync", new[] { parameter.GetType() }).Invoke(handler, new[] { parameter });
        }

        /// <summary>
        /// Sets the correlation id in three places: CorrelationContext, the container's
        /// ICorrelatorProvider and LogContext.Current. LogContext also carries ScheduleId and
        /// DeviceUuid as properties for the handler's logs.
        /// </summary>
        private void SetLoggingContext(string scheduleId, Guid deviceUuid, Guid correlationId)
        {
            var data = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, object>> {
                new System.Collections.Generic.KeyValuePair<string, object>("ScheduleId", scheduleId),
                new System.Collections.Generic.KeyValuePair<string, object>("DeviceUuid", deviceUuid)
            };

            CorrelationContext.Set(correlationId);

            var correlationProvider = this.serviceProvider.GetService<ICorrelatorProvider>();
            correlationProvider.Correlator = new Correlator(correlationId);

            LogContext.Current = new LogContext(
                correlationProvider.Correlator.CorrelationId,
                data);
        }

        /// <summary>
        /// Based on the scheduleMessageTypeName , schedule interval will be adjusted
        /// </summary>
        /// <param name="totalMinutes">total scheduled interval in Minutes is set . It will be converted to seconds</param>
        /// <param name="scheduleMessageTypeName">schedule message/task type</param>
        /// <returns>returns total Scheduled interval in Seconds</returns>
        private int GetScheduleInterval(int totalMinutes, string scheduleMessageTypeName)
        {
            // setting a default value of Seconds
            int totalScheduledIntervalInSeconds = totalMinutes * 60;
            // The comparison is ordinal and case-insensitive on the full type name. A 15-minute
            // app schedule gets 900 seconds plus the offset; other types get exactly 900. The
            // offset is drawn once per subscription, not once per run.
            if (scheduleMessageTypeName
                .Equals(
                    typeof(AppTaskSchedulerMessage).FullName, StringComparison.OrdinalIgnoreCase))
            {
                // adding a random value between 1 and 60 seconds for app tasks, to create a random delay between apps call to DSM Cloud.
                totalScheduledIntervalInSeconds +=  Randomizer.GetRandomNumber(1, 60);
            }

            return totalScheduledIntervalInSeconds;
        }
    }
}
