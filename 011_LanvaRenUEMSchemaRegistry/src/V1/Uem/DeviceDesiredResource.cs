using System;
using System.ComponentModel;
using LanvaRen.UEM.SchemaRegistry;
using Newtonsoft.Json;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = @"UemDeviceDesiredResource", Origin = @"uem.device_desired_resources.proto")]
    public sealed class DeviceDesiredResource: global::System.IEquatable<DeviceDesiredResource>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal {
        private global::System.Guid _ResourceUuidField;
        private global::System.Collections.Generic.IList<DeviceDesiredResourceSource> _SourcesField;
        private string _ActionTypeField;
        private string _ResourceIdentifierField;
        private string _TargetField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _TypeField;
        private string _VersionField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.DesiredApplicationParameters _DesiredApplicationParametersField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.DesiredBaselineParameters _DesiredBaselineParametersField;
        private SupportedDeviceDesiredResourceEntitlementStatus? _EntitlementStatusField;
        private global::System.Guid? _ResourceManagedByOrganizationGroupUuidField;
        private DeviceDesiredResourceResourceSubType? _ResourceSubTypeField;
        private string _ResourceNameField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceAssignmentType? _AssignmentTypeField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.DesiredProfileParameters _DesiredProfileParametersField;
        private DeviceDesiredResourcePhaseDeployment _PhaseDeploymentField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedActionExecutionPolicy? _ActionExecutionPolicyField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedActionExecutionPolicyReason? _ActionExecutionPolicyReasonField;
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid ResourceUuid {
            get {
                return this._ResourceUuidField;
            }
            set
            {
                this._ResourceUuidField = Validator.ValidateAndReturn(this, @"resource_uuid", value, false);
            }
        }
        // Serialized version of the uuid-typed field. Enables transparent serialization to the appropriate format.
        [Alias("resource_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"resource_uuid", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("resource_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_uuid")]
        public string SerializedResourceUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(ResourceUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                ResourceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        [Alias("sources", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"sources", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("sources")]
        [System.Text.Json.Serialization.JsonPropertyName("sources")]
        public global::System.Collections.Generic.IList<DeviceDesiredResourceSource> Sources {
            get {
                return this._SourcesField;
            }
            set
            {
                this._SourcesField = Validator.ValidateAndReturn(this, @"sources", value, false);
            }
        }
        [Alias("action_type", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"action_type", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("action_type")]
        [System.Text.Json.Serialization.JsonPropertyName("action_type")]
        public string ActionType {
            get {
                return this._ActionTypeField;
            }
            set {
                this._ActionTypeField = Validator.ValidateAndReturn(this, @"action_type", value, false);
            }
        }

        [Alias("resource_identifier", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"resource_identifier", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("resource_identifier")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_identifier")]
        public string ResourceIdentifier {
            get {
                return this._ResourceIdentifierField;
            }
            set {
                this._ResourceIdentifierField = Validator.ValidateAndReturn(this, @"resource_identifier", value, false);
            }
        }

        [Alias("target", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"target", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("target")]
        [System.Text.Json.Serialization.JsonPropertyName("target")]
        public string Target {
            get {
                return this._TargetField;
            }
            set {
                this._TargetField = Validator.ValidateAndReturn(this, @"target", value, false);
            }
        }
        [Alias("type", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"type", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("type")]
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType Type {
            get {
                return this._TypeField;
            }
            set {
                this._TypeField = Validator.ValidateAndReturn(this, @"type", value, false);
            }
        }
        [Alias("version", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"version", IsRequired = false), global::ProtoBuf.NullWrappedValueAttribute]
        [Newtonsoft.Json.JsonProperty("version")]
        [System.Text.Json.Serialization.JsonPropertyName("version")]
        public string Version {
            get {
                return this._VersionField;
            }
            set {
                this._VersionField = Validator.ValidateAndReturn(this, @"version", value, true);
            }
        }
        [Alias("resource_match_hash", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"resource_match_hash", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("resource_match_hash")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
        public byte[] ResourceMatchHash {
            get {
                return ComputedValue.Sha256Bytes(ResourceIdentifier, Version, ResourceUuid);
            }
            private set { /* Intentionally empty. Hash is computed. */ }
        }

        [Alias("desired_application_parameters", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"desired_application_parameters", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("desired_application_parameters")]
        [System.Text.Json.Serialization.JsonPropertyName("desired_application_parameters")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.DesiredApplicationParameters DesiredApplicationParameters {
            get {
                return this._DesiredApplicationParametersField;
            }
            set {
                this._DesiredApplicationParametersField = Validator.ValidateAndReturn(this, @"desired_application_parameters", value, true);
            }
        }
        [Alias("desired_baseline_parameters", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"desired_baseline_parameters", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("desired_baseline_parameters")]
        [System.Text.Json.Serialization.JsonPropertyName("desired_baseline_parameters")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.DesiredBaselineParameters DesiredBaselineParameters {
            get {
                return this._DesiredBaselineParametersField;
            }
            set {
                this._DesiredBaselineParametersField = Validator.ValidateAndReturn(this, @"desired_baseline_parameters", value, true);
            }
        }

        [Alias("entitlement_status", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"entitlement_status", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("entitlement_status")]
        [System.Text.Json.Serialization.JsonPropertyName("entitlement_status")]
        public SupportedDeviceDesiredResourceEntitlementStatus? EntitlementStatus {
            get {
                return this._EntitlementStatusField;
            }
            set {
                this._EntitlementStatusField = Validator.ValidateAndReturn(this, @"entitlement_status", value, true);
            }
        }
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid? ResourceManagedByOrganizationGroupUuid {
            get {
                return this._ResourceManagedByOrganizationGroupUuidField;
            }
            set
            {
                this._ResourceManagedByOrganizationGroupUuidField = Validator.ValidateAndReturn(this, @"resource_managed_by_organization_group_uuid", value, true);
            }
        }
        // Serialized version of the uuid-typed field. Enables transparent serialization to the appropriate format.
        [Alias("resource_managed_by_organization_group_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(12, Name = @"resource_managed_by_organization_group_uuid", IsRequired = false), global::ProtoBuf.NullWrappedValueAttribute]
        [Newtonsoft.Json.JsonProperty("resource_managed_by_organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_managed_by_organization_group_uuid")]
        public string SerializedResourceManagedByOrganizationGroupUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(ResourceManagedByOrganizationGroupUuid);
            }
            set
            {
                ResourceManagedByOrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        [Alias("resource_sub_type", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(13, Name = @"resource_sub_type", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("resource_sub_type")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_sub_type")]
        public DeviceDesiredResourceResourceSubType? ResourceSubType {
            get {
                return this._ResourceSubTypeField;
            }
            set {
                this._ResourceSubTypeField = Validator.ValidateAndReturn(this, @"resource_sub_type", value, true);
            }
        }
        [Alias("resource_name", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(14, Name = @"resource_name", IsRequired = false), global::ProtoBuf.NullWrappedValueAttribute]
        [Newtonsoft.Json.JsonProperty("resource_name")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_name")]
        public string ResourceName {
            get {
                return this._ResourceNameField;
            }
            set {
                this._ResourceNameField = Validator.ValidateAndReturn(this, @"resource_name", value, true);
            }
        }
        [Alias("assignment_type", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(15, Name = @"assignment_type", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("assignment_type")]
        [System.Text.Json.Serialization.JsonPropertyName("assignment_type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceAssignmentType? AssignmentType {
            get {
                return this._AssignmentTypeField;
            }
            set {
                this._AssignmentTypeField = Validator.ValidateAndReturn(this, @"assignment_type", value, true);
            }
        }
        [Alias("desired_profile_parameters", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(16, Name = @"desired_profile_parameters", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("desired_profile_parameters")]
        [System.Text.Json.Serialization.JsonPropertyName("desired_profile_parameters")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.DesiredProfileParameters DesiredProfileParameters {
            get {
                return this._DesiredProfileParametersField;
            }
            set {
                this._DesiredProfileParametersField = Validator.ValidateAndReturn(this, @"desired_profile_parameters", value, true);
            }
        }

        [Alias("phase_deployment", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(17, Name = @"phase_deployment", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("phase_deployment")]
        [System.Text.Json.Serialization.JsonPropertyName("phase_deployment")]
        public DeviceDesiredResourcePhaseDeployment PhaseDeployment {
            get {
                return this._PhaseDeploymentField;
            }
            set {
                this._PhaseDeploymentField = Validator.ValidateAndReturn(this, @"phase_deployment", value, true);
            }
        }

        [Alias("action_execution_policy", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(18, Name = @"action_execution_policy", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("action_execution_policy")]
        [System.Text.Json.Serialization.JsonPropertyName("action_execution_policy")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedActionExecutionPolicy? ActionExecutionPolicy {
            get {
                return this._ActionExecutionPolicyField;
            }
            set {
                this._ActionExecutionPolicyField = Validator.ValidateAndReturn(this, @"action_execution_policy", value, true);
            }
        }
        [Alias("action_execution_policy_reason", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(19, Name = @"action_execution_policy_reason", IsRequired = false)]
        [Newtonsoft.Json.JsonProperty("action_execution_policy_reason")]
        [System.Text.Json.Serialization.JsonPropertyName("action_execution_policy_reason")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedActionExecutionPolicyReason? ActionExecutionPolicyReason {
            get {
                return this._ActionExecutionPolicyReasonField;
            }
            set {
                this._ActionExecutionPolicyReasonField = Validator.ValidateAndReturn(this, @"action_execution_policy_reason", value, true);
            }
        }

        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator == (DeviceDesiredResource left, DeviceDesiredResource right) => object.Equals(left, right);
        public static bool operator != (DeviceDesiredResource left, DeviceDesiredResource right) => !object.Equals(left, right);
        public bool Equals(DeviceDesiredResource other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as DeviceDesiredResource);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        private object GetUniqueKeys() => new { ResourceUuid, Sources = CollectionKey.Of(Sources), ActionType, ResourceIdentifier, Target, Type, Version, DesiredApplicationParameters, DesiredBaselineParameters, EntitlementStatus, ResourceManagedByOrganizationGroupUuid, ResourceSubType, ResourceName, AssignmentType, DesiredProfileParameters, PhaseDeployment, ActionExecutionPolicy, ActionExecutionPolicyReason };
        private void SetUniqueKeys(dynamic value) {
            ResourceUuid = value.ResourceUuid;
            Sources = value.Sources;
            ActionType = value.ActionType;
            ResourceIdentifier = value.ResourceIdentifier;
            Target = value.Target;
            Type = value.Type;
            Version = value.Version;
            DesiredApplicationParameters = value.DesiredApplicationParameters;
            DesiredBaselineParameters = value.DesiredBaselineParameters;
            EntitlementStatus = value.EntitlementStatus;
            ResourceManagedByOrganizationGroupUuid = value.ResourceManagedByOrganizationGroupUuid;
            ResourceSubType = value.ResourceSubType;
            ResourceName = value.ResourceName;
            AssignmentType = value.AssignmentType;
            DesiredProfileParameters = value.DesiredProfileParameters;
            PhaseDeployment = value.PhaseDeployment;
            ActionExecutionPolicy = value.ActionExecutionPolicy;
            ActionExecutionPolicyReason = value.ActionExecutionPolicyReason;
        }
    }
}
