/*
 * Collects device events in memory and uploads them in batches on a recurring timer. HandleAsync
 * drops events unless the DeviceGatewayEvents feature is on, subscribes PublishEventsAsync to the
 * timer on first use, then queues the event. Each timer run drains the whole queue and posts it as
 * one JSON list to the device's events endpoint, retrying transient failures and too-many-requests
 * responses. Failures are logged and the drained events are not put back, so a failed batch is
 * lost.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.DeviceManagementResources.Events.Entities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.DeviceManagementResources.Events
{
    public class EventsHandler : IEventsHandler
    {
        private const int RecurranceIntervalInSeconds = 300; // 5 minutes

        /// <summary>
        /// Static, so the subscription step is serialized across all EventsHandler instances, while
        /// didSubscribeToTimer is tracked per instance.
        /// </summary>
        private static readonly SemaphoreSlim lockObj = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Thread-safe queue shared between HandleAsync callers and the timer callback; events wait
        /// here until the next run.
        /// </summary>
        private readonly ConcurrentQueue<Event> queue = new ConcurrentQueue<Event>();
        private readonly ILogger<EventsHandler> logger;
        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IFeatureHelper featureHelper;
        private readonly ITimerTask timerTask;

        /// <summary>
        /// Read once without the lock as a fast path and again inside it, so concurrent first calls
        /// on one instance subscribe only once.
        /// </summary>
        private bool didSubscribeToTimer;

        public EventsHandler(
            IUemSecureRestClient restClient, 
            IDeviceSettingsProvider deviceSettingsProvider, 
            ILogger<EventsHandler> logger, 
            IFeatureHelper featureHelper,
            ITimerTask timerTask)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
            this.featureHelper = featureHelper;
            this.timerTask = timerTask;
        }

        public async Task HandleAsync(Event @event)
        {
            // With the feature off the event is discarded, not kept for later.
            if (!featureHelper.GetFeatureKeyValue("DeviceGatewayEvents", false))
            {
                return;
            }

            if (!didSubscribeToTimer)
            {
                try
                {
                    await lockObj.WaitAsync().ConfigureAwait(false);
                    if (!didSubscribeToTimer)
                    {
                        timerTask.Subscribe(EventKey.EventPublishingKey,
                            RecurranceIntervalInSeconds,
                            Recurrence.Minutes,
                            PublishEventsAsync);

                        didSubscribeToTimer = true;
                    }
                }
                finally
                {
                    lockObj.Release();
                }
            }
            queue.Enqueue(@event);
        }
        private async Task PublishEventsAsync()
        {
            try
            {
                var publishTaskList = new List<Task>();
                var events = new List<Event>();
                // Drains what is queued now; events queued while this loop runs may join this
                // batch, and later ones wait for the next run.
                while (queue.TryDequeue(out var recordedEvent))
                {
                    events.Add(recordedEvent);
                }

                if (events.Count > 0)
                {
                    publishTaskList.Add(PostEvents(events));
                }

                await Task.WhenAll(publishTaskList);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to dequeue events for posting.");
            }
        }

        private async Task PostEvents(List<Event> events)
        {
            // Fetched outside the inner try, so a failure here reaches the catch in
            // PublishEventsAsync and is logged there instead.
            DeviceSettings deviceSettings = await
                                            this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            try
            {
                // Host and device id are read from device settings on every run, so a change
                // applies to the next batch.
                var uri = $"https://{deviceSettings.HostName}/devicesgateway/devices/{deviceSettings.DeviceId}/events";

                var transientRetryPolicy = HubRetryPolicy.GetTransientRetryPolicy(
                    (result, timespan, retryAttempt, context) =>
                    {
                        logger.LogWarning("Failed to post events '{StatusCode}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                        new object[] { result?.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt });
                        return Task.CompletedTask;
                    },
                    15000);

                var tooManyRequestsRetryPolicy = HubRetryPolicy.GetTooManyRequestsRetryPolicy(
                    onRetry: (result, timespan, retryAttempt, context) =>
                    {
                        logger.LogWarning("Failed to post events '{StatusCode}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                         new object[] { result?.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt });
                        return Task.CompletedTask;
                    });

                // Wrap both policies together
                var combinedPolicy = transientRetryPolicy.WrapAsync(tooManyRequestsRetryPolicy);

                // The transient policy is outermost, so each of its attempts runs the inner
                // too-many-requests policy with its own retries.
                var response = await combinedPolicy.ExecuteAsync(async () =>
                {
                    return await this.restClient
                    .PostAsJsonAsync(uri, events, null, null, AuthenticationLevel.Device)
                    .ConfigureAwait(false);
                }).ConfigureAwait(false);

                // Reached once retries are spent or not needed; a non-success response is only
                // logged and the batch is not resent.
                if (!response.IsSuccessStatusCode)
                {
                    logger.LogWarning("Failed to post events with '{StatusCode}'.", response.StatusCode);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to post events");
            }
        }
    }
}
