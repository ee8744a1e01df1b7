/*
 * Stores batches of action-change records in a local event store and reports them to the device
 * gateway on a periodic timer. PublishAsync runs only when the deployment status tracking flag is
 * on and the list is non-empty. It saves the list as one JSON event; on the first call it sends at
 * once and subscribes a timer, and on later calls it only re-subscribes if the registry interval
 * changed. Each send reads every stored event, keeps the newest action per resource, posts them
 * with retries, and deletes the stored events only after success or when none has a valid resource
 * id. timerId and existingReportingInterval are shared between calls and timer ticks, and changes
 * to them happen under the semaphore.
 */
namespace EvviNo.Hub.Win32Agent.DSM.EventPublisher
{
    using System;
    using System.Net.Http;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using VELVEREN.Win32.Unified.Rest;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using System.Threading;
    using System.Threading.Tasks;
    using Core.Provider.DSM;
    using EvviNo.Hub.Win32Agent.Common.Polly;
    using EvviNo.Hub.Device.Management.Models;
    using System.Collections.Generic;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
    using LanvaRen.UEM.DesiredStateManagement.Result;
    using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
    using EvviNo.Hub.Win32Agent.DSM.Entities;
    using Core.Model.DSM;
    using Newtonsoft.Json;
    using System.Linq;
    public class ActionEventPublisher : IActionEventPublisher
    {
        /// <summary>
        /// The placeholder takes the device id from settings; scheme and host are prepended in
        /// SendActionChangeEventsAsync.
        /// </summary>
        private const string ACTIONEVENTURL = "/devicesgateway/devices/{0}/events/device-actions";
        /// <summary>
        /// The same key is used to save and to query events, so stored batches are found only if
        /// both sides agree on it.
        /// </summary>
        private const string ACTIONEVENTTYPE = "ActionChangeEvent";
        /// <summary>
        /// In seconds; used when the registry value is missing, unparsable, zero or negative.
        /// </summary>
        private const int DefaultScheduleInterval = 600;
        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IFeatureHelper featureHelper;
        private readonly IRegistryManager registryManager;
        private readonly ITimerTask timerTask;
        private readonly IDsmEventStoreProvider dsmEventStoreProvider;
        private readonly ILogger<ActionEventPublisher> logger;

        /// <summary>
        /// One-slot semaphore that serializes timer subscribe and unsubscribe together with the
        /// updates to timerId and existingReportingInterval.
        /// </summary>
        private readonly SemaphoreSlim lockObject = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Zero means no timer subscription exists; otherwise it holds the id returned by the timer
        /// task, which is needed to unsubscribe.
        /// </summary>
        private int timerId = 0;
        /// <summary>
        /// Interval in seconds of the current subscription, compared with the registry value to
        /// decide whether to reschedule.
        /// </summary>
        private int existingReportingInterval = 0;

        public ActionEventPublisher(IUemSecureRestClient restClient,
            IDeviceSettingsProvider deviceSettingsProvider,
            IFeatureHelper featureHelper,
            ITimerTask timerTask,
            IRegistryManager registryManager,
            IDsmEventStoreProvider dsmEventStoreProvider,
            ILogger<ActionEventPublisher> logger)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.featureHelper = featureHelper;
            this.timerTask = timerTask;
            this.registryManager = registryManager;
            this.dsmEventStoreProvider = dsmEventStoreProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Returns Ok when the flag is off, when the list is null or empty, or after saving and
        /// scheduling; an exception from either step is logged and turned into a failed Result.
        /// deviceStateList is used only in that log.
        /// </summary>
        public async Task<Result> PublishAsync(List<ActionModel> actions, List<DeviceStateEntity> deviceStateList, CancellationToken cancellationToken)
        {
            try
            {
                // The flag defaults to false when it is not set, so publishing stays off unless it
                // is enabled.
                if (!featureHelper.GetFeatureKeyValue("DeploymentStatusTrackingFlag", false))
                {
                    logger.LogDebug("The deploy status tracking feautre flag is not enabled, skipping event publish.");
                    return Result.Ok;
                }

                if (actions == null || actions.Count == 0)
                {
                    logger.LogDebug("Nothing to publish for action change event");
                    return Result.Ok;
                }

                // Saved before scheduling so that the immediate send on the first call already
                // includes this batch.
                await AddActionModelsAsync(actions).ConfigureAwait(false);
                await ScheduleActionChangeEventReportingAsync().ConfigureAwait(false);

                return Result.Ok;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to publish action status change {@Actions} event for device {@Devices}", actions, deviceStateList);
                return Result.Fail(new ErrorInformation(ex));
            }
        }

        private async Task AddActionModelsAsync(List<ActionModel> actions)
        {
            try
            {
                // The whole list becomes one stored event; SendActionChangeEventsAsync flattens
                // all stored lists back into one sequence.
                var dsmEventStoreModel = new DsmEventStoreModel
                {
                    EventType = ACTIONEVENTTYPE,
                    EventData = JsonConvert.SerializeObject(actions)
                };

               await  dsmEventStoreProvider.SaveEventsAsync(new List<DsmEventStoreModel> { dsmEventStoreModel }).ConfigureAwait(false);
                logger.LogDebug("Added actions {@ActionModels} to list of action models to be sent to server.", actions);
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Exception ocure while trying to persist ");
                // Rethrown so PublishAsync returns a failure and skips scheduling for this call.
                throw;
            }

        }

        private async Task ScheduleActionChangeEventReportingAsync()
        {
            // A nonzero id means a schedule already exists, so only the interval is checked and no
            // immediate send is made.
            if (this.timerId != 0)
            {
                await RescheduleIfReportingIntervalChangedAsync().ConfigureAwait(false);
                return;
            }
            await SendActionChangeEventsAsync().ConfigureAwait(false);
            await AddNewScheduleAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns 0 when the value is missing or not an integer, because TryParse leaves 0 on
        /// failure, and also when the registry read throws; callers treat 0 as no configured
        /// interval.
        /// </summary>
        private int GetActionEventReportingInterval()
        {
            try
            {
                var subKey = registryManager.OpenSubKey(@"SOFTWARE\LANVAREN\DSM", false);
                int.TryParse(registryManager.GetValue(subKey, "DsmActionChangeEventReportingInterval")?.ToString(), out int reportingInterval);
                return reportingInterval;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get reporting interval from registry for {subKey} and {Name}.", @"SOFTWARE\LANVAREN\DSM", "DsmActionChangeEventReportingInterval");
            }

            return 0;
        }

        #pragma warning disable CA1031 // Do not catch general exception types
        /// <summary>
        /// Called directly and as the timer callback. Every exception is caught here, so a failure
        /// never escapes to the timer and the stored events remain for the next tick.
        /// </summary>
        private async Task SendActionChangeEventsAsync()
        {
            List<ActionModel> actionModelsToSend = new();
            try
            {
                var eventsFromDb = await dsmEventStoreProvider.GetAllEventsAsync(ACTIONEVENTTYPE).ConfigureAwait(false);
                if (!eventsFromDb.Any())
                {
                    logger.LogDebug("No action changes to report to server");
                    return;
                }

                // A null deserialization result becomes an empty list, so an event without data
                // adds no actions.
                var actionModels = eventsFromDb
                                .SelectMany(e => JsonConvert.DeserializeObject<IEnumerable<ActionModel>>(e.EventData ?? string.Empty) ?? new List<ActionModel>())
                                .ToList();
                // Collected only for the warning; these actions are never sent, and their events
                // are deleted with the rest after a successful send.
                var actionsWithoutResourceId = actionModels
                    .Where(am => am.ResourceUuid == Guid.Empty)
                    .ToList();

                if (actionsWithoutResourceId.Count > 0)
                {
                    logger.LogWarning(
                        "Skipping {EmptyResourceCount} action change event(s) with empty resource id. {@ActionsWithEmptyResourceId}",
                        actionsWithoutResourceId.Count,
                        actionsWithoutResourceId);
                }

                // Keeps one action per resource, the one with the latest LastModifiedTime.
                // Example: two actions for resource R modified at T1 and T2 with T1 earlier; only
                // the T2 action is sent.
                var latestActions = actionModels
                                .Where(am => am.ResourceUuid != Guid.Empty)
                                .GroupBy(am => am.ResourceUuid)
                                .Select(amg => amg.OrderByDescending(am => am.LastModifiedTime).FirstOrDefault());
                actionModelsToSend.AddRange(latestActions);

                if (actionModelsToSend.Count == 0)
                {
                    logger.LogDebug("No action changes with valid resource ids to report to server");
                    // All stored events hold only actions without a resource id; deleting them
                    // stops them from being re-read on every tick.
                    await dsmEventStoreProvider.DeleteEventsAsync(eventsFromDb).ConfigureAwait(false);
                    return;
                }

                var settings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                var url = $"https://{settings.HostName}{string.Format(ACTIONEVENTURL, settings.DeviceId)}";

                // Guid.Parse throws FormatException for an invalid DeviceId or UserUuid; the outer
                // catch logs it and the stored events are kept.
                var actionEventRequest = new DeviceActionChangeEventRequest(new DeviceContext(Guid.Parse(settings.DeviceId), Guid.Parse(settings.UserUuid)), actionModelsToSend.GetActionChangeEventsToSend());

                // The retry wrap covers transient errors and too-many-requests responses; the
                // onRetry callback only logs before each delay.
                var response = await HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap(
                        onRetry: (result, timespan, retryAttempt, context) =>
                        {
                            logger.LogWarning("Failed to send action status change event with actions {ActionCount} with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                                        actionEventRequest.ActionChangeEvents.Count,
                                        result?.Result?.StatusCode,
                                        url,
                                        timespan.TotalMilliseconds,
                                        retryAttempt);
                            return Task.CompletedTask;
                        })
                .ExecuteAsync(() => restClient.PostAsJsonAsync(url, actionEventRequest))
                .ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    logger.LogDebug("Successfully sent action status change events {@ActionChangeEvents} with count {ActionCount} to server", actionEventRequest, actionEventRequest.ActionChangeEvents.Count);
                    // Deletes exactly the events read at the start; events saved while the request
                    // was running are not in eventsFromDb and stay for the next run.
                    await dsmEventStoreProvider.DeleteEventsAsync(eventsFromDb).ConfigureAwait(false);
                    return;
                }

                // A non-success status after retries leaves the events stored, so the next tick
                // resends them together with any newer ones.
                logger.LogError("Sending action status change events {@ActionChangeEvents} with count {ActionCount} failed with StatusCode {StatusCode} and content {Content}",
                                    actionEventRequest,
                                    actionEventRequest.ActionChangeEvents.Count,
                                    response.StatusCode,
                                    await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send action status change {@Actions} event with action count {ActionCount} to server for device", actionModelsToSend, actionModelsToSend.Count);
            }
        }
        #pragma warning restore CA1031 // Do not catch general exception types

        /// <summary>
        /// Acts only when the registry holds a positive interval that differs from the current one;
        /// a missing or zero registry value keeps the existing schedule.
        /// </summary>
        private async Task RescheduleIfReportingIntervalChangedAsync()
        {
            try
            {
                await lockObject.WaitAsync().ConfigureAwait(false);

                var reportingInterval = GetActionEventReportingInterval();
                if (reportingInterval > 0 && this.timerId > 0 && this.existingReportingInterval != reportingInterval)
                {
                    // unsubscribe the existing subscription
                    timerTask.Unsubscribe(this.timerId);
                    timerId = 0;
                    logger.LogInformation("Unscheduled action status event reporting from timer thread");

                    // The first tick comes one interval from now, not immediately.
                    timerId = timerTask.SubscribeAsyncFromTime(EventKey.ActionChangeEvents, DateTimeOffset.Now.AddSeconds(reportingInterval), reportingInterval, Recurrence.Periodic, SendActionChangeEventsAsync);
                    existingReportingInterval = reportingInterval;
                    logger.LogDebug("Successfully rescheduled action status event reporting for every {interval} seconds", reportingInterval);
                }
            }
            finally
            {
                lockObject.Release();
            }
        }

        /// <summary>
        /// A positive registry value overrides the 600-second default. Example: a registry value of
        /// 120 gives a first tick after 120 seconds and then every 120 seconds.
        /// </summary>
        private async Task AddNewScheduleAsync()
        {
            try
            {
                await lockObject.WaitAsync().ConfigureAwait(false);

                int reportingInterval = DefaultScheduleInterval;
                var registryReportingInterval = GetActionEventReportingInterval();
                if (registryReportingInterval > 0)
                {
                    reportingInterval = registryReportingInterval;
                }

                // Checked again under the lock so an existing subscription is never replaced by a
                // second one.
                if (timerId == 0)
                {
                    this.timerId = timerTask.SubscribeAsyncFromTime(EventKey.ActionChangeEvents, DateTimeOffset.Now.AddSeconds(reportingInterval), reportingInterval, Recurrence.Periodic, SendActionChangeEventsAsync);
                    existingReportingInterval = reportingInterval;
                    logger.LogDebug("Successfully scheduled action status event reporting for every {interval} seconds", reportingInterval);
                }
            }
            finally
            {
                lockObject.Release();
            }
        }
    }
}
