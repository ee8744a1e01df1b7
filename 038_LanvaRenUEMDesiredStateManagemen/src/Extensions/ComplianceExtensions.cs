/*
 * Decides whether an override applies to a resource, and classifies overrides by override type,
 * action type and status. IsBlockingOverride first passes the override through a type filter, then
 * tries a UUID match, then compares the override's resource identifier with the payload types or
 * package identifier read from the resource properties. IsForMatchingResource applies the same
 * three kinds of match, but between two overrides. The classification predicates are plain field
 * checks, and IsOverrideOfRuleOrPermanentType is IsBlockingOverride's default filter.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class ComplianceExtensions
    {
        /// <summary>
        /// Returns the "package_identifier" property, or an empty string when the dictionary is
        /// null or lacks that key, so callers can compare without null checks.
        /// </summary>
        public static string GetBundleIdentifier(this IDictionary<string, string> properties)
        {
            return properties != null && properties.TryGetValue(
                key: "package_identifier",
                out var bundleIdentifier)
                 ? bundleIdentifier
                 : string.Empty;
        }

        /// <summary>
        /// Same lookup for "payload_types": a null dictionary or a missing key gives an empty
        /// string.
        /// </summary>
        public static string GetProfilePayload(this IDictionary<string, string> properties)
        {
            return properties != null && properties.TryGetValue(
                key: "payload_types",
                out var payloadType)
                 ? payloadType
                 : string.Empty;
        }

        /// <summary>
        /// Resource types other than PROFILES and APPS can match only by UUID.
        /// </summary>
        public static bool IsBlockingOverride<T>(this OverrideModel overrideModel,
                                                 Guid resourceUuid,
                                                 IDictionary<string, string> properties,
                                                 ResourceType resourceType,
                                                 ILogger<T> logger,
                                                 Predicate<OverrideModel> overrideTypeToConsider = null)
        {
            if (overrideTypeToConsider == null)
            {
                logger.LogDebug("Override types to consider was not provided going to check for both RULE and PERMANENT blocking override types");
                // Without a predicate, only RULE or PERMANENT overrides whose action is REMOVE or
                // BLOCK_OR_REMOVE qualify.
                overrideTypeToConsider = o => o.IsOverrideOfRuleOrPermanentType();
            }

            if (!overrideTypeToConsider(overrideModel))
            {
                logger.LogDebug(
                    "{@Override} model is not a blocking override with override type satisfying the predicate argument {Parameter}",
                    overrideModel,
                    nameof(overrideTypeToConsider));
                return false;
            }

            // A missing identifier is replaced by an empty one, so the comparisons below run on an
            // instance instead of a null reference.
            var resourceIdentifier = overrideModel.ResourceIdentifier ?? new ResourceIdentifier();

            // Either the override's own ResourceUuid or a UUID held in its identifier may match.
            // Guid.Empty on both the resource and the override's ResourceUuid also counts as a
            // match here.
            if (resourceUuid == overrideModel.ResourceUuid || resourceIdentifier.EqualsResourceUuid(resourceUuid))
            {
                logger.LogDebug("Comparison of {@Override} blocking override's resource uuid with resourceUuid of resource with details: {ResourceUuid}, {@ResourceProperties}, {ResourceType} returned True",
                                overrideModel,
                                resourceUuid,
                                properties,
                                resourceType);
                return true;
            }
            else if (resourceType == ResourceType.PROFILES)
            {
                // GetProfilePayload tolerates null properties, so a profile with no properties is
                // compared using an empty string.
                var payloadType = properties.GetProfilePayload();
                var verdict = resourceIdentifier.EqualsPayloadType(payloadType);
                logger.LogDebug("Comparison of {@Override} blocking override's payloadTypes, with the payload types of profile with details: {ResourceUuid}, {@ResourceProperties} returned {Result}",
                                overrideModel,
                                resourceUuid,
                                properties,
                                verdict);
                return verdict;
            }
            else if (resourceType == ResourceType.APPS)
            {
                var bundleIdentifier = properties.GetBundleIdentifier();
                var verdict = resourceIdentifier.EqualsBundleIdentifier(bundleIdentifier);
                logger.LogDebug("Comparison of {@Override} blocking override's bundleIdentifier, with the bundle identifier of app with details: {ResourceUuid}, {@ResourceProperties} returned {Result}",
                                overrideModel,
                                resourceUuid,
                                properties,
                                verdict);
                return verdict;
            }
            logger.LogDebug("{@Override} model is not blocking the resource with details: {ResourceUuid}, {@ResourceProperties}, {ResourceType}",
                            overrideModel,
                            resourceUuid,
                            properties,
                            resourceType);
            return false;
        }

        /// <summary>
        /// Checks whether two override models are for the same resource
        /// </summary>
        public static bool IsForMatchingResource(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            // A UUID match needs either this override's ResourceUuid to be non-empty and equal, or
            // both identifiers to be of RESOURCE_UUID type with the other's value parsing as a
            // Guid. An unparsable value falls through, and the later branches then return false
            // because they require other identifier types.
            var resourceIdentifier = overrideModel.ResourceIdentifier ?? new ResourceIdentifier();
            if (overrideModel.ResourceUuid != Guid.Empty && otherOverrideModel.ResourceUuid == overrideModel.ResourceUuid
                || resourceIdentifier.Type == ResourceIdentifierType.RESOURCE_UUID &&
                    otherOverrideModel.ResourceIdentifier?.Type == ResourceIdentifierType.RESOURCE_UUID &&
                    Guid.TryParse(otherOverrideModel.ResourceIdentifier?.Value, out var uuid)
                    && resourceIdentifier.EqualsResourceUuid(uuid))
            {
                return true;
            }
            else if (otherOverrideModel.ResourceIdentifier?.Type == ResourceIdentifierType.PAYLOAD_TYPE
                    && overrideModel.ResourceType == ResourceType.PROFILES
                    && otherOverrideModel.ResourceType == ResourceType.PROFILES)
            {
                // Only the other override's identifier type is checked here. This override's
                // identifier is compared with the other's value whatever its own type, and both
                // overrides must be profiles.
                return resourceIdentifier.EqualsPayloadType(otherOverrideModel.ResourceIdentifier?.Value);
            }
            else if (otherOverrideModel.ResourceIdentifier?.Type == ResourceIdentifierType.BUNDLE_IDENTIFIER
                    && overrideModel.ResourceType == ResourceType.APPS
                    && otherOverrideModel.ResourceType == ResourceType.APPS)
            {
                // Same rule for apps: the other identifier must be a BUNDLE_IDENTIFIER, and both
                // overrides must be APPS.
                return resourceIdentifier.EqualsBundleIdentifier(otherOverrideModel.ResourceIdentifier?.Value);
            }

            return false;
        }

        /// <summary>
        /// True for REMOVE or BLOCK_OR_REMOVE actions, regardless of override type.
        /// </summary>
        public static bool IsOverrideWithRemoveAction(this OverrideModel model)
        {
            return model.ActionType == OverrideActionType.REMOVE
                   || model.ActionType == OverrideActionType.BLOCK_OR_REMOVE;
        }

        /// <summary>
        /// Same action check, further limited to RULE or PERMANENT overrides; for example, a
        /// ONETIME_PERSISTABLE REMOVE override gives false.
        /// </summary>
        public static bool IsOverrideOfRuleOrPermanentType(this OverrideModel model)
        {
            return
                (model.OverrideType == OverrideType.RULE || model.OverrideType == OverrideType.PERMANENT) &&
                (model.ActionType == OverrideActionType.BLOCK_OR_REMOVE
                 || model.ActionType == OverrideActionType.REMOVE);
        }

        /// <summary>
        /// Narrower than the previous check because PERMANENT overrides are excluded.
        /// </summary>
        public static bool IsOverrideOfRuleType(this OverrideModel model)
        {
            return model.OverrideType == OverrideType.RULE
                   && (model.ActionType == OverrideActionType.BLOCK_OR_REMOVE
                       || model.ActionType == OverrideActionType.REMOVE);
        }

        /// <summary>
        /// Pending when the override is permanent, when it is one-time persistable and not FAILED,
        /// or when its policy is marked required. A null Policy contributes false, and the action
        /// type is not considered.
        /// </summary>
        public static bool IsThisPendingOverride(this OverrideModel model)
        {
            return model.OverrideType == OverrideType.PERMANENT ||
                (model.OverrideType == OverrideType.ONETIME_PERSISTABLE && model.Status != OverrideStatus.FAILED) ||  // backward compatibility
                model.Policy?.IsRequired == true;
        }
    }
}
