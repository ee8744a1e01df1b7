/*
 * Turns the service's desired-resource lists and action models into schema-registry message
 * objects for a device. ToDeviceDesiredResourcesSchema builds one schema entry per resource in two
 * passes: it first fills base fields from the resource and its property bag, then overlays
 * entitlement metadata taken from a fixed list of keys. ToDeviceActionSchema builds a DeviceAction
 * the same way, parsing its sources from JSON and reading its metadata as a dictionary. Both paths
 * share ResolveVersion, which drops the version for some app types. The only static state is the
 * read-only key list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using EntityNs = LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Globalization;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    public static class DsmKafkaEventsExtension
    {
        /// <summary>
        /// Identity fields are copied straight from the context. Each evaluated type is mapped on
        /// its own, so the list follows the set's enumeration order, not any sorted order. When
        /// logger is null, the missing-metadata errors raised during mapping are silently skipped.
        /// </summary>
        public static DeviceDesiredResources ToDeviceDesiredResourcesSchema(this List<DesiredResource> resources, DrlDeviceContext context, ImmutableHashSet<ResourceType> evaluatedResourceTypes, ILogger logger = null)
        {
            return new DeviceDesiredResources
            {
                ChannelUuid = context.ChannelUuid,
                DeviceUuid = context.DeviceUuid,
                TenantUuid = context.TenantUuid,
                CustomerUuid = context.CustomerUuid,
                UserUuid = context.UserUuid,
                DesiredResources = MapToDesiredResourcesSchema(resources, context.DeviceUuid, logger),
                EvaluatedResourceTypes = evaluatedResourceTypes.Select(type => ResourceTypeMapper.MapToSupportedResourceType(type)).ToList()
            };
        }

        /// <summary>
        /// The tenant check throws ArgumentException while the object initializer runs, so a
        /// missing tenant stops the mapping before the source JSON is parsed. Null metadata is
        /// treated as an empty dictionary for both the identifier and the version.
        /// </summary>
        public static DeviceAction ToDeviceActionSchema(this ActionModel action, Guid channelUuid, Guid? customerUuid)
        {
            DeviceAction deviceAction = new()
            {
                ChannelUuid = channelUuid,
                DeviceUuid = action.DeviceUuid,
                TenantUuid = action.TenantUuid ?? throw new ArgumentException("Tenant uuid is missing."),
                CustomerUuid = customerUuid,
                UserUuid = action.UserUuid,
                ResourceUuid = action.ResourceUuid,
                ResourceType = ResourceTypeMapper.MapToSupportedResourceType(action.ResourceType),
                Action = action.ActionType,
                Sources = MapToDeviceActionSource(action.Sources),
                ResourceIdentifier = ResourceIdentifierResolver.Resolve(action.MetaData?.ToDictionary() ?? new Dictionary<string, string>(), action.ResourceType),
                Target = action.Target,
                Version = GetVersionForAction(action),
                Status = ActionStatusMapper.ToSupportedDeviceActionStatusStatus(action.Status),
                LastModifiedAt = DateTime.SpecifyKind(action.LastModifiedTime, DateTimeKind.Utc),
                StatusReason = ActionStatusReasonMapper.ToSupportedDeviceActionStatusReason(action.StatusReason),
                StatusReasonDescription = action.StatusReasonDescription
            };

            return deviceAction;
        }

        /// <summary>
        /// The version becomes null only for APPS resources whose type key names a PUBLIC,
        /// PURCHASED or EXTERNAL app; every other case returns the version unchanged. For example,
        /// APPS with application_type "public" returns null, and PROFILES with any properties
        /// returns the version as is.
        /// </summary>
        internal static string ResolveVersion(ResourceType resourceType, IDictionary<string, string> properties, string version)
        {
            if (resourceType == ResourceType.APPS && properties != null)
            {
                string applicationSourceType = null;
                // TryGetValue leaves the out value null when the key is missing.
                // application_source_type is read only when application_type is missing or blank,
                // so a non-blank application_type wins even if it matches none of the names.
                properties.TryGetValue("application_type", out applicationSourceType);
                if (string.IsNullOrWhiteSpace(applicationSourceType))
                {
                    properties.TryGetValue("application_source_type", out applicationSourceType);
                }

                // The comparison ignores case and checks against enum member names from two
                // different enums. For example, "External" matches ApplicationSourceType.EXTERNAL
                // even though the other two names come from ApplicationType.
                if (!string.IsNullOrWhiteSpace(applicationSourceType) &&
                    (string.Equals(applicationSourceType, ApplicationType.PUBLIC.ToString(), StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(applicationSourceType, ApplicationType.PURCHASED.ToString(), StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(applicationSourceType, ApplicationSourceType.EXTERNAL.ToString(), StringComparison.OrdinalIgnoreCase)))
                {
                    return null;
                }
            }

            return version;
        }
        /// <summary>
        /// Produces exactly one output per input, in the input's order. A null list makes
        /// Enumerable.Select throw ArgumentNullException.
        /// </summary>
        private static List<DeviceDesiredResource> MapToDesiredResourcesSchema(List<DesiredResource> desiredResources, Guid deviceUuid, ILogger logger)
        {
            return desiredResources.Select(resource =>
            {
                // ResourceName, AssignmentType and DesiredApplicationParameters set here are only
                // first values. The metadata overlay that runs next can replace or merge into
                // them.
                var deviceDesiredResource = new DeviceDesiredResource
                {
                    ResourceUuid = resource.Uuid,
                    Sources = ToSourcesSchema(resource),
                    ResourceIdentifier = ResourceIdentifierResolver.Resolve(resource.Properties, resource.Type),
                    Target = TryGetValue(resource.Properties, "target"),
                    Type = ResourceTypeMapper.MapToSupportedResourceType(resource.Type),
                    Version = GetVersionForResource(resource),
                    ActionType = GetActionTypeForResource(resource),
                    DesiredApplicationParameters = GetDesiredApplicationParameters(resource),
                    ResourceName = GetResourceNameForResource(resource),
                    AssignmentType = GetAssignmentTypeForResource(resource)
                };

                // Map entitlement metadata (EntitlementStatus and ResourceManagedByOrganizationGroupUuid) if available
                MapEntitlementMetadataToSchema(resource, deviceDesiredResource, deviceUuid, logger);

                return deviceDesiredResource;
            }).ToList();
        }

        private static string GetVersionForResource(DesiredResource resource)
        {
            return ResolveVersion(resource.Type, resource.Properties, resource.Version);
        }

        private static string GetVersionForAction(ActionModel action)
        {
            var metadata = action.MetaData?.ToDictionary() ?? new Dictionary<string, string>();
            return ResolveVersion(action.ResourceType, metadata, action.Version);
        }

        /// <summary>
        /// Normalises the action type to upper case using invariant culture, so "install" becomes
        /// "INSTALL". Null or whitespace gives an empty string rather than null.
        /// </summary>
        private static string GetActionTypeForResource(DesiredResource resource)
        {
            var actionType = resource.ActionType;
            if (!string.IsNullOrWhiteSpace(actionType))
            {
                return actionType.ToUpperInvariant();
            }

            return string.Empty;
        }

        /// <summary>
        /// For null ActionSources, `?.Length == 0` is false, so the code falls through. The
        /// `?.Select` then yields null and the trailing `??` turns it into an empty list. Null and
        /// empty arrays therefore both give an empty list.
        /// </summary>
        private static List<DeviceDesiredResourceSource> ToSourcesSchema(DesiredResource resource)
        {
            if (resource.ActionSources?.Length == 0)
                return new List<DeviceDesiredResourceSource>();

            return resource.ActionSources?.Select(actionSource =>
            {
                var source = actionSource.Source;

                // A missing SourceInfo becomes empty strings for name, tag and identifier, not
                // nulls.
                return new DeviceDesiredResourceSource
                {
                    Source = new DesiredResourceSource
                    {
                        Component = source.Type,
                        Name = source.SourceInfo?.Name ?? string.Empty,
                        Tag = source.SourceInfo?.Tag ?? string.Empty,
                        Identifier = source.SourceInfo?.Identifier ?? string.Empty
                    },
                    ActionType = actionSource.ActionType
                };
            })
                .ToList() ?? new List<DeviceDesiredResourceSource>();
        }

        /// <summary>
        /// Returns an empty string when the bag is null or the key is missing. A key that is
        /// present with a null value returns null.
        /// </summary>
        private static string TryGetValue(IDictionary<string, string> propertyBag, string key)
        {
            return propertyBag != null && propertyBag.TryGetValue(key, out var value) ? value : string.Empty;
        }

        /// <summary>
        /// The action's sources arrive as a JSON array of Source objects. A JSON literal null
        /// deserializes to null and ends up as an empty list, while malformed JSON makes Json.NET
        /// throw.
        /// </summary>
        private static List<DeviceActionSource> MapToDeviceActionSource(string actionSources)
        {
            return JsonConvert.DeserializeObject<List<Source>>(actionSources)?.Select(source =>
            {
                return new DeviceActionSource()
                {
                    Name = source.SourceInfo?.Name ?? string.Empty,
                    Identifier = source.SourceInfo?.Identifier ?? string.Empty,
                    Tag = source.SourceInfo?.Tag ?? string.Empty,
                    Component = source.Type?.ToString() ?? string.Empty
                };
            }).ToList() ?? new List<DeviceActionSource>();
        }

        /// <summary>
        /// Copies only the three fields the entity carries. The method returns null when there is
        /// no parameter, and the app metadata overlay may still create the object later.
        /// </summary>
        private static EntityNs.DesiredApplicationParameters GetDesiredApplicationParameters(DesiredResource resource)
        {
            if (resource.DesiredApplicationParameter != null)
            {
                return new EntityNs.DesiredApplicationParameters
                {
                    DeploymentMode = resource.DesiredApplicationParameter.DeploymentMode,
                    IsBackupPrevented = resource.DesiredApplicationParameter.IsBackupPrevented,
                    IsRemovedOnUnenroll = resource.DesiredApplicationParameter.IsRemovedOnUnenroll
                };
            }
            return null;
        }

        /// <summary>
        /// Provisioning products take their name from "resource_name" and every other type from
        /// "display_name". Either name is replaced later if the metadata holds "resource_name".
        /// </summary>
        private static string GetResourceNameForResource(DesiredResource resource)
        {
            return resource.Type == ResourceType.PROVISIONING_PRODUCT
                ? TryGetValue(resource.Properties, "resource_name")
                : TryGetValue(resource.Properties, "display_name");
        }

        /// <summary>
        /// Provisioning products read their assignment from "deployment_mode", and all other types
        /// read "assignment_type". Parsing ignores case. A missing, blank or unparsable value gives
        /// Unknown, never null.
        /// </summary>
        private static EntityNs.SupportedResourceAssignmentType GetAssignmentTypeForResource(DesiredResource resource)
        {
            if (resource?.Properties == null)
                return EntityNs.SupportedResourceAssignmentType.Unknown;

            if (resource.Type == ResourceType.PROVISIONING_PRODUCT)
            {
                if (resource.Properties.TryGetValue("deployment_mode", out var deploymentMode) &&
                    !string.IsNullOrWhiteSpace(deploymentMode) &&
                    Enum.TryParse<EntityNs.SupportedResourceAssignmentType>(deploymentMode, true, out var parsedDeploymentMode))
                {
                    return parsedDeploymentMode;
                }

                return EntityNs.SupportedResourceAssignmentType.Unknown;
            }

            if (!resource.Properties.TryGetValue("assignment_type", out var assignmentTypeString) ||
                string.IsNullOrWhiteSpace(assignmentTypeString))
            {
                return EntityNs.SupportedResourceAssignmentType.Unknown;
            }

            return Enum.TryParse<EntityNs.SupportedResourceAssignmentType>(assignmentTypeString, true, out var assignmentType)
                ? assignmentType
                : EntityNs.SupportedResourceAssignmentType.Unknown;
        }

        /// <summary>
        /// Copies the known DRL metadata keys from the resource properties (RESOURCE_METADATA) into a new dictionary.
        /// </summary>
        private static Dictionary<string, string> CopyDrlMetadataFromProperties(IDictionary<string, string> properties)
        {
            // Keeps only keys listed in DrlMetadataKeys and uses the dictionary's own key
            // comparison. An empty result tells the caller to skip the whole overlay.
            var result = new Dictionary<string, string>();
            if (properties == null || properties.Count == 0)
                return result;

            foreach (var key in DrlMetadataKeys)
            {
                if (properties.TryGetValue(key, out var value))
                    result[key] = value;
            }

            return result;
        }

        /// <summary>
        /// The allow-list for the metadata overlay. A metadata key that the mapping methods read
        /// has no effect unless it is also listed here.
        /// </summary>
        private static readonly string[] DrlMetadataKeys =
        [
            "entitlement_status",
            "phase_deployment_is_deferred",
            "resource_managed_by_organization_group_uuid",
            "resource_version_identifier",
            "resource_version",
            "resource_sub_type",
            "resource_source_type",
            "resource_name",
            "assignment_type",
            "is_resource_backup_prevented",
            "is_resource_removed_on_unenroll",
            "resource_effective_date",
            "resource_target",
            "resource_context",
            "phase_uuid",
            "phase_name"
        ];

        /// <summary>
        /// Maps entitlement metadata (EntitlementStatus and ResourceManagedByOrganizationGroupUuid) to the schema message.
        /// </summary>
        private static void MapEntitlementMetadataToSchema(DesiredResource resource, DeviceDesiredResource deviceResource, Guid deviceUuid, ILogger logger)
        {
            // Returning early here means a resource with none of the listed keys gets no overlay
            // and logs no errors, even though entitlement status and organization group would
            // otherwise be logged as missing.
            var metadata = CopyDrlMetadataFromProperties(resource.Properties);
            if (metadata.Count == 0)
                return;

            // The core fields run first, then profile, phase and app parameters. Only the app step
            // reads a value that the earlier base mapping set, so that step must run after the
            // initializer.
            MapEntitlementMetadataCoreFields(resource, deviceResource, metadata, deviceUuid, logger);
            MapEntitlementMetadataProfile(resource, deviceResource, metadata);
            MapEntitlementMetadataPhaseDeployment(deviceResource, metadata);
            MapEntitlementMetadataDesiredApplicationParameters(resource, deviceResource, metadata);
        }

        /// <summary>
        /// Parses the common resource metadata fields (entitlement status, managed-by OG, sub-type, name, assignment type).
        /// </summary>
        private static void MapEntitlementMetadataCoreFields(DesiredResource resource, DeviceDesiredResource deviceResource, Dictionary<string, string> metadata, Guid deviceUuid, ILogger logger)
        {
            // A missing or empty status is logged as an error and the field stays unset. Any other
            // text is parsed, and unrecognised text becomes UNKNOWN.
            if (metadata.TryGetValue("entitlement_status", out var entitlementStatusString) && !string.IsNullOrEmpty(entitlementStatusString))
            {
                deviceResource.EntitlementStatus = ParseEntitlementStatus(entitlementStatusString);
            }
            else
            {
                logger?.LogError("EntitlementStatus is missing or null for device {DeviceUuid}, resource {ResourceUuid} of type {ResourceType}. DRL field will not be set.",
                    deviceUuid,
                    resource.Uuid,
                    resource.Type);
            }

            // The value must parse as a Guid and must not be Guid.Empty. Any failure logs the raw
            // string and leaves the field unset.
            if (metadata.TryGetValue("resource_managed_by_organization_group_uuid", out var managedByOgUuidString)
                && !string.IsNullOrEmpty(managedByOgUuidString)
                && Guid.TryParse(managedByOgUuidString, out var managedByOgUuid)
                && managedByOgUuid != Guid.Empty)
            {
                deviceResource.ResourceManagedByOrganizationGroupUuid = managedByOgUuid;
            }
            else
            {
                logger?.LogError(
                    "ResourceOrganizationGroupUuid is missing, null, or invalid for device {DeviceUuid}, resource {ResourceUuid} of type {ResourceType}. Value: '{ManagedByOgUuid}'. DRL field will not be set.",
                    deviceUuid,
                    resource.Uuid,
                    resource.Type,
                    managedByOgUuidString);
            }

            // "resource_sub_type" is preferred whenever the key exists, even if its value cannot
            // be parsed. In that case "resource_source_type" is not tried and ResourceSubType
            // stays unset.
            var resourceSubTypeJsonKey = metadata.ContainsKey("resource_sub_type") ? "resource_sub_type" : "resource_source_type";

            if (metadata.TryGetValue(resourceSubTypeJsonKey, out var resourceSubTypeString) &&
                Enum.TryParse<DeviceDesiredResourceResourceSubType>(resourceSubTypeString, ignoreCase: true, out var parsedResourceSubType))
            {
                deviceResource.ResourceSubType = parsedResourceSubType;
            }

            // This replaces the name from the base mapping, even with an empty string.
            if (metadata.TryGetValue("resource_name", out var resourceNameString))
            {
                deviceResource.ResourceName = resourceNameString;
            }

            // This replaces the base assignment type even for provisioning products, whose base
            // value came from "deployment_mode". An unparsable or empty string sets null instead
            // of keeping the earlier value.
            if (metadata.TryGetValue("assignment_type", out var assignmentTypeString))
            {
                deviceResource.AssignmentType = ParseAssignmentType(assignmentTypeString);
            }
        }

        /// <summary>
        /// Sets the profile-specific parameters (resource target and resource context) when present, for Profile resources.
        /// </summary>
        private static void MapEntitlementMetadataProfile(DesiredResource resource, DeviceDesiredResource deviceResource, Dictionary<string, string> metadata)
        {
            // Profile parameters apply only to PROFILES. Any DesiredProfileParameters already set
            // stays unless at least one parameter parses.
            if (resource.Type != ResourceType.PROFILES)
                return;

            var desiredProfileParameters = MapDesiredProfileParameters(metadata);
            if (desiredProfileParameters != null)
            {
                deviceResource.DesiredProfileParameters = desiredProfileParameters;
            }
        }

        /// <summary>
        /// Sets the phase deployment details (phase UUID and phase name) when present.
        /// </summary>
        private static void MapEntitlementMetadataPhaseDeployment(DeviceDesiredResource deviceResource, Dictionary<string, string> metadata)
        {
            var phaseDeployment = MapPhaseDeployment(metadata);
            if (phaseDeployment != null)
            {
                deviceResource.PhaseDeployment = phaseDeployment;
            }
        }

        /// <summary>
        /// Sets the desired application parameters (effective date, backup prevented, removed on unenroll) for Apps resources,
        /// when present in resource metadata.
        /// </summary>
        private static void MapEntitlementMetadataDesiredApplicationParameters(DesiredResource resource, DeviceDesiredResource deviceResource, Dictionary<string, string> metadata)
        {
            // Only APPS resources are merged here. Each parsed value replaces its field, and a
            // missing or unparsable value keeps what the base mapping set. For example, with a
            // base IsBackupPrevented of true, the metadata value "false" sets false, while "no"
            // fails bool.TryParse and leaves it true.
            if (resource.Type != ResourceType.APPS)
                return;

            var hasEffectiveDate = metadata.ContainsKey("resource_effective_date");
            var hasBackupPrevented = metadata.ContainsKey("is_resource_backup_prevented");
            var hasRemovedOnUnenroll = metadata.ContainsKey("is_resource_removed_on_unenroll");

            // Exits when none of the three keys exists, so a resource without them keeps a null
            // parameter object.
            if (!hasEffectiveDate && !hasBackupPrevented && !hasRemovedOnUnenroll)
                return;

            DateTimeOffset? resourceEffectiveAt = null;
            // The date is parsed with invariant culture. Text with no offset is read using the
            // local offset because DateTimeStyles.None is passed.
            if (metadata.TryGetValue("resource_effective_date", out var rsrcEffDateString) &&
                DateTimeOffset.TryParse(rsrcEffDateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var rsrcEffDate))
            {
                resourceEffectiveAt = rsrcEffDate;
            }

            bool? isBackupPrevented = null;
            if (metadata.TryGetValue("is_resource_backup_prevented", out var resourceIsBackupPreventedString) &&
                bool.TryParse(resourceIsBackupPreventedString, out var resourceIsBackupPreventedValue))
            {
                isBackupPrevented = resourceIsBackupPreventedValue;
            }

            bool? isRemovedOnUnenroll = null;
            if (metadata.TryGetValue("is_resource_removed_on_unenroll", out var resIsRemovedOnUnenrollString) &&
                bool.TryParse(resIsRemovedOnUnenrollString, out var resIsRemovedOnUnenroll))
            {
                isRemovedOnUnenroll = resIsRemovedOnUnenroll;
            }

            // A new parameter object is created only when at least one value parsed, so keys
            // present with only bad values never add an empty object.
            if (resourceEffectiveAt.HasValue || isBackupPrevented.HasValue || isRemovedOnUnenroll.HasValue)
            {
                var desiredApplicationParameters = deviceResource.DesiredApplicationParameters;
                if (desiredApplicationParameters == null)
                {
                    desiredApplicationParameters = new EntityNs.DesiredApplicationParameters();
                    deviceResource.DesiredApplicationParameters = desiredApplicationParameters;
                }

                desiredApplicationParameters.ResourceEffectiveAt = resourceEffectiveAt ?? desiredApplicationParameters.ResourceEffectiveAt;
                desiredApplicationParameters.IsBackupPrevented = isBackupPrevented ?? desiredApplicationParameters.IsBackupPrevented;
                desiredApplicationParameters.IsRemovedOnUnenroll = isRemovedOnUnenroll ?? desiredApplicationParameters.IsRemovedOnUnenroll;
            }
        }

        /// <summary>
        /// Parses entitlement status string to schema enum.
        /// </summary>
        private static SupportedDeviceDesiredResourceEntitlementStatus? ParseEntitlementStatus(string status)
        {
            // "ASSIGNED_WITH_CONFLICT" and "DEFERRED" both map to ASSIGNED, and any other text
            // maps to UNKNOWN. Matching ignores case, so "deferred" also gives ASSIGNED. The only
            // caller passes non-empty text, so the null branch is not reached from there.
            if (string.IsNullOrEmpty(status))
                return null;

            return status.ToUpperInvariant() switch
            {
                "ASSIGNED" => SupportedDeviceDesiredResourceEntitlementStatus.ASSIGNED,
                "ASSIGNED_WITH_CONFLICT" => SupportedDeviceDesiredResourceEntitlementStatus.ASSIGNED,
                "CONFLICTED" => SupportedDeviceDesiredResourceEntitlementStatus.CONFLICTED,
                "DEFERRED" => SupportedDeviceDesiredResourceEntitlementStatus.ASSIGNED,
                _ => SupportedDeviceDesiredResourceEntitlementStatus.UNKNOWN
            };
        }

        /// <summary>
        /// Parses assignment type string to schema enum.
        /// </summary>
        private static EntityNs.SupportedResourceAssignmentType? ParseAssignmentType(string assignmentType)
        {
            // Returns null instead of Unknown on failure, unlike GetAssignmentTypeForResource.
            // This lets the caller tell a parse failure apart from a parsed value.
            if (string.IsNullOrEmpty(assignmentType))
                return null;

            if (Enum.TryParse<EntityNs.SupportedResourceAssignmentType>(assignmentType, true, out var result))
                return result;

            return null;
        }

        /// <summary>
        /// Builds desired profile parameters (resource target and resource context) from resource metadata, when present.
        /// </summary>
        private static EntityNs.DesiredProfileParameters MapDesiredProfileParameters(Dictionary<string, string> metadata)
        {
            // hasAny tracks whether either field parsed. A null return tells the caller to leave
            // the existing parameters as they are.
            var dp = new EntityNs.DesiredProfileParameters();
            bool hasAny = false;

            if (metadata.TryGetValue("resource_target", out var resourceTargetString))
            {
                var resourceTarget = ParseResourceTarget(resourceTargetString);
                if (resourceTarget.HasValue)
                {
                    dp.ResourceTarget = resourceTarget.Value;
                    hasAny = true;
                }
            }

            // The context is parsed as an enum name ignoring case. A failed parse leaves the
            // property at its default.
            if (metadata.TryGetValue("resource_context", out var resourceContextString) &&
                Enum.TryParse<EntityNs.SupportedDesiredProfileParametersResourceContext>(resourceContextString, true, out var resourceContext))
            {
                dp.ResourceContext = resourceContext;
                hasAny = true;
            }

            return hasAny ? dp : null;
        }

        /// <summary>
        /// Builds device desired resource phase deployment (uuid and name) from resource metadata, when present.
        /// </summary>
        private static DeviceDesiredResourcePhaseDeployment MapPhaseDeployment(Dictionary<string, string> metadata)
        {
            // A phase is produced only when "phase_uuid" is a valid Guid other than Guid.Empty and
            // "phase_name" is non-empty. Otherwise the method returns null and the existing
            // PhaseDeployment is kept.
            if (!metadata.TryGetValue("phase_uuid", out var phaseUuidString))
                return null;

            if (string.IsNullOrEmpty(phaseUuidString) || !Guid.TryParse(phaseUuidString, out var phaseUuid) || phaseUuid == Guid.Empty)
                return null;

            if (!metadata.TryGetValue("phase_name", out var phaseName) || string.IsNullOrEmpty(phaseName))
                return null;

            var phaseDeployment = new DeviceDesiredResourcePhaseDeployment { PhaseUuid = phaseUuid, PhaseName = phaseName };

            // IsDeferred is set only when the text parses as a boolean. Otherwise it stays at the
            // object's default.
            if (metadata.TryGetValue("phase_deployment_is_deferred", out var isDeferredString) &&
                bool.TryParse(isDeferredString, out var isDeferred))
            {
                phaseDeployment.IsDeferred = isDeferred;
            }

            return phaseDeployment;
        }

        /// <summary>
        /// Parses resource target string - AGENT, NATIVE_CLIENT (or NATIVECLIENT), BOTH.
        /// </summary>
        private static EntityNs.SupportedDesiredProfileParametersResourceTarget? ParseResourceTarget(string value)
        {
            // Matching ignores case and accepts the native client value with or without an
            // underscore, so "native_client" and "NativeClient" both give NATIVE_CLIENT. Unknown
            // text returns null, and the caller then sets no target.
            if (string.IsNullOrEmpty(value))
                return null;

            return value.ToUpperInvariant() switch
            {
                "AGENT" => EntityNs.SupportedDesiredProfileParametersResourceTarget.AGENT,
                "NATIVECLIENT" or "NATIVE_CLIENT" => EntityNs.SupportedDesiredProfileParametersResourceTarget.NATIVE_CLIENT,
                "BOTH" => EntityNs.SupportedDesiredProfileParametersResourceTarget.BOTH,
                _ => null
            };
        }
    }
}
