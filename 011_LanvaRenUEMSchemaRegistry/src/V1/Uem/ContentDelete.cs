#pragma warning disable 649, 793, 8603, 8625, 8632, 8765

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Dynamic;
    using Newtonsoft.Json;
    using ProtoBuf;
    using static Validator;
    using STJ=System.Text.Json.Serialization;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.content_delete", SchemaUri = @"avro://uem/content_delete")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemContentDelete", Origin = "uem.content_delete.proto")]
    public sealed class ContentDelete : IEquatable<ContentDelete>, IContentEvent, IEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        private Guid _ContentUuidField;
        private long _SequenceNumberField;
        private Guid? _CustomerUuidField;

        [JsonIgnore, STJ::JsonIgnore]
        public Guid TenantUuid
        {
            get { return _TenantUuidField; }            
            set { _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false); }
        }

        [Alias(@"tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid"), STJ::JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
            set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
        }
        [JsonIgnore, STJ::JsonIgnore]
        public Guid ContentUuid
        {
            get { return _ContentUuidField; }            
            set { _ContentUuidField = Validator.ValidateAndReturn(this, "content_uuid", value, isNullable: false); }
        }

        [Alias(@"content_uuid", IsNullable=false)]
        [ProtoMember(2, Name = "content_uuid")]
        [JsonProperty("content_uuid"), STJ::JsonPropertyName("content_uuid")]
        public string SerializedContentUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(ContentUuid) ?? DefaultValue.For<string>(); }
            set { ContentUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
        }
        [Alias(@"sequence_number", IsNullable=false)]
        [ProtoMember(3, Name = "sequence_number")]
        [JsonProperty("sequence_number"), STJ::JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get { return _SequenceNumberField; }            
            set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false); }
        }
        [JsonIgnore, STJ::JsonIgnore]
        public Guid? CustomerUuid
        {
            get { return _CustomerUuidField; }            
            set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true); }
        }

        [Alias(@"customer_uuid", IsNullable=true)]
        [ProtoMember(4, Name = "customer_uuid"), NullWrappedValue]
        [JsonProperty("customer_uuid"), STJ::JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
            set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }
        IDictionary<String, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(ContentDelete left, ContentDelete right)
        {
            return Object.Equals(left, right);
        }

        public static bool operator !=(ContentDelete left, ContentDelete right)
        {
            return !Object.Equals(left, right);
        }

        public bool Equals(ContentDelete other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as ContentDelete);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<String, object> IValidatable.Validate(String groupName)
        {
            return Validator.ConvertErrorMap<ContentDelete>(this, groupName: groupName);
        }

        private Object GetUniqueKeys()
        {
            return new
            {
                TenantUuid, 
                ContentUuid, 
                SequenceNumber, 
                CustomerUuid
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            ContentUuid = value.ContentUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
