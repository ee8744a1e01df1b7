/*
 * Property bag keys as compile-time constants. Version and ConfigBundleId use the same text as the
 * DeviceStateSegmentKeys.Workflow keys of the same names.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [ExcludeFromCodeCoverage]
    public static class PropertyBagKeys
    {
        public const string Version = "version";
        public const string ConfigBundleId = "config_bundle_id";
        public const string Target = "target";
        public const string DeploymentMode = "deployment_mode";
        public const string PackageIdentifier = "package_identifier";
        public const string ExternalUpdateUuid = "external_update_uuid";
        public const string DisplayName = "display_name";
        public const string ForceSync = "force_sync";
    }
}
