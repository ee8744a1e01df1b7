/*
 * Keeps announcing that the app is ready to the hub client platform until a device status is
 * obtained or Stop is called. Start loops on the shared AgentNotificationRequired flag, publishing
 * the ready event through NotifyAppReadyStatusToAgent on each pass. After a publish succeeds,
 * GetDeviceStatusFromAgent asks the device status service for the status and calls Stop when that
 * succeeds, which clears the flag and ends the loop. After a publish fails, the loop waits for a
 * delay that grows with the time elapsed since Start began. Prerequisite handling is retried on
 * each pass until it reports success.
 */
namespace EvviNo.IntelligentHub.App.Logic.Services
{
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.App.Logic.Interfaces;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

    public class NotifyAgentService : INotifyAgentService
    {
        /// <summary>
        /// The Start loop reads this flag on every pass. Start sets it to true and Stop sets it to
        /// false, so calling Start again after Stop runs a new loop.
        /// </summary>
        internal bool AgentNotificationRequired;

        public NotifyAgentService(
            ILogger<NotifyAgentService> logger,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations,
            IDeviceStatusService deviceStatusService)
        {
            Validator.ValidateObject(logger, "logger");
            Validator.ValidateObject(hubClientPlatformCommunicationOperations, "hubClientPlatformCommunicationOperations");
            Validator.ValidateObject(deviceStatusService, "deviceStatusService");

            this.logger = logger;
            this.HubClientCommOperations = hubClientPlatformCommunicationOperations;
            DeviceStatusService = deviceStatusService;
        }

        private ILogger<NotifyAgentService> logger { get; }

        private IHubClientPlatformCommunicationOperations HubClientCommOperations { get; }

        private IDeviceStatusService DeviceStatusService { get; }

        /// <summary>
        /// Returns the publish result unchanged, so true means the event was published.
        /// </summary>
        internal Task<bool> NotifyAppReadyStatusToAgent()
        {
            return this.HubClientCommOperations.PublishEventAsync("Evteto.Hub.AppReady");
        }

        /// <summary>
        /// checkChanged is passed straight to the device status service. Only a successful status
        /// ends the loop; on failure, Start's loop publishes the ready event again.
        /// </summary>
        internal async Task GetDeviceStatusFromAgent(bool checkChanged)
        {
            var isSuccessful = await DeviceStatusService.GetDeviceStatus(checkChanged).ConfigureAwait(false);
            if (isSuccessful)
            {
                this.logger.LogCritical("DeviceStatus obtained. Stop Notify");
                this.Stop();
            }
            else
            {
                logger.LogCritical("Failed to get DeviceStatus.");
            }
        }

        public async Task Start(bool checkChanged = false)
        {
            var attemptNumber = 0;
            this.AgentNotificationRequired = true;

            var fastRetryTimeout = TimeSpan.FromSeconds(30);
            var slowRetryTimeout = TimeSpan.FromMinutes(5);
            var startTime = DateTime.UtcNow;
            // The result only decides whether the loop retries prerequisite handling. The publish
            // is attempted on every pass whatever the result.
            var prerequisitesAcquired = await HubClientCommOperations.HandlePrerequisiteAsync().ConfigureAwait(false);

            while (this.AgentNotificationRequired)
            {
                if (!prerequisitesAcquired)
                {
                    prerequisitesAcquired = await HubClientCommOperations.HandlePrerequisiteAsync().ConfigureAwait(false);
                }

                // The counter is incremented before it is logged, so the first attempt is logged
                // as 1.
                this.logger.LogCritical(" {attemptNumber}: Trying to send App ready status", ++attemptNumber);
                var notifyAppReadyStatusToAgent = await NotifyAppReadyStatusToAgent().ConfigureAwait(false);
                if (notifyAppReadyStatusToAgent)
                {
                    this.logger.LogCritical("App ready status sent to agent");
                    await GetDeviceStatusFromAgent(checkChanged).ConfigureAwait(false);
                }
                else
                {
                    // Elapsed time is measured from the start of Start, not from the last attempt,
                    // so the delay tiers advance with total time. For example, a failure at 12 s
                    // waits 100 ms, one at 45 s waits 1 s, and one at 6 min waits 15 s.
                    var elapsed = DateTime.UtcNow.Subtract(startTime);
                    if (elapsed < fastRetryTimeout)
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(100)).ConfigureAwait(false);
                    }
                    else if (elapsed < slowRetryTimeout)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
                    }
                    else
                    {
                        await Task.Delay(TimeSpan.FromSeconds(15)).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only clears the flag. A running Start loop finishes its current awaited step and exits
        /// at its next check.
        /// </summary>
        public void Stop()
        {
            this.logger.LogCritical("Stop Called");
            this.AgentNotificationRequired = false;
        }
    }
}
