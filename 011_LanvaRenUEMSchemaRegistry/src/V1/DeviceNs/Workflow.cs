/*
 * Holds one workflow record from the device_ns Avro schema as a mutable entity that JSON and
 * protobuf can both serialize. Each schema field has a private backing field. Every setter passes
 * the incoming value to Validator.ValidateAndReturn with the schema field name and its
 * nullability, and stores what that call returns. Guid and timestamp values live in typed
 * properties hidden from JSON, while string Serialized* twins carry the wire names and protobuf
 * tags and convert through ConvertLogicalType. Equality, hashing and ordering rest on Uuid alone.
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
    
    #region workflow.avsc
    /// <summary>
    /// UseProtoMembersOnly = true makes protobuf-net serialize only members marked ProtoMember, so
    /// the typed Uuid and timestamp properties never reach the protobuf wire; only their
    /// Serialized* string forms do.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.workflow", SchemaUri = "avro://device_ns/workflow")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceWorkflow", Origin = "device_ns.workflow.proto")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Generated code.")]
    public sealed class Workflow : global::System.IComparable<Workflow>, global::System.IEquatable<Workflow>, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, global::LanvaRen.UEM.SchemaRegistry.IEntity, global::LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys, global::LanvaRen.UEM.SchemaRegistry.IValidatable, IValidatableInternal
    { // start of record
        private global::System.Guid _UuidField;
        private string _VersionField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedWorkflowStatus _StatusField;
        private global::System.DateTimeOffset _LastModifiedAtField;
        private global::System.Collections.Generic.IDictionary<string, string> _StatusInfoField;
        private string _ExecutionTrackingDataField;
        private global::System.DateTimeOffset? _ReportedAtField;
        private string _NameField;
    
        [global::System.Text.Json.Serialization.JsonIgnore]
        [global::Newtonsoft.Json.JsonIgnore]
        public global::System.Guid Uuid {
            get {
                return _UuidField;
            }
            set {
                // The validator is given the owning instance and the schema name "uuid", and the
                // field stores its return value rather than the raw argument.
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
            }
        }
    
        /// <summary>
        /// Tag 1 and the name "uuid" are shared by the Avro alias, protobuf and both JSON
        /// serializers; protobuf matches fields by tag number, so renumbering breaks reading data
        /// written under the old tag.
        /// </summary>
        [Alias("uuid", IsNullable = false), ProtoMember(1, Name = "uuid")]
        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid {
            get {
                // If the converter yields null, the getter falls back to
                // DefaultValue.For<string>() instead of passing that null on for this non-nullable
                // field.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set {
                // Deserialized text enters here and is assigned through Uuid, so the same
                // validation runs as for direct assignment; a null from the converter becomes
                // DefaultValue.For<Guid>(). Because Uuid is the identity, this also changes Equals
                // and GetHashCode results.
                Uuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }
    
        [Alias("version", IsNullable = false), ProtoMember(2, Name = "version")]
        [global::Newtonsoft.Json.JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public string Version {
            get {
                return _VersionField;
            }
            set {
                _VersionField = Validator.ValidateAndReturn(this, "version", value, isNullable: false);
            }
        }
    
        [Alias("status", IsNullable = false), ProtoMember(3, Name = "status")]
        [global::Newtonsoft.Json.JsonProperty("status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedWorkflowStatus Status {
            get {
                return _StatusField;
            }
            set {
                _StatusField = Validator.ValidateAndReturn(this, "status", value, isNullable: false);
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
                LastModifiedAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<global::System.DateTimeOffset>();
            }
        }
    
        /// <summary>
        /// The map has no fixed keys in this type, and null is accepted as a schema value
        /// (IsNullable = true).
        /// </summary>
        [Alias("status_info", IsNullable = true), ProtoMember(5, Name = "status_info")]
        [global::Newtonsoft.Json.JsonProperty("status_info")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status_info")]
        public global::System.Collections.Generic.IDictionary<string, string> StatusInfo {
            get {
                return _StatusInfoField;
            }
            set {
                _StatusInfoField = Validator.ValidateAndReturn(this, "status_info", value, isNullable: true);
            }
        }
    
        [Alias("execution_tracking_data", IsNullable = true), ProtoMember(6, Name = "execution_tracking_data"), NullWrappedValue]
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
    
        [Alias("reported_at", IsNullable = true), ProtoMember(7, Name = "reported_at"), NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("reported_at")]
        [global::System.Text.Json.Serialization.JsonPropertyName("reported_at")]
        public string SerializedReportedAt {
            get {
                // Unlike SerializedLastModifiedAt there is no ?? fallback, so whatever the
                // converter returns for a null ReportedAt, null included, is written as is and no
                // default timestamp is substituted.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(ReportedAt);
            }
            set {
                // A null from the converter assigns null to ReportedAt, which its setter hands to
                // the validator with isNullable: true.
                ReportedAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
    
        [Alias("name", IsNullable = true), ProtoMember(8, Name = "name"), NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name {
            get {
                return _NameField;
            }
            set {
                _NameField = Validator.ValidateAndReturn(this, "name", value, isNullable: true);
            }
        }
    
        #region IValidatable
        /// <summary>
        /// Each instance gets its own dictionary, reachable only through the IValidatableInternal
        /// interface and never through the public surface.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        #endregion
    
        #region operators
        public static bool operator ==(Workflow left, Workflow right)
        {
            // object.Equals handles nulls before calling the override: both null gives true, one
            // null gives false, otherwise left.Equals(right) compares Uuids.
            return object.Equals(left, right);
        }
    
        public static bool operator !=(Workflow left, Workflow right)
        {
            return !object.Equals(left, right);
        }
        #endregion
        #region IComparable
        public int CompareTo(Workflow other)
        {
            // A null other returns 1, placing null before this instance. Only Guid.CompareTo on
            // Uuid decides order, so records with equal Uuids but different Version or Status
            // compare as 0, which agrees with Equals.
            if (other == null) return 1;
            int value = 0;
            value = this.Uuid.CompareTo(other.Uuid);
            if (value != 0)
                return value;
            return 0;
        }
        #endregion
    
        #region IEquatable
        public bool Equals(Workflow other)
        {
            // Anonymous types compare property by property, so the two new { Uuid } objects are
            // equal exactly when the Guids match. A null other fails the is pattern and gives
            // false. Example: two instances with the same Uuid but different Status and Name are
            // Equal and ==.
            return other is Workflow x && GetUniqueKeys().Equals(x.GetUniqueKeys());
        }
        #endregion
    
        public override bool Equals(object obj) => Equals(obj as Workflow);
    
        /// <summary>
        /// The hash comes from Uuid alone, matching Equals. Uuid (or SerializedUuid) must not
        /// change while the instance is a hash-set member or dictionary key, or lookups will miss
        /// it.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
    
        global::System.Collections.Immutable.IImmutableDictionary<string, Object> IValidatable.Validate(string groupName)
        {
            // The null argument and groupName go unchanged to ConvertErrorMap, which builds the
            // immutable result from this instance.
            return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName);
        }
    
        private object GetUniqueKeys() => new { Uuid };
    
        /// <summary>
        /// Reads Uuid from any object through dynamic binding and assigns it through the Uuid
        /// setter so validation runs; an object lacking a compatible Uuid member fails only at
        /// runtime.
        /// </summary>
        private void SetUniqueKeys(object value) => Uuid = ((dynamic)value).Uuid;
    
    } // end of record
    #endregion // workflow.avsc
}
