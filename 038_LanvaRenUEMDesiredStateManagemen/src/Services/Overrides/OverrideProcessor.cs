/*
 * Applies the overrides requested for a device against the overrides already stored for the same
 * enrollment user, device and tenant, then turns one-time overrides into actions. The overrides in
 * each request are first deduplicated, with REMOVE and BLOCK_OR_REMOVE taking precedence. They are
 * then checked against the static resource-type tables and split into new and existing ones. Valid
 * overrides are saved or updated through the override service, and invalid ones are collected as
 * faults instead of stopping the run. After writing, the service purges stale one-time overrides
 * and duplicate stale actions, then sends the ONE_TIME overrides as actions to the action service
 * in a single bulk call. Deletion only checks the identifiers and hands the whole request to the
 * override service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    /// <inheritdoc />
    public class OverrideProcessor : IOverrideProcessor
    {
        private readonly IActionService actionService;
        private readonly IOverrideService overrideService;
        private readonly ILogger<OverrideProcessor> logger;

        /// <summary>
        /// This is the collection of supported action types as per the resource type
        /// This is used to validate whether the action type submitted is valid
        /// </summary>
        private static readonly IDictionary<ResourceType, IReadOnlyList<string>> SupportedResourceTypeActions =
            new Dictionary<ResourceType, IReadOnlyList<string>>
            {
                {
                    ResourceType.APPS, new List<string>()
                    {
                        "INSTALL",
                        "REMOVE",
                        "BLOCK_OR_REMOVE",
                        "NO_OP"
                    }
                },
                {
                    ResourceType.PROFILES, new List<string>
                    {
                        "INSTALL",
                        "REMOVE",
                        "BLOCK_OR_REMOVE",
                        "NO_OP"
                    }
                },
                {
                    ResourceType.SENSORS, new List<string>()
                    {
                        "INSTALL"
                    }
                },
                {
                    ResourceType.TIME_WINDOW, new List<string>()
                    {
                        "INSTALL",
                        "REMOVE"
                    }
                },
                {
                    ResourceType.SCRIPTS, new List<string>()
                    {
                        "INSTALL"
                    }
                },
                {
                    ResourceType.WORKFLOWS, new List<string>()
                    {
                        "INSTALL",
                        "REMOVE",
                        "RE_INSTALL",
                        "BLOCK_OR_REMOVE",
                        "NO_OP",
                        "CLEAR_CONFIG"
                    }
                },
                {
                    ResourceType.PROVISIONING_PRODUCT, new List<string>()
                    {
                        "RE_INSTALL"
                    }
                },
                {
                    ResourceType.UPDATE_POLICY, new List<string>()
                    {
                        "INSTALL",
                        "REMOVE"
                    }
                },
                {
                    ResourceType.BOOKS, new List<string>()
                    {
                        "INSTALL",
                        "REMOVE"
                    }
                },
                {
                    ResourceType.ALL, new List<string>()
                    {
                        "BLOCK_OR_REMOVE",
                        "NO_OP"
                    }
                },
                {
                    ResourceType.TARGETED_SYSTEM_UPDATE, new List<string>() { "INSTALL" }
                }
            };

        /// <summary>
        /// This is the collection of resource types that require a version specified in the request
        /// </summary>
        private static readonly ISet<ResourceType> ResourceTypesWithVersion = new HashSet<ResourceType>
        {
            ResourceType.PROFILES,
            ResourceType.PROVISIONING_PRODUCT,
            ResourceType.WORKFLOWS,
            ResourceType.SCRIPTS,
            ResourceType.SENSORS,
            ResourceType.BOOKS,
            ResourceType.TARGETED_SYSTEM_UPDATE
        };

        /// <summary>
        /// This is the collection of resource types that require a target specified in the request
        /// </summary>
        private static readonly ISet<ResourceType> ResourceTypesWithTarget = new HashSet<ResourceType>
        {
            ResourceType.APPS,
            ResourceType.PROFILES,
            ResourceType.PROVISIONING_PRODUCT,
            ResourceType.WORKFLOWS,
            ResourceType.SCRIPTS,
            ResourceType.SENSORS,
            ResourceType.BOOKS,
            ResourceType.TARGETED_SYSTEM_UPDATE
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideProcessor"/> class.
        /// </summary>
        /// <param name="overrideService"> The override service. </param>
        /// <param name="actionService"> The action service.</param>
        /// <param name="logger"> The logger. </param>
        public OverrideProcessor(
            IOverrideService overrideService,
            IActionService actionService,
            ILogger<OverrideProcessor> logger)
        {
            this.overrideService = overrideService;
            this.actionService = actionService;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<BulkResponse<OverrideModel>> ProcessOverridesAsync(OverrideRequest overrideRequest, double reprocessActionTimeInterval, CancellationToken cancellationToken)
        {
            // The request and its DeviceState must be non-null, and the three identifiers read
            // from it must be non-default. A Guid.Empty tenant, user or device therefore throws
            // before any storage call is made.
            Ensure.That(overrideRequest, nameof(overrideRequest)).IsNotNull();
            Ensure.That(overrideRequest.DeviceState, nameof(overrideRequest.DeviceState)).IsNotNull();
            var tenantUuid = overrideRequest.DeviceState.TenantUuid;
            var enrollmentUserUuid = overrideRequest.DeviceState.EnrollmentUserUuid;
            var deviceUuid = overrideRequest.DeviceState.Uuid;

            Ensure.That(enrollmentUserUuid, nameof(enrollmentUserUuid)).IsNotDefault();
            Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();

            this.logger.LogDebug("Override processing started for {@Overrides}", overrideRequest);

            // fetch the overrides from db associated with the device and enrollment user
            var existingRawOverrideModels = (await this.overrideService.GetOverridesAsync(enrollmentUserUuid, deviceUuid, tenantUuid, cancellationToken).ConfigureAwait(false)).ToList();

            // The stored overrides fetched above are read once and reused for every incoming
            // override. Grouping therefore compares against stored state, not against overrides
            // added earlier in this same request. Duplicates inside the request are collapsed
            // beforehand by GetDistinctOverridesWithRemovePrecedence.
            var overridesAdded = new List<OverrideModel>();
            var overridesUpdated = new List<OverrideModel>();
            var invalidOverrides = new List<BulkResponseFault<OverrideModel>>();

            // After deduplication there is at most one override per matching resource, source and
            // version. An invalid override is logged, recorded with its message and skipped, so
            // the remaining overrides are still processed.
            foreach (var overrideRes in GetDistinctOverridesWithRemovePrecedence(overrideRequest.Overrides.ToList()))
            {
                var invalidOverride = ValidateOverrideForProcessing(overrideRes);
                if (invalidOverride != null)
                {
                    this.logger.LogError("Error processing {@Override} because '{Message}'", invalidOverride.RequestItem, invalidOverride.Message);
                    invalidOverrides.Add(invalidOverride);
                    continue;
                }

                // Each valid override lands in exactly one of the two returned collections,
                // depending on whether a stored override matches it.
                var (addedOverrideModels, updatedOverrideModels) = this.GroupOverrides(existingRawOverrideModels, overrideRes);
                overridesAdded.AddRange(addedOverrideModels);
                overridesUpdated.AddRange(updatedOverrideModels);
            }

            // process new overrides and save them to db
            await this.ProcessAddOverridesAsync(overridesAdded, tenantUuid, cancellationToken).ConfigureAwait(false);

            // process updated overrides within the db
            if (overridesUpdated.Count > 0)
            {
                // Updates are sent only when there is at least one. The add step makes its own
                // empty check, so an all-new or all-invalid request never issues an empty write.
                await this.overrideService.UpdateAsync(overridesUpdated, tenantUuid, cancellationToken).ConfigureAwait(false);
            }

            // purge persistence overrides
            await this.overrideService.PurgeStaleOneTimePersistableOverridesAsync(overridesAdded.Concat(overridesUpdated).ToList(), cancellationToken).ConfigureAwait(false);

            // purge duplicate stale actions
            await this.actionService.PurgeDuplicateStaleActionsAsync(
                new List<QueryFilterAttributeModel>
                {
                    new QueryFilterAttributeModel()
                        { DeviceUuid = deviceUuid, UserUuid = enrollmentUserUuid, TenantUuid = tenantUuid }
                }, cancellationToken).ConfigureAwait(false);

            // generate and update device state with one time override actions
            await this.ProcessActionsAsync(overrideRequest, overridesAdded, overridesUpdated, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);

            // The total is the raw number of overrides submitted, counted before deduplication.
            // For example, three submitted overrides of which two collapse into one still report a
            // total of three, alongside any faults.
            return new BulkResponse<OverrideModel>(overrideRequest.Overrides.Count, invalidOverrides);
        }

        /// <inheritdoc/>
        public async Task<BulkDeviceResponse<OverrideModel>> ProcessOverridesAsync(IEnumerable<OverrideRequest> overrideRequests, double reprocessActionTimeInterval, CancellationToken cancellationToken)
        {
            Ensure.That(overrideRequests, nameof(overrideRequests)).IsNotNull();
            var overrideRequestList = overrideRequests.ToList();
            // Every request in the batch is checked before any storage call. One request with a
            // null DeviceState or a default device, tenant or user identifier therefore throws for
            // the whole batch and nothing is written.
            overrideRequestList.ForEach(@override =>
            {
                Ensure.That(@override.DeviceState).IsNotNull();
                Ensure.That(@override.DeviceState.Uuid).IsNotDefault();
                Ensure.That(@override.DeviceState.TenantUuid).IsNotDefault();
                Ensure.That(@override.DeviceState.EnrollmentUserUuid).IsNotDefault();
            });

            this.logger.LogDebug("Bulk Overrides processing started for {@Overrides}", overrideRequests);

            // A single lookup fetches stored overrides for all (user, device, tenant) triples in
            // the batch. Every incoming override is grouped against this combined list.
            var existingRawOverrideModels = (await this.overrideService.GetOverridesAsync(overrideRequestList.Select(x => (x.DeviceState.EnrollmentUserUuid, x.DeviceState.Uuid, x.DeviceState.TenantUuid)).ToList(), cancellationToken).ConfigureAwait(false)).ToList();

            var overridesAdded = new List<OverrideModel>();
            var overridesUpdated = new List<OverrideModel>();
            var invalidOverridesList = new List<BulkDeviceResponseFault<OverrideModel>>();

            // With an empty batch the value stays Guid.Empty. In that case both lists stay empty,
            // so the add step returns early and the update is skipped.
            var tenantUuid = Guid.Empty;
            foreach (var overrideRequest in overrideRequestList)
            {
                tenantUuid = overrideRequest.DeviceState.TenantUuid;
                // Faults are collected per request so they can be reported against the device and
                // enrollment user they came from.
                var invalidOverrides = new List<BulkResponseFault<OverrideModel>>();
                foreach (var overrideRes in this.GetDistinctOverridesWithRemovePrecedence(overrideRequest.Overrides.ToList()))
                {
                    var invalidOverride = this.ValidateOverrideForProcessing(overrideRes);
                    if (invalidOverride != null)
                    {
                        this.logger.LogError("Error processing {@Override} because '{Message}'", invalidOverride.RequestItem, invalidOverride.Message);
                        invalidOverrides.Add(invalidOverride);
                        continue;
                    }

                    var (addedOverrideModels, updatedOverrideModels) = this.GroupOverrides(existingRawOverrideModels, overrideRes);
                    overridesAdded.AddRange(addedOverrideModels);
                    overridesUpdated.AddRange(updatedOverrideModels);
                }

                // A request whose overrides were all valid adds no fault entry. The response
                // therefore lists only devices that had at least one rejected override.
                if (invalidOverrides.Count > 0)
                {
                    invalidOverridesList.Add(new BulkDeviceResponseFault<OverrideModel>(overrideRequest.DeviceState.Uuid, overrideRequest.DeviceState.EnrollmentUserUuid, invalidOverrides));
                }
            }

            // process new overrides and save them to db
            await this.ProcessAddOverridesAsync(overridesAdded, tenantUuid, cancellationToken).ConfigureAwait(false);

            // process updated overrides within the db
            if (overridesUpdated.Count > 0)
            {
                await this.overrideService.UpdateAsync(overridesUpdated, tenantUuid, cancellationToken).ConfigureAwait(false);
            }

            // purge persistence overrides
            var addedAndUpdatedOverrideModel = overridesAdded.Concat(overridesUpdated).ToList();

            // Added and updated overrides are passed together, so stale one-time overrides are
            // purged for both groups after they have been written.
            await this.overrideService.PurgeStaleOneTimePersistableOverridesAsync(addedAndUpdatedOverrideModel, cancellationToken).ConfigureAwait(false);

            // purge duplicate stale actions
            await this.RunPurgeDuplicateStaleActionsAsync(addedAndUpdatedOverrideModel, cancellationToken).ConfigureAwait(false);

            // generate and update device state with one time override actions
            await this.ProcessActionsAsync(overrideRequestList, overridesAdded, overridesUpdated, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);

            // The total sums the raw override counts of all requests before deduplication. For
            // example, requests with 2 and 3 overrides give a total of 5, whatever faults were
            // recorded.
            return new BulkDeviceResponse<OverrideModel>(overrideRequestList.Sum(o => o.Overrides.Count), invalidOverridesList);
        }

        /// <inheritdoc/>
        public async Task<BulkDeviceResponse<OverrideModel>> ProcessDeleteOverrideAsync(OverrideRequest overrideRequest, CancellationToken cancellationToken)
        {
            // Deletion applies the same non-null and non-default identifier checks as processing.
            // It then passes the whole request to the override service without deduplicating or
            // validating the individual overrides.
            Ensure.That(overrideRequest, nameof(overrideRequest)).IsNotNull();
            Ensure.That(overrideRequest.DeviceState, nameof(overrideRequest.DeviceState)).IsNotNull();

            var tenantUuid = overrideRequest.DeviceState.TenantUuid;
            var enrollmentUserUuid = overrideRequest.DeviceState.EnrollmentUserUuid;
            var deviceUuid = overrideRequest.DeviceState.Uuid;

            Ensure.That(enrollmentUserUuid, nameof(enrollmentUserUuid)).IsNotDefault();
            Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
            Ensure.That(tenantUuid, nameof(tenantUuid)).IsNotDefault();

            return await this.overrideService.DeleteOverridesBulkAsync(overrideRequest, tenantUuid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the exact strings "REMOVE" and "INSTALL" get a specific reason, because the switch
        /// compares case-sensitively. Every other action type, such as BLOCK_OR_REMOVE or NO_OP,
        /// gets ReasonUndetermined.
        /// </summary>
        private static ActionStatusReason GetStatusReasonForOverride(string actionType)
        {
            return actionType switch
            {
                "REMOVE" => Entity.ActionStatusReason.ResourceRemovalRequired,
                "INSTALL" => Entity.ActionStatusReason.ResourceAssigned,
                _ => Entity.ActionStatusReason.ReasonUndetermined
            };
        }

        /// <summary>
        /// Purge duplicate stale actions.
        /// </summary>
        /// <param name="overrides">The overrides model.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task RunPurgeDuplicateStaleActionsAsync(IEnumerable<OverrideModel> overrides, CancellationToken cancellationToken)
        {
            // One filter entry is built per added or updated override. A device with several
            // overrides therefore appears several times in the filter list. Any failure is logged
            // and swallowed, so the bulk path still goes on to generate actions afterwards.
            try
            {
                var queryFilterAttributeModel = new List<QueryFilterAttributeModel>();
                foreach (var x in overrides)
                {
                    queryFilterAttributeModel.Add(new QueryFilterAttributeModel()
                    {
                        DeviceUuid = x.DeviceUuid,
                        TenantUuid = x.TenantUuid,
                        UserUuid = x.UserUuid
                    });
                }

                await this.actionService.PurgeDuplicateStaleActionsAsync(queryFilterAttributeModel, cancellationToken).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                this.logger.LogError(ex, "Error occurred while purging stale actions for overrides {@Overrides}", overrides);
            }
        }

        private async Task ProcessActionsAsync(OverrideRequest overrideRequest, IEnumerable<OverrideModel> overridesAdded, IEnumerable<OverrideModel> overridesUpdated, double reprocessActionTimeInterval, CancellationToken cancellationToken)
        {
            // Wraps the single request in a one-element array so that both public paths share the
            // same action-building logic.
            await this.ProcessActionsAsync(new[] { overrideRequest }, overridesAdded, overridesUpdated, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Each request receives only those added or updated overrides whose device, enrollment
        /// user and tenant all match its DeviceState. A request with no matching ONE_TIME override
        /// still gets an ActionRequest, with an empty Actions list.
        /// </summary>
        private async Task ProcessActionsAsync(IEnumerable<OverrideRequest> overrideRequests, IEnumerable<OverrideModel> overridesAdded, IEnumerable<OverrideModel> overridesUpdated, double reprocessActionTimeInterval, CancellationToken cancellationToken)
        {
            // Generate one time actions from overrides and update device states for the devices for which overrides are evaluated
            var actionRequests = overrideRequests.Select(r => new ActionRequest()
            {
                DeviceState = r.DeviceState,
                Actions = this.GetActions(overridesAdded.Concat(overridesUpdated).Where(x => x.DeviceUuid == r.DeviceState.Uuid && x.UserUuid == r.DeviceState.EnrollmentUserUuid && x.TenantUuid == r.DeviceState.TenantUuid).ToList())
            }).ToList();

            // All action requests go to the action service in one bulk call, together with the
            // caller's reprocess interval.
            await this.actionService.ProcessActionsBulkAsync(actionRequests, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// This function is used to group the overrides into new and existing overrides
        /// If the override already exists, it is added to the existing overrides
        /// Else, it is added to the new overrides.
        /// </summary>
        /// <param name="existingOverrideModel">Existing overrides</param>
        /// <param name="overrideRes">Overrides to be processed</param>
        /// <returns>The overrides added and updated in the system.</returns>
        private (ICollection<OverrideModel> overridesToBeAdded, ICollection<OverrideModel> overridesToBeUpdated) GroupOverrides(IEnumerable<OverrideModel> existingOverrideModel, OverrideModel overrideRes)
        {
            var overridesToBeAdded = new List<OverrideModel>();
            var overridesToBeUpdated = new List<OverrideModel>();

            // Matching against stored overrides uses IsOverrideMatching. Only new overrides get
            // CreatedTime and LastModifiedTime set to the current UTC time here. An override that
            // matches is passed on unchanged for update, so its timestamps are left as they
            // arrived.
            if (!existingOverrideModel.Any(x => x.IsOverrideMatching(overrideRes)))
            {
                overrideRes.CreatedTime = DateTime.UtcNow;
                overrideRes.LastModifiedTime = DateTime.UtcNow;
                overridesToBeAdded.Add(overrideRes);
                return (overridesToBeAdded, overridesToBeUpdated);
            }

            overridesToBeUpdated.Add(overrideRes);

            return (overridesToBeAdded, overridesToBeUpdated);
        }

        /// <summary>
        /// This method is used to process the overrides to be added.
        /// </summary>
        /// <param name="overridesToBeAdded"> List of overrides to be added.</param>
        /// <param name="tenantUuid"> The tenant Uuid.</param>
        /// <param name="cancellationToken"> cancellation Token.</param>
        /// <returns> Task.</returns>
        private async Task ProcessAddOverridesAsync(List<OverrideModel> overridesToBeAdded, Guid tenantUuid, CancellationToken cancellationToken)
        {
            // An empty list returns at once, so no save call is made when nothing is new.
            if (overridesToBeAdded.Count == 0)
            {
                return;
            }

            await this.overrideService.SaveAsync(overridesToBeAdded, tenantUuid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// This method is used to get distinct overrides with remove precedence.
        /// </summary>
        /// <param name="overrides"> The overrides.</param>
        /// <returns> Distinct overrides with remove precedence.</returns>
        private List<OverrideModel> GetDistinctOverridesWithRemovePrecedence(List<OverrideModel> overrides)
        {
            var filteredOverrides = new List<OverrideModel>();

            foreach (var overrideRes in overrides)
            {
                // Two overrides count as duplicates when they target the same resource, have the
                // same source type and source identifier (compared case-insensitively, with a
                // missing source treated as null), and have an equal version for that resource
                // type.
                var currentOverride = filteredOverrides.SingleOrDefault(x =>
                    x.IsForMatchingResource(overrideRes)
                    && string.Equals(x.Source?.Type, overrideRes.Source?.Type, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(x.Source?.SourceInfo?.Identifier,
                        overrideRes.Source?.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase)
                    && VersionHelper.Equals(x.Version, overrideRes.Version, true, x.ResourceType));

                // If no such resource exists in the filtered collection, then add the override to the filteredOverrides
                if (currentOverride == null)
                {
                    // The first occurrence is the instance kept. Later duplicates are never added
                    // themselves; they can only change the ActionType of this kept instance.
                    filteredOverrides.Add(overrideRes);
                    continue;
                }

                // If such resource exists in the filteredOverrides, but have different actionTypes, update the action type based on matching rules.
                if ((string.Equals(overrideRes.ActionType, "REMOVE", StringComparison.OrdinalIgnoreCase) && !string.Equals(currentOverride.ActionType, "BLOCK_OR_REMOVE", StringComparison.OrdinalIgnoreCase))
                    || string.Equals(overrideRes.ActionType, "BLOCK_OR_REMOVE", StringComparison.OrdinalIgnoreCase))
                {
                    // Precedence traced: if INSTALL is kept and a REMOVE follows, the kept action
                    // becomes REMOVE. A later BLOCK_OR_REMOVE always wins. A REMOVE arriving after
                    // BLOCK_OR_REMOVE leaves BLOCK_OR_REMOVE in place. An INSTALL or NO_OP
                    // arriving later never replaces anything. So INSTALL, REMOVE, BLOCK_OR_REMOVE
                    // ends as BLOCK_OR_REMOVE.
                    currentOverride.ActionType = overrideRes.ActionType;
                    this.logger.LogDebug("Updated filtered override: {@CurrentOverride}, Action Type to '{@ActionType}' as it matches another override in the request with that Action Type", currentOverride, overrideRes.ActionType);
                }
            }

            return filteredOverrides;
        }

        /// <summary>
        /// This method is used to get the action from overrides.
        /// </summary>
        /// <param name="overrides"> The overrides.</param>
        /// <returns> The actions.</returns>
        private List<ActionModel> GetActions(IEnumerable<OverrideModel> overrides)
        {
            // Only ONE_TIME overrides become actions; RULE and other types yield none. Each action
            // copies the override's identifiers, resource, action type, target and version. It
            // serializes Policy and MetaData to JSON and stores the source as a one-element JSON
            // list, or as an empty string when there is no source.
            return overrides
                .Where(overrideRes => overrideRes.OverrideType == OverrideType.ONE_TIME)
                .Select(overrideRes => new
                {
                    overrideRes,
                    statusReason = GetStatusReasonForOverride(overrideRes.ActionType)

                })
                .Select(a => new ActionModel()
                {
                    UserUuid = a.overrideRes.UserUuid,
                    DeviceUuid = a.overrideRes.DeviceUuid,
                    TenantUuid = a.overrideRes.TenantUuid,
                    ResourceUuid = a.overrideRes.ResourceUuid,
                    ResourceType = a.overrideRes.ResourceType,
                    ActionType = a.overrideRes.ActionType,
                    Target = a.overrideRes.Target,
                    Source = a.overrideRes.Source?.Type ?? string.Empty,
                    Sources = a.overrideRes.Source != null ? new List<Entity.Source> { a.overrideRes.Source }.ToJson() : string.Empty,
                    MetaData = JsonConvert.SerializeObject(UpsertKeyValueToMetaData(a.overrideRes, "IsGeneratedByOnetimeOverride", bool.TrueString).MetaData),
                    Version = a.overrideRes.Version,
                    Policy = JsonConvert.SerializeObject(a.overrideRes.Policy),
                    IsGeneratedByOnetimeOverride = true,
                    ActionCategory = ActionCategory.RESOURCE_ACTION,
                    StatusReasonDescription = $"{a.overrideRes.ActionType} action generated due to a system or admin change.",
                    StatusReason = a.statusReason
                }).ToList();
        }

        /// <summary>
        /// Upserts a key value to the meta data property of the override.
        /// </summary>
        /// <param name="override">The override.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>The override containing the upserted key value to MetaData.</returns>
        private OverrideModel UpsertKeyValueToMetaData(OverrideModel @override, string key, string value)
        {
            // A null override yields null without touching anything.
            if (@override == null)
            {
                return null;
            }

            // A missing MetaData dictionary is created first, so the indexer assignment below
            // cannot fail on null.
            if (@override.MetaData == null)
            {
                @override.MetaData = new Dictionary<string, string>();
            }

            // The indexer assignment overwrites an existing key instead of throwing, so repeated
            // calls leave a single entry. The change is made on the override object itself, which
            // is the same instance held in the added or updated list.
            @override.MetaData[key] = value;

            return @override;
        }

        /// <summary>
        /// Validate an override and return a bulk response fault if it's invalid
        /// </summary>
        /// <param name="override">The override to validate</param>
        /// <returns>If the override is valid, return null. Otherwise, return a bulk response fault</returns>
        private BulkResponseFault<OverrideModel> ValidateOverrideForProcessing(OverrideModel @override)
        {
            // Action types are checked against the table for the override's resource type. For
            // example, SCRIPTS only allows INSTALL, so a SCRIPTS REMOVE is rejected here. A
            // resource type missing from the table skips this check entirely.
            if (SupportedResourceTypeActions.ContainsKey(@override.ResourceType)
                && !SupportedResourceTypeActions[@override.ResourceType].Any(x => x.EqualsIgnoreCase(@override.ActionType)))
            {
                return new BulkResponseFault<OverrideModel>(@override, $"Override action {@override.ActionType} is not valid for resource type {@override.ResourceType}");
            }

            // An UNKNOWN override type is rejected even when its action is valid for the resource
            // type.
            if (@override.OverrideType == OverrideType.UNKNOWN)
            {
                return new BulkResponseFault<OverrideModel>(@override, "Override type UNKNOWN is not valid.");
            }

            // A REMOVE override that has a target needs no further checks
            if (string.Equals(@override.ActionType, "REMOVE", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(@override.Target))
            {
                // A REMOVE that has a target returns valid here, before the version and target
                // checks run. A REMOVE without a target falls through to those checks like any
                // other action.
                return null;
            }

            // RULE overrides are exempt from the version requirement. For example, a ONE_TIME
            // PROFILES INSTALL with a blank version is rejected, while a RULE with the same fields
            // passes this check.
            if (@override.OverrideType != OverrideType.RULE
                    && ResourceTypesWithVersion.Contains(@override.ResourceType) && string.IsNullOrWhiteSpace(@override.Version))
            {
                return new BulkResponseFault<OverrideModel>(@override, $"Override for Resource Type {@override.ResourceType} should have a non empty version.");
            }

            // APPS needs a target but not a version, because it is in the target set only.
            // TIME_WINDOW, UPDATE_POLICY and ALL are in neither set, so they need neither a
            // version nor a target.
            if (@override.OverrideType != OverrideType.RULE
                    && ResourceTypesWithTarget.Contains(@override.ResourceType) && string.IsNullOrWhiteSpace(@override.Target))
            {
                return new BulkResponseFault<OverrideModel>(@override, $"Override for Resource Type {@override.ResourceType} should have a non empty target.");
            }

            // A null result tells the callers that the override is valid and should be grouped for
            // add or update.
            return null;
        }
    }
}
