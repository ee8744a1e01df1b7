using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// A resource of a V1 resources response (the agent's DSM mapper reads it).
    /// </summary>
    [DataContract(Name = "ResourceMetadataV1Model")]
    public class ResourceMetadataV1Model
    {
        [DataMember(Name = "uuid", EmitDefaultValue = false)]
        public Guid Uuid { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public ResourceTypeV1 Type { get; set; }

        [DataMember(Name = "assignment_status", EmitDefaultValue = false)]
        public AssignmentStatusV2 AssignmentStatus { get; set; }

        [DataMember(Name = "properties", EmitDefaultValue = false)]
        public Dictionary<string, string> Properties { get; set; }

        [DataMember(Name = "sub_resources", EmitDefaultValue = false)]
        public List<SubResourceV1> SubResources { get; set; }
    }

    /// <summary>
    /// A sub resource of a V1 resource.
    /// </summary>
    [DataContract(Name = "SubResourceV1")]
    public class SubResourceV1
    {
        [DataMember(Name = "resource_uuid", EmitDefaultValue = false)]
        public Guid ResourceUuid { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public ResourceTypeV1 Type { get; set; }

        [DataMember(Name = "properties", EmitDefaultValue = false)]
        public Dictionary<string, string> Properties { get; set; }
    }

    /// <summary>
    /// An action of a V1 resources response.
    /// </summary>
    [DataContract(Name = "ResourceActionV1Model")]
    public class ResourceActionV1Model
    {
        [DataMember(Name = "uuid", EmitDefaultValue = false)]
        public Guid Uuid { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public ResourceTypeV1 Type { get; set; }

        [DataMember(Name = "action", EmitDefaultValue = false)]
        public string Action { get; set; }

        [DataMember(Name = "policy", EmitDefaultValue = false)]
        public ResourcePolicyV1 Policy { get; set; }

        [DataMember(Name = "properties", EmitDefaultValue = false)]
        public Dictionary<string, string> Properties { get; set; }

        [DataMember(Name = "sources", EmitDefaultValue = false)]
        public List<SourceV1> Sources { get; set; }
    }

    /// <summary>
    /// The execution policy of a V1 action.
    /// </summary>
    [DataContract(Name = "ResourcePolicyV1")]
    public class ResourcePolicyV1
    {
        [DataMember(Name = "is_required", EmitDefaultValue = false)]
        public bool IsRequired { get; set; }

        [DataMember(Name = "retry_count", EmitDefaultValue = false)]
        public int RetryCount { get; set; }

        [DataMember(Name = "timeout", EmitDefaultValue = false)]
        public int Timeout { get; set; }

        [DataMember(Name = "retry_backoff", EmitDefaultValue = false)]
        public int RetryBackoff { get; set; }
    }

    /// <summary>
    /// The source of a V1 action.
    /// </summary>
    [DataContract(Name = "SourceV1")]
    public class SourceV1
    {
        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type { get; set; }

        [DataMember(Name = "source_info", EmitDefaultValue = false)]
        public SourceInfoV1 SourceInfo { get; set; }
    }

    /// <summary>
    /// What a V1 source names.
    /// </summary>
    [DataContract(Name = "SourceInfoV1")]
    public class SourceInfoV1
    {
        [DataMember(Name = "identifier", EmitDefaultValue = false)]
        public string Identifier { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }
    }

    /// <summary>
    /// An override of a V1 resources response.
    /// </summary>
    [DataContract(Name = "ResourceOverrideResponseV1Model")]
    public class ResourceOverrideResponseV1Model
    {
        [DataMember(Name = "user_uuid", EmitDefaultValue = false)]
        public Guid UserUuid { get; set; }

        [DataMember(Name = "device_uuid", EmitDefaultValue = false)]
        public Guid DeviceUuid { get; set; }

        [DataMember(Name = "resource_uuid", EmitDefaultValue = false)]
        public Guid ResourceUuid { get; set; }

        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceTypeV1 ResourceType { get; set; }

        [DataMember(Name = "action", EmitDefaultValue = false)]
        public string Action { get; set; }

        [DataMember(Name = "target", EmitDefaultValue = false)]
        public string Target { get; set; }

        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string Version { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public OverrideStatusV2 Status { get; set; }

        [DataMember(Name = "override_type", EmitDefaultValue = false)]
        public OverrideTypeV1 OverrideType { get; set; }

        [DataMember(Name = "source", EmitDefaultValue = false)]
        public string Source { get; set; }

        [DataMember(Name = "source_info", EmitDefaultValue = false)]
        public SourceInfoV1 SourceInfo { get; set; }
    }

    /// <summary>
    /// The override types of the V1 API (the V2 API's names).
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum OverrideTypeV1
    {
        [EnumMember(Value = "ONE_TIME")]
        ONETIME = 1,

        [EnumMember(Value = "PERMANENT")]
        PERMANENT = 2,

        [EnumMember(Value = "ONETIME_PERSISTABLE")]
        ONETIMEPERSISTABLE = 3
    }

    /// <summary>
    /// The resource types of the V1 API; the member value is the entity's resource type name.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ResourceTypeV1
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "APPS")]
        APPS = 2,

        [EnumMember(Value = "WORKFLOWS")]
        WORKFLOWS = 3,

        [EnumMember(Value = "PROFILES")]
        PROFILES = 4,

        [EnumMember(Value = "TIME_WINDOW")]
        TIMEWINDOW = 5,

        [EnumMember(Value = "SCRIPTS")]
        SCRIPTS = 6,

        [EnumMember(Value = "SENSORS")]
        SENSORS = 7,

        [EnumMember(Value = "PROVISIONING_PRODUCT")]
        PROVISIONINGPRODUCT = 8,

        [EnumMember(Value = "UPDATE_POLICY")]
        UPDATEPOLICY = 9,

        [EnumMember(Value = "BOOKS")]
        BOOKS = 10
    }
}
