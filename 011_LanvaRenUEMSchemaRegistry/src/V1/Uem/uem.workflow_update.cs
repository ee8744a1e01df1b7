#pragma warning disable CS8618
#pragma warning disable CS1591
#pragma warning disable CS8981

using System;
using Avro;
using Avro.Specific;
using System.Collections.Generic;
using global::LanvaRen.UEM.SchemaRegistry.V1;
using global::LanvaRen.UEM.SchemaRegistry.V1.Uem;
using global::LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using ProtoBuf;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    [ProtoContract(UseProtoMembersOnly=true, Name=@"UemWorkflowUpdate", Origin=@"uem.workflow_update.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.workflow_update", SchemaUri="avro://uem/workflow_update")]
    public sealed class WorkflowUpdate : IUpdateEvent, IEquatable<WorkflowUpdate>, IEvent, IValidatable, IValidatableInternal, IWorkflowEvent {
        private Guid _TenantUuidField;
        private Guid _WorkflowUuidField;
        private IList<AttributeChange> _ChangesField;
        private long _SequenceNumberField;
        private Guid? _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
         {
            get
             {
                return _TenantUuidField;
            }
            set
             {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
        
        [Alias("tenant_uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [ProtoMember(1, Name = "tenant_uuid")]
        public string SerializedTenantUuid
         {
            get
             {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set
             {
                var val = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = val.HasValue ?  val.Value : DefaultValue.For<Guid>();
            }
        }
        
        [Newtonsoft.Json.JsonIgnore]
        
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid WorkflowUuid
         {
            get
             {
                return _WorkflowUuidField;
            }
            set
             {
                _WorkflowUuidField = Validator.ValidateAndReturn(this, "workflow_uuid", value, false);
            }
        }
        
        [Alias("workflow_uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("workflow_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("workflow_uuid")]
        [ProtoMember(2, Name = "workflow_uuid")]
        public string SerializedWorkflowUuid
         {
            get
             {
                return ConvertLogicalType.ToSerializedUuid(WorkflowUuid) ?? DefaultValue.For<string>();
            }
            set
             {
                var val = ConvertLogicalType.FromSerializedUuid(value);
                WorkflowUuid = val.HasValue ?  val.Value : DefaultValue.For<Guid>();
            }
        }
        
        /// <summary>
        /// List of attribute changes of the workflow
        /// </summary>
        [Newtonsoft.Json.JsonProperty("changes")]
        
        [System.Text.Json.Serialization.JsonPropertyName("changes")]
        [Alias("changes", IsNullable = false)]
        [ProtoMember(3, Name = "changes")]
        public IList<AttributeChange> Changes
         {
            get
             {
                return _ChangesField;
            }
            set
             {
                _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
            }
        }
        
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number")]
        public long SequenceNumber
         {
            get
             {
                return _SequenceNumberField;
            }
            set
             {
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }
        
        [Newtonsoft.Json.JsonIgnore]
        
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
         {
            get
             {
                return _CustomerUuidField;
            }
            set
             {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
        
        [Alias("customer_uuid", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        public string SerializedCustomerUuid
         {
            get
             {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
             {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator == (WorkflowUpdate left, WorkflowUpdate right)
         {
            return Equals(left, right);
        }
        
        public static bool operator != (WorkflowUpdate left, WorkflowUpdate right)
         {
            return !Equals(left, right);
        }
        
        public bool Equals(WorkflowUpdate other) {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj) {
            return Equals(obj as WorkflowUpdate);
        }
        
        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        private object GetUniqueKeys() {
            return new { TenantUuid, WorkflowUuid, Changes = CollectionKey.Of(Changes), SequenceNumber, CustomerUuid };
        }

        private void SetUniqueKeys(object value) {
            TenantUuid = ((dynamic)value).TenantUuid;
            WorkflowUuid = ((dynamic)value).WorkflowUuid;
            Changes = ((dynamic)value).Changes;
            SequenceNumber = ((dynamic)value).SequenceNumber;
            CustomerUuid = ((dynamic)value).CustomerUuid;
        }
    }
}
#pragma warning restore CS1591
#pragma warning restore CS8618
#pragma warning restore CS8981
