/*
 * Reads, saves, updates and deletes device overrides for users, devices and tenants, turning
 * OverrideModel API models into stored Override entities and back through the override repository.
 * Most delete paths first select the stored overrides a request matches, then delete them. Three
 * of them also look up related actions through the action provider, delete those actions and
 * publish an action-delete event. The bulk deletes also report unmatched requests as faults. One
 * read path can apply device compliance: it drops or retypes PERMANENT_BLOCK overrides in the
 * returned list and writes that change back to the store. Status paths copy action outcomes onto
 * ONETIME_PERSISTABLE overrides and purge overrides whose actions have reached a terminal status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    using EnsureThat;
    using Mapper;
    using Actions;
    using EventLog;
    using Result;
    using Entity;
    using Entity.DeviceState;
    using Entity.Overrides;
    using Newtonsoft.Json;
    using global::Microsoft.Extensions.Logging;
    using Repository;
    using System.Runtime.CompilerServices;
    using Entity.Action;
    using Entity.ActionsStatus;

    /// <summary>
    /// Holds no per-request state: its fields are readonly injected dependencies, and every method
    /// loads fresh data from the repository or providers on each call.
    /// </summary>
    public class OverrideService : IOverrideService
    {
        /// <summary>
        /// The repository is read and written by almost every method. The action provider serves
        /// only the delete paths that remove related actions. The override provider serves only the
        /// blocking-override lookup. The event log provider only publishes action delete events
        /// after actions are removed.
        /// </summary>
        private readonly IOverrideRepository overrideRepository;
        private readonly IActionProvider actionProvider;
        private readonly IOverrideProvider overrideProvider;
        private readonly IEventLogProvider eventLogProvider;
        private readonly ILogger<OverrideService> logger;

        /// <summary>
        /// Stores the dependencies as given, with no argument checks, so a missing dependency only
        /// shows up when a method first uses it.
        /// </summary>
        public OverrideService(IOverrideRepository overrideRepository, IActionProvider actionProvider, IEventLogProvider eventLogProvider, IOverrideProvider overrideProvider, ILogger<OverrideService> logger)
        {
            this.overrideRepository = overrideRepository;
            this.actionProvider = actionProvider;
            this.overrideProvider = overrideProvider;
            this.eventLogProvider = eventLogProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Maps the models to entities with ToOverrides and saves them. The result is false for an
        /// empty mapped list and otherwise whatever the repository's SaveAsync reports.
        /// </summary>
        public async Task<bool> SaveAsync(List<Entity.Overrides.OverrideModel> overrides, Guid tenantUuid, CancellationToken cancellationToken)
        {
            // The argument checks run before mapping, so a default tenant or null list throws even
            // when there would be nothing to save.
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));
            EnsureArg.IsNotNull(overrides, nameof(overrides));

            List<Override> overrideOverridesPermanent = overrides.ToOverrides();

            // The && short-circuits: with zero mapped overrides the repository is never called and
            // the method returns false.
            bool areOverridesSaved = overrideOverridesPermanent.Count > 0
                && await overrideRepository.SaveAsync(overrideOverridesPermanent, cancellationToken).ConfigureAwait(false);

            return areOverridesSaved;
        }

        /// <summary>
        /// Plain lookup by user, device and tenant, with no compliance, resource type or version
        /// handling. The filter-dictionary overload falls back to it.
        /// </summary>
        public async Task<IEnumerable<Entity.Overrides.OverrideModel>> GetOverridesAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, CancellationToken cancellationToken)
        {
            // One filter model carries all three keys, so the repository receives the user, device
            // and tenant together in a single query.
            var overrides = await overrideRepository.LoadAllOverrideAsync(new QueryFilterAttributeModel { UserUuid = userUuid, DeviceUuid = deviceUuid, TenantUuid = tenantUuid }, cancellationToken).ConfigureAwait(false);

            return overrides.ToOverrideModels();
        }

        /// <summary>
        /// Loads through the repository's enrollment-date filter, then optionally applies
        /// compliance handling, narrows by resource type and normalizes each version before
        /// mapping. Leaving enrollmentDate at its default passes DateTime.MinValue to the
        /// repository.
        /// </summary>
        public async Task<IEnumerable<Entity.Overrides.OverrideModel>> GetOverridesAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IReadOnlyCollection<ResourceType> resourceTypes, CancellationToken cancellationToken, DateTime enrollmentDate = default, bool? isDeviceCompliant = null)
        {
            var filterOverrides = await overrideRepository.FilterAndLoadAllOverrideAsync(new QueryFilterAttributeModel { UserUuid = userUuid, DeviceUuid = deviceUuid, TenantUuid = tenantUuid }, enrollmentDate, cancellationToken).ConfigureAwait(false);

            // A null isDeviceCompliant skips compliance handling. Any non-null value runs
            // UpdateBlockedOverridesInMemoryAndDatabase, which can delete or update stored
            // PERMANENT_BLOCK overrides as a side effect of this read.
            IEnumerable<Override> validOverrides = isDeviceCompliant != null
                ? await UpdateBlockedOverridesInMemoryAndDatabase(filterOverrides, (bool)isDeviceCompliant, cancellationToken).ConfigureAwait(false)
                : filterOverrides;

            // An empty resourceTypes collection means no narrowing. With types {A}, for example,
            // an override of type B is left out. The Where is deferred, so the foreach below and
            // ToOverrideModels each evaluate it again over validOverrides.
            var overrides = resourceTypes.Count == 0 ? validOverrides : validOverrides.Where(o => resourceTypes.Contains(o.ResourceType));

            foreach (var @override in overrides)
            {
                // Rewrites Version on the entity itself into VersionHelper's standard form for its
                // resource type, so the returned models carry the normalized version.
                @override.Version = VersionHelper.GetVersionInStandardFormat(@override.Version, @override.ResourceType);
            }

            return overrides.ToOverrideModels();
        }

        /// <summary>
        /// Batch lookup: each (user, device, tenant) tuple becomes one filter, and all of them go
        /// to the repository in a single LoadAllAsync call. The Select is deferred, so the filters
        /// are built when the repository enumerates them.
        /// </summary>
        public async Task<IEnumerable<Entity.Overrides.OverrideModel>> GetOverridesAsync(IEnumerable<(Guid userUuid, Guid deviceUuid, Guid tenantUuid)> userDeviceUuids, CancellationToken cancellationToken)
        {
            var queryFilterAttributeModels = userDeviceUuids.Select(o => new QueryFilterAttributeModel { UserUuid = o.userUuid, DeviceUuid = o.deviceUuid, TenantUuid = o.tenantUuid });

            var overrides = await overrideRepository.LoadAllAsync(queryFilterAttributeModels, cancellationToken).ConfigureAwait(false);

            return overrides.ToOverrideModels();
        }

        public async Task<IEnumerable<Entity.Overrides.OverrideModel>> GetOverridesAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IReadOnlyDictionary<string, IReadOnlyCollection<string>> filters, CancellationToken cancellationToken)
        {
            // A null or empty filter dictionary falls back to the plain user/device/tenant lookup,
            // so callers can always pass the dictionary through unchanged.
            if (filters == null || filters.Count == 0)
            {
                return await GetOverridesAsync(userUuid, deviceUuid, tenantUuid, cancellationToken).ConfigureAwait(false);
            }

            // Keys and filters are passed to the repository separately, and the repository applies
            // the dictionary entries.
            var overrides = await overrideRepository.LoadAllByQueryFiltersAsync(userUuid, deviceUuid, tenantUuid, filters, cancellationToken).ConfigureAwait(false);

            return overrides.ToOverrideModels();
        }


        /// <summary>
        /// Fetches PERMANENT_BLOCK overrides for one device through the override provider rather
        /// than the repository, and returns its V2 models unchanged.
        /// </summary>
        public async Task<List<OverridesV2Model>> GetBlockingOverridesAsync(Guid deviceUuid, Guid tenantUuid, Guid customerUuid, IReadOnlyCollection<ResourceType> resourceTypes, string deviceType, CancellationToken cancellationToken)
        {
            // resourceTypes must be non-null and non-empty, and tenant and customer must be
            // non-empty GUIDs. deviceUuid and deviceType are passed on without checks.
            Ensure.That(resourceTypes).IsNotNull();
            Ensure.That(resourceTypes.Count).IsGt(0);
            Ensure.That(tenantUuid).IsNotEmpty();
            Ensure.That(customerUuid).IsNotEmpty();

            // A single filter carries every requested resource type. ToList copies the read-only
            // collection into the list the filter model holds.
            var queryFilter = new OverrideV2QueryFilterAttributeModel
            {
                DeviceUuid = deviceUuid,
                TenantUuid = tenantUuid,
                CustomerUuid = customerUuid,
                DeviceType = deviceType,
                OverrideType = OverrideType.PERMANENT_BLOCK,
                ResourceTypes = resourceTypes.ToList()
            };

            // The provider takes a list of filters, so the single filter is wrapped in a
            // one-element list.
            var blockingOverrides = await overrideProvider.FetchOverridesV2Async(new List<OverrideV2QueryFilterAttributeModel> { queryFilter }, cancellationToken).ConfigureAwait(false);

            return blockingOverrides;
        }

        /// <summary>
        /// Deletes the actions and overrides of each requested device and user pair. Actions are
        /// deleted and their event published before any override is deleted, so if the override
        /// delete fails the actions are already gone.
        /// </summary>
        public async Task DeleteOverridesAsync(IEnumerable<Entity.DeleteOverrideRequest> deleteActionsRequests, Guid tenantUuid, IEnumerable<Entity.DeviceState.DeviceStateEntity> deviceStates, CancellationToken cancellationToken)
        {
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));

            // Deferred projection of the request device UUIDs. Both loads below enumerate it, so
            // deleteActionsRequests has to be re-enumerable.
            var deviceUuids = deleteActionsRequests.Select(x => x.DeviceUuid);

            // Loads every action and override of the requested devices for all users; the joins
            // below narrow them to the requested users.
            var allActions = await actionProvider.LoadAllActionsAsync(deviceUuids, cancellationToken).ConfigureAwait(false);

            var allOverrides = await overrideRepository.LoadAllOverrideAsync(deviceUuids, cancellationToken).ConfigureAwait(false);

            // Actions and overrides to delete are merged with deleteActionsRequests entries
            // to ensure only those requests with user UUIDs are targeted for deletion.
            var actionsToBeDeleted = allActions.Join(deleteActionsRequests,
                                                     a => (DeviceUuid: a.DeviceUuid, UserUuid: (Guid?)a.UserUuid),
                                                     r => (DeviceUuid: r.DeviceUuid, UserUuid: r.UserUuid),
                                                     (a, r) => a);

            // Uses the same key as the action join. Join yields one element per matching pair, so
            // a request listed twice yields the same override twice.
            var overridesToBeDeleted = allOverrides.Join(deleteActionsRequests,
                                                         o => (DeviceUuid: o.DeviceUuid, UserUuid: (Guid?)o.UserUuid),
                                                         r => (DeviceUuid: r.DeviceUuid, UserUuid: r.UserUuid),
                                                         (o, r) => o);

            // Both joins are deferred queries. This structured log enumerates them, and each later
            // use runs the join again over the loaded collections.
            logger.LogDebug("Performing Delete operation for actions - {@Actions} and overrides - {@Overrides}", actionsToBeDeleted, overridesToBeDeleted);

            // Materializes the actions once, so the count check, the delete and the event all use
            // the same list.
            var actionsForDelete = actionsToBeDeleted.ToList();

            try
            {
                if (actionsForDelete.Count > 0)
                {
                    await actionProvider.DeleteActionsAsync(actionsForDelete, cancellationToken).ConfigureAwait(false);

                    // The event is built only after the action delete returns, and it receives the
                    // full deviceStates list passed by the caller.
                    await eventLogProvider.BuildAndPublishActionDeleteEventAsync(actionsForDelete, deviceStates.ToList(), ActionStatusReason.ActionRemovedDueToOverrideDeleteAPICall, cancellationToken).ConfigureAwait(false);
                }

                // Any runs the override join once more, and DeleteAsync then receives the deferred
                // query itself, not a list.
                if (overridesToBeDeleted.Any())
                {
                    await overrideRepository.DeleteAsync(overridesToBeDeleted, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (System.Exception ex)
            {
                // Attaches the pending deletions to the exception for the caller. These are the
                // deferred query objects rather than snapshots, so reading them runs the joins
                // again.
                ex.Data["ActionsToBeDeleted"] = actionsToBeDeleted;
                ex.Data["OverridesToBeDeleted"] = overridesToBeDeleted;

                // A bare throw keeps the original exception and stack trace.
                throw; // Rethrow the exception to be handled by the caller if needed
            }
        }

        /// <summary>
        /// Handles one device's request. Each requested override is matched to at most one stored
        /// override, and unmatched requests become faults under the request's device state. The
        /// matched overrides are then deleted, together with the first related action of each.
        /// </summary>
        public async Task<BulkDeviceResponse<Entity.Overrides.OverrideModel>> DeleteOverridesBulkAsync(OverrideRequest overrideRequest, Guid tenantUuid, CancellationToken cancellationToken)
        {
            // Only the request and tenant are checked here. The request's Overrides and
            // DeviceState are dereferenced below without checks.
            Ensure.That(overrideRequest).IsNotNull();
            Ensure.That(tenantUuid).IsNotDefault();

            // Each requested override becomes a user/device/tenant/resource filter. The repository
            // load returns candidates, and GetValidDeleteOverrides then checks them field by
            // field.
            var overrideModels = overrideRequest.Overrides.Select(o => new QueryFilterWithResourceAttributeModel
            {
                QueryFilterModel = new QueryFilterAttributeModel { UserUuid = o.UserUuid, DeviceUuid = o.DeviceUuid, TenantUuid = o.TenantUuid },
                ResourceUuid = o.ResourceUuid
            }).ToList();

            // A single repository call loads the candidates for every requested override.
            var existingOverrides = await overrideRepository.LoadAllAsync(overrideModels, cancellationToken).ConfigureAwait(false);

            List<Override> overridesToBeDeleted = new List<Override>();

            List<BulkDeviceResponseFault<Entity.Overrides.OverrideModel>> deviceResponseFaults = new List<BulkDeviceResponseFault<Entity.Overrides.OverrideModel>>();

            // Faults and matches come back as one tuple, and both lists can be non-empty in the
            // same call.
            var validOverridesResponse = GetValidDeleteOverrides(existingOverrides, overrideRequest.Overrides);

            var badRequests = validOverridesResponse.faults;

            var overridesToDelete = validOverridesResponse.validOverrides;

            overridesToBeDeleted.AddRange(overridesToDelete);

            if (badRequests.Count > 0)
            {
                // All faults of this request go into a single device fault keyed by the device
                // state's UUID and enrollment user, not by the UUIDs inside each requested
                // override.
                deviceResponseFaults.Add(new BulkDeviceResponseFault<Entity.Overrides.OverrideModel>(overrideRequest.DeviceState.Uuid, overrideRequest.DeviceState.EnrollmentUserUuid, badRequests));
            }

            if (overridesToBeDeleted.Count > 0)
            {
                // Actions are looked up by the user, device, tenant and resource of the overrides
                // being deleted, and chosen before any delete. A failure while choosing them, such
                // as an unparsable identifier in GetActionsToDelete, therefore leaves the
                // overrides in place.
                var filterAttributes = ExtractFilterAttributes(overridesToBeDeleted);

                var existingActions = await actionProvider.LoadAllActionsAsync(filterAttributes, cancellationToken).ConfigureAwait(false);

                var actionsToBeDeleted = GetActionsToDelete(overridesToBeDeleted, existingActions.ToList());

                // Overrides are deleted before their actions, so if the action delete or the event
                // fails afterwards, the overrides are already gone.
                await overrideRepository.DeleteAsync(overridesToBeDeleted, cancellationToken).ConfigureAwait(false);

                if (actionsToBeDeleted.Count > 0)
                {
                    await actionProvider.DeleteActionsAsync(actionsToBeDeleted, cancellationToken).ConfigureAwait(false);

                    // The delete event is published with this request's device state only.
                    await eventLogProvider.BuildAndPublishActionDeleteEventAsync(actionsToBeDeleted, new List<DeviceStateEntity> { overrideRequest.DeviceState }, ActionStatusReason.ActionRemovedDueToOverrideDeleteAPICall, cancellationToken).ConfigureAwait(false);
                }
            }

            // The first argument counts every requested override, matched or not, and is passed
            // alongside the fault list.
            return new BulkDeviceResponse<Entity.Overrides.OverrideModel>(overrideRequest.Overrides.Count, deviceResponseFaults);
        }

        /// <summary>
        /// Deletes overrides by detail across many devices. One load covers the user, device,
        /// tenant and source of every detail. Each request is then matched on its own, so its
        /// faults carry its own device and user.
        /// </summary>
        public async Task<BulkDeviceResponse<Entity.Overrides.OverrideModel>> DeleteOverridesBulkAsync(IEnumerable<DeleteOverridesByDetailsRequest> deleteOverridesRequests, Guid tenantUuid, IEnumerable<Entity.DeviceState.DeviceStateEntity> deviceStates, CancellationToken cancellationToken)
        {
            EnsureArg.IsNotNull(deleteOverridesRequests, nameof(deleteOverridesRequests));
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));

            // Builds one filter per override detail. A request with three details yields three
            // filters that differ only in source. Details of the same request that share a source
            // produce repeated filters.
            var queryFilters = deleteOverridesRequests
                .SelectMany(x => x.OverrideDetails.Select(s => new QueryFilterWithSourceAttributeModel
                {
                    QueryFilterModel = new QueryFilterAttributeModel { UserUuid = x.UserUuid, DeviceUuid = x.DeviceUuid, TenantUuid = x.TenantUuid },
                    Source = s.Source
                }));

            // A single repository call loads the candidates for all requests together.
            var existingOverrides = await overrideRepository.LoadAllAsync(queryFilters, cancellationToken).ConfigureAwait(false);

            var overridesToBeDeleted = new List<Override>();

            var deviceResponseFaults = new List<BulkDeviceResponseFault<Entity.Overrides.OverrideModel>>();

            foreach (var deleteOverridesRequest in deleteOverridesRequests)
            {
                // existingOverrides holds candidates for every request. The helper narrows them by
                // this request's device and user before matching details.
                var matchingOverridesResponse = GetOverridesMatchingOverrideDetailsToDelete(existingOverrides, deleteOverridesRequest);

                var badRequests = matchingOverridesResponse.faults;

                var validOverridesToBeDeleted = matchingOverridesResponse.validOverrides;

                // The helper deduplicates within one request but not across requests, so two
                // requests with the same device and user can put the same override in this list
                // twice.
                overridesToBeDeleted.AddRange(validOverridesToBeDeleted);

                if (badRequests.Count > 0)
                {
                    deviceResponseFaults.Add(new BulkDeviceResponseFault<Entity.Overrides.OverrideModel>(deleteOverridesRequest.DeviceUuid, deleteOverridesRequest.UserUuid, badRequests));
                }
            }

            if (overridesToBeDeleted.Count > 0)
            {
                var filterAttributes = ExtractFilterAttributes(overridesToBeDeleted);

                // Materialized once, so every per-override FirstOrDefault in GetActionsToDelete
                // scans the same list.
                var existingActions = (await actionProvider.LoadAllActionsAsync(filterAttributes, cancellationToken).ConfigureAwait(false)).ToList();

                var actionsToBeDeleted = GetActionsToDelete(overridesToBeDeleted, existingActions);

                await overrideRepository.DeleteAsync(overridesToBeDeleted, cancellationToken).ConfigureAwait(false);

                if (actionsToBeDeleted.Count > 0)
                {
                    await actionProvider.DeleteActionsAsync(actionsToBeDeleted, cancellationToken).ConfigureAwait(false);

                    // Unlike the single-device overload, the event receives all device states
                    // supplied by the caller.
                    await eventLogProvider.BuildAndPublishActionDeleteEventAsync(actionsToBeDeleted, deviceStates.ToList(), ActionStatusReason.ActionRemovedDueToOverrideDeleteAPICall, cancellationToken).ConfigureAwait(false);
                }
            }

            // The total is the sum of details over all requests: two requests with 2 and 3 details
            // give 5, whatever the number of faults.
            return new BulkDeviceResponse<Entity.Overrides.OverrideModel>(deleteOverridesRequests.Sum(o => o.OverrideDetails.Count), deviceResponseFaults);
        }

        /// <summary>
        /// Copies the status of each given model onto the matching stored override of one user,
        /// device and tenant. Only overrides whose status actually changes are saved.
        /// </summary>
        public async Task UpdateOverridesStatusAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IEnumerable<Entity.Overrides.OverrideModel> overrides, CancellationToken cancellationToken)
        {
            EnsureArg.IsNotDefault(userUuid, nameof(userUuid));
            EnsureArg.IsNotDefault(deviceUuid, nameof(deviceUuid));
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));
            EnsureArg.IsNotNull(overrides, nameof(overrides));

            // Loads every override of the user, device and tenant once; each model is then matched
            // in memory.
            var existingOverrides = await overrideRepository.LoadAllOverrideAsync(
                new QueryFilterAttributeModel { UserUuid = userUuid, DeviceUuid = deviceUuid, TenantUuid = tenantUuid },
                cancellationToken).ConfigureAwait(false);

            // Match on resource, source type and source identifier.
            var overridesToUpdate = new List<Override>();

            foreach (var overrideToBeUpdated in overrides)
            {
                // Matches on resource UUID plus case-insensitive source type and source
                // identifier. Two nulls compare equal, so a model without a source matches a
                // stored override without one. When several stored overrides match, the first one
                // wins.
                var existingOverride = existingOverrides.FirstOrDefault(x =>
                    x.ResourceUuid == overrideToBeUpdated.ResourceUuid &&
                    string.Equals(x.Source, overrideToBeUpdated.Source?.Type, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(x.SourceInfo?.Identifier, overrideToBeUpdated.Source?.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase));

                // Only update if the status is actually changing
                if (existingOverride != null && existingOverride.Status != overrideToBeUpdated.Status)
                {
                    // The status is written before the next model is checked. A second model for
                    // the same override is therefore compared against this new status, and if it
                    // differs again the override is added to the list a second time.
                    existingOverride.Status = overrideToBeUpdated.Status;
                    overridesToUpdate.Add(existingOverride);
                    continue;
                }

                // Reached both when no stored override matches and when the match already has the
                // requested status. Neither case stops the loop.
                logger.LogWarning("No existing override with different status exist for override {@OverrideToBeUpdated}", overrideToBeUpdated);
            }

            if (overridesToUpdate.Count > 0)
            {
                // The repository receives the stored entities with only Status changed, so their
                // other fields keep their stored values.
                await overrideRepository.UpdateAsync(overridesToUpdate, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes the stored overrides of the requested devices that match a request's device and
        /// user and every criterion set in matchingResource. Unset criteria (empty GUID, UNKNOWN
        /// enum, null or empty string) match anything. Related actions are then deleted and an
        /// event published. Requests with nothing deleted become faults.
        /// </summary>
        public async Task<BulkResponse<DeleteMatchingOverrideModel>> DeleteMatchingOverridesAsync(IEnumerable<DeleteOverrideRequest> deleteRequests,
                                                                                                   MatchingResource matchingResource,
                                                                                                   Guid tenantUuid,
                                                                                                   IEnumerable<DeviceStateEntity> deviceStates,
                                                                                                   CancellationToken cancellationToken)
        {
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));

            // Deferred projection. The load enumerates it, and deleteRequests is enumerated again
            // by the filter and the fault query below.
            var deviceUuids = deleteRequests.Select(x => x.DeviceUuid);

            var allOverrides = await overrideRepository.LoadAllOverrideAsync(deviceUuids, cancellationToken).ConfigureAwait(false);

            // An override with no tenant passes the tenant check. The resource check accepts any
            // of three cases: an empty filter UUID; an equal ResourceUuid; or an override with an
            // empty ResourceUuid whose RESOURCE_UUID identifier value equals the filter UUID's
            // ToString text, compared case-sensitively with that lowercase, hyphenated form. For
            // example, a matchingResource with only Source set deletes all the user's overrides
            // from that source on the device, whatever their resource or version.
            var overridesToBeDeleted = allOverrides.Where(o => deleteRequests.Any(r => (!o.TenantUuid.HasValue || o.TenantUuid == tenantUuid) &&
                                                                                o.DeviceUuid == r.DeviceUuid &&
                                                                                o.UserUuid == r.UserUuid &&
                                                                                (matchingResource.ResourceUuid == Guid.Empty || o.ResourceUuid == matchingResource.ResourceUuid
                                                                                || (o.ResourceUuid == Guid.Empty && o.ResourceIdentifierType == ResourceIdentifierType.RESOURCE_UUID && o.ResourceIdentifierValue == matchingResource.ResourceUuid.ToString())) &&
                                                                                (matchingResource.ResourceType == ResourceType.UNKNOWN || o.ResourceType == matchingResource.ResourceType) &&
                                                                                (string.IsNullOrEmpty(matchingResource.Source) || string.Equals(o.Source, matchingResource.Source, StringComparison.OrdinalIgnoreCase)) &&
                                                                                (string.IsNullOrEmpty(matchingResource.ActionType) || string.Equals(o.ActionType, matchingResource.ActionType, StringComparison.OrdinalIgnoreCase)) &&
                                                                                (matchingResource.OverrideType == OverrideType.UNKNOWN || o.OverrideType == matchingResource.OverrideType) &&
                                                                                (string.IsNullOrEmpty(matchingResource.Version) || string.Equals(o.Version, matchingResource.Version, StringComparison.OrdinalIgnoreCase))
                                                                                )).ToList();

            if (overridesToBeDeleted.Any())
            {
                // Here the overrides are deleted before the actions are even loaded. The action
                // lookup only uses data already held in overridesToBeDeleted.
                await overrideRepository.DeleteAsync(overridesToBeDeleted, cancellationToken).ConfigureAwait(false);

                var filterAttributes = ExtractFilterAttributes(overridesToBeDeleted);

                var allActions = await actionProvider.LoadAllActionsAsync(filterAttributes, cancellationToken).ConfigureAwait(false);

                // An action must match an override on device, user, resource UUID and resource
                // type, and, ignoring case, on action type, version, target and source. Every
                // matching action is taken, not just the first. An override known only by its
                // identifier value has an empty ResourceUuid, so it matches actions whose
                // ResourceUuid is empty.
                var actionsToBeDeleted = allActions.Where(a => overridesToBeDeleted.Any(o => a.DeviceUuid == o.DeviceUuid &&
                                                                                             a.UserUuid == o.UserUuid &&
                                                                                             a.ResourceUuid == o.ResourceUuid &&
                                                                                             a.ResourceType == o.ResourceType &&
                                                                                             string.Equals(a.ActionType, o.ActionType, StringComparison.OrdinalIgnoreCase) &&
                                                                                             string.Equals(a.Version, o.Version, StringComparison.OrdinalIgnoreCase) &&
                                                                                             string.Equals(a.Target, o.Target, StringComparison.OrdinalIgnoreCase) &&
                                                                                             string.Equals(a.Source, o.Source, StringComparison.OrdinalIgnoreCase))).ToList();

                if (actionsToBeDeleted.Any())
                {
                    await actionProvider.DeleteActionsAsync(actionsToBeDeleted, cancellationToken).ConfigureAwait(false);

                    await eventLogProvider.BuildAndPublishActionDeleteEventAsync(actionsToBeDeleted, deviceStates.ToList(), ActionStatusReason.ActionRemovedDueToOverrideDeleteAPICall, cancellationToken).ConfigureAwait(false);
                }
            }

            // A request is a fault only when no deleted override shares its device and user, so a
            // request that deleted anything counts as a success. The fault model replaces a null
            // user UUID with Guid.Empty, while the message prints it as empty text.
            var badRequests = deleteRequests.Where(d => !overridesToBeDeleted.Any(o => o.DeviceUuid == d.DeviceUuid && o.UserUuid == d.UserUuid))
                                            .Select(r => new BulkResponseFault<DeleteMatchingOverrideModel>(new DeleteMatchingOverrideModel { DeviceUuid = r.DeviceUuid, UserUuid = r.UserUuid.GetValueOrDefault() }, $"The Override details do not match on Device {r.DeviceUuid} for User {r.UserUuid}.")).ToList();

            // The total counts every request, faulted ones included.
            return new BulkResponse<DeleteMatchingOverrideModel>(deleteRequests.Count(), badRequests);
        }

        /// <summary>
        /// Deletes a tenant's overrides from one source, limited by the contract registered for
        /// that source. A source without a contract is refused with a warning before anything is
        /// loaded.
        /// </summary>
        public async Task DeleteOverridesBySourceAsync(Guid tenantUuid, string source, CancellationToken cancellationToken)
        {
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));
            EnsureArg.IsNotNullOrWhiteSpace(source, nameof(source));

            if (!DeleteOverridesBySource.DeleteOverridesBySourceContractRegistry.TryGetContract(source, out var contract))
            {
                logger.LogWarning("Delete overrides by source rejected for tenant {TenantUuid} and source {Source} because no contract matched the request.", tenantUuid, source);
                return;
            }

            // Loads all the tenant's overrides from the source, which the contract then narrows in
            // memory.
            var allOverridesFromSource = await overrideRepository.LoadAllByTenantAndSourceAsync(tenantUuid, source, cancellationToken).ConfigureAwait(false);

            // The contract's MatchesOverride predicate filters the loaded set, so overrides from
            // the source that the contract does not accept stay stored.
            var overridesToBeDeleted = allOverridesFromSource.Where(contract.MatchesOverride).ToList();

            if (overridesToBeDeleted.Count == 0)
            {
                logger.LogDebug("No overrides found for tenant {TenantUuid}, source {Source}, and contract {ContractName}.", tenantUuid, source, contract.Name);
                return;
            }

            // No actions are looked up or deleted on this path, and no event is published; only
            // overrides are removed.
            await overrideRepository.DeleteAsync(overridesToBeDeleted, cancellationToken).ConfigureAwait(false);

            logger.LogDebug("Deleted {DeletedCount} overrides for tenant {TenantUuid}, source {Source}, and contract {ContractName}.", overridesToBeDeleted.Count, tenantUuid, source, contract.Name);
        }

        /// <summary>
        /// Builds Override keys from the models and hands them, with the new status, to the
        /// repository. It returns the repository's Task directly instead of awaiting it.
        /// </summary>
        public Task<bool> UpdateStatusAsync(IEnumerable<Entity.Overrides.OverrideModel> overrides, OverrideStatus newStatus, CancellationToken cancellationToken)
        {
            // Only the fields in this initializer are filled; tenant, version, target and the rest
            // keep their defaults. Status carries the model's current status, separate from
            // newStatus. The projection is deferred until the repository enumerates it.
            var overridesToUpdate = overrides.Select(o => new Override
            {
                DeviceUuid = o.DeviceUuid,
                UserUuid = o.UserUuid,
                ResourceUuid = o.ResourceUuid,
                ResourceType = o.ResourceType,
                OverrideType = o.OverrideType,
                Status = o.Status,
                Source = o.Source?.Type,
                SourceInfo = o.Source?.SourceInfo,
                ActionType = o.ActionType
            });

            return overrideRepository.UpdateStatusAsync(overridesToUpdate, newStatus, cancellationToken);
        }

        /// <summary>
        /// Overwrites the editable fields of the stored overrides that match the given models. It
        /// returns false for a null or empty list, when nothing matches, or when the repository
        /// reports failure.
        /// </summary>
        public async Task<bool> UpdateAsync(List<Entity.Overrides.OverrideModel> overrides, Guid tenantUuid, CancellationToken cancellationToken)
        {
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));

            if (overrides is null || !overrides.Any())
            {
                return false;
            }

            // Candidates are loaded by user, device, tenant and resource UUID. Final matching uses
            // IsOverrideMatching on each stored override mapped back to a model.
            var matchFilters = overrides
                .Select(o => new QueryFilterWithResourceAttributeModel
                {
                    QueryFilterModel = new QueryFilterAttributeModel { UserUuid = o.UserUuid, DeviceUuid = o.DeviceUuid, TenantUuid = o.TenantUuid },
                    ResourceUuid = o.ResourceUuid
                })
                .ToList();

            var existingOverrides = await overrideRepository.LoadAllAsync(matchFilters, cancellationToken).ConfigureAwait(false);

            var overridesToUpdate = overrides
                .Select(overrideToBeUpdated =>
                {
                    // Each model maps to the first matching stored override. Models with no match
                    // are dropped without a fault or a log entry.
                    var matchedOverride = existingOverrides.FirstOrDefault(existing =>
                        OverrideModelMatchingExtension.IsOverrideMatching(overrideToBeUpdated, existing.ToOverrideModel()));

                    return (overrideToBeUpdated, matchedOverride);
                })
                .Where(pair => pair.matchedOverride is not null)
                .Select(matched =>
                {
                    var (overrideModel, existingOverride) = matched;

                    existingOverride.ActionType = overrideModel.ActionType;
                    // A blank target keeps the stored one. The chained assignment also writes the
                    // chosen target back onto the caller's model.
                    existingOverride.Target = overrideModel.Target = !string.IsNullOrWhiteSpace(overrideModel.Target) ? overrideModel.Target : existingOverride.Target;
                    existingOverride.OverrideType = overrideModel.OverrideType;
                    // MetaData is stored as JSON text, and null metadata clears it to an empty
                    // string instead of keeping the stored value. SourceInfo and Policy are
                    // likewise replaced even when the model leaves them null.
                    existingOverride.MetaData = overrideModel.MetaData != null ? JsonConvert.SerializeObject(overrideModel.MetaData) : string.Empty;
                    existingOverride.SourceInfo = overrideModel.Source?.SourceInfo;
                    // LastModifiedTime is set from the UTC clock in memory, so it records when
                    // this projection ran, not when the repository wrote the row.
                    existingOverride.LastModifiedTime = DateTime.UtcNow;
                    existingOverride.Status = overrideModel.Status;
                    existingOverride.Policy = overrideModel.Policy;

                    return existingOverride;
                });

            // overridesToUpdate is deferred. The matching and field writes run when Any inspects
            // the first element and again when the repository enumerates the sequence. With no
            // matches the repository is not called and the result is false.
            bool succeed = overridesToUpdate.Any()
                           && await overrideRepository.UpdateAsync(overridesToUpdate, cancellationToken).ConfigureAwait(false);

            return succeed;
        }

        /// <summary>
        /// Copies the outcome of updated actions onto the user's ONETIME_PERSISTABLE overrides on
        /// one device. Actions listed in blockedActionsToBeInitialized set their matching overrides
        /// to PENDING. Every other action maps its status through MapToOverrideStatus.
        /// </summary>
        public async Task<bool> UpdateOnetimePersistableStatusesAsync(Guid tenantUuid, Guid userUuid, Guid deviceUuid, IEnumerable<ActionModel> updatedActions, CancellationToken cancellationToken, HashSet<Guid> blockedActionsToBeInitialized = null)
        {
            List<Source> noSources = new List<Source>();
            EnsureArg.IsNotDefault(tenantUuid, nameof(tenantUuid));
            EnsureArg.IsNotDefault(userUuid, nameof(userUuid));
            EnsureArg.IsNotDefault(deviceUuid, nameof(deviceUuid));

            // An empty or null list returns false before the store is read.
            if (updatedActions is null || !updatedActions.Any())
            {
                return false;
            }

            var allOverrides = await overrideRepository.LoadAllOverrideAsync(new QueryFilterAttributeModel { UserUuid = userUuid, DeviceUuid = deviceUuid, TenantUuid = tenantUuid }, cancellationToken)
                                                       .ConfigureAwait(false);
            // Only ONETIME_PERSISTABLE overrides take part; overrides of any other type are never
            // updated here.
            var otpOverrides = allOverrides.Where(o => o.OverrideType == OverrideType.ONETIME_PERSISTABLE).ToList();

            var overridesToBeUpdated = updatedActions.Select(action =>
                                                         {
                                                             // Action sources are stored as JSON. Blank text
                                                             // gives the shared empty list, which makes the Any
                                                             // below false, so that action matches no overrides.
                                                             var actionSources = string.IsNullOrWhiteSpace(action.Sources) ? noSources : JsonConvert.DeserializeObject<List<Source>>(action.Sources);

                                                             // An override matches on resource UUID and type,
                                                             // case-insensitive action type, and at least one
                                                             // action source equal in type, identifier, name and
                                                             // tag, ignoring case. Nulls on both sides compare
                                                             // equal.
                                                             List<Override> matchingOverrides = otpOverrides.FindAll(@override =>
                                                                                                                     @override.ResourceUuid == action.ResourceUuid &&
                                                                                                                     @override.ResourceType == action.ResourceType &&
                                                                                                                     string.Equals(@override.ActionType, action.ActionType, StringComparison.OrdinalIgnoreCase) &&
                                                                                                                     actionSources.Any(actionSource => string.Equals(@override.Source, actionSource.Type, StringComparison.OrdinalIgnoreCase) &&
                                                                                                                     string.Equals(@override.SourceInfo?.Identifier, actionSource.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase) &&
                                                                                                                     string.Equals(@override.SourceInfo?.Name, actionSource.SourceInfo?.Name, StringComparison.OrdinalIgnoreCase) &&
                                                                                                                     string.Equals(@override.SourceInfo?.Tag, actionSource.SourceInfo?.Tag, StringComparison.OrdinalIgnoreCase)));

                                                             return new { action, matchingOverrides };
                                                         })
                                                         .SelectMany(aom =>
                                                         {
                                                             // For example, an action with status PROCESSED sets
                                                             // COMPLETED, but if its UUID is in the blocked set
                                                             // it sets PENDING instead. When several actions
                                                             // match the same override, the last one enumerated
                                                             // sets the final status, and the override appears
                                                             // once per matching action in the sequence.
                                                             if (blockedActionsToBeInitialized != null && blockedActionsToBeInitialized.Contains(aom.action.ActionUuid))
                                                             {
                                                                 return aom.matchingOverrides.Select(o =>
                                                                 {
                                                                     o.Status = OverrideStatus.PENDING;
                                                                     return o;
                                                                 });
                                                             }

                                                             return aom.matchingOverrides.Select(o =>
                                                                 {
                                                                     o.Status = MapToOverrideStatus(aom.action.Status);
                                                                     return o;
                                                                 });
                                                         });


            // The sequence is deferred. Any runs the JSON parse and status writes for the first
            // action, and the repository's enumeration repeats them for all actions. The result is
            // false when no override matches.
            return overridesToBeUpdated.Any() && await overrideRepository.UpdateAsync(overridesToBeUpdated, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes stored overrides keyed by the user, device, tenant and resource of each ONE_TIME
        /// override in the list whose ActionType is REMOVE. A null list, or a list with no such
        /// override, does nothing.
        /// </summary>
        public async Task PurgeStaleOneTimePersistableOverridesAsync(List<Entity.Overrides.OverrideModel> overrides, CancellationToken cancellationToken)
        {
            if (overrides is null)
            {
                return;
            }

            // ActionType is compared with ==, which is ordinal and case-sensitive, so a lower-case
            // "remove" is not selected.
            List<QueryFilterWithResourceAttributeModel> queryFilterModels = overrides
                                                                                .Where(o => o.OverrideType == Entity.Overrides.OverrideType.ONE_TIME && o.ActionType == "REMOVE")
                                                                                .Select(o => new QueryFilterWithResourceAttributeModel
                                                                                {
                                                                                    QueryFilterModel = new QueryFilterAttributeModel
                                                                                    {
                                                                                        UserUuid = o.UserUuid,
                                                                                        DeviceUuid = o.DeviceUuid,
                                                                                        TenantUuid = o.TenantUuid
                                                                                    },
                                                                                    ResourceUuid = o.ResourceUuid
                                                                                })
                                                                                .ToList();

            // Returning here avoids a repository delete with an empty filter list.
            if (queryFilterModels.Count == 0)
            {
                return;
            }

            logger.LogDebug("ONE_TIME remove overrides filter considered to perform Delete operation on stale ONETIME_PERSISTABLE overrides - {@FilteredOneTimeRemoveOverrides}", queryFilterModels);

            // The repository's filter-based DeleteAsync decides which stored overrides these keys
            // remove, and returns them for the log below.
            List<Override> purgedStaleOverrides = await overrideRepository.DeleteAsync(queryFilterModels, cancellationToken).ConfigureAwait(false);

            logger.LogDebug("Purged Stale ONETIME_PERSISTABLE overrides {@PurgedStaleOverrides}", purgedStaleOverrides);
        }

        /// <summary>
        /// Purges overrides that correspond to actions which have reached a terminal status
        /// (PROCESSED or FAILED).
        /// </summary>
        public async Task PurgeStaleOneTimeOverridesForTerminalActionsAsync(Guid tenantUuid, IEnumerable<ActionStatusUpdateResult> terminalActionResults, CancellationToken cancellationToken)
        {
            // The whole body sits in a try, so a failed cleanup never reaches the status update
            // caller.
            try
            {
                if (terminalActionResults == null || !terminalActionResults.Any())
                {
                    return;
                }

                // Only results whose new status is PROCESSED or FAILED are used. Every other
                // status is ignored.
                var terminalActions = terminalActionResults
                    .Where(r => r.NewStatus == Entity.ActionStatus.PROCESSED || r.NewStatus == Entity.ActionStatus.FAILED)
                    .ToList();

                if (terminalActions.Count == 0)
                {
                    return;
                }

                // Build filter models from terminal action results
                var queryFilterModels = terminalActions
                    .Where(r => r.ResourceUuid != null && r.ResourceUuid != Guid.Empty)
                    .Select(r => new QueryFilterWithResourceVersionTargetAttributeModel
                    {
                        QueryFilterModel = new QueryFilterAttributeModel
                        {
                            UserUuid = r.UserUuid,
                            DeviceUuid = r.DeviceUuid,
                            TenantUuid = tenantUuid
                        },
                        ResourceUuid = r.ResourceUuid.Value,
                        Version = r.Version
                    })
                    // Deduplicate on user, device, tenant, resource and version; the target is not part of the key.
                    .GroupBy(m => new
                    {
                        m.QueryFilterModel.UserUuid,
                        m.QueryFilterModel.DeviceUuid,
                        m.QueryFilterModel.TenantUuid,
                        m.ResourceUuid,
                        m.Version
                    })
                    .Select(g => g.First());

                // One repository load covers all deduplicated keys. The override type is not
                // checked in this method, so which overrides are candidates depends on what
                // LoadAllAsync returns for these keys.
                var candidateOverrides = await overrideRepository.LoadAllAsync(queryFilterModels, cancellationToken).ConfigureAwait(false);

                if (candidateOverrides.Count == 0)
                {
                    logger.LogDebug("No stale ONE_TIME overrides found matching terminal actions for tenant {TenantUuid}.", tenantUuid);
                    return;
                }

                // Filter candidates to only those that match terminal action details (e.g., ActionType) and source
                var overridesToDelete = GetOneTimeOverridesMatchingTerminalActions(candidateOverrides, terminalActions);

                if (overridesToDelete.Count == 0)
                {
                    logger.LogDebug("No stale ONE_TIME overrides matched terminal actions after source/action type filtering for tenant {TenantUuid}.", tenantUuid);
                    return;
                }

                logger.LogDebug("Deleting stale ONE_TIME overrides matching terminal actions for tenant {TenantUuid} - {@OverridesToDelete}", tenantUuid, overridesToDelete);

                // Only overrides that passed both the load and the in-memory matching are deleted.
                await overrideRepository.DeleteAsync(overridesToDelete, cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                // The catch also takes OperationCanceledException, so a cancelled purge is logged
                // as an error and the method still returns normally.
                logger.LogError(ex, "An error occurred while purging stale ONE_TIME overrides for terminal action status updates.");
                // Intentionally non-blocking: don't fail the status update flow if cleanup encounters issues
            }
        }

        #region Private Methods

        /// <summary>
        /// Returns the distinct candidate overrides whose device, user, resource, resource type, action type and source
        /// (type, identifier, name and tag) match at least one terminal action.
        /// </summary>
        private static List<Override> GetOneTimeOverridesMatchingTerminalActions(List<Override> candidateOverrides, List<ActionStatusUpdateResult> terminalActions)
        {
            // A shared empty list stands in for actions with no sources. It makes the Any below
            // false, so such actions match nothing.
            var noSources = new List<Source>();
            // The HashSet keeps an override matched by several terminal actions only once,
            // according to Override's equality.
            var matched = new HashSet<Override>();

            foreach (var terminalAction in terminalActions)
            {
                var actionSources = string.IsNullOrWhiteSpace(terminalAction.Sources)
                    ? noSources
                    : JsonConvert.DeserializeObject<List<Source>>(terminalAction.Sources);

                // The resource matches either by equal UUID, or by an empty override UUID whose
                // RESOURCE_UUID identifier value equals the action's resource UUID text ignoring
                // case. An identifier value stored in upper case therefore still matches the
                // lower-case text of the action's UUID.
                var matchingOverrides = candidateOverrides.FindAll(@override =>
                                                                                    @override.DeviceUuid == terminalAction.DeviceUuid &&
                                                                                    @override.UserUuid == terminalAction.UserUuid &&
                                                                                    (@override.ResourceUuid == terminalAction.ResourceUuid ||
                                                                                     (@override.ResourceUuid == Guid.Empty && @override.ResourceIdentifierType == ResourceIdentifierType.RESOURCE_UUID && string.Equals(@override.ResourceIdentifierValue, terminalAction.ResourceUuid.ToString(), StringComparison.OrdinalIgnoreCase))) &&
                                                                                    @override.ResourceType == terminalAction.ResourceType &&
                                                                                    string.Equals(@override.ActionType, terminalAction.ActionType, StringComparison.OrdinalIgnoreCase) &&
                                                                                    actionSources.Any(actionSource => string.Equals(@override.Source, actionSource.Type, StringComparison.OrdinalIgnoreCase) &&
                                                                                    string.Equals(@override.SourceInfo?.Identifier, actionSource.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase) &&
                                                                                    string.Equals(@override.SourceInfo?.Name, actionSource.SourceInfo?.Name, StringComparison.OrdinalIgnoreCase) &&
                                                                                    string.Equals(@override.SourceInfo?.Tag, actionSource.SourceInfo?.Tag, StringComparison.OrdinalIgnoreCase)));

                matched.UnionWith(matchingOverrides);
            }

            return matched.ToList();
        }

        /// <summary>
        /// Finds, for each requested override, the first stored override that matches it,
        /// and reports a fault for each request without a match.
        /// </summary>
        /// <returns>Tuple of (badRequests list, matched overrides list) for the caller to accumulate</returns>
        private (List<BulkResponseFault<Entity.Overrides.OverrideModel>> faults, List<Override> validOverrides) GetValidDeleteOverrides(
            IEnumerable<Override> existingOverrides,
            IEnumerable<Entity.Overrides.OverrideModel> deleteOverridesToMatch)
        {
            var validOverrides = new List<Override>();
            var faults = new List<BulkResponseFault<Entity.Overrides.OverrideModel>>();

            foreach (var overrideModel in deleteOverridesToMatch)
            {
                // The resource rule has two branches. If the request has no ResourceIdentifier and
                // the stored override has an UNKNOWN identifier type with a blank value, an equal
                // ResourceUuid matches. Otherwise, a stored non-empty ResourceUuid must equal the
                // request's, and a stored empty one must agree on identifier type and on value
                // ignoring case. The version matches when both are blank or VersionHelper.Equals
                // accepts the pair. The target is checked only when the request sets it.
                var matchingOverride = existingOverrides.FirstOrDefault(x =>
                    x.DeviceUuid == overrideModel.DeviceUuid &&
                    x.UserUuid == overrideModel.UserUuid &&
                    ((x.ResourceUuid == overrideModel.ResourceUuid && overrideModel.ResourceIdentifier == null && x.ResourceIdentifierType == ResourceIdentifierType.UNKNOWN && string.IsNullOrWhiteSpace(x.ResourceIdentifierValue)) ||
                     (x.ResourceUuid != Guid.Empty ? x.ResourceUuid == overrideModel.ResourceUuid :
                                                    x.ResourceIdentifierType != null && x.ResourceIdentifierType == overrideModel.ResourceIdentifier?.Type && string.Equals(x.ResourceIdentifierValue, overrideModel.ResourceIdentifier?.Value, StringComparison.OrdinalIgnoreCase))) &&
                    string.Equals(x.Source, overrideModel.Source?.Type, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(x.SourceInfo?.Identifier, overrideModel.Source?.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase) &&
                    ((string.IsNullOrWhiteSpace(overrideModel.Version) && string.IsNullOrWhiteSpace(x.Version)) || VersionHelper.Equals(x.Version, overrideModel.Version, ignoreCase: true, resourceType: x.ResourceType)) &&
                    (string.IsNullOrWhiteSpace(overrideModel.Target) || string.Equals(x.Target, overrideModel.Target, StringComparison.OrdinalIgnoreCase)));

                // Every request without a match gets its own fault carrying the requested model,
                // so the caller can see exactly which entries failed.
                if (matchingOverride == null)
                {
                    var fault = new BulkResponseFault<Entity.Overrides.OverrideModel>(overrideModel, $"The Override details do not match on Device {overrideModel.DeviceUuid} for User {overrideModel.UserUuid}.");
                    faults.Add(fault);
                    continue;
                }

                // There is no deduplication here: two requests that match the same stored override
                // add it twice.
                validOverrides.Add(matchingOverride);
            }

            return (faults, validOverrides);
        }

        /// <summary>
        /// Collects every stored override of the request's device and user that matches one of the
        /// request's override details, and reports a fault for each detail without a match.
        /// Returns deduplicated results so an override matched by several details is deleted once.
        /// </summary>
        private (List<BulkResponseFault<Entity.Overrides.OverrideModel>> faults, List<Override> validOverrides) GetOverridesMatchingOverrideDetailsToDelete(IEnumerable<Override> existingOverrides, DeleteOverridesByDetailsRequest request)
        {
            var overridesToBeDeleted = new HashSet<Override>();
            var deviceResponseFaults = new List<BulkResponseFault<Entity.Overrides.OverrideModel>>();

            foreach (var overrideDetail in request.OverrideDetails)
            {
                // Every stored override on the request's device and user that passes
                // IsMatchingOverrideForDelete is taken, not just the first, so one broad detail
                // can select many overrides.
                var matchingExistingOverrides = existingOverrides
                    .Where(x => x.DeviceUuid == request.DeviceUuid &&
                                x.UserUuid == request.UserUuid &&
                                IsMatchingOverrideForDelete(x, overrideDetail))
                    .ToList();

                // A detail that matches nothing becomes a fault but does not stop the other
                // details of the same request.
                if (!matchingExistingOverrides.Any())
                {
                    var badRequest = new BulkResponseFault<Entity.Overrides.OverrideModel>(overrideDetail, $"The override details do not match any overrides on Device {request.DeviceUuid} for User {request.UserUuid}.");
                    deviceResponseFaults.Add(badRequest);
                    continue;
                }

                // UnionWith lets an override matched by several details enter the set only once.
                overridesToBeDeleted.UnionWith(matchingExistingOverrides);
            }

            return (deviceResponseFaults, overridesToBeDeleted.ToList());
        }

        /// <summary>
        /// Source type and source identifier must match. When a resource identifier is supplied, the
        /// resource (and the version, if given) must match too. Empty or UNKNOWN optional fields
        /// (target, override type, resource type, action type) are not filtered on.
        /// </summary>
        private bool IsMatchingOverrideForDelete(Override existingOverride, Entity.Overrides.OverrideModel overrideDetail)
        {
            // The source type is required and compared ignoring case. A null on both sides counts
            // as a match.
            if (!string.Equals(existingOverride.Source, overrideDetail.Source?.Type, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The source identifier is required too, with the same null handling.
            if (!string.Equals(existingOverride.SourceInfo?.Identifier, overrideDetail.Source?.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Without a ResourceIdentifier the resource is not checked at all, and the detail's
            // ResourceUuid and Version are ignored. For example, a detail carrying only source
            // type and identifier matches every override from that source on the device and user.
            if (overrideDetail.ResourceIdentifier != null)
            {
                // A stored override with a resource UUID is compared by UUID against the detail's
                // ResourceUuid, not against the identifier value. Only stored overrides without a
                // UUID compare identifier type and value.
                var resourceMatchesIdentifier = existingOverride.ResourceUuid != Guid.Empty
                    ? existingOverride.ResourceUuid == overrideDetail.ResourceUuid
                    : (existingOverride.ResourceIdentifierType != null && existingOverride.ResourceIdentifierType == overrideDetail.ResourceIdentifier.Type && string.Equals(existingOverride.ResourceIdentifierValue, overrideDetail.ResourceIdentifier.Value, StringComparison.OrdinalIgnoreCase));

                // If the client also sent a version, it must match too.
                if (!resourceMatchesIdentifier || (!string.IsNullOrWhiteSpace(overrideDetail.Version) && !VersionHelper.Equals(existingOverride.Version, overrideDetail.Version, ignoreCase: true, resourceType: existingOverride.ResourceType)))
                {
                    return false;
                }
            }

            // Optional narrowing: empty string or UNKNOWN enum means "don't filter on this dimension".
            return (string.IsNullOrWhiteSpace(overrideDetail.Target) || string.Equals(existingOverride.Target, overrideDetail.Target, StringComparison.OrdinalIgnoreCase)) &&
                   (overrideDetail.OverrideType == OverrideType.UNKNOWN || existingOverride.OverrideType == overrideDetail.OverrideType) &&
                   (overrideDetail.ResourceType == ResourceType.UNKNOWN || existingOverride.ResourceType == overrideDetail.ResourceType) &&
                   (string.IsNullOrWhiteSpace(overrideDetail.ActionType) || string.Equals(existingOverride.ActionType, overrideDetail.ActionType, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// For each override, finds the first action of the same device and user on the same resource
        /// (the override's resource UUID, or its RESOURCE_UUID identifier value) and, if the override
        /// has a target, the same target. Overrides without a matching action yield nothing.
        /// </summary>
        private List<ActionModel> GetActionsToDelete(IEnumerable<Override> overridesToBeDeleted, IEnumerable<ActionModel> existingActions)
        {
            // Resolves one resource UUID per override: its own ResourceUuid when set, otherwise
            // the parsed RESOURCE_UUID identifier value, otherwise Guid.Empty. Guid.Parse throws
            // when that value is not GUID text. An override with an empty ResourceUuid and another
            // identifier type therefore looks for actions whose ResourceUuid is empty. Two
            // overrides that resolve to the same action yield that action twice.
            return overridesToBeDeleted
                .Select(overrideToDelete => new
                {
                    overrideToDelete,
                    resourceIdentifierUuid = overrideToDelete.ResourceIdentifierType == ResourceIdentifierType.RESOURCE_UUID
                                                ? Guid.Parse(overrideToDelete.ResourceIdentifierValue)
                                                : Guid.Empty,
                })
                .Select(a => new
                {
                    overrideToDelete = a.overrideToDelete,
                    resourceUuid = a.overrideToDelete.ResourceUuid != Guid.Empty ? a.overrideToDelete.ResourceUuid : a.resourceIdentifierUuid
                })
                .Select(a => existingActions.FirstOrDefault(x =>
                                                                x.DeviceUuid == a.overrideToDelete.DeviceUuid &&
                                                                x.UserUuid == a.overrideToDelete.UserUuid &&
                                                                x.ResourceUuid == a.resourceUuid &&
                                                                (string.IsNullOrWhiteSpace(a.overrideToDelete.Target) || string.Equals(x.Target, a.overrideToDelete.Target, StringComparison.OrdinalIgnoreCase))))
                .Where(actionToBeDeleted => actionToBeDeleted != null).ToList();
        }

        /// <summary>
        /// Builds deferred user/device/tenant/resource filters from stored overrides. A null tenant
        /// becomes Guid.Empty, and an override known only by its identifier value gives an empty
        /// resource UUID. Each enumeration rebuilds the models.
        /// </summary>
        private IEnumerable<QueryFilterWithResourceAttributeModel> ExtractFilterAttributes(IEnumerable<Override> overridesToBeDeleted)
        {
            var filterAttributes = overridesToBeDeleted.Select(y => new QueryFilterWithResourceAttributeModel
            {
                QueryFilterModel = new QueryFilterAttributeModel
                {
                    UserUuid = y.UserUuid,
                    DeviceUuid = y.DeviceUuid,
                    TenantUuid = y.TenantUuid ?? Guid.Empty
                },
                ResourceUuid = y.ResourceUuid
            });
            return filterAttributes;
        }

        /// <summary>
        /// PROCESSED and DEVICE_STATE_CONFIRMED give COMPLETED. IN_PROGRESS and BLOCKED give
        /// PROCESSED. INITIALIZED, FAILED and any other value give FAILED.
        /// </summary>
        private OverrideStatus MapToOverrideStatus(ActionStatus actionStatus)
        {
            switch (actionStatus)
            {
                case ActionStatus.PROCESSED:
                case ActionStatus.DEVICE_STATE_CONFIRMED:
                    return OverrideStatus.COMPLETED;
                case ActionStatus.IN_PROGRESS:
                case ActionStatus.BLOCKED:
                    return OverrideStatus.PROCESSED;
                case ActionStatus.INITIALIZED:
                case ActionStatus.FAILED:
                default:
                    return OverrideStatus.FAILED;
            }
        }



        /// <summary>
        /// Processes overrides to filter out blocked overrides based on device compliance status.
        /// For a compliant device, PERMANENT_BLOCK overrides are dropped and removed; for a non-compliant
        /// device they are returned as RULE overrides and updated accordingly.
        /// </summary>
        /// <param name="filteredOverrides">Loaded overrides, including blocked overrides</param>
        /// <param name="isDeviceCompliant">Current device compliance status</param>
        /// <returns>Filtered list of overrides with compliance rules applied in-memory</returns>
        private async Task<IEnumerable<Override>> UpdateBlockedOverridesInMemoryAndDatabase(IEnumerable<Override> filteredOverrides, bool isDeviceCompliant, CancellationToken cancellationToken)
        {
            // Three lists: blocked overrides to delete on a compliant device, blocked overrides to
            // retype on a non-compliant device, and the overrides returned to the caller.
            List<Override> deviceCompliantRuleOverride = new();
            List<Override> deviceNotCompliantRuleOverride = new();
            List<Override> validOverrides = new();
            // The device UUID comes from the first override and is used only in log messages. It
            // is Guid.Empty when there are no overrides.
            var deviceId = filteredOverrides.FirstOrDefault()?.DeviceUuid ?? Guid.Empty;

            logger.LogDebug("Override processing to filter and update block override for device {@deviceId} having Compliant status {@isCompliant}", deviceId, isDeviceCompliant);

            foreach (var @override in filteredOverrides)
            {
                // Apply blocked override filtering logic
                if (@override.OverrideType == OverrideType.PERMANENT_BLOCK)
                {
                    // Compliant: the blocked override is left out of the result and queued for
                    // deletion.
                    if (isDeviceCompliant)
                    {
                        deviceCompliantRuleOverride.Add(@override);
                    }
                    else
                    {
                        deviceNotCompliantRuleOverride.Add(@override);
                        // Non-compliant: the caller receives a copy typed RULE, while the original
                        // entity, still typed PERMANENT_BLOCK, is what goes to the repository
                        // update.
                        validOverrides.Add(new Override
                        {
                            OverrideId = @override.OverrideId,
                            DeviceUuid = @override.DeviceUuid,
                            UserUuid = @override.UserUuid,
                            ResourceUuid = @override.ResourceUuid,
                            ResourceType = @override.ResourceType,
                            ActionType = @override.ActionType,
                            Target = @override.Target,
                            OverrideType = OverrideType.RULE,
                            Status = @override.Status,
                            Source = @override.Source,
                            SourceInfo = @override.SourceInfo,
                            Version = @override.Version,
                            MetaData = @override.MetaData,
                            Policy = @override.Policy,
                            ActionTypeLegacy = @override.ActionTypeLegacy,
                            ResourceIdentifierType = @override.ResourceIdentifierType,
                            ResourceIdentifierValue = @override.ResourceIdentifierValue,
                            CreatedTime = @override.CreatedTime,
                            LastModifiedTime = @override.LastModifiedTime,
                            TenantUuid = @override.TenantUuid

                        });
                    }
                }
                else
                {
                    // Overrides of any other type pass through unchanged.
                    validOverrides.Add(@override);
                }
            }

            // The store is only touched when at least one blocked override was found. The helper
            // logs and swallows its own failures, so the caller still gets validOverrides.
            if (deviceCompliantRuleOverride.Any() || deviceNotCompliantRuleOverride.Any())
            {
                await UpdateCompliantRuleOverridesForDeviceAsync(deviceCompliantRuleOverride, deviceNotCompliantRuleOverride, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No blocked overrides to be removed or updated found for device {@deviceUuid}", deviceId);
            }

            return validOverrides;
        }

        /// <summary>
        /// Updates compliant rule overrides for a device by removing permanent block overrides or converting them to rule overrides.
        /// </summary>
        /// <param name="blockedOverridesToBeRemoved">Permanent block overrides to be removed (for compliant devices)</param>
        /// <param name="blockedOverridesToBeUpdated">Permanent block overrides to be updated to rule overrides (for non-compliant devices)</param>
        /// <param name="cancellationToken">Cancellation token</param>
        private async Task UpdateCompliantRuleOverridesForDeviceAsync(IEnumerable<Override> blockedOverridesToBeRemoved, IEnumerable<Override> blockedOverridesToBeUpdated, CancellationToken cancellationToken)
        {
            // Both steps share one try. If the delete throws, the update is skipped, and neither
            // error reaches the caller.
            try
            {
                if (blockedOverridesToBeRemoved.Any())
                {
                    logger.LogInformation("Removing PERMANENT_BLOCK overrides {@filteredBlockOverrides}", blockedOverridesToBeRemoved);

                    // On a compliant device these overrides are already missing from the caller's
                    // result, whether or not this delete succeeds.
                    await overrideRepository.DeleteAsync(blockedOverridesToBeRemoved, cancellationToken).ConfigureAwait(false);
                }

                if (blockedOverridesToBeUpdated.Any())
                {
                    logger.LogInformation("Updating PERMANENT_BLOCK type to RULE i.e 4 for overrides {@filteredBlockOverrides}", blockedOverridesToBeUpdated);

                    // Receives the original entities, not the RULE copies returned to the caller.
                    await overrideRepository.UpdateCompliantRuleOverridesAsync(blockedOverridesToBeUpdated, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Failed to update block override type to compliant rule for device");
            }
        }

        #endregion
    }
}
