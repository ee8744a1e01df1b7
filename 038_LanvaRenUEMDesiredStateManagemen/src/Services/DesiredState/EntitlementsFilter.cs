/*
 * Removes resources and overrides from a desired-state response when they are blocked by overrides
 * of rule or permanent type, and returns the blocked items as desired-resource details. The public
 * method picks out the blocking overrides and groups them by resource type.
 * FilterResourcesAndOverrides then blocks each type either as a whole or item by item through
 * AddDesiredResourceForBlockedResourcesAndOverrides. Blocked overrides that qualify are reported
 * to the feedback processor. A new response is then built that keeps every other field of the
 * input.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using EnsureThat;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    internal class EntitlementsFilter : IEntitlementsFilter
    {
        private readonly IDsmFeedbackProcessor dsmFeedbackProcessor;
        private readonly ILogger<EntitlementsFilter> logger;

        public EntitlementsFilter(IDsmFeedbackProcessor dsmFeedbackProcessor, ILogger<EntitlementsFilter> logger)
        {
            this.dsmFeedbackProcessor = dsmFeedbackProcessor;
            this.logger = logger;
        }

        /// <summary>
        /// Filter the resources and overrides in the entitlement response for compliances with overrides of type RULE (authfilter) and PERMANENT
        /// Send ShouldSendFeedbackForOverride overrides as feedback to Event processor
        /// </summary>
        /// <param name="input">desired state Response</param>
        /// <param name="userUuid">UserUuid computed for the Device requesting the Entitlements</param>
        /// <param name="deviceUuid"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>Filtered resources and filtered overrides</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="input"/> is null</exception>
        public (ResourcesResponse, List<MutableDesiredResource>) FilterResourcesResponseForRuleAndPermanentOverrides(ResourcesResponse input, Guid deviceUuid, Guid userUuid, CancellationToken cancellationToken)
        {
            // Throws ArgumentNullException when input is null, before the input is touched.
            _ = EnsureArg.IsNotNull(input, nameof(input));

            // Writes an empty sequence back into input, so the Where and Except calls later never
            // run over a null Overrides.
            input.Overrides ??= Enumerable.Empty<OverrideModel>();
            // Despite the variable name, this keeps the overrides that are of rule or permanent
            // type; these are the blocking overrides.
            var nonRuleOrPermanentOverrides = input.Overrides
                .Where(o => o.IsOverrideOfRuleOrPermanentType());
            if (!nonRuleOrPermanentOverrides.Any())
            {
                // With no blocking overrides the same input object is returned and the second item
                // is null, not an empty list.
                return (input, null);
            }

            var overridesGroupedByResourceType = nonRuleOrPermanentOverrides
                .GroupBy(o => o.ResourceType);

            var (resources, overrides, blockedOverrides, blockedResourceDetails) = FilterResourcesAndOverrides(input, overridesGroupedByResourceType);

            // Only pairs whose blocked override passes ShouldSendFeedbackForOverride are reported.
            // Failures are logged inside SendFeedback, so the filtered response is still returned.
            SendFeedback(blockedOverrides.Where(o => o.Item1.ShouldSendFeedbackForOverride()), deviceUuid, userUuid, cancellationToken);

            var filteredResponse = new ResourcesResponse
            {
                MetaData = input.MetaData,
                Token = input.Token,
                SeededResources = input.SeededResources,
                SupportedTypes = input.SupportedTypes,
                Resources = resources,
                Overrides = overrides,
                ResourceActions = input.ResourceActions,
                BlockRemoveActionResourceTypes = input.BlockRemoveActionResourceTypes,
                GlobalOverrides = input.GlobalOverrides,
                ServerSupportedResourceTypes = input.ServerSupportedResourceTypes,
                CustomerUuid = input.CustomerUuid
            };
            return (filteredResponse, blockedResourceDetails);
        }

        /// <summary>
        /// Returns the kept resources, the kept overrides, each (blocked, blocking) override pair
        /// and the mapped blocked-resource details. The first two come from set differences against
        /// the input.
        /// </summary>
        private (List<Resource> Resources, List<OverrideModel> Overrides, List<(OverrideModel blockedOverride, OverrideModel blockingOverride)> blockedOverrideModelans, List<MutableDesiredResource> blockedDesiredResources) FilterResourcesAndOverrides(ResourcesResponse input, IEnumerable<IGrouping<ResourceType, OverrideModel>> complianceOverridesGroupedByResourceType)
        {
            var blockedResources = new List<Resource>();
            var blockedOverrides = new List<(OverrideModel blockedOverride, OverrideModel blockingOverride)>();
            var blockedResourceDetails = new List<MutableDesiredResource>();

            // Details from every resource type are gathered here first and mapped to desired
            // resources once, after the loop.
            var blockedResourceDetailsList = new List<BlockedResourceDetails>();

            foreach (var complianceOverrides in complianceOverridesGroupedByResourceType)
            {
                var resources = input.Resources.Where(r => r.Type == complianceOverrides.Key);
                // Candidate overrides exclude rule or permanent ones and UNKNOWN ones, so blocking
                // overrides and UNKNOWN overrides always stay in the returned Overrides.
                var overrides = input.Overrides.Where(o => o.ResourceType == complianceOverrides.Key && !o.IsOverrideOfRuleOrPermanentType() && o.OverrideType != OverrideType.UNKNOWN);

                // An override with no identifier, or an empty identifier value, applies to the
                // whole resource type rather than to one resource.
                var resourceTypeBlockingOverrides = complianceOverrides.Where(o => o.ResourceIdentifier == null || string.IsNullOrEmpty(o.ResourceIdentifier?.Value));

                if (resourceTypeBlockingOverrides.Any())
                {
                    /* AuthFilter is applied on resourceType Level.
                    *  If AuthFilter is not empty for a resourceType,
                    *  then all block configuration for that resource type should be blocked.
                    */
                    var blockingOverride = resourceTypeBlockingOverrides.First();
                    blockedResources.AddRange(resources);
                    // Each blocked override is paired only with the first type-level blocker, and
                    // that pair is what feedback receives.
                    blockedOverrides.AddRange(overrides.Select(o => (o, blockingOverride)));

                    var ruleTypeBlockingOverride = resourceTypeBlockingOverrides;
                    // The details instead carry every type-level blocker for the type.
                    blockedResourceDetailsList.AddRange(resources.Select(resource => new BlockedResourceDetails(resource, null, ruleTypeBlockingOverride)));
                    blockedResourceDetailsList.AddRange(overrides.Select(o => new BlockedResourceDetails(null, o, ruleTypeBlockingOverride)));
                    continue;
                }

                AddDesiredResourceForBlockedResourcesAndOverrides(blockedResources, resources, complianceOverrides, blockedOverrides, overrides, blockedResourceDetailsList);
            }

            // The name MapToUniqueDesiredResourceList suggests items listed more than once are
            // merged here.
            blockedResourceDetails.AddRange(blockedResourceDetailsList.MapToUniqueDesiredResourceList());
            logger.LogInformation("{@Resources} and {@Overrides} are filtered out for processing due to {@ComplianceOverrides}. List of Desired resources blocked due to override type RULE {@blockedDesiredResources}", blockedResources, blockedOverrides, complianceOverridesGroupedByResourceType.SelectMany(o => o), blockedResourceDetails);
            // Except compares by default equality and yields distinct elements. If a resource
            // equals a blocked one, it is removed too, and duplicates in the input come back once.
            return (input.Resources.Except(blockedResources).ToList(), input.Overrides.Except(blockedOverrides.Select(o => o.Item1)).ToList(), blockedOverrides, blockedResourceDetails);
        }

        /// <summary>
        /// Blocks single resources and overrides of one resource type when no type-level blocker
        /// exists. Results are appended to the caller's lists.
        /// </summary>
        private void AddDesiredResourceForBlockedResourcesAndOverrides(List<Resource> blockedResources, IEnumerable<Resource> resources, IGrouping<ResourceType, OverrideModel> blockingOverridesOfTypeRuleOrPermanent, List<(OverrideModel blockedOverride, OverrideModel blockingOverride)> blockedOverrideModels, IEnumerable<OverrideModel> overrides, List<BlockedResourceDetails> blockedResourceDetailsList)
        {
            foreach (var resource in resources)
            {
                // All blockers in the group that match the resource are collected, so a resource
                // matched by B and C is recorded once with both.
                var ruleTypeBlockingOverride = blockingOverridesOfTypeRuleOrPermanent.Where(o => o
                                                                                            .IsBlockingOverride(resource.Uuid, resource.Properties, resource.Type, logger));

                if (ruleTypeBlockingOverride.Any())
                {
                    blockedResources.Add(resource);
                    blockedResourceDetailsList.Add(new BlockedResourceDetails(resource, null, ruleTypeBlockingOverride));
                }
            }

            // Overrides are checked per blocker, so an override matched by B and C yields two
            // pairs, (o,B) and (o,C), and two detail entries.
            foreach (var blockingOverrideOfTypeRuleOrPermanent in blockingOverridesOfTypeRuleOrPermanent)
            {
                // The candidate set never changes inside the loop, so this either exits on the
                // first pass or never.
                if (!overrides.Any())
                {
                    break;
                }

                var overridesBlockedForAuthFilter = overrides
                    .Where(o => blockingOverrideOfTypeRuleOrPermanent.IsBlockingOverride(o.ResourceUuid, o.MetaData, o.ResourceType, logger))
                    .ToList();

                if (overridesBlockedForAuthFilter.Any())
                {
                    blockedOverrideModels.AddRange(overridesBlockedForAuthFilter.Select(o => (o, blockingOverrideOfTypeRuleOrPermanent)));
                    blockedResourceDetailsList.AddRange(overridesBlockedForAuthFilter.Select(ob => new BlockedResourceDetails(null, ob, new List<OverrideModel> { blockingOverrideOfTypeRuleOrPermanent })));
                }
            }
        }

        /// <summary>
        /// Any exception from the feedback processor is caught and logged, never rethrown, so
        /// feedback errors cannot fail the filtering.
        /// </summary>
        private void SendFeedback(IEnumerable<(OverrideModel Parameter, OverrideModel AuthFilter)> overrideModels, Guid deviceUuid, Guid userUuid, CancellationToken cancellationToken)
        {
            try
            {
                // The sequence passed in is a deferred Where, so it is evaluated here by the
                // processor.
                this.dsmFeedbackProcessor.ProcessBlockedOverridesForFeedback(overrideModels, deviceUuid, userUuid, cancellationToken);
            }
            catch (System.Exception ex)
            {
                this.logger.LogError(ex, "Error occured while sending feedback for {@Overrides}", new object[] { overrideModels });
            }
        }
    }
}
