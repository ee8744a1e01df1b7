/*
 * Queues device event logs in the local event store and later uploads them to the server in
 * batches. PostEventsAsync stamps each event with its organization group, saves the whole list as
 * one stored record of type "EventLog", then starts or adjusts the recurring timer from the base
 * class. The timer, or the first scheduling call, runs PostEventsToServerAsync, which reads every
 * stored record, sends the events 500 at a time, and hands the store only the records that had at
 * least one event sent.
 */
namespace EvviNo.Hub.Win32Agent.DSM.EventPublisher
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    using VELVEREN.Win32.Unified.Rest;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Core.Model.DSM;
    using Core.Provider.DSM;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using Polly;
    using EvviNo.Hub.Device.Management.Models;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Polly;

    /// <summary>
    /// Implement EventLog DSM Event event publisher
    /// </summary>
    public class EventLogPublisher : DsmEventPublisherBase, IEventLogPublisher
    {
        /// <summary>
        /// The placeholder is filled with the device id from device settings; the host is prepended
        /// in SendEventLogInBatches.
        /// </summary>
        private const string EventLogURL = "/devicesgateway/devices/{0}/events/device-eventlogs";
        /// <summary>
        /// Passed to the base class as the event type name, so records are saved under it and
        /// loaded back by it.
        /// </summary>
        private const string EVENTLOGTYPE = "EventLog";
        /// <summary>
        /// Upper bound on events per POST; the final batch may be smaller.
        /// </summary>
        private const int BatchSize = 500;
        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        /// <summary>
        /// Kept here because the base class logger field is private.
        /// </summary>
        private readonly ILogger<EventLogPublisher> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventLogPublisher"/> class.
        /// </summary>
        /// <param name="restClient">Initializes a restclient.</param>
        /// <param name="deviceSettingsProvider">Initializes the device settings provider.</param>
        /// <param name="featureHelper">Initializes the feature helper.</param>
        /// <param name="timerTask">Execute scheduled task.</param>
        /// <param name="registryManager">Registry manager.</param>
        /// <param name="dsmEventStoreProvider">DSM event store provider.</param>
        /// <param name="taskScheduler">Win32 task scheduler.</param>
        /// <param name="logger">provided custom logger.</param>
        public EventLogPublisher(
            IUemSecureRestClient restClient,
            IDeviceSettingsProvider deviceSettingsProvider,
            IFeatureHelper featureHelper,
            ITimerTask timerTask,
            IRegistryManager registryManager,
            IDsmEventStoreProvider dsmEventStoreProvider,
            IWin32TaskScheduler taskScheduler,
            ILogger<EventLogPublisher> logger)
            : base(timerTask, registryManager, taskScheduler, "DsmEventLogReportingInterval", EVENTLOGTYPE, featureHelper, dsmEventStoreProvider, logger)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task PostEventsAsync(OrganizationGroupIdentifiers ogUuids, Guid tenantUuid, List<EventLog> logEvents, CancellationToken cancellationToken)
        {
            // A null or empty list returns early, so no empty record is stored and the schedule is
            // not touched.
            if (logEvents is null || logEvents.Count == 0)
            {
                this.logger.LogDebug("Nothing to publish for event logs");
                return;
            }

            try
            {
                if (!this.IsDeploymentTrackingEnabled())
                {
                    this.logger.LogDebug("The deploy status tracking feature flag is not enabled, skipping eventlog publish.");
                    return;
                }

                // Assign OG Uuid to LogEvents
                logEvents.ForEach(logEvent =>
                {
                    // Mutates the caller's objects in place before serialization. Any exception
                    // here or below is logged, not thrown to the caller.
                    logEvent.OrganizationGroup.Uuid = ogUuids.OrganizationGroupUuid;
                });

                // The whole list becomes a single stored record, so later partial sends are
                // tracked per record.
                await this.SaveEventsAsync(logEvents).ConfigureAwait(false);
                // On the first call there is no timer yet, so this also uploads at once and then
                // schedules; later calls only reschedule if the registry interval changed.
                await this.ScheduleEventsReportingAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to send events logs {@logEvents} with count {logEventCount} to server from device", logEvents, logEvents.Count);
            }
        }

        /// <summary>
        /// Posts Events to server
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task PostEventsToServerAsync()
        {
            var logEvents = new List<EventLog>();
            try
            {
                // Materialized so the emptiness check and the dictionary build do not query the
                // store twice.
                var allEvents = (await this.GetAllEventsAsync().ConfigureAwait(false)).ToList();

                if (!allEvents.Any())
                {
                    this.logger.LogDebug("No event logs found to report to server");
                    return;
                }

                // Map eventLogIds with their most recent event
                var mostRecentEventDictionary = allEvents.ToDictionary(k => k.Id, v => JsonConvert.DeserializeObject<List<EventLog>>(v.EventData ?? string.Empty) ?? new List<EventLog>());
                // All records are merged into one flat list, so a batch can mix events from
                // different records.
                logEvents.AddRange(mostRecentEventDictionary.Values.SelectMany(eventLogList => eventLogList));

                // Returns the UUIDs of events in batches that succeeded; it never throws, so the
                // store update below still runs after a partial failure.
                var sentEventIds = await this.SendEventLogInBatches(logEvents).ConfigureAwait(false);

                // If all the event is sent, delete it otherwise update it with failed events.
                await this.UpdateOrDeleteEventLogs(mostRecentEventDictionary, sentEventIds).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to send events logs {@LogEvents} with count {LogEventCount} to server from device", logEvents, logEvents.Count);
            }
        }

        private async Task<List<Guid>> SendEventLogInBatches(List<EventLog> logEvents)
        {
            var sentEventIds = new List<Guid>();
            var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            // Built once per run and reused for every batch and retry.
            var url = $"https://{deviceSettings.HostName}{string.Format(EventLogURL, deviceSettings.DeviceId)}";

            try
            {
                // Retries transient failures and too-many-requests responses; the callback only
                // logs each delay and attempt.
                var retryPolicy = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap(
                    (result, timespan, retryAttempt, context) =>
                    {
                        this.logger.LogWarning(
                            "Failed to send event logs {eventLogCount} with status '{StatusCode}' and device id '{deviceId}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.",
                            logEvents.Count,
                            result?.Result?.StatusCode,
                            deviceSettings.DeviceId,
                            url,
                            timespan.TotalMilliseconds,
                            retryAttempt);

                        return Task.CompletedTask;
                    });

                // Example: 1200 events give batches starting at 0, 500 and 1000 with sizes 500,
                // 500 and 200.
                for (int i = 0; i < logEvents.Count; i += BatchSize)
                {
                    var batch = logEvents.Skip(i).Take(BatchSize).ToList();
                    this.logger.LogDebug("Sending batch of event logs {@LogEvents} with count {LogEventCount} to server", batch, batch.Count);

                    var response = await retryPolicy.ExecuteAsync(() => this.restClient.PostAsJsonAsync(url, batch)).ConfigureAwait(false);
                    if (response != null)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            this.logger.LogDebug("Successfully sent batch of event logs with count {LogEventCount} to server", batch.Count);
                            sentEventIds.AddRange(batch.Select(eventLog => eventLog.Uuid));
                        }
                        else
                        {
                            this.logger.LogError("Sending batch of event logs failed with StatusCode {StatusCode}, device id {DeviceId}", response.StatusCode, deviceSettings.DeviceId);
                            // Stops at the first failed batch, leaving later events unsent and
                            // still stored for the next timer run.
                            break;
                        }
                    }
                    else
                    {
                        this.logger.LogError("Response error while sending events logs {@LogEvents} with count {LogEventCount} failed with device id {DeviceId}", batch, batch.Count, deviceSettings.DeviceId);
                        // A null response is treated like a failure and also ends the loop.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception mid-loop keeps the UUIDs already collected, so those events are not
                // resent.
                this.logger.LogError(e, "Batch processing failed while sending events logs {@LogEvents} with count {LogEventCount} to server, successfully sent event IDs {SentEventsIds}", logEvents, logEvents.Count, sentEventIds);
            }

            return sentEventIds;
        }

        /// <summary>
        /// Narrows the dictionary to records that changed, each mapped to the events still unsent.
        /// </summary>
        private async Task UpdateOrDeleteEventLogs(Dictionary<long, List<EventLog>> mostRecentEventDictionary, List<Guid> sentEventIds)
        {
            // Update the dictionary with the reduced list of EventLog that doesn't exit in sent events.
            foreach (var key in mostRecentEventDictionary.Keys.ToList())
            {
                var eventLogs = mostRecentEventDictionary[key];
                // Matching is by event UUID across all records.
                var updatedEventLogs = eventLogs.Where(e => !sentEventIds.Contains(e.Uuid)).ToList();

                // Example: record 7 holds [a,b,c] and record 8 holds [d]; if a and b were sent,
                // record 7 becomes [c] and record 8 is dropped here.
                if (updatedEventLogs.Count == eventLogs.Count)
                {
                    // No events were sent, leave the stored event unchanged
                    mostRecentEventDictionary.Remove(key);
                }
                else if (updatedEventLogs.Count < eventLogs.Count)
                {
                    // Some events were removed, update the event with remaining events
                    mostRecentEventDictionary[key] = updatedEventLogs;
                }
            }

            // Update the event store, if any key is same delete it as that event is already sent to server.
            if (mostRecentEventDictionary.Any())
            {
                await this.UpdateOrDeleteEventsAsync(mostRecentEventDictionary).ConfigureAwait(false);
            }
        }
    }
}
