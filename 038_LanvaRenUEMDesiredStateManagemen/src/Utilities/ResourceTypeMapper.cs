/*
 * Translates resource types between the desired-state ResourceType enum and the schema registry's
 * SupportedResourceType and EntityType enums, using extension methods with one switch per
 * direction. MapToSupportedResourceType and MapToDsmResourceType mirror each other over the same
 * sixteen pairs, so a value converted one way and back comes out unchanged.
 * MapEntityTypeToDsmResourceType only converts toward ResourceType and knows five entity types. No
 * state is kept, and any unlisted input throws rather than falling back to a default.
 */
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    using LanvaRen.UEM.DesiredStateManagement.Entity;

    /// <summary>
    /// Coverage tools skip the whole class, so these switch tables are not counted in test coverage
    /// reports.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class ResourceTypeMapper
    {
        /// <summary>
        /// UNKNOWN is a listed case that maps to None, so it does not throw. For example,
        /// ResourceType.TARGETED_SYSTEM_UPDATE.MapToSupportedResourceType() yields
        /// TargetedSystemUpdate.
        /// </summary>
        public static SupportedResourceType MapToSupportedResourceType(this ResourceType resourceType)
        {
            switch (resourceType)
            {
                case ResourceType.UNKNOWN:
                    return SupportedResourceType.None;
                case ResourceType.APPS:
                    return SupportedResourceType.App;
                case ResourceType.BOOKS:
                    return SupportedResourceType.Book;
                case ResourceType.PROFILES:
                    return SupportedResourceType.Profile;
                case ResourceType.PROVISIONING_PRODUCT:
                    return SupportedResourceType.ProvisioningProduct;
                case ResourceType.SCRIPTS:
                    return SupportedResourceType.Script;
                case ResourceType.SENSORS:
                    return SupportedResourceType.Sensor;
                case ResourceType.TIME_WINDOW:
                    return SupportedResourceType.TimeWindow;
                case ResourceType.UPDATE_POLICY:
                    return SupportedResourceType.UpdatePolicy;
                case ResourceType.WORKFLOWS:
                    return SupportedResourceType.Workflow;
                case ResourceType.COMPLIANCE_POLICY:
                    return SupportedResourceType.CompliancePolicy;
                case ResourceType.ASSET:
                    return SupportedResourceType.Asset;
                case ResourceType.DOMAIN_JOIN_CONFIG:
                     return SupportedResourceType.DomainJoinConfig;
                case ResourceType.TARGETED_SYSTEM_UPDATE:
                    return SupportedResourceType.TargetedSystemUpdate;
                case ResourceType.BASELINE:
                    return SupportedResourceType.Baseline;
                case ResourceType.OSUPDATE:
                    return SupportedResourceType.OsUpdate;
                // A ResourceType value with no case here throws ArgumentException naming that
                // value. A new type needs a case here and its mirror in MapToDsmResourceType to
                // keep round-trips working.
                default:
                    throw new ArgumentException($"Unsupported resource type for ES API call: {resourceType}");
            }
        }

        /// <summary>
        /// Inverse of MapToSupportedResourceType: Profile gives PROFILES, which maps back to
        /// Profile, and None gives UNKNOWN.
        /// </summary>
        public static ResourceType MapToDsmResourceType(this SupportedResourceType resourceType)
        {
            switch (resourceType)
            {
                case SupportedResourceType.App:
                    return ResourceType.APPS;
                case SupportedResourceType.Book:
                    return ResourceType.BOOKS;
                case SupportedResourceType.CompliancePolicy:
                    return ResourceType.COMPLIANCE_POLICY;
                case SupportedResourceType.Profile:
                    return ResourceType.PROFILES;
                case SupportedResourceType.ProvisioningProduct:
                    return ResourceType.PROVISIONING_PRODUCT;
                case SupportedResourceType.Script:
                    return ResourceType.SCRIPTS;
                case SupportedResourceType.Sensor:
                    return ResourceType.SENSORS;
                case SupportedResourceType.TimeWindow:
                    return ResourceType.TIME_WINDOW;
                case SupportedResourceType.None:
                    return ResourceType.UNKNOWN;
                case SupportedResourceType.UpdatePolicy:
                    return ResourceType.UPDATE_POLICY;
                case SupportedResourceType.Workflow:
                    return ResourceType.WORKFLOWS;
                case SupportedResourceType.Asset:
                    return ResourceType.ASSET;
                case SupportedResourceType.DomainJoinConfig:
                    return ResourceType.DOMAIN_JOIN_CONFIG;
                case SupportedResourceType.TargetedSystemUpdate:
                    return ResourceType.TARGETED_SYSTEM_UPDATE;
                case SupportedResourceType.Baseline:
                    return ResourceType.BASELINE;
                case SupportedResourceType.OsUpdate:
                    return ResourceType.OSUPDATE;
                default:
                    throw new ArgumentException($"Unsupported Resource Type in DSM!: {resourceType}");
            }
        }

        /// <summary>
        /// Application becomes APPS and Unknown becomes UNKNOWN, while the other three keep their
        /// names. Entity types beyond these five throw NotImplementedException, not the
        /// ArgumentException the other two mappers use, so a caller that catches only one of these
        /// exception types will not catch the other.
        /// </summary>
        public static ResourceType MapEntityTypeToDsmResourceType(this EntityType entityType)
        {
            switch (entityType)
            {
                case EntityType.Unknown:
                    return ResourceType.UNKNOWN;
                case EntityType.Application:
                    return ResourceType.APPS;
                case EntityType.Profile:
                    return ResourceType.PROFILES;
                case EntityType.Script:
                    return ResourceType.SCRIPTS;
                case EntityType.Sensor:
                    return ResourceType.SENSORS;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
