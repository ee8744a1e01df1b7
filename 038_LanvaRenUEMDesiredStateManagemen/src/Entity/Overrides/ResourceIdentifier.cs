/*
 * Typed identifier value offering three checks, each true only when Type is that check's kind and
 * Value matches the input.
 */
using System;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    public class ResourceIdentifier
    {
        public ResourceIdentifierType? Type { get; set; }

        public string Value { get; set; }

        public bool EqualsResourceUuid(Guid resourceUuid)
        {
            // A Value that does not parse as a Guid gives false, not an exception.
            return Type == ResourceIdentifierType.RESOURCE_UUID && Guid.TryParse(Value, out var parsedResourceUuid) && parsedResourceUuid == resourceUuid;
        }

        public bool EqualsBundleIdentifier(string bundleIdentifier)
        {
            return Type == ResourceIdentifierType.BUNDLE_IDENTIFIER && string.Equals(Value, bundleIdentifier, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Both sides are split on commas and lower-cased, and any shared entry counts as a match.
        /// Example: Value "A,B" and filter "b,c" share "b", giving true. Entries are not trimmed,
        /// so "a, b" yields " b", which does not equal "b".
        /// </summary>
        public bool EqualsPayloadType(string payloadTypes)
        {
            if (string.IsNullOrEmpty(payloadTypes))
            {
                return false;
            }

            var payloadTypeFilter = payloadTypes.Split(',').Select(s => s.ToLowerInvariant());
            var payloadTypeIdentifierList = (Value ?? string.Empty).Split(',').Select(s => s.ToLowerInvariant());

            return Type == ResourceIdentifierType.PAYLOAD_TYPE && payloadTypeIdentifierList.Intersect(payloadTypeFilter).Any();
        }
    }
}
