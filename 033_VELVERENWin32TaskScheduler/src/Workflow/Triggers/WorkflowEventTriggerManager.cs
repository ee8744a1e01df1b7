/*
 * Queues delayed workflow trigger jobs for logon, logoff, network change and device state change
 * events in a shared event manager, and runs a polling loop that fires each job once its execution
 * time has passed. The InsertJobToEventManager overloads add at most one pending Trigger job per
 * event type, or per event data for device state changes, and give each type its own delay. On
 * each pass StartEventManagerAsync takes one due Trigger job, refreshes the access token, asks the
 * workflow engine to start the matching workflows without awaiting them, and removes the job. A
 * processed network change queues a cool-off job, and while that job is queued no new network
 * change job is accepted. StopEventManager or either cancellation source ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.EventManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.DSM;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;
using EventType = VELVEREN.Win32.Agent.Entity.EventType;
using Task = System.Threading.Tasks.Task;

namespace VELVEREN.Win32.TaskScheduler.Workflow.Triggers
{
    /// <summary>
    /// Manager class for different workflow event triggers
    /// </summary>
    public class WorkflowEventTriggerManager : IWorkflowEventTriggerManager
    {
        /// <summary>
        /// Delay in seconds before a queued logon job is due; the device state change overload
        /// reuses it for its own 30 second delay.
        /// </summary>
        private const int LoginDelayInSec = 30;

        private readonly IWorkflowEngine workflowEngine;
        private readonly IEntitlementSynchronizerFactory entitlementSynchronizerFactory;
        private readonly IEventManager eventManager;
        private readonly IWorfklowConfigRepositoryAsync workflowConfigDbProvider;
        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly ILogger<WorkflowEventTriggerManager> logger;
        /// <summary>
        /// Set only by StopEventManager and read at the top of each loop pass. Nothing in this
        /// class clears it again, so once it is set, a later StartEventManagerAsync call exits on
        /// its first pass.
        /// </summary>
        private bool isEventLoopStopped;

        /// <summary>
        /// Maps the event type to workflow event trigger
        /// </summary>
        private readonly Dictionary<EventType, TriggerEvent> eventTriggerMap = new Dictionary<EventType, TriggerEvent>()
        {
            {EventType.Logon, TriggerEvent.Login},
            {EventType.NetworkChange, TriggerEvent.NetworkChange},
            {EventType.LogOff, TriggerEvent.Logout}
        };

        ///<inheritdoc cref="WorkflowEventTriggerManager"/>
        public WorkflowEventTriggerManager(
            IWorkflowEngine workflowEngine,
            IEntitlementSynchronizerFactory entitlementSynchronizerFactory,
            IEventManager eventManager,
            IWorfklowConfigRepositoryAsync workflowConfigDbProvider,
            IProcessCancellationProvider processCancellationProvider,
            ILogger<WorkflowEventTriggerManager> logger)
        {
            this.workflowEngine = workflowEngine;
            this.entitlementSynchronizerFactory = entitlementSynchronizerFactory;
            this.eventManager = eventManager;
            this.workflowConfigDbProvider = workflowConfigDbProvider;
            this.processCancellationProvider = processCancellationProvider;
            this.logger = logger;
            isEventLoopStopped = false;
        }

        /// <inheritdoc cref="IWorkflowEventTriggerManager.StartEventManagerAsync"/>
        public async Task StartEventManagerAsync(DeviceSettings deviceSettings, TimeSpan sleepTime, CancellationToken cancellation)
        {
            try
            {
                // Each pass handles at most one due job and then sleeps for sleepTime, so jobs
                // that fall due together run one sleep apart; e.g. three due jobs with a 5 second
                // sleepTime finish over roughly 10 seconds.
                while (true)
                {
                    // Three stop signals are checked: the flag from StopEventManager, the
                    // process-wide cancellation and the caller's token. The flag is only read
                    // here, so StopEventManager takes effect after the current pass and its sleep
                    // have finished.
                    if (this.isEventLoopStopped || this.processCancellationProvider.Cancellation.IsCancellationRequested || cancellation.IsCancellationRequested)
                    {
                        this.logger.LogInformation("Breaking event manager loop of WorkflowEventTriggerManager");
                        break;
                    }

                    // Errors from one job are logged and the loop goes on. A job whose processing
                    // throws before its removal stays queued and is picked again on the next pass.
                    // OperationCanceledException is let through so that it ends the loop.
                    try
                    {
                    // Takes the first Trigger job whose ExecutionTime is already past, in the
                    // order the event manager returns them; jobs of other types are ignored here.
                    var eventModel = this.eventManager.GetAllJobFromEventManger()
                        .FirstOrDefault(list => list.JobType == JobType.Trigger && DateTime.Now > list.ExecutionTime);
                    if (eventModel != null)
                    {
                        this.logger.LogInformation("Processing workflow trigger job for event type {EventType}", eventModel.EventType.ToString());
                        // Only a device state change with no matching workflow sets this to false,
                        // so the warning below reports only that case.
                        var eventTriggered = true;

                        // The Task.Run closure captures this pass's eventModel. The map lookup and
                        // Guid.Parse run inside that task, so an event type with no map entry, or
                        // a device id that is not a GUID, fails inside the task and not in this
                        // loop's catch.
                        void TriggerWorkflowEvent()
                        {
                            Task.Run(() => this.workflowEngine.TriggerAllWorkflowsForEventAsync(this.eventTriggerMap[eventModel.EventType], Guid.Parse(deviceSettings.DeviceId)), cancellation).Forget();
                        }

                        // A NetworkCooloff job starts no workflow and needs no token refresh.
                        // While it is queued it blocks new network change jobs, and here it is
                        // only removed below.
                        if (eventModel.EventType != EventType.NetworkCooloff)
                        {
                            var entitlementSynchronizer = this.entitlementSynchronizerFactory.Create();
                            if (entitlementSynchronizer != null)
                            {
                                // The token is refreshed before any workflow is started. If no
                                // synchronizer is available, the refresh is skipped and the
                                // workflows still start.
                                await entitlementSynchronizer.RefreshAccessTokenIfRequiredAsync().ConfigureAwait(false);
                            }
                            else
                            {
                                this.logger.LogWarning("Entitlement synchronizer unavailable; skipping token refresh before event trigger {EventType}.", eventModel.EventType);
                            }

                            if (eventModel.EventType is EventType.DeviceStateChange)
                            {
                                // Only the first matching workflow is started; false means that no
                                // config matched or that loading the configs failed.
                                eventTriggered = await StartDeviceStateChangeWorkflowAsync(eventModel, Guid.Parse(deviceSettings.DeviceId)).ConfigureAwait(false);
                            }
                            else
                            {
                                TriggerWorkflowEvent();
                            }
                        }

                        // The cool-off is queued after a network change fires, and
                        // InsertJobToEventManager refuses new network change jobs while it is
                        // pending. A change processed at time T therefore blocks new network
                        // change jobs until about T + 1200 seconds.
                        if (eventModel.EventType is EventType.NetworkChange)
                        {
                            this.InsertJobToEventManager(EventType.NetworkCooloff);
                        }

                        if (!eventTriggered)
                        {
                            this.logger.LogWarning("No workflow was started for event type {EventType}.", eventModel.EventType);
                        }

                        // The removal is given the job type, event type and event data, so it
                        // targets this job's own event data. It runs after triggering, which is
                        // why a failure above leaves the job queued.
                        this.eventManager.RemoveEventFromEventManager(JobType.Trigger, eventModel.EventType, eventModel.EventData);
                    }
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        this.logger.LogError(ex, "Failure while processing a workflow trigger event.");
                    }

                    // Cancelling the token ends this delay with an OperationCanceledException.
                    // That exception reaches the generic catch below and is logged there as an
                    // error.
                    await Task.Delay(sleepTime, cancellation).ConfigureAwait(false);
                }
            }
            catch (ThreadAbortException)
            {
                this.logger.LogWarning("Workflow Event Manager thread was aborted.");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failure in the event trigger manager for workflows.");
            }
            finally
            {
                // Runs on every exit, including a normal stop, and is logged at error level.
                this.logger.LogError("Leaving StartEventManager thread.");
            }
        }

        /// <summary>
        /// Inserts job to event manager
        /// </summary>
        /// <param name="eventType">No event data available, pass only type of event.</param>
        public void InsertJobToEventManager(EventType eventType)
        {
            // Declared outside the try so that the finally can dispose it. A new generator is
            // created on every call, though only the network change case draws from it.
            RandomNumberGenerator randomGenerator = null;
            try
            {
                randomGenerator = RandomNumberGenerator.Create();

                // This is a deferred LINQ query, so each Any() below reads the event manager's
                // pending Trigger jobs of this type at the moment it runs.
                var eventExists = this.eventManager.GetAllJobFromEventManger()
               .Where(list => list.JobType == JobType.Trigger && list.EventType == eventType);

                switch (eventType)
                {
                    // A second logon while one is already pending is dropped, so the original due
                    // time stays.
                    case EventType.Logon:
                        // Event delayed by 30 sec to give time for logon activity.
                        if (!eventExists.Any())
                        {
                            var logonEventTime = DateTime.Now.AddSeconds(LoginDelayInSec);

                            this.eventManager.AddJobToEventManager(new EventManagerModel()
                            {
                                JobType = JobType.Trigger,
                                EventType = EventType.Logon,
                                ExecutionTime = logonEventTime
                            });

                            this.logger.LogInformation("LOGON Event for workflow trigger is scheduled at {ExecutionTime} ", logonEventTime);
                        }
                        else
                        {
                            this.logger.LogDebug("LOGON Event Workflow Trigger event already exists");
                        }

                        break;
                    // A network change is queued only if no network change job and no cool-off job
                    // is pending; both refusals fall through to the same "already exists" log.
                    case EventType.NetworkChange:
                        if (!eventExists.Any())
                        {
                            if (!this.eventManager.GetAllJobFromEventManger().Any(list => list.JobType == JobType.Trigger && list.EventType == EventType.NetworkCooloff))
                            {
                                // The delay is a random number of seconds drawn with bounds 60 and
                                // 150; e.g. a draw of 90 at 12:00:00 makes the job due at
                                // 12:01:30.
                                var time = DateTime.Now.AddSeconds(randomGenerator.GetRandomNumber(60, 150));

                                this.eventManager.AddJobToEventManager(new EventManagerModel()
                                {
                                    JobType = JobType.Trigger,
                                    EventType = EventType.NetworkChange,
                                    ExecutionTime = time
                                });

                                this.logger.LogInformation("Network Change Immediate Event Workflow Trigger is scheduled at {ExecutionTime} ", time);
                                // This break skips the log below; every other path through this
                                // case reaches it.
                                break;
                            }
                        }

                        this.logger.LogDebug("Network Event Workflow Trigger Event already exists");
                        break;
                    // The cool-off is due 1200 seconds (20 minutes) after it is queued. When the
                    // loop processes it, the only action is its removal, after which network
                    // change jobs are accepted again.
                    case EventType.NetworkCooloff:
                        if (!eventExists.Any())
                        {
                            var cooloffCheckTime = DateTime.Now.AddSeconds(1200);

                            this.eventManager.AddJobToEventManager(new EventManagerModel()
                            {
                                JobType = JobType.Trigger,
                                EventType = EventType.NetworkCooloff,
                                ExecutionTime = cooloffCheckTime
                            });

                            this.logger.LogInformation("Network Change cooloff Event Workflow Trigger is scheduled at {ExecutionTime} ", cooloffCheckTime);
                        }
                        else
                        {
                            this.logger.LogDebug("Network Cool Off Event Workflow Trigger Event already exists");
                        }

                        break;
                    case EventType.LogOff:
                        if (!eventExists.Any())
                        {
                            // Logoff jobs get a 10 second delay, shorter than the 30 seconds used
                            // for logon.
                            var logOffEventTime = DateTime.Now.AddSeconds(10);

                            this.eventManager.AddJobToEventManager(new EventManagerModel()
                            {
                                JobType = JobType.Trigger,
                                EventType = EventType.LogOff,
                                ExecutionTime = logOffEventTime
                            });

                            this.logger.LogInformation("LOGOFF Event for workflow trigger is scheduled at {ExecutionTime} ", logOffEventTime);
                        }
                        else
                        {
                            this.logger.LogDebug("Schedule Event Workflow Trigger event already exists");
                        }

                        break;
                    // DeviceStateChange also lands here, because it needs event data and is
                    // handled by the other overload.
                    default:
                        this.logger.LogWarning("Unknown event for workflow trigger. Event Type : {EventType}", eventType);

                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so callers cannot tell that no job was queued.
                this.logger.LogError(ex, "Failed to insert event for workflow triggers {EventType}", eventType);
            }
            finally
            {
                // The generator is null if Create threw, hence the null-conditional.
                randomGenerator?.Dispose();
            }
        }

        /// <summary>
        /// Insert job to event manager
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <param name="eventData">Event Data</param>
        public void InsertJobToEventManager(EventType eventType, string eventData)
        {
            try
            {
                // For device state changes the check is narrowed to the event data and compares it
                // ignoring case, so "ABC" and "abc" share one pending job while different values
                // each get their own.
                var eventExists = this.eventManager.GetAllJobFromEventManger()
                    .Where(list => list.JobType == JobType.Trigger && list.EventType == eventType);

                // Only DeviceStateChange is accepted here; any other type is logged as unknown and
                // nothing is queued.
                if (eventType is EventType.DeviceStateChange)
                {
                    eventExists = eventExists.Where(list => string.Equals(list.EventData, eventData, StringComparison.OrdinalIgnoreCase));

                    if (!eventExists.Any())
                    {
                        // Reuses the logon delay, so the job is due 30 seconds after the first
                        // report of this event data.
                        var delayTime = DateTime.Now.AddSeconds(LoginDelayInSec);

                        this.eventManager.AddJobToEventManager(new EventManagerModel()
                        {
                            JobType = JobType.Trigger,
                            EventType = EventType.DeviceStateChange,
                            ExecutionTime = delayTime,
                            EventData = eventData
                        });

                        this.logger.LogInformation("DEVICE STATE change Event Workflow Trigger is scheduled at {ExecutionTime} for Attribute : {EventData}", delayTime, eventData);
                    }
                    else
                    {
                        this.logger.LogDebug("Device state change Event Workflow Trigger event already exists for {EventData} ", eventData);
                    }
                }
                else
                {
                    this.logger.LogWarning("Unknown event for workflow trigger. Event Type : {EventType}, EventData : {EventData}", eventType, eventData);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to insert event for workflow triggers {EventType}, EventData : {EventData}", eventType, eventData);
            }
        }

        /// <inheritdoc cref="IWorkflowEventTriggerManager.StopEventManager"/>
        public void StopEventManager()
        {
            // Only sets the flag. The loop notices it at its next check, after any current job and
            // sleep, and this method does not wait for that to happen.
            this.logger.LogDebug("Cancellation was requested for WorkflowEventTriggerManager's Event loop.");
            this.isEventLoopStopped = true;
        }

        /// <summary>
        /// Returns true once a workflow start has been requested, and false when no config matches
        /// or an error occurs; exceptions are logged, not thrown.
        /// </summary>
        private async Task<bool> StartDeviceStateChangeWorkflowAsync(EventManagerModel model, Guid deviceUuid)
        {
            try
            {
                // Every config with the Event trigger type is loaded again for each device state
                // job; no caching happens here.
                var config = await this.workflowConfigDbProvider.LoadAllConfigAsync(TriggerType.Event).ConfigureAwait(false);

                this.logger.LogDebug("Configs from DB {@Config}", config);

                // Can check for more than one event. Currently there is no use case for that.
                foreach (var loadedConfig in config)
                {
                    // A config matches when one of its DeviceStateChange triggers has a non-null
                    // DeviceStateEvents that contains this job's event data. A null Triggers list
                    // yields null, which "is true" treats as no match.
                    if (loadedConfig.Triggers?.Where(x => x.TriggerEventValue is TriggerEvent.DeviceStateChange && x.DeviceStateEvents != null && x.DeviceStateEvents.Contains(model.EventData)).Any() is true)
                    {
                        this.logger.LogDebug("Triggering Device State change worklow {WorkflowUuid} for the event.", loadedConfig.WorkflowUuid);
                        // The start is not awaited, so true means only that the start was
                        // requested, and later errors from it do not reach the catch below.
                        // Because the method returns at the first match, later configs listing the
                        // same event data are not started.
                        this.workflowEngine.StartWorkflowAsync(loadedConfig.WorkflowUuid, deviceUuid, TriggerSource.Device).Forget();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to start device state event for workflow {EventModel}", model);
            }

            return false;
        }
    }
}
