/*
 * Publishes workflow step events immediately and schedules a single delayed sync request.
 * PublishSyncMessageForWorkflowStepAsync builds a sync request from device settings and registers
 * a timer callback five minutes ahead. timerId, checked and set under a semaphore, marks that a
 * publish is pending, so calls made while one is scheduled are ignored. When the timer fires,
 * PublishSyncMessage clears timerId and publishes, and the next call can schedule again. Both
 * public methods log exceptions instead of throwing.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using global::LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
    using global::LanvaRen.UEM.Messaging;
    using global::LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::VELVEREN.Win32.Agent.Entity.TimerThread;
    using global::VELVEREN.Win32.Utilities;
    using global::VELVEREN.Win32.Utilities.DeviceSettingsProvider;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Handle the publishing of events for workflows
    /// </summary>
    /// <seealso cref="IWorkflowMessagePublisher" />
    public class WorkflowMessagePublisher : IWorkflowMessagePublisher
    {
        private readonly IEventPublisher eventPublisher;

        private readonly ITimerTask timerTask;

        private readonly IDeviceSettingsProvider deviceSettingsProvider;

        private readonly IPublisher<SyncRequestMessage> syncRequestPublisher;

        private readonly ILogger<WorkflowMessagePublisher> logger;

        /// <summary>
        /// A positive value means a sync publish is scheduled. PublishSyncMessage resets it to 0.
        /// </summary>
        private int timerId;

        /// <summary>
        /// An initial count of 1 lets only one caller at a time check and set timerId.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowMessagePublisher" /> class.
        /// </summary>
        /// <param name="eventPublisher">The event publisher.</param>
        /// <param name="timerTask">The timer task.</param>
        /// <param name="deviceSettingsProvider">Device unique settings specifiers.</param>
        /// <param name="syncRequestPublisher">The sync request publisher.</param>
        /// <param name="logger">The logger.</param>
        public WorkflowMessagePublisher(
            IEventPublisher eventPublisher,
            ITimerTask timerTask,
            IDeviceSettingsProvider deviceSettingsProvider,
            IPublisher<SyncRequestMessage> syncRequestPublisher,
            ILogger<WorkflowMessagePublisher> logger)
        {
            this.eventPublisher = eventPublisher;
            this.timerTask = timerTask;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.syncRequestPublisher = syncRequestPublisher;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task PublishSyncMessageForWorkflowStepAsync(Guid correlationId)
        {
            await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);

            try
            {
                // Example: a second call within five minutes of the first sees timerId above 0 and
                // returns. Its correlation id is dropped, and the scheduled message keeps the
                // first call's id.
                if (this.timerId > 0)
                {
                    this.logger.LogWarning("Sync message publish is already scheduled");
                    return;
                }

                // Guid.Parse on DeviceId or UserUuid throws for malformed values. The catch logs
                // it and nothing is scheduled.
                var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                var syncMessage = new SyncRequestMessage
                {
                    CorrelationId = correlationId,
                    DeviceUuid = Guid.Parse(deviceSettings.DeviceId),
                    UserUuid = Guid.Parse(deviceSettings.UserUuid),
                    TenantUuid = Guid.Empty,
                    Timestamp = DateTimeOffset.UtcNow
                };

                // The callback is registered under DSMInstalledAppsWatcher, starting five minutes
                // after local now, with EveryDay recurrence. The returned id is kept to mark the
                // pending publish.
                this.timerId = this.timerTask.SubscribeAsyncFromTime(EventKey.DSMInstalledAppsWatcher, DateTime.Now.AddMinutes(5), 0, Recurrence.EveryDay, () =>
                {
                    // The message is captured when scheduled, so its Timestamp and CorrelationId
                    // reflect scheduling time rather than send time. The publish itself runs on
                    // the thread pool.
                    return Task.Run(() => { this.PublishSyncMessage(syncMessage); });
                });

                this.logger.LogInformation("Sync message publish is scheduled");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occured while trying to publish sync message for workflow step.");
            }
            finally
            {
                // Releasing in finally keeps the early return and any exception from leaving the
                // semaphore held.
                this.semaphoreSlim.Release();
            }
        }

        /// <inheritdoc />
        public async Task PublishWorkflowStepMessageAsync<T>(T message)
            where T : IWorkflowStepEventMessage
        {
            try
            {
                // Failures are logged with the message and not propagated, so callers never see
                // publish errors.
                await this.eventPublisher.PublishWorkflowStepEventAsync(message).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occured while publishing workflow step message {@WorkflowStepMessage}", message);
            }
        }

        private void PublishSyncMessage(SyncRequestMessage syncMessage)
        {
            // timerId is cleared before publishing and without the semaphore, so a new call can
            // schedule as soon as this runs.
            this.timerId = 0;
            this.syncRequestPublisher.Publish(syncMessage);
        }
    }
}
