/*
 * Builds the final list of desired resources by merging several source lists and then applying
 * overrides. Lists are merged pairwise by resource Uuid, and the first list of each pair wins
 * every field except properties and action sources, which are combined. Override handling first
 * marks resources whose type has a NO_OP override, then replaces resources targeted by unprocessed
 * one-time overrides with rebuilt copies. Lists passed in are changed in place. Debug logging
 * summarises each resource as a tuple of Uuid, bundle identifier, version and resource identifier.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using ResourceSummary = System.ValueTuple<System.Guid,
                             string,
                             string,
                             string>;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class DesiredResourcesListExtensions
    {
        /// <summary>
        /// Precedence from highest to lowest is: resources blocked by rule-type overrides, then
        /// auto resources, then on-demand resources, then onboarding-excluded resources.
        /// </summary>
        public static List<MutableDesiredResource> GetMergedDesiredResources<T>(this List<MutableDesiredResource> autoResources,
                                                                        List<MutableDesiredResource> onDemandResources,
                                                                        List<MutableDesiredResource> desiredResourcesBlockedByRuleType,
                                                                        List<MutableDesiredResource> onboardingExcludedResources,
                                                                        ILogger<T> logger)
        {
            // The auto and on-demand lists are copied, so merging leaves the caller's lists
            // intact. The blocked and onboarding lists are passed as they are: MergeLists removes
            // matched entries from the onboarding list, and the blocked list, when given, becomes
            // the returned list.
            var autoDesiredResources = autoResources?.ToList() ?? new List<MutableDesiredResource>();
            var desiredResourcesBlockedByRuleTypes = desiredResourcesBlockedByRuleType ?? new List<MutableDesiredResource>();
            var onDemandDesiredResources = onDemandResources?.ToList() ?? new List<MutableDesiredResource>();

            var mergedWithOnDemandDesiredResources = MergeLists(autoDesiredResources, onDemandDesiredResources, logger);
            var mergedWithOnboardingExcludedDesiredResources = MergeLists(mergedWithOnDemandDesiredResources, onboardingExcludedResources ?? new List<MutableDesiredResource>(), logger);

            return MergeLists(desiredResourcesBlockedByRuleTypes, mergedWithOnboardingExcludedDesiredResources, logger);
        }

        /// <summary>
        /// Changes the list in place and returns it; a resource replaced by a one-time override
        /// moves to the end of the list.
        /// </summary>
        public static List<MutableDesiredResource> UpdateDesiredResourcesWithOverrides(
            this List<MutableDesiredResource> desiredResources,
            IEnumerable<OverrideModel> overrides,
            List<ResourceAction> resourceActions)
        {
            // Deferred query holding the resource types of every NO_OP override; it is
            // re-evaluated on each Contains call below.
            var noopOverridesResourceTypes = overrides.Where(o => o.ActionType == OverrideActionType.NO_OP)
                .Select(x => x.ResourceType);
            // Skipping these one-time overrides means resources of NO_OP-overridden types keep
            // their action type and properties.
            var oneTimeOverrides =
                overrides.Where(o => o.OverrideType == OverrideType.ONETIME_PERSISTABLE
                                     && !noopOverridesResourceTypes.Contains(o.ResourceType)); // We should not apply overrides of NO_OP type to resources of NO_OP override type
            // For NOOP one time override types, we should ignore the update of action type and properties for desired resources
            // Update the action execution policy of desired resources for NOOP override types.
            foreach (var desiredResource in desiredResources.Where(res => noopOverridesResourceTypes.Contains(res.Type)))
            {
                // Only the execution policy and its reason change; the action type, properties and
                // sources stay as they are.
                desiredResource.SetActionExecutionPolicy(ActionExecutionPolicy.NO_OP);
                desiredResource.SetActionExecutionPolicyReason(ActionExecutionPolicyReason.BLOCKING_POLICY);
            }

            foreach (var oneTimeOverride in oneTimeOverrides)
            {
                // Deferred query over every resource with the override's Uuid. It is enumerated
                // for the action sources before the list is modified, and only the first match is
                // replaced.
                var trackables = desiredResources.Where(x => x.Uuid == oneTimeOverride.ResourceUuid);
                var desiredResource = trackables.FirstOrDefault();
                if (desiredResource != null)
                {
                    //Checking to see if the action execution status is processed or not, if the status is processed, no need not apply the one time override on desired resource.
                    var resourceActionStatus = resourceActions?.FirstOrDefault(action => action.ResourceUuid == oneTimeOverride.ResourceUuid && action.Status != ActionStatus.PROCESSED);
                    // A null resourceActions list, or one with no unprocessed action for this
                    // Uuid, leaves the resource unchanged.
                    if (resourceActionStatus != null)
                    {
                        // Build the action sources for new desired resource.
                        var actionSources = trackables.SelectMany(r => r.ActionSources ?? Array.Empty<ActionSource>()).ToList();
                        var normalizedOverrideAction = NormalizeActionTypeForDesiredResource(oneTimeOverride.ActionType);

                        // only action sources matching the override's action type stay winning
                        foreach (var actionSource in actionSources)
                        {
                            // Sources whose normalized action equals the override's become
                            // winning, and all others become losing. For example, with a
                            // BLOCK_OR_REMOVE override a REMOVE source wins, since both normalize
                            // to REMOVE.
                            actionSource.IsWinningSource = NormalizeActionTypeForDesiredResource(actionSource.ActionType) == normalizedOverrideAction;
                        }

                        // Add one time override action source as another action source, and set it as winning along with source
                        if (oneTimeOverride.Source != null)
                        {
                            actionSources.Add(new ActionSource(isWinningSource: true)
                            {
                                ActionType = oneTimeOverride.ActionType, // Make sure the newly added action source is with the override operation type
                                Source = oneTimeOverride.Source
                            });
                        }

                        // The existing resource properties win over the override's metadata on
                        // shared keys; the metadata only adds keys that are missing.
                        var properties = GetMergedProperties(desiredResource.Properties, oneTimeOverride.MetaData);
                        // The rebuilt resource takes the override's action type and is set to
                        // execute now, while its other fields come from the first matching
                        // resource.
                        var newDesiredResource = new MutableDesiredResource()
                                                     .SetUuid(desiredResource.Uuid)
                                                     .SetActionType(oneTimeOverride.ActionType) // Make sure the new desired resource is with the override operation type
                                                     .SetProperties(properties)
                                                     .SetTarget(desiredResource.Target)
                                                     .SetType(desiredResource.Type)
                                                     .SetPolicy(desiredResource.Policy)
                                                     .SetResolvedSources(actionSources.ToArray())
                                                     .SetVersion(desiredResource.Version)
                                                     .SetAssignmentStatus(desiredResource.AssignmentStatus)
                                                     .SetActionExecutionPolicy(ActionExecutionPolicy.EXECUTE_NOW)
                                                     .SetActionExecutionPolicyReason(ActionExecutionPolicyReason.AUTO_DEPLOYMENT_OR_OVERRIDE);

                        // Remove drops only the first occurrence, so other entries sharing this
                        // Uuid stay alongside the new one.
                        desiredResources.Remove(desiredResource);
                        desiredResources.Add(newDesiredResource);
                    }
                }
            }
            return desiredResources;
        }

        /// <summary>
        /// Returns a new dictionary with every key of highDictionary plus the keys of lowDictionary
        /// that it lacks; a null dictionary counts as empty. For example, high {a:1} and low {a:2,
        /// b:3} give {a:1, b:3}. The result uses the default case-sensitive string comparer.
        /// </summary>
        public static IDictionary<string, string> GetMergedProperties(this IDictionary<string, string> highDictionary, IDictionary<string, string> lowDictionary)
        {
            var mergedDictionary = new Dictionary<string, string>();
            highDictionary = highDictionary ?? new Dictionary<string, string>();
            lowDictionary = lowDictionary ?? new Dictionary<string, string>();

            foreach (var key in highDictionary.Keys)
            {
                mergedDictionary.Add(key, highDictionary[key]);
            }
            foreach (var keyAdd in lowDictionary.Keys)
            {
                if (!mergedDictionary.TryGetValue(keyAdd, out _))
                {
                    mergedDictionary.Add(keyAdd, lowDictionary[keyAdd]);
                }
            }

            return mergedDictionary;
        }

        /// <summary>
        /// Normalizes BLOCK_OR_REMOVE to REMOVE for desired-resource action resolution.
        /// </summary>
        private static string NormalizeActionTypeForDesiredResource(string actionType)
        {
            // Only BLOCK_OR_REMOVE is mapped; every other value, including null, passes through
            // unchanged.
            return actionType == OverrideActionType.BLOCK_OR_REMOVE
                ? OverrideActionType.REMOVE
                : actionType;
        }

        /// <summary>
        /// Merges by Uuid. Each high item with a low match is replaced by a combined copy, the
        /// match is removed from listLow, and the unmatched low items are appended. The result is
        /// listHigh itself, ordered as unmatched high items, then combined items, then leftover low
        /// items.
        /// </summary>
        private static List<MutableDesiredResource> MergeLists<T>(List<MutableDesiredResource> listHigh,
                                                                       List<MutableDesiredResource> listLow,
                                                                       ILogger<T> logger)
        {
            // The summary projections are built only when debug logging is on, so their cost is
            // avoided otherwise.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("Merging the two lists {@ListHigh} and {@ListLow}",
                    listHigh.Select(r => new ResourceSummary(r.Uuid, r.Properties.GetBundleIdentifier(), r.Version, r.ResourceIdentifier)),
                    listLow.Select(r => new ResourceSummary(r.Uuid, r.Properties.GetBundleIdentifier(), r.Version, r.ResourceIdentifier)));
            }

            var itemsToRemoveFromList1 = new List<MutableDesiredResource>();
            var itemsToAddFromList2 = new List<MutableDesiredResource>();

            foreach (var itemHigh in listHigh)
            {
                // Only the first low item with the same Uuid is combined. Because that item is
                // then removed from listLow, a later high duplicate cannot pair with it again.
                var equalsLowItem = listLow.FirstOrDefault(x => x.Uuid == itemHigh.Uuid);
                if (equalsLowItem != null)
                {
                    // Action sources are concatenated with the high sources first, and duplicates
                    // are not removed.
                    var actionSources =
                        (itemHigh.ActionSources ?? Array.Empty<ActionSource>())
                        .Concat(equalsLowItem.ActionSources ?? Array.Empty<ActionSource>()).ToArray();

                    var properties = GetMergedProperties(itemHigh.Properties, equalsLowItem.Properties);
                    // Every field except properties and action sources comes from the high item,
                    // including its action type and execution policy.
                    var newDesiredResource = new MutableDesiredResource()
                        .SetUuid(itemHigh.Uuid)
                        .SetActionType(itemHigh.ActionType)
                        .SetProperties(properties) // These may be corrected later
                        .SetTarget(itemHigh.Target)
                        .SetType(
                            itemHigh
                                .Type) //if type of the second arg , we have to refresh Property dictionary as well
                        .SetPolicy(itemHigh.Policy)
                        .SetResolvedSources(actionSources)
                        .SetVersion(itemHigh.Version)
                        .SetAssignmentStatus(itemHigh.AssignmentStatus)
                        .SetActionExecutionPolicy(itemHigh.ActionExecutionPolicy)
                        .SetActionExecutionPolicyReason(itemHigh.ActionExecutionPolicyReason);

                    itemsToRemoveFromList1.Add(itemHigh);
                    itemsToAddFromList2.Add(newDesiredResource);
                    listLow.Remove(equalsLowItem);
                }
            }

            // Removal waits until after the loop because listHigh cannot be modified while it is
            // being enumerated.
            foreach (var itemToRemove in itemsToRemoveFromList1)
            {
                listHigh.Remove(itemToRemove);
            }

            listHigh.AddRange(itemsToAddFromList2);
            listHigh.AddRange(listLow);

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("The merged list is {@MergedList}",
                    listHigh.Select(r => new ResourceSummary(r.Uuid, r.Properties.GetBundleIdentifier(), r.Version, r.ResourceIdentifier)));
            }

            return listHigh;
        }
    }
}
