/*
 * Decides whether two OverrideModel instances describe the same override; all seven field checks
 * must agree. The resource and rule checks branch on the receiver's values, so
 * a.IsOverrideMatching(b) can differ from b.IsOverrideMatching(a). String comparisons are ordinal
 * and ignore case, and blank versions or targets on both sides count as equal.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    public static class OverrideModelMatchingExtension
    {
        /// <summary>
        /// The &amp;&amp; chain stops at the first false, so the later checks, including the
        /// VersionHelper call, run only after the earlier ones pass.
        /// </summary>
        public static bool IsOverrideMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            return overrideModel.IsDeviceUUIDMatching(otherOverrideModel)
                && overrideModel.IsUserUUIDMatching(otherOverrideModel)
                && overrideModel.IsResourceUUIDOrResourceIdentifierMatching(otherOverrideModel)
                && overrideModel.IsSourceMatching(otherOverrideModel)
                && overrideModel.IsVersionMatching(otherOverrideModel)
                && overrideModel.IsTargetMatching(otherOverrideModel)
                && overrideModel.IsResourceTypeAndActionTypeForRuleOverrideMatching(otherOverrideModel);
        }

        public static bool IsDeviceUUIDMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            return overrideModel.DeviceUuid == otherOverrideModel.DeviceUuid;
        }

        public static bool IsUserUUIDMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            return overrideModel.UserUuid == otherOverrideModel.UserUuid;
        }

        public static bool IsResourceUUIDOrResourceIdentifierMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            // ResourceUuid is the resolving property, so an id parsed from a RESOURCE_UUID
            // identifier also takes this branch and is compared with the other side's resolved id.
            if (overrideModel.ResourceUuid != Guid.Empty)
            {
                return overrideModel.ResourceUuid == otherOverrideModel.ResourceUuid;
            }

            // This branch runs only when the receiver resolves to no Guid; the other side's Guid
            // is not consulted. Both identifiers must be present, then their types must be equal
            // and their values equal ignoring case. Example: {BUNDLE_IDENTIFIER, "Com.App"}
            // matches {BUNDLE_IDENTIFIER, "com.app"}.
            if (overrideModel.ResourceIdentifier != null && otherOverrideModel.ResourceIdentifier != null)
            {
                var resourceIdentifierType = overrideModel.ResourceIdentifier.Type;
                var otherResourceIdentifierType = otherOverrideModel.ResourceIdentifier.Type;
                return resourceIdentifierType == otherResourceIdentifierType
                    && string.Equals(overrideModel.ResourceIdentifier.Value, otherOverrideModel.ResourceIdentifier.Value, StringComparison.OrdinalIgnoreCase);
            }

            // When at least one identifier is null, the pair matches only if neither side has any
            // resolved id or meaningful identifier.
            return overrideModel.IsResourceUUIDEmptyAndResourceIdentifierEmpty()
                && otherOverrideModel.IsResourceUUIDEmptyAndResourceIdentifierEmpty();
        }

        /// <summary>
        /// True when there is no resolved Guid and either no identifier at all or an UNKNOWN
        /// identifier with a blank value. Any other identifier gives false, including UNKNOWN with
        /// text or one with a null Type.
        /// </summary>
        private static bool IsResourceUUIDEmptyAndResourceIdentifierEmpty(this OverrideModel overrideModel)
        {
            if (overrideModel.ResourceUuid == Guid.Empty)
            {
                if (overrideModel.ResourceIdentifier is { Type: ResourceIdentifierType.UNKNOWN } &&
                    string.IsNullOrWhiteSpace(overrideModel.ResourceIdentifier?.Value))
                {
                    return true;
                }
                return overrideModel.ResourceIdentifier is null;
            }

            return false;
        }

        public static bool IsSourceMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            // Two null sources match and exactly one null never does. Otherwise Type and the three
            // SourceInfo strings are compared ignoring case. A missing SourceInfo reads as three
            // nulls, so it matches another missing SourceInfo or one whose fields are all null.
            if (overrideModel.Source == null && otherOverrideModel.Source == null)
            {
                return true;
            }
            else if (overrideModel.Source == null || otherOverrideModel.Source == null)
            {
                return false;
            }
            else
            {
                return string.Equals(overrideModel.Source.Type, otherOverrideModel.Source.Type, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(overrideModel.Source.SourceInfo?.Identifier, otherOverrideModel.Source.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(overrideModel.Source.SourceInfo?.Name, otherOverrideModel.Source.SourceInfo?.Name, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(overrideModel.Source.SourceInfo?.Tag, otherOverrideModel.Source.SourceInfo?.Tag, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool IsVersionMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            // When both versions are blank this matches without calling VersionHelper; otherwise
            // VersionHelper decides, using the receiver's ResourceType.
            return (string.IsNullOrWhiteSpace(overrideModel.Version) && string.IsNullOrWhiteSpace(otherOverrideModel.Version))
                || VersionHelper.Equals(overrideModel.Version, otherOverrideModel.Version, true, overrideModel.ResourceType);
        }

        public static bool IsTargetMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            // Blank means null, empty or whitespace, so "" matches "  "; otherwise the targets
            // must be equal ignoring case.
            return (string.IsNullOrWhiteSpace(overrideModel.Target) && string.IsNullOrWhiteSpace(otherOverrideModel.Target))
                || string.Equals(overrideModel.Target, otherOverrideModel.Target, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsResourceTypeAndActionTypeForRuleOverrideMatching(this OverrideModel overrideModel, OverrideModel otherOverrideModel)
        {
            // Only a RULE receiver adds constraints: the other side must also be RULE with the
            // same ResourceType and an ActionType equal ignoring case. A non-RULE receiver passes
            // whatever the other's type.
            if (overrideModel.OverrideType != OverrideType.RULE)
            {
                return true;
            }

            return overrideModel.OverrideType == OverrideType.RULE
                && otherOverrideModel.OverrideType == OverrideType.RULE
                && overrideModel.ResourceType == otherOverrideModel.ResourceType
                && string.Equals(overrideModel.ActionType, otherOverrideModel.ActionType, StringComparison.OrdinalIgnoreCase);
        }
    }
}
