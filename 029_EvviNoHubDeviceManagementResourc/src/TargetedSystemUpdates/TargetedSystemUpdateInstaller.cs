/*
 * Turns a batch of targeted update install requests into one status record per request. Requests
 * are validated first. If the local deploy command is absent, every request comes back blocked
 * with the SfdNotInstalled reason, which the retry policy watches for. Otherwise details for all
 * requests are fetched from the server in one call and turned into deploy payloads keyed by update
 * UUID. Each payload is then queued with the job deployer one at a time, and the exit code sets
 * its status. A failed or partial fetch leaves the affected requests as metadata failures, and a
 * failed fetch or failed queue step raises a failure event.
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using VELVEREN.Win32.Agent.Entity.Process;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Events;
using EvviNo.Hub.DeviceManagementResources.Events.Entities;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    /// <summary>
    /// The targeted system update installer which will manage the request and request status
    /// </summary>
    public class TargetedSystemUpdateInstaller : ITargetedSystemUpdateInstaller
    {
        private readonly ITargetedSystemUpdatePayloadProvider targetedSystemUpdatePayloadProvider;
        /// <summary>
        /// Checks for and runs the deploy command. The exit code in its ProcessResult decides each
        /// queued request's status.
        /// </summary>
        private readonly ITargetedSystemUpdateJobDeployer targetedSystemUpdateJobDeployer;
        private readonly ILogger<TargetedSystemUpdateInstaller> logger;
        private readonly IEventsHandler eventsHandler;
        /// <summary>
        /// Converts each fetched details record into the payload handed to the job deployer.
        /// </summary>
        private readonly IHubPayloadGenerator payloadGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetedSystemUpdateInstaller"/> class.
        /// </summary>
        /// <param name="targetedSystemUpdatePayloadProvider">Targeted system update payload provider instance</param>
        /// <param name="fileHandler">file handler instance</param>
        /// <param name="logger">logger instance</param>
        /// <param name="eventsHandler">events handler instance</param>
        /// <param name="payloadGenerator">Payload generator instance</param>
        public TargetedSystemUpdateInstaller(ITargetedSystemUpdatePayloadProvider targetedSystemUpdatePayloadProvider,
            ITargetedSystemUpdateJobDeployer fileHandler,
            ILogger<TargetedSystemUpdateInstaller> logger,
            IEventsHandler eventsHandler,
            IHubPayloadGenerator payloadGenerator)
        {
            this.targetedSystemUpdatePayloadProvider = targetedSystemUpdatePayloadProvider;
            this.targetedSystemUpdateJobDeployer = fileHandler;
            this.logger = logger;
            this.eventsHandler = eventsHandler;
            this.payloadGenerator = payloadGenerator;
        }

        /// <summary>
        /// InstallTargetedSystemUpdateAsync installs the requests
        /// </summary>
        /// <param name="targetedSystemUpdateInstallRequests">requests which are needed to be installed</param>
        /// <returns>collection of targeted system update install results</returns>
        public async Task<IEnumerable<TargetedSystemUpdateResult>> InstallTargetedSystemUpdateAsync(IEnumerable<TargetedSystemUpdateProcessingRequest> targetedSystemUpdateInstallRequests)
        {
            // All validation runs before any work, so a null, empty or partly invalid batch throws
            // and queues nothing.
            Enforce.NotNullOrEmpty(targetedSystemUpdateInstallRequests, nameof(targetedSystemUpdateInstallRequests));
            foreach (var targetedSystemUpdateInstallRequest in targetedSystemUpdateInstallRequests)
            {
                Enforce.NotNull(targetedSystemUpdateInstallRequest, nameof(targetedSystemUpdateInstallRequests), "One of the targetedSystemUpdate install requests is null.");
                // A DeploymentVersionUuid that does not parse leaves the Guid as Guid.Empty, so
                // NotDefault rejects malformed and empty values alike. The Guid.Parse calls on
                // this field further down rely on this check.
                Guid.TryParse(targetedSystemUpdateInstallRequest.DeploymentVersionUuid, out var deploymentVersionUuid);
                Enforce.NotDefault(deploymentVersionUuid, nameof(targetedSystemUpdateInstallRequest.DeploymentVersionUuid));
            }

            // Every request gets the same Blocked status with Reason set to SfdNotInstalled. The
            // wait-for-install retry policy matches that Reason, and this is the only path here
            // that sets Reason.
            if (!targetedSystemUpdateJobDeployer.CheckIfDeployCmdExists())
            {
                // The result is a deferred query rather than a list, so each enumeration builds
                // fresh result objects.
                return targetedSystemUpdateInstallRequests.Select(x =>
                    new TargetedSystemUpdateResult
                    {
                        Uuid = x.TargetedSystemUpdateUuid,
                        DeploymentVersionUuid = Guid.Parse(x.DeploymentVersionUuid),
                        Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateBlocked,
                        Description = JsonConvert.SerializeObject(new TargetedSystemUpdateResultDescription()
                        {
                            ErrorCode = TargetedSystemUpdateErrorCode.SfdNotInstalled
                        }),
                        Reason = TargetedSystemUpdateErrorCode.SfdNotInstalled.ToString()
                    }
                    );
            }

            // Statuses are created up front for every request, so later steps only change them.
            // ExternalUpdateUuid falls back to Guid.Empty when it does not parse, and Status keeps
            // its default until a later branch sets it.
            var installRequestStatuses = targetedSystemUpdateInstallRequests.Select<TargetedSystemUpdateProcessingRequest, TargetedSystemUpdateResult>(x =>
                new TargetedSystemUpdateResult
                {
                    Uuid = x.TargetedSystemUpdateUuid,
                    DeploymentVersionUuid = Guid.Parse(x.DeploymentVersionUuid),
                    ExternalUpdateUuid = Guid.TryParse(x.ExternalUpdateUuid, out var externalUpdateUuid) ? externalUpdateUuid : Guid.Empty
                }).ToList();

            // fetch targetedSystemUpdate manifests
            var fetchManifestResponses = await FetchTargetedSystemUpdateManifestsAsync(

                targetedSystemUpdateInstallRequests.Select(x => (x.TargetedSystemUpdateUuid, Guid.Parse(x.DeploymentVersionUuid)))).ConfigureAwait(false);

            // failure to fetch targetedSystemUpdate manifests
            if (fetchManifestResponses.IsFailure)
            {
                // A single event covers the whole batch, and string.Join uses each request's
                // ToString for the description.
                var @event = EventExtensions.GetEvent(EventType.INSTALL_TARGETED_SYSTEM_UPDATE_FAILED, "Failed to fetch metadata for targeted system updates.");
                @event.AddAttribute(DataAttributeType.DESCRIPTION, $"List of updates: {string.Join(", ", targetedSystemUpdateInstallRequests)}");
                await eventsHandler.HandleAsync(@event).ConfigureAwait(false);
                // On a failed fetch every request is marked MetadataFailed and nothing is queued.
                installRequestStatuses.ForEach(x =>
                {
                    x.Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateMetadataFailed;
                    x.Description = JsonConvert.SerializeObject(new TargetedSystemUpdateResultDescription()
                    {
                        ErrorCode = TargetedSystemUpdateErrorCode.MetadataFailed
                    });
                });
                return installRequestStatuses;
            }

            // Example: for requests A, B and C with details returned only for A and C, B is marked
            // MetadataFailed here while A and C go on to be queued.
            foreach (var update in targetedSystemUpdateInstallRequests.Where(x => !fetchManifestResponses.Value.ContainsKey(x.TargetedSystemUpdateUuid)))
                // if all the targetedSystemUpdate manifests are not fetched due to some reason mark the requests
                // which don't have the manifest as failed and process rest of the requests
            {
                // FirstOrDefault updates only the first status whose Uuid matches.
                var installRequestStatus = installRequestStatuses.FirstOrDefault(x => x.Uuid == update.TargetedSystemUpdateUuid);
                if (installRequestStatus != null)
                {
                    installRequestStatus.Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateMetadataFailed;
                    installRequestStatus.Description = JsonConvert.SerializeObject(new TargetedSystemUpdateResultDescription()
                    {
                        ErrorCode = TargetedSystemUpdateErrorCode.MetadataFailed
                    });
                }
            }

            // ToDictionary throws if two requests share a TargetedSystemUpdateUuid, so UUIDs must
            // be unique within the batch.
            var installRequestsMap = targetedSystemUpdateInstallRequests.ToDictionary(installReq => installReq.TargetedSystemUpdateUuid);
            foreach (var fetchManifestResponse in fetchManifestResponses.Value)
            {
                // Single throws unless exactly one status has this key, so the fetched dictionary
                // may hold only UUIDs that were requested.
                var installRequestStatus = installRequestStatuses.Single(x => x.Uuid == fetchManifestResponse.Key);
                var installRequest = installRequestsMap[fetchManifestResponse.Key];

                // Payloads are queued one after another, and each call is awaited before the next
                // starts.
                ProcessResult response = await targetedSystemUpdateJobDeployer.QueueTargetedSystemUpdateInstallationAsync(fetchManifestResponse.Value).ConfigureAwait(false);

                if (response.ExitCode is not 0)
                {
                    var @event = EventExtensions.GetEvent(EventType.INSTALL_TARGETED_SYSTEM_UPDATE_FAILED, "Failed to queue targetedSystemUpdate command for SFD agent.");
                    @event.AddDataAttributes(response);
                    @event.AddTargetedSystemUpdateDataAttributes(installRequest);
                    await eventsHandler.HandleAsync(@event).ConfigureAwait(false);
                    // Exit code 2 maps to Blocked and any other non-zero code to
                    // QueueForInstallFailed. Both keep the command's standard error in the
                    // description; for example, exit code 5 gives QueueForInstallFailed.
                    if (response.ExitCode is 2)
                    {
                        installRequestStatus.Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateBlocked;
                        installRequestStatus.Description = JsonConvert.SerializeObject(new TargetedSystemUpdateResultDescription()
                        {
                            ErrorCode = TargetedSystemUpdateErrorCode.ErrorFromSfd,
                            Errors = response.StandardError
                        });
                    }
                    else
                    {
                        installRequestStatus.Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateQueueForInstallFailed;
                        installRequestStatus.Description = JsonConvert.SerializeObject(new TargetedSystemUpdateResultDescription()
                        {
                            ErrorCode = TargetedSystemUpdateErrorCode.ErrorFromSfd,
                            Errors = response.StandardError
                        });
                    }
                }
                else
                {
                    // Success sets only Status, so Description stays unset.
                    installRequestStatus.Status = TargetedSystemUpdateValidationStatusCode.TargetedSystemUpdateQueuedForInstall;
                    logger.LogDebug("Queued targetedSystemUpdate installation using deploy cmd for targetedSystemUpdate {TargetedSystemUpdateIdentifier}. Response is {@ProcessResult}",
                        fetchManifestResponse.Key, response);
                }
            }

            // Every request that had a payload ends as Queued, Blocked or QueueForInstallFailed.
            // Requests without one keep MetadataFailed.
            return installRequestStatuses;
        }

        /// <summary>
        /// FetchTargetedSystemUpdateManifestsAsync fetches targeted system update manifest using the external service
        /// </summary>
        /// <param name="targetedSystemUpdates">Internal targetedSystemUpdate uuids for which needs to be fetched</param>
        /// <returns>returns targetedSystemUpdate manifests with the targetedSystemUpdates installer file</returns>
        private async Task<Result<Dictionary<Guid, TargetedSystemUpdateResponse>>> FetchTargetedSystemUpdateManifestsAsync(IEnumerable<(Guid, Guid)> targetedSystemUpdates)
        {
            // One call fetches details for all (update UUID, deployment version UUID) pairs.
            Result<List<LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.TargetedSystemUpdateDetails>> fetchPayloadResult = await targetedSystemUpdatePayloadProvider
                .GetTargetedSystemUpdatePayloadAsync(targetedSystemUpdates.ToList())
                .ConfigureAwait(false);

            logger.LogDebug("Targeted system update payloads fetch from the server {@Payloads}", fetchPayloadResult);

            Dictionary<Guid, TargetedSystemUpdateResponse> targetedSystemUpdatePayloads = [];
            if (fetchPayloadResult.IsSuccess)
            {
                foreach (var payload in fetchPayloadResult.Value)
                {
                    // Guid.Parse throws on a malformed TargetedSystemUpdateUuid and Add throws on
                    // a duplicate one. Either exception ends the whole install call.
                    targetedSystemUpdatePayloads.Add(Guid.Parse(payload.TargetedSystemUpdateUuid), payloadGenerator.GenerateSystemUpdatePayload(payload));
                }
                return Result.Ok(targetedSystemUpdatePayloads);
            }

            this.logger.LogError("Failed to get targetedSystemUpdate payloads for Targeted System Updates with identifiers - {@TargetSystemUpdateIdentifiers}", targetedSystemUpdates);

            // The failure carries an empty dictionary. The caller checks IsFailure and returns
            // before it reads Value.
            return Result.Fail(targetedSystemUpdatePayloads);
        }
    }
}
