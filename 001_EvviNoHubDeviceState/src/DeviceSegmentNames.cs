/*
 * Holds the string constants that name device state segments and the keys read inside them. The
 * top-level constants are segment names. Each nested class lists the keys used within one
 * segment's data or within one item of that data. All values are snake_case.
 */
namespace EvviNo.Hub.DeviceState
{
    public static class DeviceSegmentNames
    {
        /// <summary>
        /// These are const, so their values are compiled into any assembly that uses them, and
        /// changing one means rebuilding those callers.
        /// </summary>
        public const string ApplicationList = "application";

        public const string DefaultAttributes = "default_attribute";

        public const string Attributes = "attributes";

        public const string Sensor = "sensor";

        public const string Workflow = "workflow";

        public const string TimeWindow = "time_window";

        public const string Profile = "profile";

        public const string SoftwareUpdate = "software_update";

        public const string SystemInformation = "system_information";

        public const string Baseline = "baseline";

        /// <summary>
        /// The nested classes are linked to their segments only by naming; nothing in the code ties
        /// a key class to a segment constant.
        /// </summary>
        public static class BaselineSegmentKeys
        {
            public const string Baselines = "baselines";
        }

        public static class DeviceApplicationSegmentKeys
        {
            public const string Apps = "apps";

            public const string ManagedApps = "managed_apps";
        }

        public static class DeviceProfileSegmentKeys
        {
            public const string Profiles = "profiles";
        }

        public static class DeviceSensorSegmentKeys
        {
            public const string Sensors = "sensors";
        }

        public static class DeviceWorkflowSegmentKeys
        {
            public const string Workflows = "workflows";
        }

        /// <summary>
        /// These are per-application keys for one managed app entry, such as its bundle identifier,
        /// versions, deployment uuid and whether it has device scope, rather than segment-level
        /// keys.
        /// </summary>
        public static class ManagedApplicationAttributeKeys
        {
            public const string BundleIdentifier = "bundle_identifier";

            public const string Status = "status";

            public const string AppDeploymentVersionUuid = "app_deployment_version_uuid";

            public const string IsDeviceScope = "is_device_scope";

            public const string BuildVersion = "build_version";

            public const string Version = "version";

            public const string Name = "name";

            public const string ApplicationSourceType = "application_source_type";
        }

        public static class OsUpdateApproveSegmentKeys
        {
            public const string OsUpdates = "os_updates";
        }

        public static class SoftwareUpdateSegmentKeys
        {
            public const string TargetedSystemUpdates = "targeted_system_updates";
        }

        /// <summary>
        /// Onboarding keys form two levels: an onboarding object with status and timestamps, and a
        /// resources list whose items carry type, uuid, name, version and status.
        /// </summary>
        public static class SystemInformationSegmentKeys
        {
            public const string Onboarding = "onboarding";
            /// <summary>
            /// OnboardingStatus and OnboardingResourceStatus share the value "status" and differ
            /// only in the level they apply to.
            /// </summary>
            public const string OnboardingStatus = "status";
            public const string OnboardingStartedAt = "started_at";
            public const string OnboardingUpdatedAt = "updated_at";
            public const string OnboardingResources = "resources";
            public const string OnboardingResourceType = "type";
            public const string OnboardingResourceUuid = "uuid";
            public const string OnboardingResourceName = "name";
            public const string OnboardingResourceVersion = "version";
            public const string OnboardingResourceStatus = "status";
        }

        public static class TimeWindowSegmentKeys
        {
            public const string TimeWindows = "time_windows";
        }
    }
}
