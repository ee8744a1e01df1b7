/*
 * Builds the desired-state response for a device check-in by combining entitlements, overrides,
 * pending actions, seeded resources and global overrides. Both public entry points funnel into
 * CalculateDesiredStateInformationAsync, which validates the device state, fetches seeded
 * resources and global overrides, and then calls FetchEntitlementsAsync. That method filters
 * overrides against the entitlements, strips resources that have REMOVE overrides unless remove
 * actions are requested in the response, and passes pending actions to
 * ComputeOverridenActionsAsync to turn them into resource actions. The resource-action helpers in
 * the file add at most one resource action per resource UUID, so the first one found for a
 * resource wins. Non-diagnostic calls finish by reporting device activity to the sampling
 * provider.
 */
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EntitlementResource = LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements.EntitlementResource;
using ResourceAction = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceAction;
using LanvaRen.UEM.DesiredStateManagement.Services.Entitlements;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Resource = LanvaRen.UEM.DesiredStateManagement.Entity.Resource;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Action = LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.DesiredStateManagement.Services.GlobalOverrides;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public class DesiredStateCalculator : IDesiredStateCalculator
    {
        private readonly IEntitlementService entitlementService;
        private readonly IOverrideService overrideService;
        private readonly IActionService actionService;
        private readonly ISeededResourcesRepository seededResourcesRepository;
        private readonly IDeviceSamplingProvider deviceSamplingProvider;
        private readonly IGlobalOverrideProvider globalOverrideProvider;
        private readonly ILogger<DesiredStateCalculator> logger;
        /// <summary>
        /// The constructor only stores its collaborators in fields; all computation happens per
        /// request, and no per-request state is kept in fields.
        /// </summary>
        public DesiredStateCalculator(IEntitlementService entitlementService, IOverrideService overrideService,
            IActionService actionService, ISeededResourcesRepository seededResourcesRepository,
            IDeviceSamplingProvider deviceSamplingProvider, IGlobalOverrideProvider globalOverrideProvider, ILogger<DesiredStateCalculator> logger)
        {
            this.entitlementService = entitlementService;
            this.overrideService = overrideService;
            this.actionService = actionService;
            this.seededResourcesRepository = seededResourcesRepository;
            this.deviceSamplingProvider = deviceSamplingProvider;
            this.globalOverrideProvider = globalOverrideProvider;
            this.logger = logger;
        }
        public async Task<ResourcesResponse> CalculateDesiredStateAsync(ResourceRequest resourcesRequest, CancellationToken cancellationToken)
        {
            // Forwards the three check-in flags as one tuple; without a diagnostic context the
            // helper reports device activity and returns a null diagnostic part, which is
            // discarded here.
            var result = await CalculateDesiredStateInformationAsync(resourcesRequest.DeviceState,
                resourcesRequest.ResourceTypes,
                diagnosticContext: null,
                cancellationToken,
                resourcesRequest.OverrideActionTarget,
                resourcesRequest.IncludeRemoveActionInResponse,
                (resourcesRequest.IsOfflineCheckIn, resourcesRequest.IsSimulatedCheckIn, resourcesRequest.IsNonDeviceCheckIn)
            ).ConfigureAwait(false);
            return result.resourceResponse;
        }

        public async Task<(ResourcesResponse, object)> CalculateDesiredStateWithDiagnosticAsync(
            DiagnosticResourceRequest diagnosticResourceRequest, CancellationToken cancellationToken)
        {
            // Simulated and non-device flags are passed as false, but the diagnostic path returns
            // before device sampling, so only the offline flag has any effect, through the
            // entitlement lookup. The whole tuple is returned, its second element being the
            // entitlement diagnostic object.
            var result = await CalculateDesiredStateInformationAsync(diagnosticResourceRequest.ResourcesRequest.DeviceState,
               diagnosticResourceRequest.ResourcesRequest.ResourceTypes,
               diagnosticResourceRequest.DiagnosticRequest,
               cancellationToken,
               diagnosticResourceRequest.ResourcesRequest.OverrideActionTarget,
               diagnosticResourceRequest.ResourcesRequest.IncludeRemoveActionInResponse,
               (diagnosticResourceRequest.ResourcesRequest.IsOfflineCheckIn, false, false)
               ).ConfigureAwait(false);
            return result;
        }

        private static IEnumerable<Resource> PopulateEntitlements(IEnumerable<Guid> resourcesToBeRemoved,
            KeyValuePair<ResourceType, IList<EntitlementResource>> entitlementKeyPair)
        {
            // Lazily maps one resource-type group of entitlements to Resource objects tagged with
            // the group's type, skipping any UUID in resourcesToBeRemoved; the caller materializes
            // it with AddRange. Example: an APPS group with UUIDs A and B and removal list [B]
            // yields a single APPS resource A.
            return entitlementKeyPair.Value
                .Where(p => !resourcesToBeRemoved.Contains(p.ResourceUuid))
                .Select(entitlement => new Resource
                {
                    Uuid = entitlement.ResourceUuid,
                    Type = entitlementKeyPair.Key,
                    Properties = entitlement.Properties,
                    AssignmentStatus = entitlement.AssignmentStatus,
                    SubResources = entitlement.SubResources
                });
        }

        /// <summary>
        /// Calculate the desired state for the given device state type and resource type
        /// </summary>
        /// <param name="deviceState">Entity containing enrollment user uuid and device uuid</param>
        /// <param name="typeofResources">Resources for which we have to calculate the desired state</param>
        /// <returns>Desired state of return types</returns>
        private async Task<(ResourcesResponse resourceResponse, object diagnosticResponse)> CalculateDesiredStateInformationAsync(DeviceStateEntity deviceState,
                      IReadOnlyCollection<ResourceType> typeofResources, DiagnosticRequest diagnosticContext, CancellationToken cancellationToken,
                      string overrideActionTarget = null, bool includeRemoveActionInResponse = false,
                      (bool isOfflineCheckIn, bool isSimulatedCheckIn, bool isNonDeviceCheckIn) checkinType = default)
        {
            //Validate input parameters
            Ensure.That(deviceState, nameof(deviceState)).IsNotNull();
            // Validation runs before any repository or service call, so a rejected request never
            // reaches seeded resources, entitlements or device sampling.
            Ensure.That(deviceState.Uuid, nameof(deviceState.Uuid)).IsNotEmpty();
            Ensure.That(deviceState.Segments).IsNotNull();
            // The default_attribute segment is read later for enrollment_date; system_information
            // must also be present even though this class does not read it itself.
            Ensure.That(deviceState.Segments["default_attribute"], "DefaultAttributes").IsNotNull();
            Ensure.That(deviceState.Segments["system_information"], "SystemInformation").IsNotNull();
            Ensure.That(typeofResources, nameof(typeofResources)).IsNotNull();
            // An empty resource type list is rejected, so the entitlement service always receives
            // at least one type.
            Ensure.That(typeofResources.Count, nameof(typeofResources.Count)).IsGt(0);

            // Seeded resources and global overrides are fetched independently of entitlements and
            // placed in the response unchanged.
            Dictionary<ResourceType, List<Entity.SeededResource>> seededResources = await seededResourcesRepository.FetchSeededResourcesForTheDeviceAsync(deviceState, cancellationToken).ConfigureAwait(false);

            List<GlobalOverrideEntity> globalOverride = await globalOverrideProvider.GetGlobalOverridesAsync(deviceState.Type, deviceState.TenantUuid, cancellationToken).ConfigureAwait(false);

            // The offline flag is the only part of checkinType that influences entitlement and
            // override computation; the other two flags only reach device sampling.
            var (entitlementsModel, overrides, diagnosticResponse) = await FetchEntitlementsAsync(deviceState, deviceState.TenantUuid,
                typeofResources, diagnosticContext, cancellationToken, overrideActionTarget, includeRemoveActionInResponse, checkinType.isOfflineCheckIn).ConfigureAwait(false);

            // SupportedTypes here is the entitlement service's own list, without the ALL type that
            // FetchEntitlementsAsync adds for the override lookup.
            var resourceResponse = new ResourcesResponse
            {
                Resources = entitlementsModel.EntitledResources,
                ResourceActions = entitlementsModel.ResourceActions,
                Token = entitlementsModel.Token,
                SeededResources = seededResources,
                Overrides = overrides ?? Enumerable.Empty<OverrideModel>(),
                GlobalOverrides = globalOverride,
                SupportedTypes = entitlementsModel.SupportedTypes,
                CustomerUuid = deviceState.CustomerUuid,
                ActionDefinition = Entity.ActionMetadata.ActionDefinition.Instance
            };


            // Diagnostic requests return here, so they never report device activity to the
            // sampling provider.
            if (diagnosticContext is not null)
            {
                return (resourceResponse, diagnosticResponse);
            }

            // DeviceSampling
            var currentTimestamp = DateTimeOffset.UtcNow;
            // LastSeenAt and LastCheckinAt share one timestamp; LastEntitlementEvalAt uses the
            // entitlement service's EvaluationTimestamp parsed with invariant culture, falling
            // back to that same current time when it is missing or unparsable, so it is always
            // set.
            var deviceActivityParameters = new DeviceActivityParameters
            {
                DeviceUuid = deviceState.Uuid,
                DeviceType = deviceState.Type,
                OfflineCheckinCall = checkinType.isOfflineCheckIn,
                LastSeenAt = currentTimestamp,
                LastCheckinAt = currentTimestamp,
                LastEntitlementEvalAt = DateTimeOffset.TryParse(entitlementsModel.EvaluationTimestamp, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsedEvaluationTimestamp)
                    ? parsedEvaluationTimestamp
                    : currentTimestamp,
                TenantUuid = deviceState.TenantUuid,
                SimulatedCheckInCall = checkinType.isSimulatedCheckIn,
                NonDeviceCheckInCall = checkinType.isNonDeviceCheckIn
            };

            // Activity is reported only after the response is fully built, and the response does
            // not depend on this call's result.
            deviceSamplingProvider.ReportDeviceActivityAsync(deviceActivityParameters, cancellationToken);

            // A null diagnostic part marks the non-diagnostic path.
            return (resourceResponse, null);
        }

        private async Task<(DeviceEntitlements entitlements, IEnumerable<OverrideModel> overrides, object diagnosticResponse)> FetchEntitlementsAsync(DeviceStateEntity deviceState,
            Guid tenantUuid,
            IReadOnlyCollection<ResourceType> typeofResources, DiagnosticRequest diagnosticContext, CancellationToken cancellationToken, string overrideActionTarget = null,
            bool includeRemoveActionInResponse = false, bool isOfflineCheckin = false)
        {
            var deviceEntitlements = new DeviceEntitlements();
            DiagnosticResponse diagnosticResponse = null;
            EntitlementResponse entitlementsResponse;
            // With a diagnostic context the entitlement service's diagnostic call is used instead;
            // its EntitlementResponse goes through the same processing below, so both paths derive
            // entitlements and actions the same way.
            if (diagnosticContext == null)
            {
                entitlementsResponse = await entitlementService.GetEntitlementsAsync(deviceState, typeofResources, cancellationToken, isOfflineCheckin).ConfigureAwait(false);
            }
            else
            {
                diagnosticResponse = await entitlementService.GetEntitlementDiagnosticAsync(deviceState, typeofResources, diagnosticContext, cancellationToken, isOfflineCheckin).ConfigureAwait(false);
                entitlementsResponse = diagnosticResponse.EntitlementResponse;
            }

            var supportedTypes = entitlementsResponse.SupportedTypes;
            // ALL is added to the type list used for the override query, so overrides aimed at
            // every type are returned too; the unextended list is what the response reports.
            if (!supportedTypes.Contains(ResourceType.ALL))
            {
                supportedTypes = supportedTypes.Union(new List<ResourceType> { ResourceType.ALL }).ToList();
            }

            // Enrollment date is read from the default_attribute segment with DateTime.MinValue as
            // the fallback, and passed to the override lookup together with device compliance.
            var enrollmentDate = deviceState.GetAttributeValue("default_attribute", DateTime.MinValue, "enrollment_date");
            var resourceOverrides = await overrideService.GetOverridesAsync(deviceState.EnrollmentUserUuid, deviceState.Uuid, tenantUuid, supportedTypes, cancellationToken, enrollmentDate, isDeviceCompliant: deviceState.IsCompliant).ConfigureAwait(false);
            // Filtering runs before the removal list is built, so only overrides that survive
            // FilterOverridesForEntitlements can strip resources.
            resourceOverrides = FilterOverridesForEntitlements(entitlementsResponse, resourceOverrides);
            logger.LogDebug("Entitlements and resource overrides: {@EntitlementsResponse}, {@ResourceOverrides}", entitlementsResponse, resourceOverrides);
            // When remove actions are to be included in the response, no resource is stripped and
            // removal is expressed through actions instead; otherwise every REMOVE override
            // (compared ignoring case) strips its resource UUID from the entitled resources.
            var resourcesToBeRemoved = includeRemoveActionInResponse ? new List<Guid>() : resourceOverrides.Where(p => p.ActionType.EqualsIgnoreCase("REMOVE"))
                .Select(r => r.ResourceUuid).ToList();
            var desiredEntitlements = new List<Resource>();

            // Entitlements are flattened across resource types into one list, in dictionary
            // enumeration order.
            foreach (var entitlementKeyPair in entitlementsResponse.Entitlements)
            {
                var res = PopulateEntitlements(resourcesToBeRemoved, entitlementKeyPair);
                desiredEntitlements.AddRange(res);
            }
            deviceEntitlements.EntitledResources = desiredEntitlements;
            // Actions are computed from the already-filtered entitlements; the removal list and
            // full entitlement response are passed as well so stripped resources can still receive
            // actions.
            deviceEntitlements.ResourceActions = (await ComputeOverridenActionsAsync(desiredEntitlements, resourcesToBeRemoved,
                entitlementsResponse, deviceState, tenantUuid, resourceOverrides, cancellationToken, (overrideActionTarget, includeRemoveActionInResponse)).ConfigureAwait(false)).ToList();
            deviceEntitlements.Token = entitlementsResponse.Token;
            deviceEntitlements.EvaluationTimestamp = entitlementsResponse.EvaluationTimestamp;
            deviceEntitlements.SupportedTypes = entitlementsResponse.SupportedTypes;
            // diagnosticResponse is assigned whenever diagnosticContext is non-null, so reading
            // EsDiagnostic here never meets a null response.
            object diagnosticResult = diagnosticContext != null ? diagnosticResponse.EsDiagnostic : null;
            return (deviceEntitlements, resourceOverrides, diagnosticResult);
        }

        /// <summary>
        /// Sorts overrides into sent and not-sent lists; branch order matters, for example an
        /// UNKNOWN-typed REMOVE override is dropped because the UNKNOWN check comes first.
        /// </summary>
        private IEnumerable<OverrideModel> FilterOverridesForEntitlements(EntitlementResponse entitlementsResponse, IEnumerable<OverrideModel> allOverrides)
        {
            var overridesToBeSent = new List<OverrideModel>();
            var overridesNotSent = new List<OverrideModel>();
            // Workflow entitlements are looked up once and merged into every per-type match, so an
            // override can also match a workflow's resources or sub-resources.
            var workflowEntitlements = entitlementsResponse.Entitlements.ContainsKey(ResourceType.WORKFLOWS) ? entitlementsResponse.Entitlements[ResourceType.WORKFLOWS] : new List<EntitlementResource>();
            foreach (var overrideModel in allOverrides)
            {
                if (overrideModel.ResourceType == ResourceType.UNKNOWN)
                {
                    overridesNotSent.Add(overrideModel);
                }
                else if (overrideModel.ResourceType == ResourceType.ALL || overrideModel.ActionType.EqualsIgnoreCase("REMOVE") ||
                    overrideModel.OverrideType == OverrideType.RULE && (overrideModel.ActionType.EqualsIgnoreCase("BLOCK_OR_REMOVE") || overrideModel.ActionType.EqualsIgnoreCase("NO_OP")))
                {
                    // Because && binds tighter than ||, the RULE requirement applies only to
                    // BLOCK_OR_REMOVE and NO_OP; ALL-typed and REMOVE overrides are sent
                    // regardless of override type or entitlement.
                    overridesToBeSent.Add(overrideModel);
                }
                else if (overrideModel.OverrideType == OverrideType.ONETIME_PERSISTABLE)
                {
                    // ONETIME_PERSISTABLE overrides skip the entitlement match entirely.
                    overridesToBeSent.Add(overrideModel);
                }
                else if (CheckForMatchingEntitlementForOverride(entitlementsResponse, workflowEntitlements, overrideModel))
                {
                    // Any other override is sent only if its resource appears in the entitlements
                    // of its own type or among workflow entitlements.
                    overridesToBeSent.Add(overrideModel);
                }
                else
                {
                    overridesNotSent.Add(overrideModel);
                }
            }

            // Dropped overrides are logged as one list at information level, even when the list is
            // empty.
            logger.LogInformation("Un-entitled overrides not being sent to device {@unEntitledOverrides}", overridesNotSent);
            return overridesToBeSent;
        }

        private bool MatchByResourceUuid(OverrideModel overrideModel, IEnumerable<EntitlementResource> resources)
        {
            // Matching uses the override's ResourceUuid, replaced by the parsed identifier value
            // when ResourceUuid is empty and the identifier is of type RESOURCE_UUID.
            var resourceUuid = overrideModel.ResourceUuid;
            if (resourceUuid == Guid.Empty
                && overrideModel.ResourceIdentifier is not null
                && overrideModel.ResourceIdentifier.Type == ResourceIdentifierType.RESOURCE_UUID
                && !Guid.TryParse(overrideModel.ResourceIdentifier.Value, out resourceUuid))
            {
                // An unparsable identifier value fails only this matcher; the caller still tries
                // the payload and bundle matchers.
                logger.LogWarning("{@Override} has a resourceUuid which is not of valid format", overrideModel);
                return false;
            }

            // A match on either a top-level entitlement or any of its sub-resources counts.
            return resources.Any(e => e.ResourceUuid == resourceUuid || e.SubResources != null && e.SubResources.Any(s => s.ResourceUuid == resourceUuid));
        }

        private bool MatchByPayloadType(OverrideModel overrideModel, IEnumerable<EntitlementResource> resources)
        {
            if (overrideModel.ResourceIdentifier is not null
                && overrideModel.ResourceIdentifier.Type == ResourceIdentifierType.PAYLOAD_TYPE
                && overrideModel.ResourceType != ResourceType.PROFILES)
            {
                // Rejection covers only PAYLOAD_TYPE identifiers on non-profile overrides;
                // overrides with other identifier types fall through to the property comparison
                // below.
                logger.LogWarning("{@Override} has a ResourceIdentifierType of Payload but ResourceType is not Profiles", overrideModel);
                return false;
            }

            // Compares the payload_types property of each resource and sub-resource with the
            // identifier value, ignoring case; the test is whole-string equality, not containment.
            return resources.Any(e =>
                (e.Properties.TryGetValue("payload_types", out var payload) && string.Equals(payload, overrideModel.ResourceIdentifier?.Value, StringComparison.OrdinalIgnoreCase))
                || (e.SubResources != null && e.SubResources.Any(s =>
                    s.Properties.TryGetValue("payload_types", out payload) && string.Equals(payload, overrideModel.ResourceIdentifier?.Value, StringComparison.OrdinalIgnoreCase))));
        }

        private bool MatchByBundleIdentifier(OverrideModel overrideModel, IEnumerable<EntitlementResource> resources)
        {
            if (overrideModel.ResourceIdentifier is not null
                && overrideModel.ResourceIdentifier.Type == ResourceIdentifierType.BUNDLE_IDENTIFIER
                && overrideModel.ResourceType != ResourceType.APPS)
            {
                // Rejects a bundle-identifier override whose resource type is not APPS; other
                // identifier types continue to the comparison.
                logger.LogWarning("{@Override} has a ResourceIdentifierType of BundleIdentifier but ResourceType is not APPS", overrideModel);
                return false;
            }

            // Same shape as the payload matcher, comparing the package_identifier property of
            // resources and sub-resources case-insensitively by whole-string equality.
            return resources.Any(e =>
                (e.Properties.TryGetValue("package_identifier", out var bundleIdentifier) && string.Equals(bundleIdentifier, overrideModel.ResourceIdentifier?.Value, StringComparison.OrdinalIgnoreCase))
                || (e.SubResources != null && e.SubResources.Any(s =>
                    s.Properties.TryGetValue("package_identifier", out bundleIdentifier) && string.Equals(bundleIdentifier, overrideModel.ResourceIdentifier?.Value, StringComparison.OrdinalIgnoreCase))));
        }

        private async Task<IEnumerable<ResourceAction>> ComputeOverridenActionsAsync(IEnumerable<Resource> desiredEntitlements,
            IEnumerable<Guid> resourcesToBeRemoved, EntitlementResponse entitlementsResponse, DeviceStateEntity deviceState,
            Guid tenantUuid, IEnumerable<OverrideModel> resourceOverrides, CancellationToken cancellationToken,
            (string overrideActionTarget, bool includeRemoveActionInResponse) optionalParams = default)
        {
            // Actions are fetched with three statuses and then narrowed: INITIALIZED and
            // IN_PROGRESS are kept, while a BLOCKED action survives only when its status reason is
            // NoOperation.
            var actions = (await actionService.GetActionsAsync(deviceState.EnrollmentUserUuid, deviceState.Uuid, tenantUuid, new List<ActionStatus> { ActionStatus.INITIALIZED, ActionStatus.IN_PROGRESS, ActionStatus.BLOCKED }, cancellationToken, optionalParams.overrideActionTarget).ConfigureAwait(false))
                .Where(a => a.Status == ActionStatus.INITIALIZED || a.Status == ActionStatus.IN_PROGRESS || a.StatusReason == ActionStatusReason.NoOperation).ToList();

            // This is a lazy query, evaluated again inside each predicate below that uses it.
            var onetimeOverrides = resourceOverrides.Where(x => x.OverrideType.Equals(OverrideType.ONE_TIME));
            // Remove onetime actions if actions for the given resource and actiontype not exist in overrides list with ONE_TIME type
            var newOnetimeActions = actions.Where(action => ResourceActionHelper.GetBoolValueForKey(action?.MetaData, "IsGeneratedByOnetimeOverride") && onetimeOverrides.Any(overrideModel => action.ResourceUuid.Equals(overrideModel.ResourceUuid) && action.ActionType.Equals(overrideModel.ActionType))).ToList();
            // Existing actions exclude every resource that already has a one-time action, keep the
            // first action per resource and action type, and drop one-time-generated actions
            // without a matching ONE_TIME override. Example: A (X, INSTALL, one-time, matched), B
            // (X, REMOVE), C (Y, INSTALL), D (Y, INSTALL) give one-time list [A] and existing [C],
            // so actions becomes [A, C].
            var existingActions = actions.Where(a => newOnetimeActions.All(newAction => newAction.ResourceUuid != a.ResourceUuid))
                                    .GroupBy(a => (a.ResourceUuid, a.ActionType))
                                    .Select(ag => ag.First())
                                    .Where(action => !ResourceActionHelper.GetBoolValueForKey(action?.MetaData, "IsGeneratedByOnetimeOverride") || onetimeOverrides.Any(overrideModel => action.ActionType.Equals(overrideModel.ActionType) && action.ResourceUuid.Equals(overrideModel.ResourceUuid))).ToList();

            // One-time actions come first, so FirstOrDefault lookups in ComputeResourceAction
            // prefer them over other actions for the same resource.
            newOnetimeActions.AddRange(existingActions);
            actions = newOnetimeActions;

            var resourceActions = ComputeResourceAction(desiredEntitlements, actions, optionalParams.includeRemoveActionInResponse);
            // Stripped resources are absent from desiredEntitlements, so their actions are built
            // here from the full entitlement response; the loop does nothing when remove actions
            // are included in the response, because the removal list is then empty.
            foreach (var resourceGuid in resourcesToBeRemoved)
            {
                var action = actions.FirstOrDefault(x => x.ResourceUuid == resourceGuid);
                // The action's own resource type selects the entitlement group; a missing group
                // skips the resource, and a missing entitlement leaves resourceAction null, which
                // UpdateResourceAction ignores.
                if (action != null && entitlementsResponse.Entitlements.TryGetValue(action.ResourceType, out var entitlementResources))
                {
                    var resource = entitlementResources.FirstOrDefault(x => x.ResourceUuid == action.ResourceUuid);
                    ResourceAction resourceAction = null;
                    if (resource != null)
                    {
                        resourceAction = GetResourceAction(action, resource.ResourceUuid, resource.Properties);
                    }
                    UpdateResourceAction(resourceAction, resourceActions);
                }
            }
            return resourceActions;
        }

        private void UpdateResourceAction(ResourceAction resourceAction, List<ResourceAction> existingResourceActions)
        {
            // Adds only non-null actions whose resource UUID is not yet present, so the first
            // resource action per UUID is kept.
            if (resourceAction != null && !existingResourceActions.Any(x => x.ResourceUuid == resourceAction.ResourceUuid))
            {
                existingResourceActions.Add(resourceAction);
            }
        }

        private List<ResourceAction> ComputeResourceAction(IEnumerable<Resource> desiredEntitlements,
            IEnumerable<Action.ActionModel> actions, bool includeRemoveActionInResponse = false)
        {
            // Builds at most one resource action per entitlement: its own action if one exists,
            // otherwise an action on one of its sub-resources.
            var resourceActions = new List<ResourceAction>();
            foreach (var entitlement in desiredEntitlements)
            {
                //Resource has action
                var action = actions.FirstOrDefault(x => x.ResourceUuid == entitlement.Uuid);
                // When the entitlement has its own action but GetResourceAction returns null, for
                // example on a version mismatch, sub-resource actions are not tried.
                if (action != null)
                {
                    var resourceAction = GetResourceAction(action, entitlement.Uuid, entitlement.Properties);
                    if (resourceAction != null && !resourceActions.Any(x => x.ResourceUuid == resourceAction.ResourceUuid))
                    {
                        resourceActions.Add(resourceAction);
                    }
                }
                //Resource or Sub Resource has action
                else
                {
                    // ComputeSubResourceAction appends to and returns the same list instance.
                    resourceActions = ComputeSubResourceAction(entitlement, actions, resourceActions);
                }
            }
            var removeActionForVisibilityToPayloadRules = Enumerable.Empty<Action.ActionModel>();
            // With remove actions included, REMOVE and BLOCK_OR_REMOVE actions (exact,
            // case-sensitive match) whose resource has no resource action yet are appended, marked
            // as generated by a one-time override. The query is lazy and runs inside
            // PopulateResourceActionsFromActionsModel, after resourceActions is complete.
            if (includeRemoveActionInResponse)
            {
                removeActionForVisibilityToPayloadRules = actions.Where(act => (act.ActionType == "REMOVE" || act.ActionType == "BLOCK_OR_REMOVE") && !resourceActions.Select(x => x.ResourceUuid).Contains(act.ResourceUuid)).Select(action =>
                {
                    action.IsGeneratedByOnetimeOverride = true;
                    return action;
                });
            }
            var removeActions = ResourceActionHelper.PopulateResourceActionsFromActionsModel(removeActionForVisibilityToPayloadRules);
            return resourceActions.Concat(removeActions).ToList();
        }

        private List<ResourceAction> ComputeSubResourceAction(Resource entitlement,
            IEnumerable<Action.ActionModel> actions, List<ResourceAction> resourceActions)
        {
            // A null SubResources gives an empty UUID list, so no action matches and First below
            // is only reached when sub-resources exist.
            var subResourceUuids = entitlement.SubResources?.Select(x => x.ResourceUuid).Distinct() ?? new List<Guid>();
            // The first action in list order touching any sub-resource wins; other sub-resources
            // of this entitlement get no action.
            var action = actions.FirstOrDefault(x => subResourceUuids.Contains(x.ResourceUuid));
            if (action != null)
            {
                var subResource = entitlement.SubResources.First(x => x.ResourceUuid == action.ResourceUuid);
                var resourceAction = GetResourceAction(action, subResource.ResourceUuid, subResource.Properties);
                UpdateResourceAction(resourceAction, resourceActions);
            }
            return resourceActions;
        }

        private ResourceAction GetResourceAction(Action.ActionModel action, Guid resourceUuid, IDictionary<string, string> resourceProperties)
        {
            ResourceAction resourceAction = null;
            // A resource without a version property never produces a resource action, because
            // everything below is gated on versionExists.
            bool versionExists = resourceProperties.TryGetValue("version", out string version);

            // Action metadata is a JSON object of string pairs, deserialized before the version
            // check.
            var metadata = string.IsNullOrEmpty(action.MetaData) ? null : JsonConvert.DeserializeObject<IDictionary<string, string>>(action.MetaData);

            version = version ?? string.Empty;
            // Only a match reported by VersionHelper.Equals, called with true and the APPS type,
            // yields an action; any other outcome returns null.
            if (versionExists)
            {
                // during action we compare ResourceAction object against entitlement object
                // entitlement param contains the version property against which the version of the resourceAction should be tested
                if (VersionHelper.Equals(version, action.Version, true, ResourceType.APPS))
                {
                    // Properties starts as the entitlement's own dictionary and is replaced by a
                    // new dictionary only when metadata is merged.
                    resourceAction = new ResourceAction(action.StatusReasonDescription ?? string.Empty)
                    {
                        ResourceUuid = resourceUuid,
                        Type = action.ResourceType,
                        Action = action.ActionType,
                        Properties = resourceProperties,
                        IsGeneratedByOnetimeOverride = true,
                        StatusReason = action.StatusReason
                    };

                    if (metadata != null && metadata.Count > 0)
                    {
                        // Metadata keys already present in the resource properties are dropped, so
                        // resource properties win and ToDictionary meets no duplicate keys.
                        // Example: properties {version, name=a} with metadata {name=b, extra=c}
                        // give {version, name=a, extra=c}.
                        var duplicateSettingGroupAndMetadata = from x in metadata
                                                               where resourceAction.Properties.Keys.Contains(x.Key)
                                                               select x;

                        if (duplicateSettingGroupAndMetadata.Any())
                        {
                            logger.LogDebug("Duplicate data between ResourceAction property and Metadata are {@DuplicateData} ", duplicateSettingGroupAndMetadata);
                        }

                        resourceAction.Properties =
                            resourceAction.Properties
                                .Concat(metadata.Except(duplicateSettingGroupAndMetadata))
                                .ToDictionary(x => x.Key, x => x.Value);
                    }
                }
            }

            if (resourceAction is not null)
            {
                // Sources defaults to one Source built from action.Source and is replaced by the
                // JSON list in action.Sources when that parses; a JsonException keeps the default.
                resourceAction.Sources = new List<Source>() { new Source { Type = action.Source } };
                if (!string.IsNullOrWhiteSpace(action.Sources))
                {
                    try
                    {
                        resourceAction.Sources = JsonConvert.DeserializeObject<List<Source>>(action.Sources);
                    }
                    catch (JsonException) { } //No op, continue with only source type for resource action
                }
            }

            return resourceAction;
        }

        private bool CheckForMatchingEntitlementForOverride(EntitlementResponse entitlementsResponse, IList<EntitlementResource> workflowEntitlements, OverrideModel overrideModel)
        {
            // Entitlements of the override's type are merged with workflow entitlements via Union,
            // which drops entries that compare equal.
            var resourceEntitlements = entitlementsResponse.Entitlements.ContainsKey(overrideModel.ResourceType) ? entitlementsResponse.Entitlements[overrideModel.ResourceType] : new List<EntitlementResource>();
            var mergedResourceEntitlements = resourceEntitlements.Union(workflowEntitlements);

            // Matchers run in order resource UUID, payload type, bundle identifier; the first
            // success returns true.
            if (MatchByResourceUuid(overrideModel, mergedResourceEntitlements))
            {
                return true;
            }

            if (MatchByPayloadType(overrideModel, mergedResourceEntitlements))
            {
                return true;
            }

            if (MatchByBundleIdentifier(overrideModel, mergedResourceEntitlements))
            {
                return true;
            }

            return false;
        }
    }
}
