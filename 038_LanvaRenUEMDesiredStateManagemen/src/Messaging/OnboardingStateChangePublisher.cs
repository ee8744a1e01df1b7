/*
 * Builds an onboarding status change message from a device state entity and a new onboarding
 * detail, then hands it to the injected publisher. PublishAsync first checks both inputs and maps
 * them through MapToOnboardingStatusChangeMessage. It then publishes the message, logs it at debug
 * level and returns a task that is already complete.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.Messaging;
using EnsureThat;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging
{
    /// <summary>
    /// Publishes the Onboarding Status change messages.
    /// </summary>
    public class OnboardingStateChangePublisher : IOnboardingStateChangePublisher
    {
        /// <summary>
        /// Publisher supplied by the caller; each PublishAsync call hands it one newly built
        /// message.
        /// </summary>
        private readonly IPublisher<OnboardingStatusChangeMessage> publisher;
        private readonly ILogger<OnboardingStateChangePublisher> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingStateChangePublisher"/> class.
        /// </summary>
        /// <param name="publisher">The publisher.</param>
        /// <param name="logger">The logger.</param>
        public OnboardingStateChangePublisher(IPublisher<OnboardingStatusChangeMessage> publisher, ILogger<OnboardingStateChangePublisher> logger)
        {
            this.publisher = publisher;
            this.logger = logger;
        }

        /// <summary>
        /// Publishes the onboarding status change message.
        /// </summary>
        /// <param name="deviceStateEntity">The device state entity.</param>
        /// <param name="newOnboardingDetail">The New Onboarding Detail.</param>
        /// <returns>Publish task.</returns>
        public Task PublishAsync(DeviceStateEntity deviceStateEntity, OnboardingDetail newOnboardingDetail)
        {
            // EnsureThat throws an ArgumentNullException for a null argument, so nothing is mapped
            // or published when either input is missing.
            Ensure.That(newOnboardingDetail).IsNotNull();
            Ensure.That(deviceStateEntity).IsNotNull();
            var onboardingStatusChangeMessage = MapToOnboardingStatusChangeMessage(newOnboardingDetail, deviceStateEntity);
            publisher.Publish(onboardingStatusChangeMessage);
            logger.LogDebug("Onboarding state change message published {@OnboardingStatusChangeMessage}", onboardingStatusChangeMessage);
            // All the work runs before the method returns, so an exception from mapping or
            // publishing is thrown by the call itself rather than carried in the returned task.
            return Task.CompletedTask;
        }

        private OnboardingStatusChangeMessage MapToOnboardingStatusChangeMessage(OnboardingDetail newOnboardingDetail, DeviceStateEntity deviceStateEntity)
        {
            // Each call stamps the current UTC time and two new GUIDs, so the correlation id is
            // never taken from an incoming request; the user id comes from the entity's enrollment
            // user.
            return new OnboardingStatusChangeMessage()
            {
                OnboardingDetail = newOnboardingDetail,
                TenantUuid = deviceStateEntity.TenantUuid,
                UserUuid = deviceStateEntity.EnrollmentUserUuid,
                DeviceUuid = deviceStateEntity.Uuid,
                Timestamp = DateTimeOffset.UtcNow,
                CorrelationId = Guid.NewGuid(),
                Id = Guid.NewGuid()
            };
        }
    }
}
