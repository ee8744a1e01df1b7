using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// An override of a V3 resources response.
    /// </summary>
    [DataContract(Name = "ResourceOverrideV2ResponseV3Model")]
    public class ResourceOverrideV2ResponseV3Model
    {
        [DataMember(Name = "override_uuid", EmitDefaultValue = true)]
        public Guid OverrideUuid { get; set; }

        [DataMember(Name = "override_type", EmitDefaultValue = false)]
        public OverrideTypeV3 OverrideType { get; set; }

        [DataMember(Name = "resource_organization_group_uuid", EmitDefaultValue = true)]
        public Guid ResourceOrganizationGroupUuid { get; set; }

        [DataMember(Name = "customer_uuid", EmitDefaultValue = true)]
        public Guid CustomerUuid { get; set; }

        [DataMember(Name = "resource_type", EmitDefaultValue = false)]
        public ResourceTypeV2 ResourceType { get; set; }

        [DataMember(Name = "action_type", EmitDefaultValue = false)]
        public string ActionType { get; set; }

        [DataMember(Name = "device_uuid", EmitDefaultValue = false)]
        public Guid? DeviceUuid { get; set; }

        [DataMember(Name = "resource_uuid", EmitDefaultValue = false)]
        public Guid? ResourceUuid { get; set; }

        [DataMember(Name = "resource_identifier_metadata", EmitDefaultValue = false)]
        public Dictionary<string, string> ResourceIdentifierMetadata { get; set; }

        [DataMember(Name = "hash", EmitDefaultValue = false)]
        public string Hash { get; set; }

        [DataMember(Name = "override_reason", EmitDefaultValue = false)]
        public string OverrideReason { get; set; }

        [DataMember(Name = "override_reason_description", EmitDefaultValue = false)]
        public string OverrideReasonDescription { get; set; }

        [DataMember(Name = "created_time", EmitDefaultValue = true)]
        public DateTime CreatedTime { get; set; }

        [DataMember(Name = "updated_time", EmitDefaultValue = true)]
        public DateTime UpdatedTime { get; set; }

        [DataMember(Name = "audit_context", EmitDefaultValue = false)]
        public AuditContext AuditContext { get; set; }
    }
}
