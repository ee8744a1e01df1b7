using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    [ExcludeFromCodeCoverage]
    public static class DeviceSchemaNames
    {
        public const string Application = "avro://device_ns/application";
        public const string Book = "avro://device_ns/book";
        public const string Bios = "avro://device_ns/bios";
        public const string System = "avro://device_ns/system";
        public const string Power = "avro://device_ns/power";
        public const string Device = "avro://uem/device";
        public const string HealthAttestation = "avro://device_ns/health_attestation";
        public const string Memory = "avro://device_ns/memory";
        public const string ContentCompliance = "avro://device_ns/content_compliance";
        public const string Enrollment = "avro://device_ns/enrollment";
        public const string ManagementProvider = "avro://device_ns/management_provider";
        public const string Security = "avro://device_ns/security";
        public const string CellInformation = "avro://device_ns/cell_information";
        public const string Gps = "avro://device_ns/gps";
        /// <summary>
        /// The path tail custom_attribute is the same text as DeviceSegmentNames.CustomAttribute;
        /// labels at the end likewise equals DeviceSegmentNames.Labels.
        /// </summary>
        public const string CustomAttribute = "avro://device_ns/custom_attribute";
        public const string TrustPolicy = "avro://device_ns/trust_policy";
        public const string EventAction = "avro://device_ns/event_action";
        public const string FileAction = "avro://device_ns/file_action";
        public const string Product = "avro://device_ns/product";
        public const string Network = "avro://device_ns/network";
        public const string Profile = "avro://device_ns/profile";
        public const string Asset = "avro://device_ns/asset";
        public const string OsUpdate = "avro://device_ns/os_update";
        /// <summary>
        /// The Workflow path is a prefix of the WorkflowStep path, so prefix or StartsWith matching
        /// on Workflow also accepts workflow_step.
        /// </summary>
        public const string Workflow = "avro://device_ns/workflow";
        public const string WorkflowStep = "avro://device_ns/workflow_step";
        public const string Sensor = "avro://device_ns/sensor";
        public const string Audit = "avro://entity_ns/audit";
        public const string Activity = "avro://device_ns/activity";
        public const string ContentStatus = "avro://device_ns/content_status";
        public const string ServerFeature = "avro://device_ns/server_feature";
        public const string Labels = "avro://device_ns/labels";
    }
}
