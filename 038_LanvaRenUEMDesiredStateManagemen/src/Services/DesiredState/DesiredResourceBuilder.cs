/*
 * Turns a device's state and its entitlement response into two results: the entitled auto and
 * on-demand resources used for drift calculation, and a merged desired set that also carries
 * blocked and onboarding-excluded resources with overrides applied. An onboarding pass first
 * decides which entitlements take part. While onboarding is pending and onboarding resources are
 * entitled, everything else is paused; once onboarding has finished, onboarding resources are
 * marked as restored. Auto resources go through the conflict resolver, while on-demand and
 * excluded resources are mapped straight into install entries. Overrides are stripped of unknown
 * types, given display names from entitlement properties or device segments, and changed in place,
 * so later steps and the override service see the same objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using static LanvaRen.UEM.DesiredStateManagement.Extensions.DesiredResourcesListExtensions;
using static LanvaRen.UEM.DesiredStateManagement.Extensions.ComplianceExtensions;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using EnsureThat;
using ActionType = LanvaRen.UEM.DesiredStateManagement.Utilities.Constants.ActionType;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// Holds no state of its own beyond its collaborators. Each call to BuildDesiredResourceAsync
    /// works only on its arguments and the objects they reference, so one instance can serve many
    /// devices.
    /// </summary>
    public class DesiredResourceBuilder(
        IConflictResolver conflictResolution,
        IOverrideService overrideService,
        ILogger<DesiredResourceBuilder> logger,
        IEntitlementsFilter resourceResponseFilter)
        : IDesiredResourceBuilder
    {
        /// <summary>
        /// The primary-constructor parameters are copied into readonly fields, so the collaborators
        /// stay fixed for the lifetime of the builder.
        /// </summary>
        private readonly IConflictResolver conflictResolution = conflictResolution;
        private readonly ILogger<DesiredResourceBuilder> logger = logger;
        private readonly IOverrideService overrideService = overrideService;
        private readonly IEntitlementsFilter resourceResponseFilter = resourceResponseFilter;

        /// <summary>
        /// Resource types for which a display name may be looked up in the device state when the
        /// entitlement properties give none. Any other type gets no name from the device.
        /// </summary>
        private static readonly List<ResourceType> SupportedResourceTypeToEmitEventLogs =
        [
            ResourceType.APPS,
            ResourceType.PROFILES,
            ResourceType.WORKFLOWS
        ];

        /// <summary>
        /// Builds a desired resource from device state and entitlements.
        /// 1. Processes onboarding resources and blocking overrides.
        /// 2. Splits entitled resources into auto and on-demand types.
        /// 3. Handles known overrides and hydrates resource names.
        /// 4. Computes conflict-resolved desired resources.
        /// 5. Assigns onboarding excluded and on-demand resources.
        /// 6. Marks failed overrides if removal is requested.
        /// 7. Merges and updates desired resources for final output.
        /// </summary>
        public virtual async Task<DesiredResourceDetails> BuildDesiredResourceAsync(
            DeviceStateEntity deviceState,
            ResourcesResponse unfilteredEntitlementResponse,
            CancellationToken cancellationToken,
            Dictionary<string, string>? driftProperties = null)
        {
            // Both checks run before any work, so a null device or response fails at once instead
            // of deep inside the onboarding or filter steps.
            EnsureThat.EnsureArg.IsNotNull(deviceState, nameof(deviceState));
            EnsureThat.EnsureArg.IsNotNull(unfilteredEntitlementResponse, nameof(unfilteredEntitlementResponse));

            // Step 0: Process onboarding resources and blocking overrides
            (ResourcesResponse entitlementResponse, List<MutableDesiredResource> blockedDesiredResources, OnboardingExcludedResources onboardingExcludedResources) =
                ProcessOnboardingResourcesAndBlockingOverrides(
                    deviceState,
                    unfilteredEntitlementResponse,
                    driftProperties,
                    cancellationToken);

            // Step 1: Prepare entitled resource containers
            var entitledResources = new DesiredResources();
            // Each entitled resource ends up in exactly one of these two lists, depending on its
            // deployment mode. Only the auto list goes through conflict resolution.
            var onDemandResource = new List<Resource>();
            var autoResource = new List<Resource>();

            // Step 2: Split resources into auto and on-demand types
            if (entitlementResponse.Resources != null &&
                entitlementResponse.Resources.Any())
            {
                foreach (var resource in entitlementResponse.Resources)
                {
                    if (!resource.IsOnDemandDeploymentMode())
                    {
                        autoResource.Add(resource);
                    }
                     else if (resource.IsOnDemandDeploymentMode())
                    {
                        onDemandResource.Add(resource);
                    }
                }
            }

            // The projections to Uuid and Type are built only when Information logging is on. This
            // keeps full resource objects out of the log at that level; the Debug call below logs
            // the full on-demand list.
            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation("Auto resources to be considered for DesiredResource are {@AutoResources}", autoResource.Select(r => new { r.Uuid, r.Type }));
                logger.LogInformation("OnDemand resources to be considered for DesiredResource are {@OnDemandResource}", onDemandResource.Select(r => new { r.Uuid, r.Type }));
            }

            logger.LogDebug("OnDemand resources to be considered for DesiredResource are {@OnDemandResource}", onDemandResource);

            // Step 3: Process overrides and hydrate with resource metadata
            IEnumerable<OverrideModel> knownOverrides = GetKnownOverrides(entitlementResponse.Overrides);
            // Mutates the override objects' metadata. Because knownOverrides is a lazy filter over
            // the same objects, the names added here are visible to conflict resolution, the
            // status update and the final merge.
            HydrateOverridesWithResourceName(knownOverrides, entitlementResponse.Resources, deviceState);
            // Applies the same filter as GetKnownOverrides again. The result is handed to the
            // conflict resolver, while later steps use knownOverrides directly.
            var resourceOverrides = knownOverrides.Where(ovrride => ovrride.OverrideType != OverrideType.UNKNOWN);

            // Step 4: Compute conflict-resolved desired resources
            IEnumerable<MutableDesiredResource> resolvedAutoResource =
                await conflictResolution.ComputeDesiredResourceAsync(
                    deviceState.EnrollmentUserUuid,
                    deviceState.Uuid,
                    deviceState.TenantUuid,
                    autoResource,
                    entitlementResponse.SupportedTypes,
                    resourceOverrides,
                    cancellationToken).ConfigureAwait(false);

            // Step 5: Build auto, on-demand, and onboarding excluded desired resources
            var autoDesiredResources = resolvedAutoResource.ToList();
            // On-demand resources skip conflict resolution and are all marked EXECUTE_LATER.
            // Onboarding-excluded resources reuse the same mapping but get their own policy.
            var onDemandDesiredResources = MapOnDemandResourcesToDesiredResource(onDemandResource);
            var onboardingExcludedDesiredResources = MapOnboardingExcludedResourcesToDesiredResource(onboardingExcludedResources);

            // Auto resources that the conflict resolver marked EXECUTE_LATER are kept out of the
            // drift set. They still take part in the merged desired list below, because the merge
            // receives the unfiltered autoDesiredResources.
            entitledResources.AutoResources = GetAutoResourcesForDriftCalculation(autoDesiredResources).Cast<DesiredResource>().ToList();
            entitledResources.OnDemandResources = onDemandDesiredResources.Cast<DesiredResource>().ToList();

            // Step 6: Handle install overrides where remove overrides exist
            await MarkInstallOverridesFailedForResourcesWithRemoveOverrideAsync(
                entitledResources.AutoResources,
                knownOverrides,
                cancellationToken).ConfigureAwait(false);

            // Step 7: Merge all resources into a single desired set
            List<MutableDesiredResource> desiredResources = DesiredResourcesListExtensions.GetMergedDesiredResources(
                autoDesiredResources,
                onDemandDesiredResources,
                blockedDesiredResources,
                onboardingExcludedDesiredResources,
                logger);

            // Step 8: Update merged desired resources with overrides
            desiredResources = DesiredResourcesListExtensions.UpdateDesiredResourcesWithOverrides(
                desiredResources,
                knownOverrides,
                entitlementResponse.ResourceActions);

            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation(
                    "Desired resources for Drift and DRL for {Device} and {User} are {@OndemandDesiredResourcesForDrift}, {@AutoDesiredResourcesForDrift}, {@DesiredResourcesForDrl}",
                    deviceState.Uuid,
                    deviceState.EnrollmentUserUuid,
                    entitledResources.OnDemandResources.Select(r => new { r.Uuid, bundleIdentifier = r.Properties.GetBundleIdentifier(), r.Version, r.ResourceIdentifier }),
                    entitledResources.AutoResources.Select(r => new { r.Uuid, bundleIdentifier = r.Properties.GetBundleIdentifier(), r.Version, r.ResourceIdentifier }),
                    desiredResources.Select(r => new { r.Uuid, bundleIdentifier = r.Properties.GetBundleIdentifier(), r.Version, r.ResourceIdentifier })
                );
            }

            logger.LogDebug(
                "Desired resources for Drift and DRL are {@DesiredResourcesForDrift}, {@DesiredResourcesForDrl}",
                entitledResources,
                desiredResources);

            // The first argument is the drift view: auto and on-demand only. The second is the
            // full merged list, which also includes blocked and onboarding-excluded entries.
            return new DesiredResourceDetails(entitledResources, desiredResources.Cast<DesiredResource>().ToList());
        }

        /// <summary>
        /// Builds two lookups keyed by resource Uuid and by sub-resource ResourceUuid. A null list
        /// gives empty lookups, and a later entry with the same key overwrites an earlier one.
        /// </summary>
        private static (Dictionary<Guid, IDictionary<string, string>> resourceProperties,
          Dictionary<Guid, IDictionary<string, string>> subResourceProperties) CreatePropertiesLookup(List<Entity.Resource> resources)
        {
            var resourcePropertiesLookup = new Dictionary<Guid, IDictionary<string, string>>();
            var subResourcePropertiesLookup = new Dictionary<Guid, IDictionary<string, string>>();

            foreach (var resource in resources ?? new List<Resource>())
            {
                if (resource.Properties != null)
                {
                    // Resources without properties are left out, so an override on them falls
                    // through to the sub-resource lookup or the device state.
                    resourcePropertiesLookup[resource.Uuid] = resource.Properties;
                }

                foreach (var subResource in resource.SubResources ?? new List<SubResource>())
                {
                    if (subResource.Properties != null)
                    {
                        subResourcePropertiesLookup[subResource.ResourceUuid] = subResource.Properties;
                    }
                }
            }

            return (resourcePropertiesLookup, subResourcePropertiesLookup);
        }

        /// <summary>
        /// Returns auto resources eligible for drift calculation, excluding those with "EXECUTE_LATER" policy.
        /// </summary>
        private static IEnumerable<MutableDesiredResource> GetAutoResourcesForDriftCalculation(IEnumerable<MutableDesiredResource> autoDesiredResources)
        {
            return autoDesiredResources.Where(r =>
                r.ActionExecutionPolicy != ActionExecutionPolicy.EXECUTE_LATER);
        }

        /// <summary>
        /// Processes onboarding resources and blocking overrides from the unfiltered entitlement response.
        /// Returns the filtered entitlement response, blocked desired resources, and onboarding excluded resources.
        /// </summary>
        private (ResourcesResponse FilteredEntitlementResponse,
                List<MutableDesiredResource> BlockedDesiredResources,
                OnboardingExcludedResources OnboardingExcludedResources)
            ProcessOnboardingResourcesAndBlockingOverrides(
                DeviceStateEntity deviceState,
                ResourcesResponse unfilteredEntitlementResponse,
                Dictionary<string, string>? driftProperties,
                CancellationToken cancellationToken)
        {
            // Get resource types with whitelisted features enabled
            bool onboardingFeatureEnabled = FeatureFlagResolver.TryGetOnboardingFeatureEnabledResourceTypes(
                deviceState.Type,
                unfilteredEntitlementResponse?.SupportedTypes,
                driftProperties,
                out List<ResourceType> onboardingResourceTypes);

             // Starts as not completed with an empty excluded list. The branches below either set
             // it to completed or fill it with resources to pause, and
             // MapOnboardingExcludedResourcesToDesiredResource chooses its policy from this flag.
             var onboardingExcludedResources = new OnboardingExcludedResources
            {
                IsOnboardingCompleted = false,
                ExcludedResources = new List<Resource>()
            };

            // With the feature off, the result is the same as a finished onboarding with nothing
            // excluded. The response gets only the rule and permanent override filter.
            if (!onboardingFeatureEnabled)
            {
                (ResourcesResponse filteredEntitlements, List<MutableDesiredResource> blockedDesiredResources) = resourceResponseFilter.FilterResourcesResponseForRuleAndPermanentOverrides(
                unfilteredEntitlementResponse,
                deviceState.Uuid,
                deviceState.EnrollmentUserUuid,
                cancellationToken);

                // Set to true so that the empty excluded list would map as RESTORED rather than
                // PAUSE. Because the list is empty, no entries result either way.
                onboardingExcludedResources.IsOnboardingCompleted = true;

                return (filteredEntitlements, blockedDesiredResources, onboardingExcludedResources);
            }

            // Get the current onboarding status from the device state
            OnboardingDetail onboardingDetail = deviceState.GetSegmentAs<SystemInformationSegmentEntity>("system_information")?.Onboarding
                ?? new OnboardingDetail();

            // If onboarding is in COMPLETED or NOT_APPLICABLE state, do not fetch onboarding resources
            if (onboardingDetail.Status == OnboardingStatus.COMPLETED ||
                onboardingDetail.Status == OnboardingStatus.NOT_APPLICABLE)
            {
                // filtered unfilteredEntitlementResponse
                (ResourcesResponse filteredEntitlements, List<MutableDesiredResource> blockedDesiredResources) = resourceResponseFilter.FilterResourcesResponseForRuleAndPermanentOverrides(
                    unfilteredEntitlementResponse,
                    deviceState.Uuid,
                    deviceState.EnrollmentUserUuid,
                    cancellationToken);

                // sort out onboarding and non-onboarding resources
                var nonOnboardingResources = filteredEntitlements.Resources?
                        .Where(r => !onboardingResourceTypes.Contains(r.Type) || !r.IsOnboardingDeploymentMode()).ToList() ?? new List<Resource>();

                // Be ready for restoring onboarding resources future
                onboardingExcludedResources.IsOnboardingCompleted = true;
                // The excluded set is the onboarding resources left after filtering. With
                // IsOnboardingCompleted set to true, they are mapped with the RESTORED policy
                // instead of being installed through the normal path. For example, filtered
                // resources {A app-auto, B app-onboarding} with APPS among the onboarding types
                // give nonOnboarding {A} and excluded {B}. LINQ Except also drops duplicate
                // entries.
                onboardingExcludedResources.ExcludedResources = filteredEntitlements.Resources?.Except(nonOnboardingResources).ToList() ?? new List<Resource>();

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                    "Only non-onboarding resources {@NonOnboardingResources} are considered for desired state evaluation because the current onboarding status is {OnboardingStatus}",
                    nonOnboardingResources.Select(r => new { r.Uuid, r.Type }),
                    onboardingDetail.Status.ToString());
                }

                // A fresh response copies every field from the filtered one, except that Resources
                // holds only the non-onboarding entries, so the caller's auto and on-demand split
                // never sees onboarding resources.
                return (new ResourcesResponse()
                {
                    MetaData = filteredEntitlements.MetaData,
                    Token = filteredEntitlements.Token,
                    SeededResources = filteredEntitlements.SeededResources,
                    SupportedTypes = filteredEntitlements.SupportedTypes,
                    Resources = nonOnboardingResources,
                    Overrides = filteredEntitlements.Overrides,
                    ResourceActions = filteredEntitlements.ResourceActions,
                    GlobalOverrides = filteredEntitlements.GlobalOverrides,
                    BlockRemoveActionResourceTypes = filteredEntitlements.BlockRemoveActionResourceTypes,
                    ServerSupportedResourceTypes = filteredEntitlements.ServerSupportedResourceTypes,
                    CustomerUuid = filteredEntitlements.CustomerUuid
                }, blockedDesiredResources, onboardingExcludedResources);
            }

            // filter resources
            var onboardingResources = unfilteredEntitlementResponse?.Resources?
                    .Where(r => onboardingResourceTypes.Contains(r.Type) && r.IsOnboardingDeploymentMode()).ToList() ?? new List<Resource>();
            // This branch covers onboarding still in progress or in any status other than
            // COMPLETED or NOT_APPLICABLE. Here only onboarding resources, and resources targeted
            // by one-time persistable overrides, stay active.
            if (onboardingResources.Count > 0)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Onboarding resources are present in entitlements {@OnboardingResources}",
                        onboardingResources.Select(r => new { r.Uuid, r.Type }));
                }

                // Only ONETIME_PERSISTABLE overrides survive while onboarding runs. Every other
                // override type is dropped from the response used for the rest of the build.
                var onboardingOverrides = unfilteredEntitlementResponse?.Overrides
                    ?.Where(o => o.OverrideType == OverrideType.ONETIME_PERSISTABLE)
                    .ToList();

                // This response is built from the unfiltered entitlements, so the rule and
                // permanent override filter is not applied and no blocked resources come back. A
                // resource stays in it when it is an onboarding resource or when a kept override
                // names its Uuid.
                var resolvedResponse = new ResourcesResponse()
                {
                    MetaData = unfilteredEntitlementResponse?.MetaData,
                    Token = unfilteredEntitlementResponse?.Token,
                    SeededResources = unfilteredEntitlementResponse?.SeededResources,
                    SupportedTypes = unfilteredEntitlementResponse?.SupportedTypes,
                    Resources = unfilteredEntitlementResponse?.Resources?
                        .Where(x => onboardingResources.Any(r => r.Uuid == x.Uuid) || onboardingOverrides?.Any(o => o.ResourceUuid == x.Uuid) == true)
                        .ToList(),
                    Overrides = onboardingOverrides,
                    ResourceActions = unfilteredEntitlementResponse?.ResourceActions,
                    GlobalOverrides = unfilteredEntitlementResponse?.GlobalOverrides,
                    BlockRemoveActionResourceTypes = unfilteredEntitlementResponse?.BlockRemoveActionResourceTypes,
                    ServerSupportedResourceTypes = unfilteredEntitlementResponse?.ServerSupportedResourceTypes,
                    CustomerUuid = unfilteredEntitlementResponse?.CustomerUuid
                };

                // Everything not kept above becomes excluded. IsOnboardingCompleted stays false,
                // so these entries map to PAUSE with BAD_SIGNAL_RECEIVED.
                onboardingExcludedResources.ExcludedResources = unfilteredEntitlementResponse?.Resources?
                    .Except(resolvedResponse.Resources)
                    .ToList();

                // Be with no blocked resources in this case
                return (resolvedResponse, new List<MutableDesiredResource>(), onboardingExcludedResources);
            }

            // The onboarding feature is on and onboarding is not finished, but nothing is in
            // onboarding mode. The normal filter applies and the excluded list stays empty and not
            // completed.
            logger.LogDebug("No Onboarding resources present in the entitlements for the device");

             (ResourcesResponse filteredResponse, List<MutableDesiredResource> blockedResources) = resourceResponseFilter.FilterResourcesResponseForRuleAndPermanentOverrides(
                unfilteredEntitlementResponse,
                deviceState.Uuid,
                deviceState.EnrollmentUserUuid,
                cancellationToken);

            // Otherwise return the filtered entitlements
            return (filteredResponse, blockedResources, onboardingExcludedResources);
        }

        /// <summary>
        /// Maps each resource straight to an INSTALL desired entry with a single entitlement
        /// source, without conflict resolution. Version and target come from the "version" and
        /// "target" properties, or an empty string when those keys are absent. The policy is
        /// EXECUTE_LATER for on-demand deployment.
        /// </summary>
        private List<MutableDesiredResource> MapOnDemandResourcesToDesiredResource(IEnumerable<Resource> resources)
        {
            var desiredResources = new List<MutableDesiredResource>();
            foreach (var resource in resources)
             {
                MutableDesiredResource desiredResource = new MutableDesiredResource()
                    .SetUuid(resource.Uuid)
                    .SetAssignmentStatus(resource.AssignmentStatus)
                    .SetType(resource.Type)
                    .SetProperties(resource.Properties)
                    .SetActionType(ActionType.INSTALL.ToString())
                    .SetVersion(resource.Properties.TryGetValue("version", out var version) ? version : string.Empty)
                    .SetTarget(resource.Properties.TryGetValue("target", out var target) ? target : string.Empty)
                    .SetResolvedSources(new[]
                    {
                        new ActionSource(true)
                        {
                            ActionType = ActionType.INSTALL.ToString(),
                            Source = new Entity.Source()
                            {
                                Type = "Entitlement"
                            }
                        }
                    })
                    .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_LATER)
                    .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.ON_DEMAND_DEPLOYMENT);

                // Output order follows input order, one entry per resource, so an empty input
                // gives an empty list.
                desiredResources.Add(desiredResource);
            }

            return desiredResources;
        }

        /// <summary>
        /// Builds the same entries as the on-demand mapping, then replaces the policy and reason on
        /// each one. A completed onboarding gives RESTORED with RESTORED_ON_ONBOARDING_COMPLETE. An
        /// unfinished one gives PAUSE with BAD_SIGNAL_RECEIVED.
        /// </summary>
        private List<MutableDesiredResource> MapOnboardingExcludedResourcesToDesiredResource(OnboardingExcludedResources onboardingExcludedResources)
        {
            var desiredResources = MapOnDemandResourcesToDesiredResource(onboardingExcludedResources.ExcludedResources);
            var actionExecutionPolicy = onboardingExcludedResources.IsOnboardingCompleted ?
                ActionExecutionPolicy.RESTORED : ActionExecutionPolicy.PAUSE;
            var actionExecutionPolicyReason = onboardingExcludedResources.IsOnboardingCompleted ?
                ActionExecutionPolicyReason.RESTORED_ON_ONBOARDING_COMPLETE : ActionExecutionPolicyReason.BAD_SIGNAL_RECEIVED;
            foreach (var desiredResource in desiredResources)
            {
                desiredResource
                    .SetActionExecutionPolicy(actionExecutionPolicy)
                    .SetActionExecutionPolicyReason(actionExecutionPolicyReason);
            }
            return desiredResources;
        }

        /// <summary>
        /// Finds drift-set resources whose resolved action is REMOVE, then marks every one-time
        /// persistable INSTALL override on the same Uuid as FAILED. It does this both on the
        /// objects in memory and through the override service.
        /// </summary>
        private async Task MarkInstallOverridesFailedForResourcesWithRemoveOverrideAsync(
            IEnumerable<DesiredResource> desiredResources,
            IEnumerable<OverrideModel> overrides,
            CancellationToken cancellationToken)
        {
            // Returns early on empty input, so the service is not called when there is nothing to
            // mark.
            if (!desiredResources.Any() || !overrides.Any()) return;

            // The action type is compared as a string without regard to case, so "remove" and
            // "REMOVE" both match.
            var resourcesWithRemoveOverride = desiredResources.Where(dr =>
                string.Equals(dr.ActionType, ActionType.REMOVE.ToString(), StringComparison.OrdinalIgnoreCase));

            if (!resourcesWithRemoveOverride.Any()) return;

            // This filter is lazy. It is walked once in the loop, again by Any, and again by the
            // override service. It does not depend on Status, so all three passes see the same
            // overrides.
            var installOverridesWithRemoveOnSameResource = overrides.Where(o =>
                o.OverrideType == OverrideType.ONETIME_PERSISTABLE &&
                string.Equals(o.ActionType, ActionType.INSTALL.ToString(), StringComparison.OrdinalIgnoreCase) &&
                resourcesWithRemoveOverride.Any(dr => dr.Uuid == o.ResourceUuid));

            // Setting Status here changes the override objects themselves, so the merge in
            // BuildDesiredResourceAsync later sees them as FAILED.
            foreach (var overrideModel in installOverridesWithRemoveOnSameResource)
            {
                overrideModel.Status = OverrideStatus.FAILED;
            }

            // Skips the service call when no install override clashes with a remove, for example
            // when the only overrides on the removed resources are REMOVE overrides.
            if (installOverridesWithRemoveOnSameResource.Any())
            {
                await overrideService
                    .UpdateStatusAsync(installOverridesWithRemoveOnSameResource, OverrideStatus.FAILED, cancellationToken)
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Drops overrides of type UNKNOWN and logs them at Debug level. A null input gives an
        /// empty sequence, so callers can enumerate the result without a null check.
        /// </summary>
        private IEnumerable<OverrideModel> GetKnownOverrides(IEnumerable<OverrideModel> allOverrides)
        {
            // Log unknown overrides only if any are present
            var unknownOverrides = allOverrides?.Where(o => o.OverrideType == OverrideType.UNKNOWN);
            if (unknownOverrides != null && unknownOverrides.Any())
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Unknown overrides found in entitlements {@UnknownOverrides}",
                        unknownOverrides.Select(o => new { o.ResourceUuid, o.OverrideType, o.ActionType, o.Version, o.ResourceIdentifier }));
                }
            }

            // Return only known overrides for further processing
            return allOverrides?.Where(o => o.OverrideType != OverrideType.UNKNOWN)
                   ?? Enumerable.Empty<OverrideModel>();
        }

        /// <summary>
        /// Adds a display_name entry to each override's metadata when a name can be found. Failures
        /// while building the lookups or walking the overrides are logged as warnings and never
        /// reach BuildDesiredResourceAsync.
        /// </summary>
        private void HydrateOverridesWithResourceName(IEnumerable<OverrideModel> resourceOverrides, List<Resource> resources, DeviceStateEntity deviceState)
        {
            // The outer catch covers building the lookups and enumerating the overrides. The inner
            // catch in HydrateResourceOverrideWithName keeps one bad override from stopping the
            // others.
            try
            {
                // Pre-load resource properties in a dictionary for fast lookup
                (Dictionary<Guid, IDictionary<string, string>> resourcePropertiesLookup,
                    Dictionary<Guid, IDictionary<string, string>> subResourcePropertiesLookup) = CreatePropertiesLookup(resources);

                foreach (var resourceOverride in resourceOverrides)
                {
                    HydrateResourceOverrideWithName(resourceOverride, resourcePropertiesLookup, subResourcePropertiesLookup, deviceState);
                }
            }
            catch (System.Exception ex)
            {
                logger.LogWarning(ex, "Error in Hydrating Overrides metadata with ResourceName from entitled resource properties.");
            }
        }

        /// <summary>
        /// Looks up a name in a fixed order: resource properties, then sub-resource properties,
        /// then the device state. Once a resource-level entry exists for the Uuid, its result is
        /// used even when it is empty, with no fallback to the other sources. When no name is
        /// found, the metadata is left untouched.
        /// </summary>
        private void HydrateResourceOverrideWithName(OverrideModel resourceOverride, Dictionary<Guid, IDictionary<string, string>> resourcePropertiesLookup,
        Dictionary<Guid, IDictionary<string, string>> subResourcePropertiesLookup, DeviceStateEntity deviceState)
        {
            Guid resourceUuid = Guid.Empty;
            try
            {
                string resourceName = string.Empty;
                resourceUuid = resourceOverride.ResourceUuid;

                // Overrides with an empty Uuid that are not app overrides identified by bundle and
                // version are skipped, since none of the lookups below can match them.
                if (CheckforMultiResourceOverride(resourceOverride)) return;

                if (resourcePropertiesLookup.TryGetValue(resourceUuid, out var properties))
                {
                    resourceName = GetResourceNameFromEntitlements(properties);
                }
                else if (resourceName == string.Empty && subResourcePropertiesLookup.TryGetValue(resourceUuid, out var subResourceProperties))
                {
                    resourceName = GetResourceNameFromEntitlements(subResourceProperties);
                }
                else
                {
                    // Reached only when neither lookup holds the Uuid. In that case properties is
                    // null, which is what the debug log below records.
                    resourceName = GetResourceNameFromDeviceState(deviceState, resourceOverride);
                }

                // An empty name, for example a present but empty display_name, leaves any existing
                // metadata as it is instead of overwriting it with an empty value.
                if (string.IsNullOrEmpty(resourceName))
                {
                    logger.LogDebug("Resource name is missing for override on resource : {@ResourceOverride} {@MatchedResources}",
                    new
                    {
                        resourceOverride.ResourceUuid,
                        resourceOverride.OverrideType,
                        resourceOverride.ActionType,
                        resourceOverride.Version,
                        resourceOverride.ResourceIdentifier
                    },
                    properties);
                    return;
                }

                // Sets/Updates ReourceName into metadata of resource override
                UpdateResourceMetaData(resourceOverride, resourceName);
            }
            catch (System.Exception ex)
            {
                // The Uuid is captured before the risky calls, so the warning can name the
                // override even when the failure comes from a device-state lookup.
                logger.LogWarning(ex, "Error in fetching resource name for overrides from entitlements and device state having resourceUuid : {@resourceUuid}", resourceUuid);
            }
        }

        /// <summary>
        /// Returns the first key present: display_name, then resource_name, then
        /// package_identifier. Only the last is skipped when empty. For example,
        /// {"resource_name":"Mail","package_identifier":"com.x"} gives "Mail", and
        /// {"package_identifier":""} gives an empty string.
        /// </summary>
        private string GetResourceNameFromEntitlements(IDictionary<string, string> properties)
        {
            if (properties.TryGetValue("display_name", out var displayName))
            {
                return displayName;
            }

            if (properties.TryGetValue("resource_name", out var resourceName))
            {
                return resourceName;
            }

            if (properties.TryGetValue("package_identifier", out var packageIdentifier) &&
                !string.IsNullOrEmpty(packageIdentifier))
            {
                return packageIdentifier;
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks for the override's resource in the device segment that matches its type and
        /// returns that entry's Name. It returns an empty string when the type is unsupported or
        /// nothing matches.
        /// </summary>
        private string GetResourceNameFromDeviceState(DeviceStateEntity deviceState, OverrideModel overrideModel)
        {
            var resourceName = string.Empty;

            // This check limits the switch below to the three listed types, so its default case is
            // reached only if the list and the cases differ.
            if (!SupportedResourceTypeToEmitEventLogs.Contains(overrideModel.ResourceType))
            {
                logger.LogDebug($"Resouce type is not supported to emit resource name in event logs {overrideModel.ResourceType}");
                return resourceName;
            }

            switch (overrideModel.ResourceType)
            {
                case ResourceType.APPS:
                    DeviceApplication? app = ExtractAppDetailsFromDeviceState(deviceState, overrideModel);
                    resourceName = app != null ? app.Name : resourceName;
                    break;

                case ResourceType.PROFILES:
                    InstalledProfile? profile = ExtractProfileDetailsFromDeviceState(deviceState, overrideModel);
                    resourceName = profile != null ? profile.Name : resourceName;
                    break;

                case ResourceType.WORKFLOWS:
                    WorkflowStatus? workflow = ExtractWorkflowDetailsFromDeviceState(deviceState, overrideModel);
                    resourceName = workflow != null ? workflow.Name : resourceName;
                    break;

                default:
                    break;
            }
            return resourceName;
        }

        /// <summary>
        /// Creates the metadata with a single display_name entry when it is missing. Otherwise it
        /// inserts or replaces display_name and leaves all other keys in place.
        /// </summary>
        private void UpdateResourceMetaData(OverrideModel resourceOverride, string resourceName)
        {
            if (resourceOverride.MetaData == null)
            {
                resourceOverride.MetaData = new Dictionary<string, string>()
                {
                    { "display_name", resourceName }, // Add only display_name
                };
            }
            else
            {
                // Both branches end with display_name set to the new name. The check only chooses
                // between Add and the indexer.
                if (resourceOverride.MetaData.ContainsKey("display_name") == false)
                {
                    resourceOverride.MetaData.Add("display_name", resourceName);
                }
                else
                {
                    resourceOverride.MetaData["display_name"] = resourceName;
                }
            }
        }

        /// <summary>
        /// Matches installed profiles by comparing their string ProfileUuid with the override Uuid,
        /// ignoring case. Returns null when the profile segment or its list is missing.
        /// </summary>
        private InstalledProfile? ExtractProfileDetailsFromDeviceState(DeviceStateEntity deviceState, OverrideModel overrideModel)
        {
            var profileSegment = deviceState.GetSegmentAs<ProfileList>("profile");

            var installedProfiles = profileSegment?.InstalledProfiles;

            if (installedProfiles == null) return null;

            // SingleOrDefault throws when two profiles match. HydrateResourceOverrideWithName
            // catches that exception and logs it, so the override simply gets no name.
            var matchedProfile = installedProfiles.SingleOrDefault(prof =>
                prof.ProfileUuid.Equals(overrideModel.ResourceUuid.ToString(), StringComparison.InvariantCultureIgnoreCase));

            return matchedProfile;
        }

        /// <summary>
        /// Matches workflows by Guid equality on Uuid. Returns null when the segment or list is
        /// missing, and throws when there is more than one match.
        /// </summary>
        private WorkflowStatus? ExtractWorkflowDetailsFromDeviceState(DeviceStateEntity deviceState, OverrideModel overrideModel)
        {
            var workflowSegment = deviceState.GetSegmentAs<WorkflowSegmentEntity>("workflow");

            var workflows = workflowSegment?.Workflows;
            if (workflows == null) return null;

            var matchedWorkflow = workflows.SingleOrDefault(wf => wf.Uuid == overrideModel.ResourceUuid);
            return matchedWorkflow;
        }

        /// <summary>
        /// Tries an exact match on ApplicationUuid first. If that gives nothing, it falls back to
        /// the first installed app whose bundle identifier and version agree with the override
        /// metadata according to ResourceActionHelper.
        /// </summary>
        private DeviceApplication? ExtractAppDetailsFromDeviceState(DeviceStateEntity deviceState, OverrideModel overrideModel)
        {
            DeviceApplication? matchedApp = null;
            var appSegment = deviceState.GetSegmentAs<ApplicationList>("application");

            var installedApps = appSegment?.InstalledApps;
            if (installedApps == null) return null;

            // An empty override Uuid skips the Uuid match. This is the case
            // CheckforMultiResourceOverride lets through for app overrides that carry
            // package_identifier and version.
            if (overrideModel.ResourceUuid != Guid.Empty)
            {
                matchedApp = installedApps.SingleOrDefault(app => app.ApplicationUuid == overrideModel.ResourceUuid);
            }

            if (matchedApp == null)
            {
                // One dictionary is reused for every installed app, with its two values
                // overwritten on each pass, so only a single set of properties is built.
                var properties = new Dictionary<string, string>()
                {
                    { "package_identifier", "" },
                    { "version", "" }
                };

                foreach (var deviceApp in installedApps)
                {
                    properties["package_identifier"] = deviceApp.BundleIdentifier;
                    properties["version"] = deviceApp.Version;
                    // Returns on the first app that matches, so with several installed copies the
                    // earliest one in the device list wins.
                    if (ResourceActionHelper.CompareBundleIdAndVersionForApp(properties, overrideModel.MetaData))
                    {
                        return deviceApp;
                    }
                }
            }

            return matchedApp;
        }

        /// <summary>
        /// Returns true, meaning skip, only for an override with an empty Uuid that is not an app
        /// override carrying both package_identifier and version in its metadata. For example, an
        /// empty Uuid on a PROFILES override gives true. An empty Uuid on an APPS override with
        /// both keys gives false and goes on to the lookups.
        /// </summary>
        private bool CheckforMultiResourceOverride(OverrideModel resourceOverride)
        {
            // override without resourceUuid but have package_identifier and version, will not consider as multi-resource override
            if (resourceOverride.ResourceUuid != Guid.Empty)
            {
                return false;
            }
            // Both keys must be present. Their values are not checked here, so empty strings still
            // count.
            if (resourceOverride.ResourceType == ResourceType.APPS &&
                resourceOverride.MetaData.ContainsKey("package_identifier")
                && resourceOverride.MetaData.ContainsKey("version"))
            {
                // if (package_identifier + version) is present along with resource_uuid = Guid.Empty, should not be consider as multi-resource override
                return false;
            }
            // A true result makes HydrateResourceOverrideWithName return before any lookup, so the
            // override keeps its metadata unchanged.
            return true;
        }
    }
}
