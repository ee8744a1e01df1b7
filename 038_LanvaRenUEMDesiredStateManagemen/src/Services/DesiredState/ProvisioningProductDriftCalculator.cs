/*
 * Computes drift for provisioning-product resources by comparing the desired resources with the
 * device state's product_provisioning segment, which holds compliance entries and jobs.
 * CalculateDrift first turns the desired resources into ProductResource records. It then asks
 * ShouldInstallOrUpgradeResource whether each record needs an INSTALL or UPGRADE action, and
 * records every other one as already in desired state. GenerateRemoveActionsForDrift then adds
 * REMOVE actions for compliance entries whose product uuid matches none of the records. All
 * actions share one target value, and the result is returned as Ok unless an argument check
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public sealed class ProvisioningProductDriftCalculator : IDriftCalculator
    {
        /// <summary>
        /// Compares job and compliance status strings ignoring case, so "failed" matches "FAILED".
        /// </summary>
        private static readonly StringComparer StatusComparer = StringComparer.OrdinalIgnoreCase;
        private readonly ILogger<ProvisioningProductDriftCalculator> logger;

        public ProvisioningProductDriftCalculator(ILogger<ProvisioningProductDriftCalculator> logger) => this.logger = logger;

        public Result<DriftOutput> CalculateDrift(DesiredResources desiredResource, DeviceStateEntity deviceState,
            IDictionary<string, string> driftProperties)
        {
            Ensure.That(desiredResource, nameof(desiredResource)).IsNotNull();
            Ensure.That(deviceState, nameof(deviceState)).IsNotNull();

            // A null AutoResources list is treated as empty, which gives no install, upgrade or
            // in-desired-state entries and a REMOVE action for every compliance entry on the
            // device.
            var desiredResources = desiredResource.AutoResources ?? Enumerable.Empty<DesiredResource>();
            // CreateFrom yields lazily and drops resources that fail its checks; materializing it
            // once lets the main loop and the removal pass share one list without parsing again.
            var productResources = ProductResource.CreateFrom(desiredResources).ToList();

            // A device without a product_provisioning segment counts as having no compliance
            // entries and no jobs, so each valid resource whose MaxJobRetryCount is above -1 gets
            // INSTALL.
            var productProvisioningSegment = deviceState.GetSegmentAs<ProvisioningProductSegmentEntity>("product_provisioning");
            var compliance = productProvisioningSegment?.Compliance ?? Array.Empty<ProductComplianceEntity>();
            var jobs = productProvisioningSegment?.Jobs ?? Array.Empty<ProvisioningProductJobEntity>();

            // Reads the first desired resource before any filtering; with no resources, or no key
            // containing "target" (a default pair with a null Value), the fallback is an empty
            // string.
            var target = desiredResources.FirstOrDefault()?.Properties.FirstOrDefault(kvp => kvp.Key.Contains("target"))
                                  .Value ?? string.Empty;

            // The guard skips building the logged projections unless Debug logging is enabled.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Entitled resources and product_provisioning segment of device state for drift calculation: {@EntitledResources}, {@ProductCompliance}, {@ProvisioningProductJobs}",
                    desiredResources.Select(r => new { r.Uuid, r.ActionType, r.Version }),
                    compliance.Select(c => new { c.ProductUuid, c.ProductVersion }),
                    jobs.Select(j => new { j.Uuid, j.ProductUuid, j.ProductVersion })
                );
            }

            var actions = new List<ResourceAction>();
            var resourcesInDesiredState = new List<ResourceInDesiredState>();

            foreach (var resource in productResources)
            {
                // Only winning sources with a non-null Source are attached to actions; when there
                // are none, or ResolvedSources is null, a single Entitlement source is used
                // instead.
                var activeResolvedSources = resource.ResolvedSources?.Any(a => a?.Source != null && a.IsWinningSource) ?? false;
                var drfitPolicySource = activeResolvedSources
                    ? resource.ResolvedSources.Where(a => a?.Source != null && a.IsWinningSource).Select(a => a.Source).ToList()
                    : new List<Source>() { new Source() { Type = "Entitlement" } };

                // action is INSTALL, UPGRADE or null; status holds the desired version for
                // INSTALL, the installed version for UPGRADE, and is empty when action is null.
                var (action, status) = ShouldInstallOrUpgradeResource(resource, compliance, jobs);

                // A null action, including the retry-limit and failed-job stops, sends the
                // resource to the in-desired-state branch.
                if (!string.IsNullOrWhiteSpace(status) && action != null)
                {
                    if (action == "INSTALL")
                    {
                        var reason = string.Format("{0} assigned but not installed on device.", "Product");
                        actions.Add(new ResourceAction(reason.TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, logger))
                        {
                            ResourceUuid = resource.Uuid,
                            Type = ResourceType.PROVISIONING_PRODUCT,
                            Action = action,
                            Properties = {
                                {"display_name", resource.ProductName},
                                {"version", resource.Version.ToString()},
                                {"target", target}
                            },
                            Policy = resource.Policy,
                            Sources = drfitPolicySource,
                            StatusReason = ActionStatusReason.ResourceAssigned
                        });
                    }
                    else if (action == "UPGRADE")
                    {
                        // Here status is the device's compliance version, so desired 5 over
                        // installed 3 gives "Product version updated from '3' to '5'." and
                        // previous_version 3.
                        var reason = string.Format("{0} version updated from '{1}' to '{2}'.", "Product", status, resource.Version);
                        actions.Add(new ResourceAction(reason.TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, logger))
                        {
                            ResourceUuid = resource.Uuid,
                            Type = ResourceType.PROVISIONING_PRODUCT,
                            Action = action,
                            Properties = {
                                {"display_name", resource.ProductName},
                                {"version", resource.Version.ToString()},
                                {"target", target},
                                {"previous_version", status.ToString()}
                            },
                            Policy = resource.Policy,
                            Sources = drfitPolicySource,
                            StatusReason = ActionStatusReason.ResourceVersionChanged
                        });
                    }
                }
                else
                {
                    // Each product resource ends up either here or in exactly one INSTALL or
                    // UPGRADE action.
                    resourcesInDesiredState.Add(new ResourceInDesiredState(resource.Uuid, resource.ActionType));
                    logger.LogDebug($"Provisioning Product Resource {{@ResourceUuid}} is already in desired state. Current computation on basis of device state {{@ResultAction}}", resource.Uuid, action);
                }
            }

            // Appends to the same list after the loop, so REMOVE actions follow the INSTALL and
            // UPGRADE ones.
            GenerateRemoveActionsForDrift(productResources, compliance, target, actions);

            var output = new DriftOutput { ResourceActions = actions, ResourcesInDesiredState = resourcesInDesiredState };
            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation("CalculateDrift output for ProvisioningProducts: {@DriftOutputResourceActions} {@DriftOutputResourceInDesiredState}",
                  output.ResourceActions.Select(a => new { a.Action, a.ResourceUuid, a.ActionUuid }),
                  output.ResourcesInDesiredState.Select(r => new { r.ResourceUuid }));
            }

            return FluentResults.Result.Ok(output);
        }

        /// <summary>
        /// The two version comparisons together cover every version, so a compliance entry is kept
        /// only when no product resource has its uuid; each kept entry becomes a REMOVE action with
        /// the device's version and the shared target, and no policy or sources.
        /// </summary>
        private void GenerateRemoveActionsForDrift(List<ProductResource> productResources, IReadOnlyCollection<ProductComplianceEntity> compliance, string target, List<ResourceAction> actions)
            => actions.AddRange(compliance.Select(p => (p.ProductUuid, p.ProductVersion))
                    .Where(a => !productResources.Any(r => (r.Uuid == a.ProductUuid && r.Version >= a.ProductVersion)
                    || (r.Uuid == a.ProductUuid && r.Version < a.ProductVersion)))
                    .Select(r => new ResourceAction(string.Format("{0} is no longer assigned to the device.", "Product"))
                    {
                        ResourceUuid = r.ProductUuid,
                        Type = ResourceType.PROVISIONING_PRODUCT,
                        Action = "REMOVE",
                        Properties = {
                            {"version", r.ProductVersion.ToString()},
                            {"target", target}
                        },
                        StatusReason = ActionStatusReason.ResourceAssignmentRemoved
                    }));

        /// <summary>
        /// Checks run in order: failed jobs, retry limit, then comparison with compliance entries;
        /// a null action with empty status means no change is wanted.
        /// </summary>
        private (string, string) ShouldInstallOrUpgradeResource(ProductResource resource,
                                                              IReadOnlyCollection<ProductComplianceEntity> compliance,
                                                              IReadOnlyCollection<ProvisioningProductJobEntity> jobs)
        {
            // Only failed jobs for this exact uuid and version count, so a failure on an older
            // version does not block a newer one.
            var failedJobsForResource = jobs.Where(j => j.ProductUuid == resource.Uuid && j.ProductVersion == resource.Version && StatusComparer.Equals(j.Status, "FAILED")).ToList();
            // Since && binds tighter than ||, this stops when failed jobs exist and auto retry is
            // off, or when any failed job is flagged for force reprocess.
            if (failedJobsForResource.Count > 0 && !resource.AutoRetry || failedJobsForResource.Any(j => j.IsForceReprocess))
            {
                return (null!, string.Empty);
            }

            // Gives the highest RetryCount among the failed jobs, or -1 when none failed; for
            // example, counts 1 and 3 give 3.
            var retryCountForLatestFailedJob = failedJobsForResource.OrderByDescending(i => i.RetryCount).Select(j => j.RetryCount).DefaultIfEmpty(-1).First();

            // With MaxJobRetryCount 3, a latest count of 3 stops further actions while 2 proceeds;
            // with no failures, -1 passes any limit of zero or more.
            if (retryCountForLatestFailedJob >= resource.MaxJobRetryCount)
            {
                return (null!, string.Empty);
            }

            // Entries with an empty product uuid are ignored; the first entry for this uuid at or
            // below the desired version wins, so entry order decides among several.
            var complianceEntity = compliance.Where(products => products.ProductUuid != Guid.Empty)
                                  .FirstOrDefault(p => p.ProductUuid == resource.Uuid
                                  && p.ProductVersion <= resource.Version);

            if (complianceEntity is null)
            {
                // A newer version on the device is logged and left alone rather than reinstalled;
                // otherwise the product is treated as missing.
                if (compliance.Where(products => products.ProductUuid != Guid.Empty).FirstOrDefault(p => p.ProductUuid == resource.Uuid
                                  && p.ProductVersion > resource.Version) is not null)
                {
                    logger.LogError("Entitled Resource version is lower than Sample version: resourceVersion: {0}", resource.Version);
                    return (null!, string.Empty);
                }
                return ("INSTALL", resource.Version.ToString());
            }
            var shouldUpgrade = resource.Version > complianceEntity.ProductVersion;

            // With equal versions, any status other than COMPLIANT (ignoring case) triggers a
            // reinstall, and a compliant entry needs no action.
            var installOrRemove = !StatusComparer.Equals(complianceEntity.Status, "COMPLIANT")
                                  ? ("INSTALL", resource.Version.ToString())
                                  : (null!, string.Empty);

            if (!shouldUpgrade)
            {
                return installOrRemove;
            }

            // status carries the installed version, e.g. "3", which CalculateDrift reports as
            // previous_version.
            return ("UPGRADE", complianceEntity.ProductVersion.ToString());
        }

        /// <summary>
        /// Typed view of a desired PROVISIONING_PRODUCT resource with parsed properties; private
        /// setters mean instances come only from CreateFrom.
        /// </summary>
        private sealed class ProductResource
        {
            public Guid Uuid { get; private set; }
            public int Version { get; private set; }
            public int MaxJobRetryCount { get; private set; }
            public ResourcePolicy Policy { get; private set; }
            public string ActionType { get; private set; }
            public string ProductName { get; private set; }
            public ActionSource[] ResolvedSources { get; private set; }
            public bool AutoRetry { get; private set; }

            public static IEnumerable<ProductResource> CreateFrom(IEnumerable<DesiredResource> resources)
            {
                foreach (var resource in resources)
                {
                    // Double-check the assignment status
                    if (resource.AssignmentStatus != AssignmentStatus.Published) continue;
                    if (resource.Type != ResourceType.PROVISIONING_PRODUCT) continue;

                    // Should never get hit but being defensive
                    if (!resource.Properties.TryGetValue("resource_name", out var displayName)) continue;
                    if (!resource.Properties.TryGetValue("version", out var version)) continue;
                    // A version that is not a plain integer, such as "1.2", drops the resource, so
                    // it gets neither an action nor an in-desired-state entry.
                    if (!int.TryParse(version, out var versionInt)) continue;

                    if (!resource.Properties.TryGetValue("max_job_retry_count", out var maxJobRetryCount)) continue;
                    if (!int.TryParse(maxJobRetryCount, out var maxJobRetryCountInt)) continue;

                    if (!resource.Properties.TryGetValue("auto_retry", out var autoRetry)) continue;
                    // bool.TryParse accepts only "true" or "false" in any case; anything else
                    // skips the resource.
                    if (!bool.TryParse(autoRetry, out var autoRetryBool)) continue;
                    yield return new ProductResource
                    {
                        ProductName = displayName,
                        ActionType = resource.ActionType,
                        Policy = resource.Policy,
                        ResolvedSources = resource.ActionSources,
                        Uuid = resource.Uuid,
                        Version = versionInt,
                        MaxJobRetryCount = maxJobRetryCountInt,
                        AutoRetry = autoRetryBool
                    };
                }
            }
        }
    }
}
