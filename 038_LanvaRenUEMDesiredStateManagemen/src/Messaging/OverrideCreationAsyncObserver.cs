/*
 * Handles override creation messages in three steps that run in a fixed order. First it turns the
 * message into an override request and passes it to the override processor together with the
 * configured reprocess interval. Next it resets to INITIALIZED each stored conflict state that
 * matches one of the request's overrides. Last it publishes a sync request that carries the
 * incoming message's correlation, device, user and tenant ids. Because each step is awaited in
 * turn, an exception stops the later steps, so no sync request goes out. The observer subscribes
 * itself when it is constructed and disposes its subscriber in Dispose.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using LanvaRen.UEM.Messaging;
using EnsureThat;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OverrideModel = LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideModel;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging
{
    /// <summary>
    /// Observes messages from the <see cref="OverrideCreationMessage"/> message queue and processes them.
    /// </summary>
    public class OverrideCreationAsyncObserver : BaseAsyncObserver, IAsyncObserver<OverrideCreationMessage>
    {
        private readonly ISubscriber<OverrideCreationMessage> subscriber;

        private readonly ILogger<OverrideCreationAsyncObserver> logger;

        private readonly IOverrideProcessor overrideProcessor;

        private readonly IConflictStateRepository conflictStateRepository;

        private readonly IPublisher<SyncRequestMessage> syncRequestPublisher;

        /// <summary>
        /// Passed unchanged to ProcessOverridesAsync on every message; this class never reads it
        /// otherwise.
        /// </summary>
        private readonly double reprocessActionTimeInterval;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideCreationAsyncObserver"/> class.
        /// </summary>
        /// <param name="subscriber">Subscriber.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="overrideProcessor">override Processor.</param>
        /// <param name="tag">The tag for the Async observer when sharing the same subscriptions with other observers.</param>
        /// <param name="syncRequestPublisher">The sync request message publisher.</param>
        /// <param name="conflictStateRepository">repository for conflict state.</param>
        /// <param name="reprocessActionTimeInterval">The amount of time to wait before retrying the reprocess of failed action resolution for a device.</param>
        public OverrideCreationAsyncObserver(
            ISubscriber<OverrideCreationMessage> subscriber,
            ILogger<OverrideCreationAsyncObserver> logger,
            IOverrideProcessor overrideProcessor,
            string tag,
            IPublisher<SyncRequestMessage> syncRequestPublisher,
            IConflictStateRepository conflictStateRepository,
            double reprocessActionTimeInterval)
            : base(logger, tag)
        {
            this.subscriber = subscriber;
            this.logger = logger;
            this.overrideProcessor = overrideProcessor;
            this.syncRequestPublisher = syncRequestPublisher;
            this.conflictStateRepository = conflictStateRepository;
            // Registers this instance as the subscriber's observer; the same subscriber is
            // disposed in Dispose(bool).
            this.subscriber.Subscribe(this);
            this.reprocessActionTimeInterval = reprocessActionTimeInterval;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object once it has been disposed
            // explicitly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Asynchronously send a value to an async observer.
        /// </summary>
        /// <param name="value">The value being processed by the async observable.</param>
        /// <param name="token">Cancellation token.</param>
        public async Task OnNextAsync(OverrideCreationMessage value, CancellationToken token = default)
        {
            logger.LogInformation("Received message {@OverrideCreationMessage} to created override", value);
            var overrideRequest = GetOverrideRequestFromMessage(value);
            // The result is only logged below; the conflict update and the sync request follow
            // whatever it contains.
            var result = await overrideProcessor.ProcessOverridesAsync(overrideRequest, reprocessActionTimeInterval, token).ConfigureAwait(false);
            logger.LogInformation("Processed Overrides Result {@Result}", result);
            await UpdateConflictStatesForOverridesAsync(overrideRequest, token).ConfigureAwait(false);
            // Reuses the ids of the incoming message but stamps a new UTC timestamp, so the sync
            // request shares the creation message's correlation id.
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
                // The subscriber is disposed only on the explicit disposing path.
                subscriber.Dispose();
            }
        }

        private async Task UpdateConflictStatesForOverridesAsync(OverrideRequest value, CancellationToken cancellationToken)
        {
            // Grouping by resource type means the repository is queried once per type rather than
            // once per override; two APPS overrides and one override of another type cost two
            // queries.
            var overrideByType = value.Overrides.GroupBy(o => o.ResourceType);

            foreach (var overrides in overrideByType)
            {
                // The query filter comes from the request's device state (device Uuid, enrollment
                // user and tenant), not from the message fields.
                var conflictStates = await conflictStateRepository.GetStateAsync(
                    new QueryFilterAttributeModel { DeviceUuid = value.DeviceState.Uuid, UserUuid = value.DeviceState.EnrollmentUserUuid, TenantUuid = value.DeviceState.TenantUuid },
                    overrides.Key,
                    cancellationToken)
                .ConfigureAwait(false);
                foreach (var overrideEntry in overrides)
                {
                    var resourceIdentifier = GetResourceIdentifier(overrideEntry);
                    await UpdateConflictStateAsync(conflictStates, overrideEntry, resourceIdentifier, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        private async Task UpdateConflictStateAsync(IEnumerable<ConflictResolutionStateModel> conflictStates, OverrideModel element, string resourceIdentifier, CancellationToken cancellationToken)
        {
            // A null result from the repository leaves conflictState null, so nothing is written.
            // When several states match both the identifier and the resource Uuid, only the first
            // one is reset.
            var conflictState = conflictStates?.Where(x => x.ResourceIdentifier == resourceIdentifier).FirstOrDefault(x => x.ResourceUuid == element.ResourceUuid);

            if (conflictState != null)
            {
                // The fetched model is changed in place and then written back as a single-item
                // list, so each match costs one repository write.
                conflictState.ActionStatus = ActionStatus.INITIALIZED;
                logger.LogDebug("Updated the conflict execution trail for {@ConflictState} to initialized", conflictState);
                await conflictStateRepository.CreateOrUpdateStateAsync(new List<ConflictResolutionStateModel>() { conflictState }, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only APPS overrides get an identifier from metadata; every other type yields an empty
        /// string, so it matches conflict states whose ResourceIdentifier is empty.
        /// </summary>
        private string GetResourceIdentifier(OverrideModel overrideModel)
        {
            var identifier = string.Empty;
            if (overrideModel.ResourceType == ResourceType.APPS)
            {
                // If MetaData is null the call is skipped and the result stays empty. For standard
                // dictionaries a missing key sets the out value to null, so the result is then
                // null rather than empty.
                overrideModel.MetaData?.TryGetValue("package_identifier", out identifier);

                return identifier;
            }

            return identifier;
        }
    }
}
