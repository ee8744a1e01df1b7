/*
 * Flushes stored device events on a timer. StartAsync reads the interval from the registry and
 * subscribes a recurring callback. Under the shared DeviceEventLock, the callback takes up to a
 * configured number of stored events, publishes them, and deletes them only when publishing
 * succeeds. Dispose unsubscribes using the id that ScheduleNewTask saved.
 */
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    public class ScheduledEventPublisher : IScheduledEventPublisher, IDisposable
    {
        /// <summary>
        /// Seconds, so 300 is five minutes. It is used when the registry value is missing,
        /// non-numeric, zero or negative.
        /// </summary>
        private const int DefaultScheduleInterval = 300;

        private readonly IDeviceEventStoreProvider eventStoreProvider;
        private readonly IDeviceEventsPublisherToConsole deviceEventsPublisher;
        private readonly IRegistryManager registryManager;
        private readonly ITimerTask timerTask;
        private readonly ILogger<ScheduledEventPublisher> logger;
        private int timerId;

        public ScheduledEventPublisher(
            IDeviceEventStoreProvider eventStoreProvider, 
            IDeviceEventsPublisherToConsole deviceEventsPublisher, 
            ITimerTask timerTask,
            IRegistryManager registryManager,
            ILogger<ScheduledEventPublisher> logger)
        {
            this.eventStoreProvider = eventStoreProvider;
            this.deviceEventsPublisher = deviceEventsPublisher;
            this.registryManager = registryManager;
            this.timerTask = timerTask;
            this.logger = logger;
        }

        /// <summary>
        /// The interval is read only once, here, on a thread-pool thread. Later registry changes
        /// reach the callback's log line but do not change the timer period.
        /// </summary>
        public Task StartAsync()
        {
            return Task.Run(() =>
            {
                ScheduleNewTask(GetRegistryIntValue("DeviceEventLogReportingInterval", DefaultScheduleInterval));
            });
        }

        public void Dispose()
        {
            timerTask?.Unsubscribe(timerId);
        }

        private void ScheduleNewTask(int reportingInterval)
        {
            // The first run comes one interval from now, and the callback then repeats every
            // interval with no end.
            timerId = timerTask.SubscribeAsyncFromTime
                (EventKey.DeviceEventLog,
                 DateTimeOffset.Now.AddSeconds(reportingInterval),
                 reportingInterval,
                 Recurrence.Infinity,
                 PublishStoredEventsAsync
                );
        }

        private async Task PublishStoredEventsAsync()
        {
            var scheduleInterval = GetRegistryIntValue("DeviceEventLogReportingInterval", DefaultScheduleInterval);
            // The batch size is reread on every tick, so registry changes take effect without a
            // restart. It defaults to 50.
            var eventsCount = GetRegistryIntValue("DeviceEventLogReportingCount", 50);
            logger.LogInformation("ScheduledEventPublisher initialized with interval {scheduleInterval} seconds,  {eventsCount} device events to publish", scheduleInterval, eventsCount);
            bool lockAcquired = false;
            try
            {
                logger.LogDebug("Attempting to acquire DeviceEventLock.");
                await DeviceEventLogHelper.DeviceEventLock.WaitAsync().ConfigureAwait(false);
                lockAcquired = true;
                logger.LogDebug("DeviceEventLock acquired successfully.");
                var storedEvents = await eventStoreProvider.GetAllEventsAsync().ConfigureAwait(false);
                if (!storedEvents.Any())
                {
                    logger.LogInformation("No stored device events found for publishing.");
                    return;
                }
                // ToList fixes the batch, so the same records are published and then deleted.
                // Records whose payload fails to deserialize are left out of the publish but are
                // still in eventsBatch, so they are deleted on success too. For example, with 120
                // stored events and a count of 50, the first 50 in store order are sent and the
                // other 70 wait for later ticks.
                var eventsBatch = storedEvents.Take(eventsCount).ToList();
                var eventLogs = eventsBatch.ToEventLogs();
                var published = await deviceEventsPublisher.PublishEventAsync(eventLogs).ConfigureAwait(false);
                if (!published)
                {
                    logger.LogWarning("Publish attempt failed. Events will be retried to publish");
                    return;
                }
                await eventStoreProvider.DeleteEventsAsync(eventsBatch).ConfigureAwait(false);
                logger.LogInformation("Successfully published and deleted {Count} stored events.", eventsBatch.Count);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error during scheduled publishing the stored events.");
            }
            finally
            {
                if (lockAcquired)
                {
                    DeviceEventLogHelper.DeviceEventLock.Release();
                    logger.LogDebug("DeviceEventLock released.");
                }
            }
        }

        /// <summary>
        /// Reads a positive integer from SOFTWARE\LANVAREN and otherwise returns the default. For
        /// example, "120" gives 120, while "0", "abc", a missing value or a failing read gives
        /// defaultValue.
        /// </summary>
        private int GetRegistryIntValue(string registryValueName, int defaultValue)
        {
            try
            {
                using var regkey = registryManager.OpenSubKey("SOFTWARE\\LANVAREN", writable: false);
                var valueObj = registryManager.GetValue(regkey, registryValueName);
                logger.LogInformation("Retrieved registry value '{RegistryValueName}' from '{SubKey}': {Value}", registryValueName, "SOFTWARE\\LANVAREN", valueObj ?? "null");
                if (int.TryParse(valueObj?.ToString(), out var value) && value > 0)
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get registry value '{RegistryValueName}' from '{SubKey}'. Using default value: {DefaultValue}", registryValueName, "SOFTWARE\\LANVAREN", defaultValue);
            }
            return defaultValue;
        }
    }
}
