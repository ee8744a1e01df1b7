/*
 * Handles a batch of requests to stop tracking targeted system updates. Every request is checked
 * first. If the deploy command is missing, every request comes back Blocked. Otherwise each
 * request is looked up in the locally cached update list, and a stop job is queued only for those
 * that match. A lookup miss or a deploy failure is logged, raised as a
 * STOP_TRACKING_TARGETED_SYSTEM_UPDATE_FAILED event, and reported as a failed result. Each request
 * gets one result, in input order.
 */
namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Agent.Entity.Process;

    using Microsoft.Extensions.Logging;

    using Newtonsoft.Json;

    using EvviNo.Hub.DeviceManagementResources.Entities;
    using EvviNo.Hub.DeviceManagementResources.Events;
    using EvviNo.Hub.DeviceManagementResources.Events.Entities;
    using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities;
    using EvviNo.Hub.HubApi.TargetedUpdates;
    using EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// <inheritdoc cref="ITargetedSystemUpdateTrackingStopper"/>
    /// </summary>
    public class TargetedSystemUpdateTrackingStopper : ITargetedSystemUpdateTrackingStopper
    {
        private readonly ITargetedSystemUpdateJobDeployer jobDeployer;

        private readonly ILogger<TargetedSystemUpdateTrackingStopper> logger;

        private readonly IEventsHandler eventsHandler;

        private readonly ITargetedSystemUpdateProvider targetedSystemUpdateProvider;
        
        /// <summary>
        /// <inheritdoc cref="ITargetedSystemUpdateTrackingStopper"/>
        /// </summary>
        public TargetedSystemUpdateTrackingStopper(ITargetedSystemUpdateJobDeployer jobDeployer, ILogger<TargetedSystemUpdateTrackingStopper> logger, IEventsHandler eventsHandler, ITargetedSystemUpdateProvider targetedSystemUpdateProvider)
        {
            this.jobDeployer = jobDeployer;
            this.logger = logger;
            this.eventsHandler = eventsHandler;
            this.targetedSystemUpdateProvider = targetedSystemUpdateProvider;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<TargetedSystemUpdateResult>> StopTrackingAsync(IEnumerable<TargetedSystemUpdateProcessingRequest> stopTrackingRequests)
        {
            // The batch and each of its items are checked before the deploy tool is consulted or
            // any job is queued.
            Enforce.NotNullOrEmpty(stopTrackingRequests, nameof(stopTrackingRequests));

            foreach (var stopTrackingRequest in stopTrackingRequests)
            {
                Enforce.NotNull(stopTrackingRequest, nameof(stopTrackingRequests), "One of the stop tracking requests is null.");
                // A failed Guid.TryParse leaves the default Guid, so the NotDefault check below
                // catches both unparseable and all-zero version strings with a single test.
                _ = Guid.TryParse(stopTrackingRequest.DeploymentVersionUuid, out var deploymentVersionUuid);
                Enforce.NotDefault(deploymentVersionUuid, nameof(TargetedSystemUpdateProcessingRequest.DeploymentVersionUuid));
            }

            // The tool check runs once for the whole batch, before the cache is read, so a missing
            // tool short-circuits every request the same way.
            var isSfdInstalled = this.jobDeployer.CheckIfDeployCmdExists();
            if (!isSfdInstalled)
            {
                // Guid.Parse here relies on the validation loop above having accepted every
                // DeploymentVersionUuid. Description holds the serialized
                // TargetedSystemUpdateResultDescription carrying SfdNotInstalled, while Reason
                // holds the bare enum name. The Select is deferred, so results are built when the
                // caller enumerates them.
                return stopTrackingRequests.Select(x => new TargetedSystemUpdateResult
                {
                    Uuid = x.TargetedSystemUpdateUuid,
                    DeploymentVersionUuid = Guid.Parse(x.DeploymentVersionUuid),
                    Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateBlocked,
                    Description = JsonConvert.SerializeObject(new TargetedSystemUpdateResultDescription 
                    { 
                        ErrorCode = TargetedSystemUpdateErrorCode.SfdNotInstalled
                    }),
                    Reason = TargetedSystemUpdateErrorCode.SfdNotInstalled.ToString()
                });
            }

            var targetedSystemUpdateProcessingRequests = stopTrackingRequests.ToList();
            var result = new List<TargetedSystemUpdateResult>();

            // The cached update list is read once per call and materialized, so each request's
            // lookup scans the same in-memory list instead of re-running the query.
            var targetedSystemUpdateDetailsList = await this.targetedSystemUpdateProvider.GetTargetedSystemUpdatesAsync().ConfigureAwait(false);
            var targetedSystemUpdateDetails = targetedSystemUpdateDetailsList.ToList();

            foreach (var stopTrackingRequest in targetedSystemUpdateProcessingRequests)
            {
                // A request matches only when both the update UUID and the deployment version
                // agree, ignoring case. Guid.ToString yields lowercase hyphenated text, so a
                // cached Uuid stored in uppercase still matches through the OrdinalIgnoreCase
                // comparison.
                if (!targetedSystemUpdateDetails.Any(x => string.Equals(x.Uuid, stopTrackingRequest.TargetedSystemUpdateUuid.ToString(), StringComparison.OrdinalIgnoreCase) && string.Equals(x.DeploymentVersionUuid, stopTrackingRequest.DeploymentVersionUuid, StringComparison.OrdinalIgnoreCase)))
                {
                    this.logger.LogError("Targeted system update not found for the provided UUIDs. Stop tracking request: {@StopTrackingRequest}", stopTrackingRequest);
                    // The event is raised before the result is added, so the failure is reported
                    // even though processing continues with the next request.
                    var failureEvent = EventExtensions.GetEvent(EventType.STOP_TRACKING_TARGETED_SYSTEM_UPDATE_FAILED, "Targeted system update not found in Hub cache DB for the provided UUIDs.");
                    failureEvent.AddTargetedSystemUpdateDataAttributes(stopTrackingRequest);
                    await this.eventsHandler.HandleAsync(failureEvent).ConfigureAwait(false);

                    // This miss result carries only Uuid, Description and Status, leaving
                    // DeploymentVersionUuid at its default.
                    result.Add(new TargetedSystemUpdateResult
                    {
                        Uuid = stopTrackingRequest.TargetedSystemUpdateUuid,
                        Description = "Targeted system update not found in Hub cache DB for the provided UUIDs.",
                        Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateQueueForStopTrackingFailed
                    });

                    // Skips queueing for this request; the rest of the batch is still processed.
                    continue;
                }

                var isSuccessful = false;
                // The job is queued by update UUID alone. Any nonzero exit code from the deploy
                // command counts as failure.
                ProcessResult deployerResult = await this.jobDeployer.QueueTargetedSystemUpdateStopTrackingRequestAsync(stopTrackingRequest.TargetedSystemUpdateUuid).ConfigureAwait(false);
                string description;
                if (deployerResult.ExitCode != 0)
                {
                    description = "Failed to add stop tracking request to the job queue because Deploy command failed.";

                    this.logger.LogError("Failed add stop tracking request to the job queue because Deploy command failed. Resource Action : {@StopTrackingRequest}", stopTrackingRequest);
                    var failureEvent = EventExtensions.GetEvent(EventType.STOP_TRACKING_TARGETED_SYSTEM_UPDATE_FAILED, "Failed to queue stop tracking targeted system update request.");
                    failureEvent.AddTargetedSystemUpdateDataAttributes(stopTrackingRequest);
                    // The deployer's ProcessResult is attached so the event carries the command's
                    // output alongside the request data.
                    failureEvent.AddDataAttributes(deployerResult);
                    await this.eventsHandler.HandleAsync(failureEvent).ConfigureAwait(false);
                }
                else
                {
                    description = "Stop tracking request queued for targeted system update.";

                    this.logger.LogInformation("Stop tracking request queued for targeted system update action {@StopTrackingRequest} with UUID {TargetedSystemUpdateUuid} successfully.", stopTrackingRequest, stopTrackingRequest.TargetedSystemUpdateUuid);
                    isSuccessful = true;
                }

                // The flag set above picks between StopTrackingSucceeded and
                // QueueForStopTrackingFailed. A queued job reports success here even though the
                // stop itself runs later.
                result.Add(new TargetedSystemUpdateResult
                {
                    Uuid = stopTrackingRequest.TargetedSystemUpdateUuid,
                    Description = description,
                    Status = isSuccessful ? TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateStopTrackingSucceeded : TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateQueueForStopTrackingFailed
                });
            }

            return result.AsEnumerable();

        }
    }
}
