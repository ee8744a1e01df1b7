/*
 * Computes the desired resource state for one user's device in a tenant by merging entitled
 * resources with overrides. For each supported type, a resolver from the factory excludes some
 * items, builds an execution hierarchy, reads the stored execution trail and resolves the desired
 * resources. Excluded items, types with no resolver and types whose resolver throws are instead
 * mapped directly by MapToDesiredResource, which turns entitlements into install entries, applies
 * matching overrides and turns leftover overrides into standalone entries. After the loop, only
 * APPS hierarchies are written to the repository and their stale states deleted; failures there
 * are logged and the computed list is still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using EnsureThat;
using Microsoft.Extensions.Logging;
using ActionType = LanvaRen.UEM.DesiredStateManagement.Utilities.Constants.ActionType;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    /// <summary>
    /// Each call builds its own lists, so the only shared state is the injected factory, repository
    /// and logger.
    /// </summary>
    public class ConflictResolver : IConflictResolver
    {
        /// <summary>
        /// Property key whose value becomes the desired version; AddMetaData writes profile
        /// override versions back under the same key.
        /// </summary>
        private const string Version = "version";
        /// <summary>
        /// Property key whose value becomes the desired target; AddMetaData writes profile override
        /// targets under the same key.
        /// </summary>
        private const string Key = "target";
        /// <summary>
        /// Maps a resource type to its resolver; a null result sends that type through
        /// HandleResourceWithoutResolver instead of the resolver steps.
        /// </summary>
        private readonly Func<ResourceType, IResourceConflictsResolver> desiredResourceCalculatorFactory;
        /// <summary>
        /// Reads and writes execution hierarchies and per-resource execution states, scoped by
        /// device, user and tenant.
        /// </summary>
        private readonly IConflictStateRepository conflictStateRepository;
        private readonly ILogger<ConflictResolver> logger;

        public ConflictResolver(Func<ResourceType, IResourceConflictsResolver> desiredResourceCalculatorFactory, IConflictStateRepository conflictStateRepository, ILogger<ConflictResolver> logger)
        {
            // Only the factory is checked here; the repository and logger are stored as given.
            Ensure.That(desiredResourceCalculatorFactory).IsNotNull();
            this.desiredResourceCalculatorFactory = desiredResourceCalculatorFactory;
            this.conflictStateRepository = conflictStateRepository;
            this.logger = logger;
        }


        /// <summary>
        /// The result holds entries in the order of supportedTypes, and within a type the
        /// resolver-excluded entries come before the resolved ones.
        /// </summary>
        public async Task<IEnumerable<MutableDesiredResource>> ComputeDesiredResourceAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IEnumerable<Resource> entitlements, IEnumerable<ResourceType> supportedTypes, IEnumerable<OverrideModel> overrides, CancellationToken cancellationToken)
        {
            Ensure.That(userUuid).IsNotEmpty();
            Ensure.That(deviceUuid).IsNotEmpty();
            Ensure.That(tenantUuid).IsNotEmpty();
            Ensure.That(entitlements).IsNotNull();
            Ensure.That(supportedTypes).IsNotNull();
            Ensure.That(overrides).IsNotNull();
            var mutableDesiredResources = new List<MutableDesiredResource>();

            // Log overrides as a list of projected values
            var filteredOverrides = FilterOverridesForConflictResolution(overrides);
            // The projection is built only when debug logging is on, so the override list is not
            // walked for logging otherwise.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("Filtered Overrides for conflict resolution: {@Overrides}", filteredOverrides.Select(o => new
                {
                    ResourceUuid = o.ResourceUuid,
                    OverrideType = o.OverrideType,
                    ActionType = o.ActionType,
                    Version = o.Version,
                    ResourceIdentifier = o.ResourceIdentifier
                }));
            }
            // Workflow and provisioning-product entitlements are pulled out once so they can be
            // joined to every type's entitlement set below.
            var lookup = entitlements.ToLookup(r => r.Type);
            var workflowETypes = lookup.Contains(ResourceType.WORKFLOWS) ? lookup[ResourceType.WORKFLOWS] : Enumerable.Empty<Resource>();
            var provisionProductETypes = lookup.Contains(ResourceType.PROVISIONING_PRODUCT) ? lookup[ResourceType.PROVISIONING_PRODUCT] : Enumerable.Empty<Resource>();
            var executionHierarchyList = new List<ResourceExecutionHierarchy>();
            var executionHierarchyStatesToRemove = new List<ConflictResolutionStateModel>();
            // Each type is handled on its own, and a failure in one type's resolver does not stop
            // the others.
            foreach (var resourceType in supportedTypes)
            {
                // Union adds the workflow and provisioning-product entitlements to every type and
                // drops duplicates, so for APPS with two apps and one workflow entitled the
                // resolver sees three resources.
                var resourceEntitlements = entitlements.Where(e => e.Type == resourceType).Union(workflowETypes.Union(provisionProductETypes));
                // filteredOverrides is a deferred query, so the filter runs again each time this
                // per-type sequence is enumerated.
                var resourceTypeOverrides = filteredOverrides.Where(r => r.ResourceType == resourceType);
                var resolver = this.desiredResourceCalculatorFactory(resourceType);
                if(resolver == null)
                {
                    // Product entitlements are passed along so that the PROFILES type can still
                    // produce the profiles nested inside published products.
                    mutableDesiredResources.AddRange(HandleResourceWithoutResolver(resourceType, resourceEntitlements, resourceTypeOverrides,provisionProductETypes));
                    continue;
                }
                try
                {
                    // Items the resolver excludes skip hierarchy building and are mapped as plain
                    // entitlements and overrides further down.
                    var (resourcesToExclude, overridesToExclude) = resolver.GetExcludedResourcesAndOverrides(resourceEntitlements, resourceTypeOverrides);
                    // Except uses the default equality of Resource and OverrideModel to remove the
                    // excluded items.
                    var resourceHierarchy = resolver.ComputeResourceHierarchy(resourceEntitlements.Except(resourcesToExclude), resourceTypeOverrides.Except(overridesToExclude));
                    logger.LogInformation("Resource Hierarchy for {ResourceType} is {@ResourceHierarchy} for {UserUuid} and {DeviceUuid}", resourceType, resourceHierarchy, userUuid, deviceUuid);
                    // This read may already delete failed states whose version matches the
                    // hierarchy, so they are gone before the resolver runs.
                    var executionTrail = await GetStateForResourceAsync(userUuid, deviceUuid, tenantUuid, resourceType, resourceHierarchy, cancellationToken).ConfigureAwait(false);
                    // The resolver returns both the desired resources and the stored states it no
                    // longer needs; only APPS uses the second value below.
                    var (desiredResources, executionHierarchyToRemove) = resolver.ResolveDesiredResource(resourceHierarchy, executionTrail);
                    // Excluded items are mapped with the same install-plus-overrides rules used
                    // for types that have no resolver.
                    mutableDesiredResources.AddRange(MapToDesiredResource(resourcesToExclude, overridesToExclude));
                    mutableDesiredResources.AddRange(desiredResources);
                    // Only APPS hierarchies and removable states are collected, so other types'
                    // hierarchies are never saved by this method.
                    if (resourceType == ResourceType.APPS)
                    {
                        executionHierarchyList.AddRange(resourceHierarchy);
                        executionHierarchyStatesToRemove.AddRange(executionHierarchyToRemove);
                    }
                }
                catch (System.Exception e)
                {
                    logger.LogError(e, "Error occurred while computing desired state for {ResourceType} for {DeviceUuid} and {UserUuid}.", resourceType, deviceUuid, userUuid);
                    // On failure the type falls back to direct mapping; only entitlements whose
                    // own type matches are kept, so the joined workflow and product entries drop
                    // out, while all of the type's overrides are still applied.
                    mutableDesiredResources.AddRange(MapToDesiredResource(resourceEntitlements.Where(r => r.Type == resourceType), resourceTypeOverrides));
                }
            }


            // The hierarchy save runs even when the list is empty; any exception here is logged
            // and the desired state is still returned.
            try
            {
                await this.conflictStateRepository.CreateOrUpdateHierarchyAsync(new QueryFilterAttributeModel
                {
                    DeviceUuid = deviceUuid,
                    UserUuid = userUuid,
                    TenantUuid = tenantUuid
                }, executionHierarchyList, cancellationToken).ConfigureAwait(false);

                // Deletion is called only when a resolver reported states to remove.
                if (executionHierarchyStatesToRemove.Any())
                {
                    await this.conflictStateRepository.DeleteStateAsync(executionHierarchyStatesToRemove, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (System.Exception e)
            {
                logger.LogError(e, "Error occurred while saving conflict resolution information for {@ResourcesDesired} for {DeviceUuid} and {UserUuid}", mutableDesiredResources, deviceUuid, userUuid);
            }

            // The info log uses a short projection with the bundle identifier instead of the full
            // objects, which are logged at debug level below.
            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation("Desired State for {DeviceUuid} and {UserUuid} is {@Resources}", deviceUuid, userUuid, mutableDesiredResources.Select(r => new
                {
                    Uuid = r.Uuid,
                    Version = r.Version,
                    Type = r.Type,
                    ActionType = r.ActionType,
                    BundleId = r.Properties.GetBundleIdentifier(),
                    ResourceIdentifier = r.ResourceIdentifier
                }));
            }

            logger.LogDebug("Desired State for {DeviceUuid} and {UserUuid} is {@Resources}", deviceUuid, userUuid, mutableDesiredResources);
            return mutableDesiredResources;
        }

        /// <summary>
        /// Matches overrides to the resource by Uuid, so override Status is not checked here. If
        /// any remove override passes both IsOverrideWithRemoveAction and IsThisPendingOverride,
        /// the action becomes REMOVE, the remove overrides win, and the entitlement sources and
        /// other overrides lose. Otherwise every source wins. The matched overrides are then taken
        /// out of the shared list.
        /// </summary>
        private static void ApplyOverrides(Resource resource,
            MutableDesiredResource mutableDesiredResource, List<OverrideModel> overrideList)
        {
            var overrides = overrideList.Where(o => o.ResourceUuid == resource.Uuid);
            var removeOverrides = overrides.Where(o => o.IsOverrideWithRemoveAction() && o.IsThisPendingOverride());
            var actionSources = new List<ActionSource>();
            if (removeOverrides.Any())
            {
                mutableDesiredResource.SetActionType(ActionType.REMOVE.ToString());
                // The existing ActionSource objects are changed in place and then carried into the
                // new source array.
                foreach (var actionSource in mutableDesiredResource.ActionSources)
                {
                    actionSource.IsWinningSource = false;
                    actionSources.Add(actionSource);
                }
                actionSources.AddRange(removeOverrides.Select(ovrride =>
                {
                    // When an override has a Source, that same object gets its Origin set to
                    // Overrides, so the override itself is changed.
                    var source = ovrride.Source ?? new Source();
                    source.Origin = SourceOrigin.Overrides;
                    return new ActionSource(isWinningSource: true)
                    {
                        Source = source,
                        ActionType = ovrride.ActionType
                    };
                }));
                // Overrides for this resource that are not pending removals are kept as losing
                // sources next to the winning removal.
                actionSources.AddRange(overrides.Except(removeOverrides).Select(ovrride =>
                {
                    var source = ovrride.Source ?? new Source();
                    source.Origin = SourceOrigin.Overrides;
                    return new ActionSource(isWinningSource: false)
                    {
                        Source = source,
                        ActionType = ovrride.ActionType
                    };
                }));
            }
            else
            {
                // With no pending removal, the entitlement sources and every matching override are
                // all marked as winning.
                foreach (var actionSource in mutableDesiredResource.ActionSources)
                {
                    actionSource.IsWinningSource = true;
                    actionSources.Add(actionSource);
                }
                actionSources.AddRange(overrides.Select(ovrride =>
                {
                    var source = ovrride.Source ?? new Source();
                    source.Origin = SourceOrigin.Overrides;
                    return new ActionSource(isWinningSource: true)
                    {
                        Source = source,
                        ActionType = ovrride.ActionType
                    };
                }));
            }
            // Replaces the resolved sources as a whole with the merged array.
            mutableDesiredResource.SetResolvedSources(actionSources.ToArray());
            // Consumed overrides are removed from the caller's list, so if it holds A1 and A2 for
            // resource A and B1 for B, only B1 is left to become a standalone entry.
            overrideList.RemoveAll(o => o.ResourceUuid == resource.Uuid);
        }
        /// <summary>
        /// Loads the stored execution states for this device, user, tenant and type. It then drops
        /// the states that mark the hierarchy's current version as FAILED, which lets the resolver
        /// treat those resources as never attempted.
        /// </summary>
        private async Task<IEnumerable<ConflictResolutionStateModel>> GetStateForResourceAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, ResourceType resourceType, IEnumerable<ResourceExecutionHierarchy> resourceHierarchy, CancellationToken cancellationToken)
        {
            var executionTrail = await conflictStateRepository.GetStateAsync(new QueryFilterAttributeModel
            {
                DeviceUuid = deviceUuid,
                UserUuid = userUuid,
                TenantUuid = tenantUuid
            }, resourceType, cancellationToken).ConfigureAwait(false);

            var resourceIdentifiersToRemove = new List<string>();
            var conflictResolutionStatesToRemove = new List<ConflictResolutionStateModel>();

            // A null or empty trail returns a new empty list, and nothing is deleted.
            if (executionTrail == null || !executionTrail.Any())
            {
                return new List<ConflictResolutionStateModel>();
            }

            foreach (var hierarchy in resourceHierarchy)
            {
                // Only the first stored state with a given ResourceIdentifier is checked for each
                // hierarchy.
                var executionTrailLatestState = executionTrail
                    .FirstOrDefault(d => d.ResourceIdentifier == hierarchy.ResourceIdentifier);

                // The last hierarchy node's version is compared with the stored state, so each
                // hierarchy needs at least one node. Example: last node version 5, stored state
                // version 5 with status FAILED, so the state is deleted and filtered out; if the
                // stored version were 4, it would be kept.
                if (executionTrailLatestState != null &&
                    VersionHelper.Equals(
                        hierarchy.ResourceHierarchyNodes.Last().Version,
                        executionTrailLatestState.Version,
                        ignoreCase: false,
                        executionTrailLatestState.ResourceType) &&
                    executionTrailLatestState.ActionStatus == ActionStatus.FAILED)
                {
                    conflictResolutionStatesToRemove.Add(executionTrailLatestState);
                    resourceIdentifiersToRemove.Add(hierarchy.ResourceIdentifier);
                }
            }

            if (conflictResolutionStatesToRemove.Count > 0)
            {
                // States are deleted at read time, before ResolveDesiredResource runs, so a later
                // failure for this type does not bring them back.
                await conflictStateRepository.DeleteStateAsync(conflictResolutionStatesToRemove, cancellationToken).ConfigureAwait(false);
            }

            // The filter removes every state carrying a removed identifier, not only the first one
            // checked above. It is a deferred query over the loaded trail.
            return executionTrail.Where(et => !resourceIdentifiersToRemove.Contains(et.ResourceIdentifier));

        }

        /// <summary>
        /// Keeps permanent and one-time persistable overrides, plus any override whose policy is
        /// marked required. Every other override is dropped before resolvers or mapping see it.
        /// </summary>
        private IEnumerable<OverrideModel> FilterOverridesForConflictResolution(IEnumerable<OverrideModel> overrides)
        {
            return overrides.Where(o => o.OverrideType == OverrideType.PERMANENT ||
                                        o.OverrideType == OverrideType.ONETIME_PERSISTABLE ||
                                        (o.Policy != null && o.Policy.IsRequired));
        }

        /// <summary>
        /// Works in two phases. First, each resource becomes an INSTALL entry with overrides
        /// applied. Then the overrides that no resource consumed are grouped by ResourceUuid and
        /// turned into standalone entries.
        /// </summary>
        private List<MutableDesiredResource> MapToDesiredResource(
            IEnumerable<Resource> resources, IEnumerable<OverrideModel> overrides)
        {
            var mutableDesiredResources = new List<MutableDesiredResource>();
            // A private copy is made so that ApplyOverrides can remove consumed overrides without
            // touching the caller's sequence.
            var overrideList = overrides.ToList();
            foreach (var resource in resources)
            {
                // Default entry: an INSTALL action that runs now, with version and target read
                // from properties (empty string when absent) and a single winning entitlement
                // source.
                MutableDesiredResource mutableDesiredResource = new MutableDesiredResource()
                    .SetUuid(resource.Uuid)
                    .SetAssignmentStatus(resource.AssignmentStatus)
                    .SetType(resource.Type)
                    .SetProperties(resource.Properties)
                    .SetActionType(ActionType.INSTALL.ToString())
                    .SetVersion(resource.Properties.TryGetValue(Version, out string version) ? version : string.Empty)
                    .SetTarget(resource.Properties.TryGetValue(Key, out string target) ? target : string.Empty)
                    .SetResolvedSources(new ActionSource[]
                    {
                        new ActionSource(isWinningSource: true)
                        {
                            ActionType = ActionType.INSTALL.ToString(),
                            Source = new Source
                            {
                                Type = SourceType.Entitlement,
                                Origin = SourceOrigin.EntitledResources,
                            }
                        }
                    })
                    .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_NOW)
                    .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.AUTO_DEPLOYMENT_OR_OVERRIDE);
                if (overrides != null)
                {
                    ApplyOverrides(resource, mutableDesiredResource, overrideList);
                }
                mutableDesiredResources.Add(mutableDesiredResource);
            }

            // Leftover overrides with FAILED status create no standalone entry, although
            // ApplyOverrides above still applied failed overrides that matched an entitled
            // resource.
            var overridenResources = overrideList.Where(o => o.Status != OverrideStatus.FAILED).ToLookup(o => o.ResourceUuid);
            foreach (var resource in overridenResources)
            {
                // Unlike ApplyOverrides, a remove override does not need to be pending here to
                // turn the entry into REMOVE.
                var removeOverridesList = resource.Where(o => o.IsOverrideWithRemoveAction());
                OverrideModel overrideToReference;
                var actionType = ActionType.INSTALL.ToString();
                var actionSources = new List<ActionSource>();
                if(removeOverridesList.Any())
                {
                    // The first remove override in the group supplies the entry's metadata,
                    // target, policy and version.
                    overrideToReference = removeOverridesList.First();
                    actionType = ActionType.REMOVE.ToString();
                    actionSources.AddRange(removeOverridesList.Select(ovrride =>
                    {
                        var source = ovrride.Source ?? new Source();
                        source.Origin = SourceOrigin.Overrides;
                        return new ActionSource(isWinningSource: true)
                        {
                            Source = source,
                            ActionType = ovrride.ActionType
                        };
                    }));
                    actionSources.AddRange(resource.Except(removeOverridesList).Select(ovrride =>
                    {
                        var source = ovrride.Source ?? new Source();
                        source.Origin = SourceOrigin.Overrides;
                        return new ActionSource(isWinningSource: false)
                        {
                            Source = source,
                            ActionType = ovrride.ActionType
                        };
                    }));
                }
                else
                {
                    // The type of the group's first override drives every version comparison in
                    // this group.
                    var resourceType = resource.First().ResourceType;
                    // The highest version by VersionHelper.Compare becomes the reference.
                    // OrderByDescending is stable, so among equal highest versions the earliest
                    // override in the group is chosen.
                    overrideToReference = resource
                        .OrderByDescending(o => o.Version, Comparer<string>.Create((v1, v2) => VersionHelper.Compare(v1, v2, ignoreCase: false, resourceType)))
                        .First();
                    var winningVersion = overrideToReference.Version;
                    actionSources.AddRange(resource.Select(ovrride =>
                    {
                        var source = ovrride.Source ?? new Source();
                        source.Origin = SourceOrigin.Overrides;
                        // Every override whose version equals the winner is marked winning. With
                        // versions 2, 3 and 3, both 3s win and the first 3 gives the metadata.
                        return new ActionSource(isWinningSource: VersionHelper.Equals(ovrride.Version, winningVersion, ignoreCase: false, resourceType))
                        {
                            Source = source,
                            ActionType = ovrride.ActionType
                        };
                    }));

                }

                // For profiles, this writes the version and target into the override's own
                // MetaData before that dictionary becomes the entry's properties.
                AddMetaData(overrideToReference);

                // The entry's Uuid is the group key, which is the overrides' ResourceUuid, because
                // no entitled resource carried it.
                MutableDesiredResource mutableDesiredResource = new MutableDesiredResource()
                    .SetUuid(resource.Key)
                    .SetActionType(actionType)
                    .SetProperties(overrideToReference.MetaData)
                    .SetTarget(overrideToReference.Target)
                    .SetType(overrideToReference.ResourceType)
                    .SetPolicy(overrideToReference.Policy)
                    .SetResolvedSources(actionSources.ToArray())
                    .SetVersion(overrideToReference.Version)
                    .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_NOW)
                    .SetActionExecutionPolicyReason(
                            ActionExecutionPolicyReason.AUTO_DEPLOYMENT_OR_OVERRIDE);
                mutableDesiredResources.Add(mutableDesiredResource);
            }

            logger.LogDebug("Map to desired resource: {@DesiredResource}", mutableDesiredResources);
            return mutableDesiredResources;
        }

        /// <summary>
        /// Maps only entitlements of this exact type, so the joined workflow and product
        /// entitlements are dropped unless the type is theirs. For PROFILES, it adds the profiles
        /// nested in products.
        /// </summary>
        private IEnumerable<MutableDesiredResource> HandleResourceWithoutResolver(ResourceType resourceType
            , IEnumerable<Resource> resourceEntitlements
            , IEnumerable<OverrideModel> resourceTypeOverrides
            , IEnumerable<Resource> productEntitlements)
        {
            // The type's overrides go through the same apply-then-leftover mapping used for
            // entitled resources.
            var desiredResources = new List<MutableDesiredResource>(MapToDesiredResource(resourceEntitlements.Where(r => r.Type == resourceType)
                , resourceTypeOverrides));

            if (resourceType == ResourceType.PROFILES)
            {
                desiredResources.AddRange(CreateProductProvisioningProfileDesiredResources(productEntitlements));
            }

            return desiredResources;
        }

        /// <summary>
        /// Collects PROFILES sub-resources from published products into one entry per sub-resource
        /// ResourceUuid. Two products holding the same profile give one entry with two winning
        /// sources, one for each product.
        /// </summary>
        private IEnumerable<MutableDesiredResource> CreateProductProvisioningProfileDesiredResources(IEnumerable<Resource> products)
        {
            //Find product profile resources
            var productProfiles = new List<MutableDesiredResource>();
            foreach (var product in products.Where(p => p.AssignmentStatus == AssignmentStatus.Published))
            {
                // A product with null SubResources adds nothing.
                var profileSubResources = product.SubResources?.Where(r => r.ResourceType == ResourceType.PROFILES) ?? Enumerable.Empty<SubResource>();
                foreach (var profileSubResource in profileSubResources)
                {
                    // The unique key comes from the sub-resource's properties when that key is
                    // present, and otherwise from its ResourceUuid as a string.
                    var resourceUniqueKey = profileSubResource.Properties != null && profileSubResource.Properties.TryGetValue(AppTags.ResourceUniqueKey, out string key) ? key : profileSubResource.ResourceUuid.ToString();
                    var sources = new ActionSource(isWinningSource: true)
                    {
                        ActionType = ActionType.INSTALL.ToString(),
                        Source = new Source
                        {
                            Type = SourceType.ProductProvisioningSubResource,
                            SourceInfo = new SourceInfo
                            {
                                Identifier = product.Uuid.ToString()
                            },
                            ResourceUuid = profileSubResource.ResourceUuid,
                            Origin = SourceOrigin.EntitledResources,
                        }
                    };

                    // When the profile already came from an earlier product, only its source list
                    // grows, and the first product's properties, version and target are kept.
                    var parentResource = productProfiles.FirstOrDefault(r => r.Uuid == profileSubResource.ResourceUuid);
                    if (parentResource != null)
                    {
                        parentResource.SetResolvedSources(parentResource.ActionSources.Concat(new ActionSource[] { sources }).ToArray());
                    }
                    else
                    {
                        // The properties are copied so the entry does not share the sub-resource's
                        // dictionary. Missing version or target become null here, where
                        // MapToDesiredResource uses an empty string.
                        var properties = profileSubResource.Properties != null ? new Dictionary<string, string>(profileSubResource.Properties) : new Dictionary<string, string>();
                        // These entries are deferred with EXECUTE_LATER and the sub-resource
                        // reason, while the other mapping paths set EXECUTE_NOW.
                        productProfiles.Add(new MutableDesiredResource()
                        .SetUuid(profileSubResource.ResourceUuid)
                        .SetType(ResourceType.PROFILES)
                        .SetProperties(properties)
                        .SetActionType(ActionType.INSTALL.ToString())
                        .SetVersion(properties.TryGetValue(Version, out string version) ? version : null)
                        .SetTarget(properties.TryGetValue(Key, out string target) ? target : null)
                        .SetResourceIdentifier(resourceUniqueKey)
                        .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_LATER)
                        .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.PRODUCT_PROVISIONING_SUB_RESOURCE)
                        .SetResolvedSources(
                            new ActionSource[] { sources }
                        ));
                    }
                }
            }

            return productProfiles;
        }

        /// <summary>
        /// Only profile overrides are changed; other types' MetaData is used as it stands. MetaData
        /// must be non-null for profiles, since it is written by indexer.
        /// </summary>
        private void AddMetaData(OverrideModel @override)
        {
            if(@override.ResourceType == ResourceType.PROFILES)
            {
                @override.MetaData[Version] = @override.Version;
                @override.MetaData[Key] = @override.Target;
            }
        }
    }
}
