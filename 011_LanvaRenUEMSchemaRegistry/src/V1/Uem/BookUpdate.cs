using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.CSharp.RuntimeBinder;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly=true, Name="UemBookUpdate", Origin="uem.book_update.proto")]
    [Alias("uem.book_update", SchemaUri="avro://uem/book_update")]
    public sealed class BookUpdate: IUpdateEvent, IEquatable<BookUpdate>, IBookEvent, IEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }
        
        [ProtoMember(1, Name="tenant_uuid")]
        [Alias("tenant_uuid", IsNullable=false)]
        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                var value2 = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = value2 ?? DefaultValue.For<Guid>();
            }
        }
        
        private Guid _UuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid Uuid
        {
            get => _UuidField;
            set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
        }
        
        [ProtoMember(2, Name="uuid")]
        [Alias("uuid", IsNullable=false)]
        [JsonProperty("uuid")]
        [JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set
            {
                var value2 = ConvertLogicalType.FromSerializedUuid(value);
                Uuid = value2 ?? DefaultValue.For<Guid>();
            }
        }
        
        private IList<AttributeChange> _ChangesField;
        [ProtoMember(3, Name="changes")]
        [Alias("changes", IsNullable=false)]
        [JsonProperty("changes")]
        [JsonPropertyName("changes")]
        public IList<AttributeChange> Changes
        {
            get => _ChangesField;
            set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
        }
        
        private long _SequenceNumberField;
        [ProtoMember(4, Name="sequence_number")]
        [Alias("sequence_number", IsNullable=false)]
        [JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }
        
        private Guid? _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }
        
        [ProtoMember(5, Name="customer_uuid")]
        [NullWrappedValue]
        [Alias("customer_uuid", IsNullable=true)]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
            {
                var value2 = ConvertLogicalType.FromSerializedUuid(value);
                CustomerUuid = value2;
            }
        }
        
        public static bool operator == (BookUpdate left, BookUpdate right)
        {
            return Equals(left, right);
        }
        
        public static bool operator != (BookUpdate left, BookUpdate right)
        {
            return !Equals(left, right);
        }
        
        public bool Equals(BookUpdate other)
        {
            return (other != null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        override public bool Equals(object obj)
        {
            return Equals(obj as BookUpdate);
        }
        
        override public int GetHashCode()
        {
            return this.GetUniqueKeys()?.GetHashCode() ?? 0;
        }
        
        IImmutableDictionary <string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        IDictionary <string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        private object GetUniqueKeys()
        {
            return new {
                TenantUuid,
                Uuid,
                Changes = CollectionKey.Of(Changes),
                SequenceNumber,
                CustomerUuid
            };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.Uuid = value.Uuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
