namespace EvviNo.Hub.Win32Agent.DSM.EventPublisher
{
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Core.Model.DSM;
    using Core.Provider.DSM;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// DSM Event Publisher base class
    /// </summary>
    public abstract class DsmEventPublisherBase : Win32AgentEventSubscriberBase
    {
        private const int DefaultScheduleInterval = 600;

        private readonly SemaphoreSlim lockObject = new SemaphoreSlim(1, 1);
        private readonly IDsmEventStoreProvider dsmEventStoreProvider;
        private readonly IFeatureHelper featureHelper;
        private readonly IRegistryManager registryManager;
        private readonly ITimerTask timerTask;
        private readonly string eventReportingIntervalConstant;
        private readonly string eventTypeName;
        private readonly ILogger<DsmEventPublisherBase> logger;
        private int timerId;
        private int existingReportingInterval;

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmEventPublisherBase"/> class.
        /// </summary>
        /// <param name="timerTask">ITimerTask instance</param>
        /// <param name="registryManager">IRegistryManager instance</param>
        /// <param name="taskScheduler">ITaskScheduler instance</param>
        /// <param name="eventReportingIntervalConstant">Event reporting interval constant</param>
        /// <param name="eventTypeName">Event type name</param>
        /// <param name="featureHelper">Feature helper instance</param>
        /// <param name="dsmEventStoreProvider">DSM Event Store provider</param>
        /// <param name="logger">Logger for logging messages</param>
        protected DsmEventPublisherBase(
            ITimerTask timerTask,
            IRegistryManager registryManager,
            IWin32TaskScheduler taskScheduler,
            string eventReportingIntervalConstant,
            string eventTypeName,
            IFeatureHelper featureHelper,
            IDsmEventStoreProvider dsmEventStoreProvider,
            ILogger<DsmEventPublisherBase> logger)
            : base(taskScheduler)
        {
            this.timerTask = timerTask;
            this.registryManager = registryManager;
            this.eventReportingIntervalConstant = eventReportingIntervalConstant;
            this.eventTypeName = eventTypeName;
            this.featureHelper = featureHelper;
            this.dsmEventStoreProvider = dsmEventStoreProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        protected override async Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            if (!agentContext.Enrolled)
            {
                return;
            }

            if (!this.IsDeploymentTrackingEnabled())
            {
                this.logger.LogDebug("The deploy status tracking feature flag is not enabled, skipping {typeName} scheduling on hub start.", this.eventTypeName);
                return;
            }

            if (agentContext.Event == Win32AgentEvent.Initialize_StartupDelayed)
            {
                await this.ScheduleEventsReportingAsync().ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        protected override async Task OnResetBusinessThreadsAsync()
        {
            // If timer is not available, return from there and don't bother to reschedule.
            if (this.timerId <= 0)
            {
                return;
            }

            try
            {
                await this.lockObject.WaitAsync().ConfigureAwait(false);

                // If timer not available, return from there
                if (this.timerId <= 0)
                {
                    return;
                }

                this.UnsubscribeTimerTask();
            }
            finally
            {
                this.lockObject.Release();
            }
        }

        /// <summary>
        /// Abstract method for posting events to server
        /// </summary>
        /// <returns>Task</returns>
        protected abstract Task PostEventsToServerAsync();

        /// <summary>
        /// Schedules events for reporting
        /// </summary>
        /// <returns>Task</returns>
        protected async Task ScheduleEventsReportingAsync()
        {
            if (this.timerId != 0)
            {
                await this.RescheduleIfReportingIntervalChangedAsync().ConfigureAwait(false);
                return;
            }

            await this.PostEventsToServerAsync().ConfigureAwait(false);
            await this.AddNewScheduleAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reschedules the task if reporting interval is changed from default and already exists
        /// </summary>
        /// <returns>Task</returns>
        protected async Task RescheduleIfReportingIntervalChangedAsync()
        {
            try
            {
                await this.lockObject.WaitAsync().ConfigureAwait(false);
                var newReportingInterval = this.GetEventsReportingInterval();

                // Only process if registry value has a valid number in it and avoid defalt value
                if (newReportingInterval > 0 && this.timerId > 0 && this.existingReportingInterval != newReportingInterval)
                {
                    this.UnsubscribeTimerTask();
                    this.logger.LogInformation("Unscheduled event reporting from timer thread for {typeName}", this.eventTypeName);

                    this.ScheduleNewTask(newReportingInterval);
                    this.existingReportingInterval = newReportingInterval;
                    this.logger.LogDebug("Successfully rescheduled event reporting for every {interval} seconds for {typeName}", newReportingInterval, this.eventTypeName);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while modify existing reporting schedule to send events for {typeName}", this.eventTypeName);
            }
            finally
            {
                this.lockObject.Release();
            }
        }

        /// <summary>
        /// Adds a new schedule to submit Events to server
        /// </summary>
        /// <returns>Task</returns>
        protected async Task AddNewScheduleAsync()
        {
            try
            {
                await this.lockObject.WaitAsync().ConfigureAwait(false);
                var eventDispatchreportingInterval = DefaultScheduleInterval;
                var runtimeEventsReportingInterval = this.GetEventsReportingInterval();
                if (runtimeEventsReportingInterval > 0)
                {
                    eventDispatchreportingInterval = runtimeEventsReportingInterval;
                }

                if (this.timerId == 0)
                {
                    this.ScheduleNewTask(eventDispatchreportingInterval);
                    this.existingReportingInterval = eventDispatchreportingInterval;
                    this.logger.LogDebug("Successfully scheduled event reporting for every {interval} seconds for {typeName}", eventDispatchreportingInterval, this.eventTypeName);
                }
            }
            finally
            {
                this.lockObject.Release();
            }
        }

        /// <summary>
        /// Get event reporting interval from registry
        /// </summary>
        /// <returns>events reporting interval</returns>
        protected int GetEventsReportingInterval()
        {
            try
            {
                const string subKeyName = @"SOFTWARE\LANVAREN\DSM";
                using (var subKey = this.registryManager.OpenSubKey(subKeyName, false))
                {
                    var reportingInterval = this.registryManager.GetValue(subKey, this.eventReportingIntervalConstant);
                    if (int.TryParse(reportingInterval?.ToString(), out var eventsReportingInterval))
                    {
                        return eventsReportingInterval;
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get reporting interval from registry for {subKey} and {Name}.", @"SOFTWARE\LANVAREN\DSM", this.eventReportingIntervalConstant);
            }

            return 0;
        }

        /// <summary>
        /// Get all events from database
        /// </summary>
        /// <returns>all events from database</returns>
        protected async Task<IEnumerable<DsmEventStoreModel>> GetAllEventsAsync()
        {
            return await this.dsmEventStoreProvider.GetAllEventsAsync(this.eventTypeName).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete events in database
        /// </summary>
        /// <param name="eventToDelete">Event to delete</param>
        /// <returns>Task</returns>
        protected async Task DeleteAllEventsAsync(IEnumerable<DsmEventStoreModel> eventToDelete)
        {
            await this.dsmEventStoreProvider.DeleteEventsAsync(eventToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Update or delete events in the database based on the provided dictionary
        /// </summary>
        /// <param name="eventDictionaryToUpdateOrDelete">The dictionary containing eventIds and their corresponding events to be updated or deleted.</param>
        /// <returns>Boolean result of success or failure</returns>
        protected async Task<bool> UpdateOrDeleteEventsAsync(Dictionary<long, List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog>> eventDictionaryToUpdateOrDelete)
        {
            return await this.dsmEventStoreProvider.UpdateOrDeleteEventsAsync(eventDictionaryToUpdateOrDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Whether the deployment tracking feature flag is enabled.
        /// </summary>
        /// <returns>true if enabled.</returns>
        protected bool IsDeploymentTrackingEnabled()
        {
            return this.featureHelper.GetFeatureKeyValue("DeploymentStatusTrackingFlag", false);
        }

        /// <summary>
        /// Saves the records as one event in the database
        /// </summary>
        /// <typeparam name="T">Record type</typeparam>
        /// <param name="recordsToSave">Records to save</param>
        /// <returns>Task</returns>
        protected async Task SaveEventsAsync<T>(List<T> recordsToSave)
            where T : class
        {
            try
            {
                var serializedRecords = JsonConvert.SerializeObject(recordsToSave);
                var record = new DsmEventStoreModel
                {
                    EventType = this.eventTypeName,
                    EventData = serializedRecords,
                };
                await this.dsmEventStoreProvider.SaveEventsAsync(new List<DsmEventStoreModel> { record }).ConfigureAwait(false);
                this.logger.LogDebug("Saved {eventTypeName} to list of events in database. {@LogEvents} ", this.eventTypeName, serializedRecords);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occured while trying to persist events in database store ");
            }
        }

        private void ScheduleNewTask(int reportingInterval)
        {
            this.timerId = this.timerTask.SubscribeAsyncFromTime(
                EventKey.DSMEventReporting,
                DateTimeOffset.Now.AddSeconds(reportingInterval),
                reportingInterval,
                Recurrence.Indefinite,
                this.PostEventsToServerAsync);
        }

        private void UnsubscribeTimerTask()
        {
            this.timerTask.Unsubscribe(this.timerId);
            this.timerId = 0;
        }
    }
}
