using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using LanvaRen.UEM.Messaging;
using EnsureThat;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging
{
    /// <summary>
    /// Observes messages from the <see cref="OverrideDeletionMessage"/> message queue and deletes them.
    /// </summary>
    public class OverrideDeletionAsyncObserver : BaseAsyncObserver, IAsyncObserver<OverrideDeletionMessage>
    {
        private readonly ISubscriber<OverrideDeletionMessage> subscriber;

        private readonly ILogger<OverrideDeletionAsyncObserver> logger;

        private readonly IOverrideProcessor overrideProcessor;

        private readonly IPublisher<SyncRequestMessage> syncRequestPublisher;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideDeletionAsyncObserver"/> class.
        /// </summary>
        /// <param name="subscriber">Subscriber.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="overrideProcessor">override Processor.</param>
        /// <param name="tag">The tag for the Async observer when sharing the same subscriptions with other observers.</param>
        /// <param name="syncRequestPublisher">The sync request message publisher.</param>
        public OverrideDeletionAsyncObserver(ISubscriber<OverrideDeletionMessage> subscriber, ILogger<OverrideDeletionAsyncObserver> logger, IOverrideProcessor overrideProcessor, string tag, IPublisher<SyncRequestMessage> syncRequestPublisher)
            : base(logger, tag)
        {
            this.subscriber = subscriber;
            this.overrideProcessor = overrideProcessor;
            this.logger = logger;
            this.syncRequestPublisher = syncRequestPublisher;
            this.subscriber.Subscribe(this);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Asynchronously send a value to an async observer to delete the override.
        /// </summary>
        /// <param name="value">The value being processed by the async observable.</param>
        /// <param name="token">Cancellation token.</param>
        public async Task OnNextAsync(OverrideDeletionMessage value, CancellationToken token = default)
        {
            logger.LogInformation("Received message {@OverrideDeletionMessage} to delete override", value);
            var overrideRequest = GetOverrideRequestFromMessage(value);
            var result = await overrideProcessor.ProcessDeleteOverrideAsync(overrideRequest, token).ConfigureAwait(false);
            logger.LogInformation("Processed Overrides Result {@Result}", result);
            syncRequestPublisher.Publish(new SyncRequestMessage()
            {
                CorrelationId = value.CorrelationId,
                DeviceUuid = value.DeviceUuid,
                UserUuid = value.UserUuid,
                TenantUuid = value.TenantUuid,
                Timestamp = DateTimeOffset.UtcNow,
            });
        }

        /// <summary>
        /// Dispose the resources used by this object.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriber.Dispose();
            }
        }
    }
}
