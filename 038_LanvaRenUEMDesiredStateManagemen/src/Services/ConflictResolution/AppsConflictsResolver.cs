/*
 * Works out, per app package identifier, which app installs and removals should be emitted when
 * several sources target the same app. ComputeResourceHierarchy gathers nodes from app resources,
 * app overrides, published workflows and published product provisioning into one AppHierarchy per
 * package. ResolveDesiredResource then walks each hierarchy: it passes through remove nodes,
 * qualifying EVM nodes and deferred nodes, and it picks at most one install winner. The winner is
 * chosen against the execution trail of earlier conflict-resolution states, and trail entries that
 * no longer apply are collected for deletion. GetExcludedResourcesAndOverrides separately picks
 * out apps that stay out of this process, judged by their package and source-type properties.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
    using LanvaRen.UEM.DesiredStateManagement.Extensions;
    using global::Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideModel;

    /// <summary>
    /// Handles ResourceType.APPS only. Apart from the logger the instance holds no state, so each
    /// call works only on its own arguments.
    /// </summary>
    public class AppsConflictsResolver : IResourceConflictsResolver
    {
        /// <summary>
        /// This is the workflow_selected_version value that keeps a workflow app node from being
        /// marked EVM. It is compared ignoring case.
        /// </summary>
        private const string Latest = "latest";
        /// <summary>
        /// These predicates route each input to its populate step by resource type.
        /// </summary>
        private static readonly Func<Resource, bool> ResourceIsApp = r => r.Type == ResourceType.APPS;
        private static readonly Func<Resource, bool> ResourceIsWorkflow = r => r.Type == ResourceType.WORKFLOWS;
        private static readonly Func<Resource, bool> ResourceIsProductProvisioning = r => r.Type == ResourceType.PROVISIONING_PRODUCT;
        private static readonly Func<OverrideModel, bool> OverrideIsApp = r => r.ResourceType == ResourceType.APPS;
        private readonly ILogger<AppsConflictsResolver> logger;

        public AppsConflictsResolver(ILogger<AppsConflictsResolver> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Builds one hierarchy per package identifier and returns it as a
        /// ResourceExecutionHierarchy of type APPS. The result is a lazy Select over the
        /// dictionary.
        /// </summary>
        public IEnumerable<ResourceExecutionHierarchy> ComputeResourceHierarchy(IEnumerable<Resource> resources, IEnumerable<OverrideModel> overrides)
        {
            var desiredResources = new Dictionary<string, AppHierarchy>();
            this.PopulateDesiredResourcesForDA(resources.Where(ResourceIsApp), desiredResources);
            this.PopulateDesiredResourcesForOverrides(overrides.Where(OverrideIsApp), desiredResources);
            // This must run after the two steps above, because workflow nodes are only attached to
            // package entries that app resources or overrides already created.
            this.PopulateDesiredResourcesForWorkflow(resources.Where(ResourceIsWorkflow), desiredResources);
            // This runs last, so a product-provisioning sub-resource can find a node added by any
            // earlier step through its Uuid and attach its source to that node.
            this.PopulateDesiredResourcesForProductProvisioning(resources.Where(ResourceIsProductProvisioning), desiredResources);

            return desiredResources.Select(item => new ResourceExecutionHierarchy(item.Key, ResourceType.APPS, item.Value.Hierarchy.ToArray()));
        }

        public (IEnumerable<MutableDesiredResource> DesiredResources, IEnumerable<ConflictResolutionStateModel> UpdatedConflictState)
            ResolveDesiredResource(IEnumerable<ResourceExecutionHierarchy> hierarchy, IEnumerable<ConflictResolutionStateModel> executionTrail)
        {
            // A null trail is treated as empty, so every package then takes the no-trail path and
            // its first candidate wins.
            executionTrail = executionTrail ?? Enumerable.Empty<ConflictResolutionStateModel>();
            var matchedResources = new List<MutableDesiredResource>();
            // Collects trail entries that no longer fit the chosen install. This list is what the
            // method returns as UpdatedConflictState.
            var trailsToBeDeleted = new List<ConflictResolutionStateModel>();
            // Each package adds zero or more resources: its deferred nodes, its EVM and remove
            // nodes, and at most one install winner.
            foreach (var node in hierarchy)
            {
                this.ResolveHierarchyAndAddResources(node, executionTrail, matchedResources, trailsToBeDeleted);
            }

            return (matchedResources, trailsToBeDeleted);
        }

        /// <summary>
        /// The resource exclusion stays a lazy Where, while the override list is materialized with
        /// ToList. The resource predicate therefore runs whenever the caller enumerates the result.
        /// </summary>
        public (IEnumerable<Resource> ExcludedResources, IEnumerable<OverrideModel> ExcludedOverrides) GetExcludedResourcesAndOverrides(IEnumerable<Resource> resources, IEnumerable<OverrideModel> overrides)
        {
            var conflictResolutionExcludedResources = resources.Where(r => r.Type == ResourceType.APPS && ShouldApplicationBeExcludedFromConflictResolution(r.Properties));
            var conflictResolutionExcludedOverrides = overrides.Where(o => o.ResourceType == ResourceType.APPS && ShouldApplicationBeExcludedFromConflictResolution(o.MetaData)).ToList();

            return (conflictResolutionExcludedResources, conflictResolutionExcludedOverrides);
        }

        /// <summary>
        /// Returns true only when is_part_of_choice_step exists and parses as true. bool.TryParse
        /// ignores case, so "TRUE" also counts. A missing or unparsable value keeps the
        /// sub-resource.
        /// </summary>
        private static bool IsSubResourcePartOfCondition(SubResource subResource)
        {
            return subResource.Properties.TryGetValue("is_part_of_choice_step", out var choiceValue) && bool.TryParse(choiceValue, out var isPartOfChoiceStep) && isPartOfChoiceStep;
        }

        /// <summary>
        /// Looks only at the first node whose version equals the workflow node's version. It
        /// returns true when no such node exists, or when that node has no source identified by
        /// this workflow's Uuid. This stops one workflow from adding the same version twice.
        /// </summary>
        private static bool IsNodeNotPresentInHierarchy(AppHierarchy appHierarchy, Resource workflow, ResourceHierarchyNode desiredResource)
        {
            var resource = appHierarchy.Hierarchy.FirstOrDefault(s => VersionHelper.Equals(s.Version, desiredResource.Version, false, desiredResource.Type));
            return resource is null || !resource.ResolvedSources.Any(s => s.Source.SourceInfo != null && s.Source.SourceInfo.Identifier == workflow.Uuid.ToString());
        }

        /// <summary>
        /// A null or empty node list returns false, so that hierarchy goes through the normal split
        /// instead of the deferred shortcut.
        /// </summary>
        private static bool IsHierarchyAllExecuteLater(ResourceExecutionHierarchy node)
        {
            if (node.ResourceHierarchyNodes != null && node.ResourceHierarchyNodes.Length > 0)
            {
                return node.ResourceHierarchyNodes.All(n => n.ExecutionPolicy == ActionExecutionPolicy.EXECUTE_LATER);
            }

            return false;
        }

        /// <summary>
        /// Chooses the install winner for a package that has trail entries. installNodes holds
        /// every non-deferred install node; it supplies the index space and the sources combined
        /// into the result. installResourcesToConsider is the subset allowed to win, in hierarchy
        /// order.
        /// </summary>
        private MutableDesiredResource GetSubsequentInstallNode(string resourceIdentifier, ResourceHierarchyNode[] installNodes, IEnumerable<ConflictResolutionStateModel> trails, List<ConflictResolutionStateModel> trailsToBeDeleted, ResourceHierarchyNode[] installResourcesToConsider)
        {
            (ConflictResolutionStateModel minVersionInTrail, ConflictResolutionStateModel maxVersionInTrail, IEnumerable<ConflictResolutionStateModel> intermediateTrails) = GetMinMaxVersionTrail(trails, installNodes);
            // minVersionInTrail and maxVersionInTrail are either both null or both set. If no
            // trail matches an install version, or if the first candidate compares above the last
            // matched trail, every trail is dropped and the first candidate wins.
            if (minVersionInTrail is null || VersionHelper.Compare(
                installResourcesToConsider[0].Version,
                maxVersionInTrail?.Version,
                true,
                ResourceType.APPS) == 1)
            {
                trailsToBeDeleted.AddRange(trails);
                return MapWithSourcesCombined(resourceIdentifier, installNodes, installResourcesToConsider.First().Uuid);
            }

            // A candidate that has no trail and is above the first matched trail also resets: all
            // trails are dropped and the first candidate wins, not candidate i. Example: first
            // trail 1.0, last trail 3.0, candidates [2.0, 3.0]. 2.0 is not above 3.0, but it has
            // no trail and is above 1.0, so the reset happens.
            for (int i = 0; i < installResourcesToConsider.Length; i++)
            {
                if (trails.FirstOrDefault(d => VersionHelper.Compare(
                    d.Version,
                    installResourcesToConsider[i].Version,
                    false,
                    ResourceType.APPS) == 0) == null)
                {
                    if (VersionHelper.Compare(installResourcesToConsider[i].Version, minVersionInTrail.Version, false, ResourceType.APPS) > 0)
                    {
                        trailsToBeDeleted.AddRange(trails);
                        return MapWithSourcesCombined(resourceIdentifier, installNodes, installResourcesToConsider.First().Uuid);
                    }
                }
            }

            // Trails whose version matches no install node are queued for deletion. The matched
            // trails are kept.
            if (intermediateTrails.Any())
            {
                trailsToBeDeleted.AddRange(intermediateTrails);
            }

            // An install already in progress keeps its version. The lookup uses the same
            // comparison as the filter in GetMinMaxVersionTrail, so a matching index is always
            // found in installNodes, even if that node is not a candidate.
            if (minVersionInTrail.ActionStatus == ActionStatus.IN_PROGRESS)
            {
                var installNodeIndexInProgress = Array.FindIndex(installNodes, d => VersionHelper.Compare(minVersionInTrail.Version, d.Version, true, ResourceType.APPS) == 0);
                return MapWithSourcesCombined(resourceIdentifier, installNodes, installNodeIndexInProgress);
            }

            if (minVersionInTrail.ActionStatus == ActionStatus.FAILED)
            {
                // After a failure, this takes the first candidate in hierarchy order whose version
                // is below the failed one. For candidates [3.0, 2.0, 1.0] and a failed 3.0 trail,
                // it picks 2.0.
                int highestVersionIndex = Array.FindIndex(installResourcesToConsider, d => VersionHelper.Compare(minVersionInTrail.Version, d.Version, false, ResourceType.APPS) > 0);
                // If no lower version exists, every trail for the package is dropped and the first
                // candidate is retried. RemoveAll first removes the stale trails queued above, so
                // AddRange does not list them twice.
                if (highestVersionIndex == -1)
                {
                    trailsToBeDeleted.RemoveAll(t => trails.Contains(t));
                    trailsToBeDeleted.AddRange(trails);
                    return MapWithSourcesCombined(resourceIdentifier, installNodes, installResourcesToConsider.First().Uuid);
                }

                return MapWithSourcesCombined(resourceIdentifier, installNodes, installResourcesToConsider[highestVersionIndex].Uuid);
            }

            // Any other status keeps the matched trails and selects the first candidate.
            return MapWithSourcesCombined(resourceIdentifier, installNodes, installResourcesToConsider.First().Uuid);
        }

        private (ConflictResolutionStateModel minTrail, ConflictResolutionStateModel maxTrail, IEnumerable<ConflictResolutionStateModel> intermediateTrail) GetMinMaxVersionTrail(IEnumerable<ConflictResolutionStateModel> trails, ResourceHierarchyNode[] installNodes)
        {
            // Orders the trails with ConflictResolutionStateModelComparer and keeps those whose
            // version equals some install node's version. The first and last of these become min
            // and max, or both are null if none match. The unmatched trails are the third item.
            // filteredTrails is lazy and is evaluated again for each use.
            var trailsList = trails.OrderBy(d => d, new ConflictResolutionStateModel.ConflictResolutionStateModelComparer()).ToList();
            var filteredTrails = trailsList.Where(a => installNodes.Any(d => VersionHelper.Compare(a.Version, d.Version, true, ResourceType.APPS) == 0));
            return (filteredTrails.FirstOrDefault(), filteredTrails.LastOrDefault(), trailsList.Except(filteredTrails));
        }

        private void PopulateDesiredResourcesForWorkflow(IEnumerable<Resource> workflows, Dictionary<string, AppHierarchy> resourceHierarchy)
        {
            // Only published workflows count, and their app sub-resources inside a choice step are
            // skipped.
            var publishedWorkflows = workflows.Where(w => w.AssignmentStatus == AssignmentStatus.Published);
            foreach (var workflow in publishedWorkflows)
            {
                var workflowSubResources = workflow.SubResources.Where(r => r.ResourceType == ResourceType.APPS && !IsSubResourcePartOfCondition(r));
                foreach (var subResource in workflowSubResources)
                {
                    // package_identifier is read with the indexer, so each kept app sub-resource
                    // must carry it.
                    var packageID = subResource.Properties["package_identifier"];
                    var node = this.Map(subResource, packageID, workflow.Uuid);
                    var selectedVersion = subResource.Properties.TryGetValue("workflow_selected_version", out var val) ? val : string.Empty;
                    // Any selected version other than latest marks the node EVM, including a
                    // missing value, which falls back to empty. The node gets a new policy that
                    // has only IsEVM set.
                    if (!string.Equals(selectedVersion, Latest, StringComparison.OrdinalIgnoreCase))
                    {
                        node.Policy = new ResourcePolicy() { IsEVM = true };
                    }

                    // Workflows never create a package entry. The node is added only when an entry
                    // already exists and this workflow has not yet added this version.
                    if (resourceHierarchy.ContainsKey(packageID) && IsNodeNotPresentInHierarchy(resourceHierarchy[packageID], workflow, node))
                    {
                        resourceHierarchy[packageID].Add(node);
                    }
                }
            }
        }

        private void PopulateDesiredResourcesForOverrides(IEnumerable<OverrideModel> overrides, Dictionary<string, AppHierarchy> resourceHierarchy)
        {
            // Overrides are grouped by the package_identifier in their metadata. Those without it
            // share the empty-string key from GetPackageId. Each override becomes its own node.
            foreach (var packageGroup in overrides.ToLookup(this.GetPackageId))
            {
                foreach (var _override in packageGroup)
                {
                    this.EnsureHierarchy(resourceHierarchy, packageGroup.Key);
                    var node = this.Map(_override, packageGroup.Key);
                    resourceHierarchy[packageGroup.Key].Add(node);
                }
            }
        }

        private void PopulateDesiredResourcesForDA(IEnumerable<Resource> apps, Dictionary<string, AppHierarchy> desiredResources)
        {
            // App resources are grouped by GetBundleIdentifier over their properties. Each
            // resource becomes one node with an Entitlement source.
            foreach (var packageGroup in apps.ToLookup(a => a.Properties.GetBundleIdentifier()))
            {
                foreach (var resource in packageGroup)
                {
                    this.EnsureHierarchy(desiredResources, packageGroup.Key);
                    var node = this.Map(resource, packageGroup.Key);
                    desiredResources[packageGroup.Key].Add(node);
                }
            }
        }

        private void PopulateDesiredResourcesForProductProvisioning(IEnumerable<Resource> products, Dictionary<string, AppHierarchy> resourceHierarchy)
        {
            var publishedProductProvisions = products.Where(p => p.AssignmentStatus == AssignmentStatus.Published);
            foreach (var product in publishedProductProvisions)
            {
                // A null SubResources list is treated as empty.
                var appSubResources = product.SubResources?.Where(r => r.ResourceType == ResourceType.APPS) ?? Enumerable.Empty<SubResource>();
                foreach (var appSubResource in appSubResources)
                {
                    // The entry is created here even when no earlier step made one for this
                    // package.
                    appSubResource.Properties.TryGetValue("package_identifier", out var packageID);
                    this.EnsureHierarchy(resourceHierarchy, packageID);

                    // The Uuid match searches only this package's nodes and can hit nodes from app
                    // resources, overrides or workflows.
                    var node = resourceHierarchy[packageID].Hierarchy.FirstOrDefault(n => n.Uuid == appSubResource.ResourceUuid);
                    if (node is not null)
                    {
                        //// the node already exists with install action type, that means it is part of either DA or associated to the workflow
                        node.ResolvedSources.Add(new ActionSource(isWinningSource: true)
                        {
                            ActionType = "INSTALL",
                            Source = new Source()
                            {
                                Type = "ProductProvisioningSubResource",
                                SourceInfo = new SourceInfo() { Identifier = product.Uuid.ToString() },
                                ResourceUuid = appSubResource.ResourceUuid,
                                Origin = SourceOrigin.EntitledResources
                            }
                        });
                    }
                    else
                    {
                        /*
                            The appSubResource is taken out of the Product Provisioning so it gets executed
                            in isolation, and it is marked to be executed later.
                        */

                        node = this.Map(appSubResource, packageID, product);
                        // New nodes here are EXECUTE_LATER. A package holding only such nodes is
                        // emitted whole through the deferred shortcut in
                        // ResolveHierarchyAndAddResources.
                        resourceHierarchy[packageID].Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a workflow node that shares the sub-resource's Properties; a missing target or
        /// version becomes an empty string. Its single winning source records the workflow Uuid in
        /// SourceInfo, which IsNodeNotPresentInHierarchy later matches against.
        /// </summary>
        private ResourceHierarchyNode Map(SubResource appSubResource, string packageId, Guid workflowUuid)
        {
            return new ResourceHierarchyNode()
            {
                Properties = appSubResource.Properties,
                Uuid = appSubResource.ResourceUuid,
                Type = ResourceType.APPS,
                Target = appSubResource.Properties.TryGetValue("target", out var val) ? val : string.Empty,
                ResourceIdentifier = packageId,
                ActionType = "INSTALL",
                Version = appSubResource.Properties.TryGetValue("version", out var v) ? v : string.Empty,
                ResolvedSources = new List<ActionSource>()
                {
                    new ActionSource(isWinningSource: true)
                    {
                        ActionType = "INSTALL",
                        Source = new Source()
                        {
                            Type = "WorkflowSubresource",
                            SourceInfo = new SourceInfo() { Identifier = workflowUuid.ToString() },
                            ResourceUuid = appSubResource.ResourceUuid,
                            Origin = SourceOrigin.EntitledResources
                        }
                    }
                }
            };
        }

        private ResourceHierarchyNode Map(SubResource appSubResource, string packageId, Resource parentProduct)
        {
            // The properties are copied into a new dictionary, so the node does not share the
            // sub-resource's dictionary. Unlike the other Map overloads, a missing target or
            // version stays null here. The node is deferred with the product-provisioning reason.
            var properties = appSubResource.Properties is not null ? new Dictionary<string, string>(appSubResource.Properties) : new Dictionary<string, string>();

            return new ResourceHierarchyNode()
            {
                Properties = properties,
                Uuid = appSubResource.ResourceUuid,
                Type = ResourceType.APPS,
                Target = appSubResource.Properties.TryGetValue("target", out var val) ? val : null,
                ResourceIdentifier = packageId,
                ActionType = "INSTALL",
                Version = appSubResource.Properties.TryGetValue("version", out var v) ? v : null,
                ExecutionPolicy = ActionExecutionPolicy.EXECUTE_LATER,
                ExecutionPolicyReason = ActionExecutionPolicyReason.PRODUCT_PROVISIONING_SUB_RESOURCE,
                ResolvedSources = new List<ActionSource>()
                {
                    new ActionSource(isWinningSource: true)
                    {
                        ActionType = "INSTALL",
                        Source = new Source()
                        {
                            Type = "ProductProvisioningSubResource",
                            SourceInfo = new SourceInfo() { Identifier = parentProduct.Uuid.ToString() },
                            ResourceUuid = appSubResource.ResourceUuid,
                            Origin = SourceOrigin.EntitledResources
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Builds an entitlement node with Policy null and ActionType INSTALL, so
        /// SplitHierarchyNodes puts it in the install list. Its source Type Entitlement is what the
        /// selection steps test for.
        /// </summary>
        private ResourceHierarchyNode Map(Resource resource, string packageId)
        {
            return new ResourceHierarchyNode()
            {
                Type = ResourceType.APPS,
                Uuid = resource.Uuid,
                Properties = resource.Properties,
                ResourceIdentifier = packageId,
                Target = resource.Properties.TryGetValue("target", out var val) ? val : string.Empty,
                Policy = null,
                ActionType = "INSTALL",
                Version = resource.Properties.TryGetValue("version", out var v) ? v : string.Empty,
                AssignmentStatus = resource.AssignmentStatus,
                ResolvedSources = new List<ActionSource>()
                {
                    new ActionSource(isWinningSource: true)
                    {
                        ActionType = "INSTALL",
                        Source = new Source()
                        {
                            Type = "Entitlement",
                            ResourceUuid = resource.Uuid,
                            Origin = SourceOrigin.EntitledResources
                        }
                    }
                }
            };
        }

        private ResourceHierarchyNode Map(OverrideModel @override, string packageId)
        {
            // Reuses the override's Source if it has one, otherwise a new one. It stamps the
            // override's ResourceUuid and the Overrides origin before wrapping it as a winning
            // ActionSource.
            var source = @override.Source ?? new Source();
            source.ResourceUuid = @override.ResourceUuid;
            var node = new ResourceHierarchyNode()
            {
                Uuid = @override.ResourceUuid,
                Properties = @override.MetaData,
                ActionType = @override.ActionType,
                Version = @override.Version,
                ResourceIdentifier = packageId,
                Policy = @override.Policy,
                Target = @override.Target,
                Type = ResourceType.APPS,
                ResolvedSources = new List<ActionSource>()
            };

            source.Origin = SourceOrigin.Overrides;
            node.ResolvedSources.Add(new ActionSource(true)
            {
                ActionType = @override.ActionType,
                Source = source
            });

            // PERMANENT overrides count as pending, as do ONETIME_PERSISTABLE ones whose status is
            // not FAILED; a null status is read as the enum's default value. A node whose sources
            // are all overrides and which lacks this flag cannot win an install.
            if ((@override.OverrideType == OverrideType.ONETIME_PERSISTABLE && @override.Status.GetValueOrDefault() != OverrideStatus.FAILED) || @override.OverrideType == OverrideType.PERMANENT)
            {
                node.HasAnyPendingOverrides = true;
            }

            return node;
        }

        /// <summary>
        /// Copies one hierarchy node into a MutableDesiredResource through the fluent setters,
        /// passing the sources as a new array.
        /// </summary>
        private MutableDesiredResource Map(string resourceIdentifier, ResourceHierarchyNode selectedHierarchyNode)
        {
            return new MutableDesiredResource()
                .SetActionType(selectedHierarchyNode.ActionType)
                .SetProperties(selectedHierarchyNode.Properties)
                .SetResourceIdentifier(resourceIdentifier)
                .SetVersion(selectedHierarchyNode.Version)
                .SetPolicy(selectedHierarchyNode.Policy)
                .SetResolvedSources(selectedHierarchyNode.ResolvedSources.ToArray())
                .SetUuid(selectedHierarchyNode.Uuid)
                .SetType(selectedHierarchyNode.Type)
                .SetTarget(selectedHierarchyNode.Target)
                .SetAssignmentStatus(selectedHierarchyNode.AssignmentStatus)
                .SetActionExecutionPolicy(selectedHierarchyNode.ExecutionPolicy)
                .SetActionExecutionPolicyReason(selectedHierarchyNode.ExecutionPolicyReason);
        }

        /// <summary>
        /// The selected node's sources are marked winning, the sources of every later node are
        /// appended as non-winning, and earlier nodes contribute nothing. For nodes [A, B, C] and
        /// index 1, the result has B's sources as winners followed by C's sources as losers.
        /// </summary>
        private MutableDesiredResource MapWithSourcesCombined(string resourceIdentifier, ResourceHierarchyNode[] hierarchyNode, int selectedIndex)
        {
            var mutable = this.Map(resourceIdentifier, hierarchyNode[selectedIndex]);
            var selectedMutableSources = mutable.ActionSources
                .Select(s =>
                {
                    // IsWinningSource is set inside these lambdas, so it happens when ToArray
                    // below enumerates them.
                    s.IsWinningSource = true;
                    return s;
                });

            var nonSelectedSources = hierarchyNode.Skip(selectedIndex + 1)
                .SelectMany(n => n.ResolvedSources)
                .Select(s =>
                {
                    s.IsWinningSource = false;
                    return s;
                });
            mutable.SetResolvedSources(selectedMutableSources.Concat(nonSelectedSources).ToArray());
            return mutable;
        }

        private MutableDesiredResource MapWithSourcesCombined(string resourceIdentifier, ResourceHierarchyNode[] hierarchyNode, Guid selectedUuid)
        {
            // Uses the position of the first node whose Uuid equals selectedUuid.
            var index = Array.FindIndex(hierarchyNode, h => h.Uuid.Equals(selectedUuid));
            return this.MapWithSourcesCombined(resourceIdentifier, hierarchyNode, index);
        }

        private string GetPackageId(OverrideModel overrideModel)
        {
            if (!overrideModel.MetaData.TryGetValue("package_identifier", out var packageId))
            {
                return string.Empty;
            }

            return packageId;
        }

        /// <summary>
        /// Adds an empty AppHierarchy the first time a package is seen, so callers can index the
        /// dictionary directly.
        /// </summary>
        private void EnsureHierarchy(Dictionary<string, AppHierarchy> desiredResources, string packageID)
        {
            if (!desiredResources.ContainsKey(packageID))
            {
                desiredResources[packageID] = new AppHierarchy();
            }
        }

        /// <summary>
        /// Returns REMOVE nodes and qualifying EVM nodes as the first list, and every node that is
        /// neither EVM nor REMOVE as the second.
        /// </summary>
        private (IEnumerable<ResourceHierarchyNode> evmAndRemove, IEnumerable<ResourceHierarchyNode> install) SplitHierarchyNodes(IEnumerable<ResourceHierarchyNode> resourceHierarchyNodes)
        {
            // isEvm or has remove action
            var allEvmAndRemove = resourceHierarchyNodes.Where(x => (x.Policy is not null && x.Policy.IsEVM) || x.ActionType == "REMOVE");
            // Both results are lazy. Except removes install nodes by equality against the
            // EVM-or-remove set.
            var allInstall = resourceHierarchyNodes.Except(allEvmAndRemove);

            // && binds tighter than ||. An EVM node qualifies when some source is an override and
            // the node has pending overrides, or when some source has Type Entitlement. EVM nodes
            // that fail this land in neither list and are dropped; a workflow node whose sources
            // are only workflow or product-provisioning ones is one example.
            var evmAndRemove = allEvmAndRemove.Where(x =>
                (x.Policy is not null && x.Policy.IsEVM && x.ResolvedSources.Any(y =>
                    y.Source.Origin == SourceOrigin.Overrides && x.HasAnyPendingOverrides || y.Source.Type == "Entitlement")) || x.ActionType == "REMOVE");

            return (evmAndRemove, allInstall);
        }

        private void ResolveHierarchyAndAddResources(ResourceExecutionHierarchy node, IEnumerable<ConflictResolutionStateModel> executionTrail, List<MutableDesiredResource> matchedResources, List<ConflictResolutionStateModel> trailsToBeDeleted)
        {
            // A package whose nodes are all deferred is emitted node by node, with no selection.
            if (IsHierarchyAllExecuteLater(node))
            {
                matchedResources.AddRange(node.ResourceHierarchyNodes.Select(n => this.Map(node.ResourceIdentifier, n)));
                return;
            }

            var (evmAndRemove, install) = SplitHierarchyNodes(node.ResourceHierarchyNodes);
            logger.LogDebug("The resources for evm and remove {@EvmAndRemove} and install {@Install}", evmAndRemove, install);
            // This Select is lazy and is enumerated again by the version check below, which maps
            // the nodes a second time.
            var evmAndRemoveMatches = evmAndRemove.Select(d => this.Map(node.ResourceIdentifier, d));
            matchedResources.AddRange(evmAndRemoveMatches);

            // Install nodes marked EXECUTE_LATER are emitted directly and take no part in choosing
            // a winner.
            var installResourcesImmediate = install.Where(n => n.ExecutionPolicy == ActionExecutionPolicy.EXECUTE_LATER).ToArray();
            matchedResources.AddRange(installResourcesImmediate.Select(n => this.Map(node.ResourceIdentifier, n)));

            var installResourcesToConsider = install.Where(n => n.ExecutionPolicy != ActionExecutionPolicy.EXECUTE_LATER);
            // A winner is picked only when some remaining node comes from an override or an
            // entitlement. Nodes from workflows or product provisioning alone never produce an
            // install here.
            if (installResourcesToConsider.Any(x => x.ResolvedSources.Any(y => y.Source.Origin == SourceOrigin.Overrides || y.Source.Type == "Entitlement")))
            {
                var consideredNodes = installResourcesToConsider.ToArray();

                // Candidates are nodes with pending overrides or with at least one non-override
                // source. consideredNodes keeps the rest too, so losing nodes can still add their
                // sources.
                var nodes = consideredNodes.Where(n => n.HasAnyPendingOverrides || !n.ResolvedSources.All(s => s.Source.Origin == SourceOrigin.Overrides)).ToArray();

                if (nodes.Length == 0)
                {
                    return;
                }

                // Trail entries are tied to this package through ResourceIdentifier.
                var executionTrailForApp = executionTrail.Where(crsm => crsm.ResourceIdentifier == node.ResourceIdentifier);
                MutableDesiredResource desiredResource = null;

                if (!executionTrailForApp.Any())
                {
                    desiredResource = this.MapWithSourcesCombined(node.ResourceIdentifier, consideredNodes, nodes.First().Uuid);
                }
                else
                {
                    desiredResource = this.GetSubsequentInstallNode(node.ResourceIdentifier, consideredNodes, executionTrailForApp, trailsToBeDeleted, nodes);
                }

                // An EVM match above the chosen install's version suppresses the install; the EVM
                // node itself was already added. Trail deletions queued by
                // GetSubsequentInstallNode stay queued. With EVM 2.0 and chosen install 1.5,
                // nothing more is added.
                if (evmAndRemoveMatches.Any(resource => resource.Policy is not null && resource.Policy.IsEVM && VersionHelper.Compare(resource.Version, desiredResource.Version, false, ResourceType.APPS) > 0))
                {
                    logger.LogDebug("Higher version EVM found {ResourceIdentifier} with {@ResourceHierarchy}", node.ResourceIdentifier, node);
                    return;
                }

                if (desiredResource is not null)
                {
                    matchedResources.Add(desiredResource);
                }
            }
        }

        private bool ShouldApplicationBeExcludedFromConflictResolution(IDictionary<string, string> properties)
        {
            // Returns true (excluded) when package_identifier is missing or empty, or when
            // application_source_type is PURCHASED or PUBLIC, ignoring case. Otherwise
            // application_type decides: PURCHASED or PUBLIC excludes the app. Any other value, or
            // a missing one, returns false and keeps the app in conflict resolution.
            if (properties.TryGetValue("package_identifier", out var packageId))
            {
                if (!string.IsNullOrEmpty(packageId))
                {
                    if (!properties.TryGetValue("application_source_type", out var appSourceType) || !(appSourceType.Equals(ApplicationType.PURCHASED.ToString(), StringComparison.OrdinalIgnoreCase) || appSourceType.Equals(ApplicationType.PUBLIC.ToString(), StringComparison.OrdinalIgnoreCase)))
                    {
                        if (properties.TryGetValue("application_type", out var appType))
                        {
                            return appType.Equals(ApplicationType.PURCHASED.ToString(), StringComparison.OrdinalIgnoreCase) || appType.Equals(ApplicationType.PUBLIC.ToString(), StringComparison.OrdinalIgnoreCase);
                        }

                        return false;
                    }
                }
            }

            return true;
        }
    }
}
