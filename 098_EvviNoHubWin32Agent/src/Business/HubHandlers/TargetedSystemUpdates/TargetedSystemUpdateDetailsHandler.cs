/*
 * Refreshes the content manifest URLs of one targeted system update on request. The handler checks
 * that the request is for a targeted system update and that its ProductCode is a GUID. It then
 * reads the cached record from the "TargetedSystemUpdates" cache to get the deployment version
 * UUID, and asks the payload provider for server metadata for that (update, deployment version)
 * pair. The first returned entry goes through the hub payload generator to get its non-blank
 * content manifests, which the job deployer then refreshes. A wrong resource type throws, while
 * every later failure is logged and reported as (false, Fail).
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using VELVEREN.Win32.Agent.Entity.AppMetadata;
using VELVEREN.Win32.Agent.Entity.Process;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Win32Agent.Business.Requests.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates
{
    /// <summary>
    /// Handler class for targeted system update details.
    /// </summary>
    public class TargetedSystemUpdateDetailsHandler : ITargetedSystemUpdateDetailsHandler
    {
        private readonly ILogger<TargetedSystemUpdateDetailsHandler> logger;
        private readonly ITargetedSystemUpdateJobDeployer jobDeployer;
        private readonly IHandleCommunication communicationHandler;
        private readonly IHubPayloadGenerator hubPayloadGenerator;
        /// <summary>
        /// Supplies server metadata for batches of (update UUID, deployment version UUID) pairs;
        /// this handler only ever asks for a single pair.
        /// </summary>
        private readonly ITargetedSystemUpdatePayloadProvider targetedSystemUpdatePayloadProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetedSystemUpdateDetailsHandler"/> class.
        /// </summary>
        public TargetedSystemUpdateDetailsHandler(
            ILogger<TargetedSystemUpdateDetailsHandler> logger,
            ITargetedSystemUpdateJobDeployer jobDeployer,
            IHandleCommunication communicationHandler,
            IHubPayloadGenerator hubPayloadGenerator,
            ITargetedSystemUpdatePayloadProvider targetedSystemUpdatePayloadProvider)
        {
            this.logger = logger;
            this.jobDeployer = jobDeployer;
            this.communicationHandler = communicationHandler;
            this.hubPayloadGenerator = hubPayloadGenerator;
            this.targetedSystemUpdatePayloadProvider = targetedSystemUpdatePayloadProvider;
        }

        /// <summary>
        /// Handles the refresh of targeted system update details.
        /// </summary>
        /// <param name="request">The refresh app details request.</param>
        /// <returns>Task of the refresh result and the resulting app status. True for success and false for failure.</returns>
        public async Task<(bool result, AppStatus status)> HandleRefreshTargetedSystemUpdateDetailsAsync(RefreshAppDetails request)
        {
            // Runs before the resource-type test because that test reads request.
            Enforce.NotNull(request, nameof(request));

            // Only TargetedSystemUpdate refresh requests belong here. A mismatch is thrown outside
            // the try block below, so it reaches the caller instead of becoming a (false, Fail)
            // result.
            if (request.ResourceType != RefreshDetailsResourceType.TargetedSystemUpdate)
            {
                this.logger.LogError(
                    "Invalid resource type: {ResourceType}.",
                    request.ResourceType);
                throw new ArgumentException($"Invalid resource type: {request.ResourceType}");
            }

            // These defaults are what every early validation exit below returns.
            var result = false;
            var status = AppStatus.Fail;

            // Validate product code (targeted system update Uuid).
            if (string.IsNullOrWhiteSpace(request.ProductCode)
                || !Guid.TryParse(request.ProductCode, out var targetedSystemUpdateUuid))
            {
                // ProductCode carries the update UUID, so blank or non-GUID text such as "abc"
                // ends here with (false, Fail) and no exception.
                this.logger.LogError(
                    "The request to refresh targeted system update details is invalid. Targeted System Update UUID: {TargetedSystemUpdateUuid}.",
                    request.ProductCode);
                return (result, status);
            }

            // From here on, any exception from the cache, the provider, the payload generator or
            // the deployer is logged and becomes (false, Fail).
            try
            {
                // Try to find the targeted system update in local cache. This is solely used to get the deployment version Uuid.
                var targetedSystemUpdateDetails = await this.GetTargetedSystemUpdateFromHubCacheAsync(
                    request.ProductCode).ConfigureAwait(false);
                // The lookup helper returns null both when the cache has no entry and when the
                // read throws, so both cases end here.
                if (targetedSystemUpdateDetails == null)
                {
                    this.logger.LogError(
                        "Failed to find targeted system update details from cache with deployment version UUID: {DeploymentVersionUuid}",
                        request.ProductCode);
                    return (result, status);
                }

                // Validate deployment version Uuid.
                if (!Guid.TryParse(targetedSystemUpdateDetails.DeploymentVersionUuid, out var deploymentVersionUuid))
                {
                    // The cached deployment version UUID is held as text, and a value that is not
                    // a GUID stops the refresh before any server call.
                    this.logger.LogError(
                        "Failed to parse deployment version UUID retrieved from cache: {DeploymentVersionUuid}",
                        targetedSystemUpdateDetails.DeploymentVersionUuid);
                    return (result, status);
                }

                var contentManifests = new List<string>();
                (result, status, contentManifests) = await this.FetchTargetedSystemUpdateMetadataFromServerAsync(
                    targetedSystemUpdateUuid,
                    deploymentVersionUuid).ConfigureAwait(false);

                // The fetch helper pairs Success only with true, so this catches every failure
                // path of the fetch and passes on the status it reported.
                if (!result || status != AppStatus.Success)
                {
                    return (false, status);
                }

                // Request a refresh of the targeted system update content manifests.
                var request_ = new TargetedSystemUpdateRefreshUrlsRequest
                {
                    TargetedSystemUpdateUuid = targetedSystemUpdateUuid,
                    ContentManifests = contentManifests
                };
                // The deployer gets the filtered manifest list, and its ExitCode is the only
                // success signal. Code 0 maps to (true, Success) and any other code, e.g. 1, maps
                // to (false, Fail).
                var response = await this.jobDeployer.RefreshTargetedSystemUpdateUrlsAsync(request_).ConfigureAwait(false);
                result = response.ExitCode == 0;

                this.logger.LogDebug("Result to request a refresh of the targeted system update content manifest is: {Result}", result);
                return (result, result ? AppStatus.Success : AppStatus.Fail);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while refreshing details.");
                return (false, AppStatus.Fail);
            }
        }

        /// <summary>
        /// Reads the record stored under the given UUID in the "TargetedSystemUpdates" cache. Any
        /// exception is logged and turned into null, so the caller cannot tell a missing entry from
        /// a failed read.
        /// </summary>
        private async Task<TargetedSystemUpdateData> GetTargetedSystemUpdateFromHubCacheAsync(
            string targetedSystemUpdateUuid)
        {
            try
            {
                return await this.communicationHandler.GetDataAsync<TargetedSystemUpdateData>(
                    "TargetedSystemUpdates", targetedSystemUpdateUuid).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error retrieving or targeted system updates from HubCacheDB");
                return null;
            }
        }

        /// <summary>
        /// Fetches server metadata for one update/deployment-version pair and pulls out its content
        /// manifests. A failed or null result, a null or empty reply, a null first entry, no usable
        /// manifests or an exception each return (false, Fail, null), so success always comes with
        /// a non-empty list.
        /// </summary>
        private async Task<(bool result, AppStatus, List<string> contentManifests)> FetchTargetedSystemUpdateMetadataFromServerAsync(
            Guid targetedSystemUpdateUuid,
            Guid deploymentVersionUuid)
        {
            try
            {
                // The provider takes a batch of pairs, so a one-element list is built here and
                // only index 0 of the reply is used.
                var deploymentGuids = new List<(Guid TargetedSystemUpdateUuid, Guid DeploymentVersionUuid)>
                {
                    (targetedSystemUpdateUuid, deploymentVersionUuid)
                };
                var result = await this.targetedSystemUpdatePayloadProvider.GetTargetedSystemUpdatePayloadAsync(deploymentGuids).ConfigureAwait(false);

                if (result == null || result.IsFailure)
                {
                    this.logger.LogError("Targeted system update metadata fetch failed.");
                    return (result: false, AppStatus.Fail, null);
                }

                var deploymentDetails = result.Value;
                // Guards the deploymentDetails[0] access below against a null reply, an empty
                // reply or a null first entry.
                if (deploymentDetails == null || !deploymentDetails.Any() || deploymentDetails[0] == null)
                {
                    this.logger.LogError(
                        "Targeted system update metadata fetch failed to retrieve metadata for targeted system update {TargetedSystemUpdateUuid}, deploymentVersionUuid: {DeploymentVersionUuid}.",
                        targetedSystemUpdateUuid,
                        deploymentVersionUuid);
                    return (result: false, AppStatus.Fail, null);
                }

                var hubResponse = this.hubPayloadGenerator.GenerateSystemUpdatePayload(deploymentDetails[0]);
                // Null, blank and whitespace-only entries are dropped, so ["url", " ", null]
                // yields ["url"]. A null response or a null manifest collection gives null.
                var contentManifests = hubResponse?.ContentManifests?.Where((cm) => !string.IsNullOrWhiteSpace(cm)).ToList();

                // A list that is empty after filtering counts as a failure, so the deployer is
                // never asked to refresh with no manifests.
                if (contentManifests == null || !contentManifests.Any())
                {
                    this.logger.LogError(
                        "Content manifest is null or empty in targeted system update metadata fetch response for targetedSystemUpdateUuid: {TargetedSystemUpdateUuid}, deploymentVersionUuid: {DeploymentVersionUuid}.",
                        targetedSystemUpdateUuid,
                        deploymentVersionUuid);
                    return (result: false, AppStatus.Fail, null);
                }

                return (result: true, AppStatus.Success, contentManifests);
            }
            catch (Exception ex)
            {
                this.logger.LogError(
                    ex,
                    "Error while fetching new content manifest from server with targetedSystemUpdateUuid: {TargetedSystemUpdateUuid}, deploymentVersionUuid: {DeploymentVersionUuid}.",
                    targetedSystemUpdateUuid,
                    deploymentVersionUuid);
                return (result: false, AppStatus.Fail, null);
            }
        }
    }
}
