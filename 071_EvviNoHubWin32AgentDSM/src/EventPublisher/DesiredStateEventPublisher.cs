/*
 * Holds the most recent desired resource list and posts it to the device gateway's resource events
 * endpoint, both at once and then on a recurring timer. PublishAsync is the entry point: when the
 * DeploymentStatusTrackingFlag feature is on and the list is non-empty, it replaces the pending
 * list and resource types. The very first call sends immediately and subscribes SendDRLEventAsync
 * to the timer; later calls only re-subscribe when the registry interval has changed. The pending
 * list, the types, the timer id and the current interval are shared between callers and timer
 * ticks, guarded by one semaphore.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using ErrorInformation = LanvaRen.UEM.DesiredStateManagement.Result.ErrorInformation;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events.ResourceType;

namespace EvviNo.Hub.Win32Agent.DSM.EventPublisher
{
    public class DesiredStateEventPublisher : IDesiredStateEventPublisher
    {
        private const string DESIREDSTATEEVENTURL = "/devicesgateway/devices/{0}/events/resources";
        /// <summary>
        /// Seconds between timer sends, used when the registry holds no positive interval.
        /// </summary>
        private const int DefaultScheduleInterval = 300;

        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IFeatureHelper featureHelper;
        private readonly IRegistryManager registryManager;
        private readonly ITimerTask timerTask;
        private readonly ILogger<DesiredStateEventPublisher> logger;

        /// <summary>
        /// Single-permit and not re-entrant, so a method holding it must not call another method
        /// that waits on it. GetDRLEventReportingInterval takes no lock, which is why it can be
        /// called while the lock is held.
        /// </summary>
        private readonly SemaphoreSlim lockObject = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Replaced wholesale on each publish and cleared only after a successful post, so every
        /// timer tick resends it until the server accepts it.
        /// </summary>
        private List<DesiredResource> desiredResourceToSend = new List<DesiredResource>();
        /// <summary>
        /// Keeps the last non-null set of evaluated types; a publish with null types leaves it
        /// unchanged.
        /// </summary>
        private List<ResourceType> evaluatedResourceTypes = new List<ResourceType>();

        /// <summary>
        /// Zero means no timer subscription yet, and ScheduleDRLEventReportingAsync relies on this
        /// to choose between the first immediate send and a reschedule check.
        /// </summary>
        private int timerId = 0;
        /// <summary>
        /// The interval in seconds of the live subscription, compared with the registry value to
        /// detect a change.
        /// </summary>
        private int existingReportingInterval = 0;

        public DesiredStateEventPublisher(
            IUemSecureRestClient restClient,
            IDeviceSettingsProvider deviceSettingsProvider,
            IFeatureHelper featureHelper,
            IRegistryManager registryManager,
            ITimerTask timerTask,
            ILogger<DesiredStateEventPublisher> logger)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.featureHelper = featureHelper;
            this.registryManager = registryManager;
            this.timerTask = timerTask;
            this.logger = logger;
        }

        public async Task<Result> PublishAsync(
            List<DesiredResource> desiredState,
            DeviceStateEntity deviceState,
           ImmutableHashSet<LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType> evaluatedResourceTypes,
           CancellationToken cancellationToken,
           bool isOfflineCheckin = false,
           bool dontUpdateFullStateDRLCache = false)
        {
            try
            {
                // When the flag is off nothing is stored or scheduled, but an already subscribed
                // timer keeps sending the previously stored list.
                if (!featureHelper.GetFeatureKeyValue("DeploymentStatusTrackingFlag", false))
                {
                    logger.LogDebug("Feature flag DeploymentStatusTrackingFlag not enabled, skipping DRL event publish.");
                    return Result.Ok;
                }

                // An empty input does not clear the pending list, and deviceState is used only in
                // log messages.
                if (desiredState == null || desiredState.Count == 0)
                {
                    logger.LogDebug("Nothing to publish for DRL event for {DeviceUuid} {UserUuid}", deviceState.Uuid, deviceState.EnrollmentUserUuid);
                    return Result.Ok;
                }

                // A null set yields null here, which keeps the previously stored types. An
                // unmapped type throws in ToEventResourceType, and the catch below turns that into
                // a failed Result.
                var types = evaluatedResourceTypes?.Select(x => x.ToEventResourceType()).ToList();

                // Storing first matters because on the first publish the scheduling step sends
                // straight away and must see the new list.
                await UpdateDRLToBeSentAsync(desiredState, types).ConfigureAwait(false);
                await ScheduleDRLEventReportingAsync().ConfigureAwait(false);

                return Result.Ok;
            }
            catch (Exception ex)
            {
                // Exceptions are turned into a failed Result rather than rethrown to the caller.
                logger.LogError(ex, "Failed to send desired state {@DRLEvent} event for server for device {@DeviceState}", desiredState, deviceState);
                return Result.Fail(new ErrorInformation(ex));
            }
        }

        private async Task UpdateDRLToBeSentAsync(List<DesiredResource> desiredState, List<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events.ResourceType> evaluatedResourceTypes)
        {
            // Holding the lock stops a timer-driven send from reading the list while it is being
            // replaced.
            await lockObject.WaitAsync().ConfigureAwait(false);

            // A copy is taken, so the caller changing its own list afterwards does not alter what
            // is sent.
            desiredResourceToSend = new List<DesiredResource>(desiredState);
            if (evaluatedResourceTypes != null)
            {
                this.evaluatedResourceTypes = evaluatedResourceTypes;
            }

            lockObject.Release();
        }

        private async Task ScheduleDRLEventReportingAsync()
        {
            // Once subscribed, a publish triggers no immediate send, and the new list goes out at
            // the next tick.
            if (timerId != 0)
            {
                await RescheduleIfReportingIntervalChangedAsync().ConfigureAwait(false);
                return;
            }

            // The two methods take the lock one after the other rather than nested, which the
            // non-re-entrant semaphore requires.
            await SendDRLEventAsync().ConfigureAwait(false);
            await AddNewScheduleAsync().ConfigureAwait(false);
        }

        private async Task SendDRLEventAsync()
        {
            try
            {
                // This is also the timer callback, so the lock serialises ticks with publishes and
                // interval changes.
                await lockObject.WaitAsync().ConfigureAwait(false);

                // After a successful send the list is empty, so ticks until the next publish only
                // log this message.
                if (!desiredResourceToSend.Any())
                {
                    logger.LogDebug("No desired resources to send to server");
                    return;
                }

                DeviceSettings deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                var url = $"https://{deviceSettings.HostName}" + string.Format(DESIREDSTATEEVENTURL, deviceSettings.DeviceId);
                var deviceEventRequest = new DeviceDesiredResourcesRequest(
                    new DeviceContext(Guid.Parse(deviceSettings.DeviceId), Guid.Parse(deviceSettings.UserUuid)),
                    desiredResourceToSend.GetDesiredResourceToSend(),
                    evaluatedResourceTypes
                );

                // The policy wrap decides whether to retry; onRetry only logs, and the response
                // seen below is the one from the final attempt.
                var response = await HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap(
                    onRetry: (result, timespan, retryAttempt, context) =>
                    {
                        logger.LogWarning("Sending desired resource list event with resource count {DRLCount} failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                            deviceEventRequest.DesiredResources.Count, result?.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);

                        return Task.CompletedTask;
                    }).ExecuteAsync(async () =>
                    {
                        return await restClient.PostAsJsonAsync(url, deviceEventRequest);
                    })
                    .ConfigureAwait(false);

                // On a non-success status the list is kept, so the next tick sends it again.
                if (response.IsSuccessStatusCode)
                {
                    desiredResourceToSend.Clear();
                    logger.LogDebug("Desired resource list event {@DRLEvent} with resource count {DRLCount} reported to the server",
                        deviceEventRequest, deviceEventRequest.DesiredResources.Count);
                }
                else
                {
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    logger.LogError("Sending desired resource list event {@DRLEvent} with resource count {DRLCount} failed with StatusCode {StatusCode} and response {Response}",
                        deviceEventRequest, deviceEventRequest.DesiredResources.Count, response.StatusCode, body);
                }
            }
            catch (Exception ex)
            {
                // A DeviceId or UserUuid that is not a GUID makes Guid.Parse throw and lands here,
                // and the pending list stays unchanged.
                logger.LogError(ex, "Exception occured while trying to send DRL event {@DRL}", desiredResourceToSend);
            }
            finally
            {
                lockObject.Release();
            }
        }

        private int GetDRLEventReportingInterval()
        {
            try
            {
                // The value is read as a string and parsed, so "600" gives 600. A missing value, a
                // non-numeric value or a registry error gives 0, which callers treat as "no
                // override".
                var subKey = "SOFTWARE\\LANVAREN\\DSM";

                var drlEventReportingInterval = registryManager.OpenSubKey(subKey, false);
                var interval = registryManager.GetValue(drlEventReportingInterval, "DsmDRLEventReportingInterval")?.ToString();
                return int.TryParse(interval, out var drlReportingInterval) ? drlReportingInterval : 0;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get reporting interval from registry for {subKey} and {Name}.", "SOFTWARE\\LANVAREN\\DSM", "DsmDRLEventReportingInterval");
            }

            return 0;
        }

        private async Task RescheduleIfReportingIntervalChangedAsync()
        {
            try
            {
                await lockObject.WaitAsync().ConfigureAwait(false);

                var newReportingInterval = GetDRLEventReportingInterval();
                // For example, with a live interval of 300 and a registry value of 600 the timer
                // is replaced. A registry value of 0 or 300 leaves the subscription as it is.
                if (newReportingInterval > 0 && timerId > 0 && existingReportingInterval != newReportingInterval)
                {
                    timerTask.Unsubscribe(timerId);
                    timerId = 0;
                    logger.LogInformation("Unscheduled DRL event publish from timer thread");

                    // The first tick of the new subscription comes one full new interval from now,
                    // not at the old tick time.
                    timerId = timerTask.SubscribeAsyncFromTime(
                        eventKey: EventKey.DesiredStateEventReporting,
                        dateTime: DateTimeOffset.Now.AddSeconds(newReportingInterval),
                        recurrenceInterval: newReportingInterval,
                        recurrence: Recurrence.RecurrenceRelativeInSeconds,
                        actionMethod: SendDRLEventAsync);

                    existingReportingInterval = newReportingInterval;
                    logger.LogDebug("Successfully rescheduled DRL event reporting for every {interval} seconds", newReportingInterval);
                }
            }
            finally
            {
                lockObject.Release();
            }
        }

        private async Task AddNewScheduleAsync()
        {
            try
            {
                await lockObject.WaitAsync().ConfigureAwait(false);
                // Without a positive registry value the first tick fires 300 seconds from now and
                // then every 300 seconds.
                int scheduleInterval = DefaultScheduleInterval;

                var newReportingInterval = GetDRLEventReportingInterval();
                if (newReportingInterval > 0)
                {
                    scheduleInterval = newReportingInterval;
                }

                // Re-checked under the lock so a second subscription is not created if one was
                // added after the caller's unlocked check.
                if (timerId == 0)
                {
                    timerId = timerTask.SubscribeAsyncFromTime(
                        eventKey: EventKey.DesiredStateEventReporting,
                        dateTime: DateTimeOffset.Now.AddSeconds(scheduleInterval),
                        recurrenceInterval: scheduleInterval,
                        recurrence: Recurrence.RecurrenceRelativeInSeconds,
                        actionMethod: SendDRLEventAsync);
                    existingReportingInterval = scheduleInterval;

                    logger.LogDebug("Successfully scheduled DRL event reporting for every {interval} seconds", scheduleInterval);
                }
            }
            finally
            {
                lockObject.Release();
            }
        }
    }
}
