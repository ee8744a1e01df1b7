namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using LanvaRen.UEM.Messaging;
    using global::Avro;
    using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    
    /// <summary>
    /// <see cref="IEvent"/> used to represent the current state of a workflow object.
    /// 
    /// This is intended to be used as a frequent heartbeat to ensure eventual consistency across the platform for
    /// workflow across it's lifecycle. It will also be emitted on creation of the workflow.
    /// 
    /// Each run of any job is unique and is not intended to be the source of truth for previous full state events
    /// from other job runs.
    /// 
    /// The sequence_number attribute may be used to ensure that this event is the same across different instances
    /// of a specific job that may run at the same time to emit a full state event for the same entity.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.workflow_full_state", SchemaUri="avro://uem/workflow_full_state")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemWorkflowFullState", Origin="uem.workflow_full_state.proto")]
    public sealed class WorkflowFullState : IFullStateEvent, IEquatable<WorkflowFullState>, IWorkflowEvent, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// The UUID for the tenant. Required for Message Queue partitioning.
        /// </summary>
        private global::System.Guid _TenantUuidField;
        /// <summary>
        /// The UUID for the tenant. Required for Message Queue partitioning.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn<WorkflowFullState, global::System.Guid>(this, "tenant_uuid", value, isNullable: false);
            }
        }

        /// <summary>
        /// The UUID for the tenant. Required for Message Queue partitioning.
        /// </summary>
        [Alias("tenant_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name="tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                var deserializedValue = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = deserializedValue ?? DefaultValue.For<global::System.Guid>();
            }
        }
    
        /// <summary>
        /// The UUID for the workflow this event describes.
        /// </summary>
        private global::System.Guid _WorkflowUuidField;
        /// <summary>
        /// The UUID for the workflow this event describes.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid WorkflowUuid
        {
            get
            {
                return this._WorkflowUuidField;
            }
            set
            {
                this._WorkflowUuidField = Validator.ValidateAndReturn<WorkflowFullState, global::System.Guid>(this, "workflow_uuid", value, isNullable: false);
            }
        }

        /// <summary>
        /// The UUID for the workflow this event describes.
        /// </summary>
        [Alias("workflow_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name="workflow_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("workflow_uuid")]
        [Newtonsoft.Json.JsonProperty("workflow_uuid")]
        public string SerializedWorkflowUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(WorkflowUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                var deserializedValue = ConvertLogicalType.FromSerializedUuid(value);
                WorkflowUuid = deserializedValue ?? DefaultValue.For<global::System.Guid>();
            }
        }
    
        /// <summary>
        /// The full list of workflow attributes and their values.
        /// </summary>
        private global::System.Collections.Generic.IList<AttributeChange> _AttributesField;
        /// <summary>
        /// The full list of workflow attributes and their values.
        /// </summary>
        [Alias("attributes", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name="attributes")]
        [global::System.Text.Json.Serialization.JsonPropertyName("attributes")]
        [Newtonsoft.Json.JsonProperty("attributes")]
        public global::System.Collections.Generic.IList<AttributeChange> Attributes
        {
            get
            {
                return this._AttributesField;
            }
            set
            {
                this._AttributesField = Validator.ValidateAndReturn<WorkflowFullState, global::System.Collections.Generic.IList<AttributeChange>>(this, "attributes", value, isNullable: false);
            }
        }
    
        /// <summary>
        /// A counter for how many times this event has been emitted for this entity.
        /// </summary>
        private long _SequenceNumberField;
        /// <summary>
        /// A counter for how many times this event has been emitted for this entity.
        /// </summary>
        [Alias("sequence_number", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name="sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }
            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn<WorkflowFullState, long>(this, "sequence_number", value, isNullable: false);
            }
        }
    
        /// <summary>
        /// The UUID for the customer. Optional for Message Queue partitioning.
        /// </summary>
        private global::System.Nullable<global::System.Guid> _CustomerUuidField = null;
        /// <summary>
        /// The UUID for the customer. Optional for Message Queue partitioning.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Nullable<global::System.Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn<WorkflowFullState, global::System.Nullable<global::System.Guid>>(this, "customer_uuid", value, isNullable: true);
            }
        }

        /// <summary>
        /// The UUID for the customer. Optional for Message Queue partitioning.
        /// </summary>
        [Alias("customer_uuid", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name="customer_uuid")]
        [global::ProtoBuf.NullWrappedValueAttribute()]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }

            set
            {
                var deserializedValue = ConvertLogicalType.FromSerializedUuid(value);
                CustomerUuid = deserializedValue;
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator==(WorkflowFullState left, WorkflowFullState right)
        {
            return object.Equals(left, right);
        }

        public static bool operator!=(WorkflowFullState left, WorkflowFullState right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.WorkflowFullState"/> is equal to the current <see cref="WorkflowFullState"/>.
        /// </summary>
        /// <param name="other">The <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.WorkflowFullState"/> to compare with the current <see cref="WorkflowFullState"/>.</param>
        /// <returns><c>true</c> if the specified <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.WorkflowFullState"/> is equal to the current
        /// <see cref="WorkflowFullState"/>; otherwise, <c>false</c>.</returns>
        public bool Equals(WorkflowFullState other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            return Equals(obj as WorkflowFullState);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current <see cref="WorkflowFullState"/>.</returns>
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<WorkflowFullState>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
                   {
                       TenantUuid,
                       WorkflowUuid,
                       Attributes = CollectionKey.Of(Attributes),
                       SequenceNumber,
                       CustomerUuid,
                   };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.WorkflowUuid = value.WorkflowUuid;
            this.Attributes = value.Attributes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
