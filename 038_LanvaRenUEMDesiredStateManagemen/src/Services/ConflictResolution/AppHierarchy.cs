using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    /// <summary>
    /// The app hierarchy class.
    /// </summary>
    public class AppHierarchy
    {
        private readonly string[] actionTypePriority = new[] { "REMOVE", "INSTALL" };

        private readonly LinkedList<ResourceHierarchyNode> hierarchy = new LinkedList<ResourceHierarchyNode>();

        /// <summary>
        /// Gets the hierarchy.
        /// </summary>
        /// <value>
        /// The hierarchy.
        /// </value>
        public IEnumerable<ResourceHierarchyNode> Hierarchy => this.hierarchy;

        /// <summary>
        /// Adds the specified desired resource, The merged resource list is sorted by version. merges resources with same version according to action type priority order.
        /// </summary>
        /// <param name="desiredResource">The desired resource.</param>
        /// <exception cref="System.ArgumentException">DesiredResource's ActionType '{resource.ActionType}' is not supported for Apps.
        /// Application Uuid is '{resource.Uuid}'.</exception>
        public void Add(ResourceHierarchyNode desiredResource)
        {
            Ensure.That(desiredResource).IsNotNull();

            Ensure.That(desiredResource.Uuid).IsNotEmpty();

            if (desiredResource.ExecutionPolicy == ActionExecutionPolicy.EXECUTE_LATER)
            {
                this.hierarchy.AddLast(desiredResource);
                return;
            }

            if (Array.IndexOf(this.actionTypePriority, desiredResource.ActionType) < 0)
            {
                throw new ArgumentException($"DesiredResource's ActionType '{desiredResource.ActionType}' is not supported for Apps. Application Uuid is '{desiredResource.Uuid}'");
            }

            if (this.hierarchy.First == null)
            {
                this.hierarchy.AddFirst(desiredResource);
                return;
            }

            for (var current = this.hierarchy.First; current != null; current = current.Next)
            {
                var currentValue = current.Value;

                var result = VersionHelper.Compare(desiredResource.Version, currentValue.Version, resourceType: ResourceType.APPS);

                if (result == 0)
                {
                    this.AddSameVersionResource(current, desiredResource);
                    return;
                }

                if (result == 1)
                {
                    this.hierarchy.AddBefore(current, desiredResource);
                    return;
                }

                if (current.Next == null)
                {
                    this.hierarchy.AddLast(desiredResource);
                    return;
                }
            }
        }

        private static void ApplyWinningSource(string addIntent, string currentIntent, ResourceHierarchyNode currentValue, ResourceHierarchyNode desiredResource)
        {
            if (addIntent == "REMOVE" && currentIntent == "INSTALL")
            {
                foreach (var actionSource in currentValue.ResolvedSources)
                {
                    actionSource.IsWinningSource = false;
                }

                foreach (var actionSource in desiredResource.ResolvedSources)
                {
                    actionSource.IsWinningSource = true;
                }
            }
            else if (addIntent == "INSTALL" && currentIntent == "REMOVE")
            {
                foreach (var actionSource in desiredResource.ResolvedSources)
                {
                    actionSource.IsWinningSource = false;
                }
            }
        }

        private void AddSameVersionResource(LinkedListNode<ResourceHierarchyNode> current, ResourceHierarchyNode desiredResource)
        {
            var currentValue = current.Value;
            var currentResourceIntent = currentValue.ActionType;
            var addIntent = desiredResource.ActionType;

            // If any state has pending overrides, propagate to resolved resource to prevent rescheduling on server-side as well as to pass flag to device hub for duplicate registration suppression until the pending override is acknowledged.
            currentValue.HasAnyPendingOverrides = currentValue.HasAnyPendingOverrides || desiredResource.HasAnyPendingOverrides;

            // if any of the same version apps are removed, we need to override the whole action to REMOVE
            // Orders of actions as per design:
            // 1. REMOVE
            // 2. INSTALL (IS_EVM)
            // 3. INSTALL
            if (addIntent == "REMOVE")
            {
                currentValue.ActionType = addIntent;
            }
            else
                /* Two cases for merge resolution where addIntent and currentIntent are same
                 1) INSTALL and currentIntent INSTALL and desiredResource.Policy.IsEVM is true  => IS_EVM will be priority
                 2) Same intent installs to be merged from precedents meaning same id and same version but action is different, In this case we do not have any priority as both actions are INSTALL
                */
            if (addIntent == "INSTALL" && (currentResourceIntent == "INSTALL"
                                            && desiredResource.Policy is not null && desiredResource.Policy.IsEVM))
            {
                currentValue.Policy ??= new ResourcePolicy();
                currentValue.Policy.IsEVM = true;
            }

            ApplyWinningSource(addIntent, currentResourceIntent, currentValue, desiredResource);

            currentValue.ResolvedSources.AddRange(desiredResource.ResolvedSources);
        }
    }
}
