/*
 * Holds one workflow step record from the device_ns Avro schema: the step's own Uuid, a workflow's
 * Uuid and version, a status with its update time, optional status details, a next step name,
 * tracking data and report time. Every setter routes its value through Validator.ValidateAndReturn
 * under the schema field name and nullability, storing the returned value. The two Guids and three
 * timestamps are each exposed twice: typed and hidden from JSON, and as ConvertLogicalType strings
 * that carry the wire names and protobuf tags 1 to 11. Equality, hashing and ordering use only the
 * step's own Uuid.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using global::System;
    using global::System.Collections.Generic;
    using global::Avro;
    using global::ProtoBuf;
    using global::LanvaRen.UEM.SchemaRegistry;
    using global::LanvaRen.UEM.SchemaRegistry.V1;
    using global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
    
    #region workflow_step.avsc
    /// <summary>
    /// With UseProtoMembersOnly = true, protobuf-net writes only the eleven ProtoMember properties,
    /// so each typed Guid or timestamp property reaches the wire only through its Serialized*
    /// string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.workflow_step", SchemaUri = "avro://device_ns/workflow_step")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceWorkflowStep", Origin = "device_ns.workflow_step.proto")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Generated code.")]
    public sealed class WorkflowStep : global::System.IComparable<WorkflowStep>, global::System.IEquatable<WorkflowStep>, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, global::LanvaRen.UEM.SchemaRegistry.IEntity, global::LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys, global::LanvaRen.UEM.SchemaRegistry.IValidatable, IValidatableInternal
    { // start of record
        private global::System.Guid _UuidField;
        /// <summary>
        /// Held separately from _UuidField and excluded from identity, so two steps sharing
        /// WorkflowUuid but with different Uuid values are unequal.
        /// </summary>
        private global::System.Guid _WorkflowUuidField;
        private string _WorkflowVersionField;
        private global::System.DateTimeOffset _LastModifiedAtField;
        private string _NameField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedWorkflowStepStatus _StatusField;
        private global::System.DateTimeOffset _StatusUpdatedAtField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.WorkflowStepStatusInfo _StatusInfoField;
        private string _NextStepNameField;
        private string _ExecutionTrackingDataField;
        private global::System.DateTimeOffset? _ReportedAtField;
    
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.Guid Uuid {
            get {
                return _UuidField;
            }
            set {
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
            }
        }
    
        /// <summary>
        /// Tag 1 and the name "uuid" form the wire contract across Avro, protobuf and both JSON
        /// libraries; changing a tag number breaks reading data written under the old one.
        /// </summary>
        [Alias("uuid", IsNullable = false), ProtoMember(1, Name = "uuid")]
        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid {
            get {
                // A null from the converter is replaced by DefaultValue.For<string>(), so this
                // non-nullable field does not pass the converter's null through.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set {
                // Assigning through Uuid runs validation and also changes this step's identity,
                // altering Equals and GetHashCode results.
                Uuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }
    
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.Guid WorkflowUuid {
            get {
                return _WorkflowUuidField;
            }
            set {
                _WorkflowUuidField = Validator.ValidateAndReturn(this, "workflow_uuid", value, isNullable: false);
            }
        }
    
        [Alias("workflow_uuid", IsNullable = false), ProtoMember(2, Name = "workflow_uuid")]
        [global::Newtonsoft.Json.JsonProperty("workflow_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("workflow_uuid")]
        public string SerializedWorkflowUuid {
            get {
                // Same conversion and fallback as SerializedUuid, but applied to WorkflowUuid and
                // tagged 2.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(WorkflowUuid) ?? DefaultValue.For<string>();
            }
            set {
                // A null from the converter becomes DefaultValue.For<Guid>() before the
                // WorkflowUuid setter validates it under "workflow_uuid".
                WorkflowUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }
    
        /// <summary>
        /// Plain string with no conversion step; marked non-nullable, so null reaches the validator
        /// with isNullable: false.
        /// </summary>
        [Alias("workflow_version", IsNullable = false), ProtoMember(3, Name = "workflow_version")]
        [global::Newtonsoft.Json.JsonProperty("workflow_version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("workflow_version")]
        public string WorkflowVersion {
            get {
                return _WorkflowVersionField;
            }
            set {
                _WorkflowVersionField = Validator.ValidateAndReturn(this, "workflow_version", value, isNullable: false);
            }
        }
    
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset LastModifiedAt {
            get {
                return _LastModifiedAtField;
            }
            set {
                _LastModifiedAtField = Validator.ValidateAndReturn(this, "last_modified_at", value, isNullable: false);
            }
        }
    
        [Alias("last_modified_at", IsNullable = false), ProtoMember(4, Name = "last_modified_at")]
        [global::Newtonsoft.Json.JsonProperty("last_modified_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("last_modified_at")]
        public string SerializedLastModifiedAt {
            get {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(LastModifiedAt) ?? DefaultValue.For<string>();
            }
            set {
                // Text is parsed as ISO 8601 UTC; a null from the parser becomes
                // DefaultValue.For<DateTimeOffset>() and then passes through the LastModifiedAt
                // setter's validation.
                LastModifiedAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<global::System.DateTimeOffset>();
            }
        }
    
        /// <summary>
        /// Name is non-nullable here (IsNullable = false, no NullWrappedValue), so null reaches the
        /// validator with isNullable: false.
        /// </summary>
        [Alias("name", IsNullable = false), ProtoMember(5, Name = "name")]
        [global::Newtonsoft.Json.JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name {
            get {
                return _NameField;
            }
            set {
                _NameField = Validator.ValidateAndReturn(this, "name", value, isNullable: false);
            }
        }
    
        [Alias("status", IsNullable = false), ProtoMember(6, Name = "status")]
        [global::Newtonsoft.Json.JsonProperty("status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedWorkflowStepStatus Status {
            get {
                return _StatusField;
            }
            set {
                _StatusField = Validator.ValidateAndReturn(this, "status", value, isNullable: false);
            }
        }
    
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset StatusUpdatedAt {
            get {
                return _StatusUpdatedAtField;
            }
            set {
                _StatusUpdatedAtField = Validator.ValidateAndReturn(this, "status_updated_at", value, isNullable: false);
            }
        }
    
        /// <summary>
        /// Tag 7 carries the status time as a string; the typed StatusUpdatedAt above is
        /// JSON-ignored and only reached through this property when serialized.
        /// </summary>
        [Alias("status_updated_at", IsNullable = false), ProtoMember(7, Name = "status_updated_at")]
        [global::Newtonsoft.Json.JsonProperty("status_updated_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status_updated_at")]
        public string SerializedStatusUpdatedAt {
            get {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(StatusUpdatedAt) ?? DefaultValue.For<string>();
            }
            set {
                // Like the other required timestamps, a null parse result is replaced by
                // DefaultValue.For<DateTimeOffset>() before the StatusUpdatedAt setter validates
                // it.
                StatusUpdatedAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<global::System.DateTimeOffset>();
            }
        }
    
        /// <summary>
        /// Status details here are a WorkflowStepStatusInfo object; null is allowed by the schema.
        /// </summary>
        [Alias("status_info", IsNullable = true), ProtoMember(8, Name = "status_info")]
        [global::Newtonsoft.Json.JsonProperty("status_info")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status_info")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.WorkflowStepStatusInfo StatusInfo {
            get {
                return _StatusInfoField;
            }
            set {
                _StatusInfoField = Validator.ValidateAndReturn(this, "status_info", value, isNullable: true);
            }
        }
    
        /// <summary>
        /// Optional text stored as given after validation; nothing in this type checks it against
        /// any other step's Name.
        /// </summary>
        [Alias("next_step_name", IsNullable = true), ProtoMember(9, Name = "next_step_name"), NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("next_step_name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("next_step_name")]
        public string NextStepName {
            get {
                return _NextStepNameField;
            }
            set {
                _NextStepNameField = Validator.ValidateAndReturn(this, "next_step_name", value, isNullable: true);
            }
        }
    
        [Alias("execution_tracking_data", IsNullable = true), ProtoMember(10, Name = "execution_tracking_data"), NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("execution_tracking_data")]
        [global::System.Text.Json.Serialization.JsonPropertyName("execution_tracking_data")]
        public string ExecutionTrackingData {
            get {
                return _ExecutionTrackingDataField;
            }
            set {
                _ExecutionTrackingDataField = Validator.ValidateAndReturn(this, "execution_tracking_data", value, isNullable: true);
            }
        }
    
    
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.DateTimeOffset? ReportedAt {
            get {
                return _ReportedAtField;
            }
            set {
                _ReportedAtField = Validator.ValidateAndReturn(this, "reported_at", value, isNullable: true);
            }
        }
    
        [Alias("reported_at", IsNullable = true), ProtoMember(11, Name = "reported_at"), NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("reported_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("reported_at")]
        public string SerializedReportedAt {
            get {
                // There is no ?? fallback here, so whatever the converter returns for a null
                // ReportedAt, null included, is written and no default timestamp is substituted.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(ReportedAt);
            }
            set {
                // A null from the converter sets ReportedAt to null, which its setter passes to
                // the validator with isNullable: true.
                ReportedAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
    
        #region IValidatable
        /// <summary>
        /// Each instance gets its own dictionary, created with the object and reachable only
        /// through the IValidatableInternal interface.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        #endregion
    
        #region operators
        public static bool operator ==(WorkflowStep left, WorkflowStep right)
        {
            // object.Equals returns true for two nulls and false when exactly one is null;
            // otherwise it calls left.Equals(right), which compares Uuids.
            return object.Equals(left, right);
        }
    
        public static bool operator !=(WorkflowStep left, WorkflowStep right)
        {
            return !object.Equals(left, right);
        }
        #endregion
        #region IComparable
        public int CompareTo(WorkflowStep other)
        {
            // A null other returns 1, placing null first. Only Uuid decides order, so steps with
            // equal Uuids compare as 0 even when their Status or WorkflowVersion differ.
            if (other == null) return 1;
            int value = 0;
            value = this.Uuid.CompareTo(other.Uuid);
            if (value != 0)
                return value;
            return 0;
        }
        #endregion
    
        #region IEquatable
        public bool Equals(WorkflowStep other)
        {
            // Anonymous-type equality compares each property, so new { Uuid } matches exactly when
            // the Guids match. Example: two steps with the same Uuid but different Status and
            // NextStepName are Equal, and a null other gives false.
            return other is WorkflowStep x && GetUniqueKeys().Equals(x.GetUniqueKeys());
        }
        #endregion
    
        public override bool Equals(object obj) => Equals(obj as WorkflowStep);
    
        /// <summary>
        /// The hash comes from Uuid alone to agree with Equals. A stored step must keep its Uuid
        /// unchanged while it is a hash-set member or dictionary key, or lookups miss it.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
    
        global::System.Collections.Immutable.IImmutableDictionary<string, Object> IValidatable.Validate(string groupName)
        {
            // The instance, a null argument and groupName go unchanged to ConvertErrorMap, which
            // produces the immutable result.
            return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName);
        }
    
        private object GetUniqueKeys() => new { Uuid };
    
        /// <summary>
        /// Reads Uuid from any object through dynamic binding and assigns it through the validating
        /// Uuid setter; an object without a compatible Uuid member fails only at runtime.
        /// </summary>
        private void SetUniqueKeys(object value) => Uuid = ((dynamic)value).Uuid;
    
    } // end of record
    #endregion // workflow_step.avsc
}
