/*
 * Holds a workflow touch record made of tenant, workflow and optional customer identifiers plus a
 * sequence number. Code works with the Guid properties, which are hidden from both JSON
 * serializers and from protobuf. Each Guid has a string twin that carries the snake_case wire name
 * and the protobuf field number, and the twin converts through ConvertLogicalType on every get and
 * set. Because the twins write through the Guid setters, validation runs on the same path whether
 * a value comes from code or from deserialization. Equality compares the four typed values.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Runtime.CompilerServices;
    using Microsoft.Extensions.ObjectPool;


    /// <summary>Describes controlled workflow only when there is no datatype association and workflow has priority. Also, describes the type of touch.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemWorkflowTouch", Origin = "uem.workflow_touch.proto")]
    [Alias("uem.workflow_touch", SchemaUri = "avro://uem/workflow_touch")]
    public sealed class WorkflowTouch: IEquatable<WorkflowTouch>, LanvaRen.UEM.SchemaRegistry.IEvent, IValidatable, IValidatableInternal, IWorkflowEvent {

        #region Backing fields
        private Guid _TenantUuidField = default!;
        private Guid _WorkflowUuidField = default!;
        private long _SequenceNumberField = default!;
        private Guid? _CustomerUuidField = default!;
        #endregion

        #region Property definitions 
        /// <summary>
        /// Hidden from JSON, and, lacking a ProtoMember while the contract uses proto members only,
        /// from protobuf too. SerializedTenantUuid carries this value on the wire.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid {
                get {
                    return this._TenantUuidField;
                }

                set {
                    // Validation is keyed by the wire name tenant_uuid, the same name the string
                    // twin is serialized under.
                    this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
                }
            }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid {
                get {
                    // A null from the conversion is replaced by DefaultValue.For<string>(), unlike
                    // the optional customer field, which passes null through.
                    return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
                }

                set {
                    // When the conversion returns null, DefaultValue.For<Guid>() is assigned
                    // instead, so the non-nullable property still receives a value and that value
                    // goes through validation.
                    this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
                }
            }

        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid WorkflowUuid {
                get {
                    return this._WorkflowUuidField;
                }

                set {
                    this._WorkflowUuidField = Validator.ValidateAndReturn(this, "workflow_uuid", value, false);
                }
            }

        [Alias("workflow_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "workflow_uuid")]
        [Newtonsoft.Json.JsonProperty("workflow_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("workflow_uuid")]
        public string SerializedWorkflowUuid {
                get {
                    return ConvertLogicalType.ToSerializedUuid(this.WorkflowUuid) ?? DefaultValue.For<string>();
                }

                set {
                    this.WorkflowUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
                }
            }

        [Alias("sequence_number", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = "sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber {
                get {
                    return this._SequenceNumberField;
                }

                set {
                    // The sequence number is a plain long and is serialized directly, with no
                    // string twin.
                    this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
                }
            }

        [Newtonsoft.Json.JsonIgnoreAttribute]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid {
                get {
                    return this._CustomerUuidField;
                }

                set {
                    // Passing true here matches IsNullable = true on the string twin below,
                    // whereas every other field passes false.
                    this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
                }
            }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid {
                get {
                    // Unlike the required twins, null passes straight through in both directions
                    // here, with no default substitution.
                    return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
                }

                set {
                    this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
                }
            }


        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();


        #endregion

        #region Equality operators

        /// <summary>
        /// The two-argument Equals is object.Equals, so two nulls compare equal and exactly one
        /// null compares unequal.
        /// </summary>
        public static bool operator ==(WorkflowTouch left, WorkflowTouch right) => Equals(left, right);

        public static bool operator !=(WorkflowTouch left, WorkflowTouch right) => !Equals(left, right);

        public bool Equals(WorkflowTouch other) => other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => Equals(obj as WorkflowTouch);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
        #endregion

        #region Validatable implementation
        IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, null, groupName);

        /// <summary>
        /// Every key member is a value type or a nullable value type, so anonymous-type equality
        /// compares them directly. For example, two touches that differ only in a null versus a set
        /// CustomerUuid are unequal. The hash changes whenever any of the four properties is set.
        /// </summary>
        private object GetUniqueKeys() => new {
            this.TenantUuid,
            this.WorkflowUuid,
            this.SequenceNumber,
            this.CustomerUuid,
        };

        private void SetUniqueKeys(dynamic value) {
            this.TenantUuid = value.TenantUuid;
            this.WorkflowUuid = value.WorkflowUuid;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
        #endregion
    }
}
