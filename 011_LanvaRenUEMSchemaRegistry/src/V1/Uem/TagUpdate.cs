namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using LanvaRen.UEM.SchemaRegistry.V1;
    using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    using Microsoft.Extensions.ObjectPool;
    using Newtonsoft.Json;
    using ProtoBuf;
    using System.Text.Json.Serialization;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.tag_update", SchemaUri="avro://uem/tag_update")]
    [ProtoContract(Name="UemTagUpdate", Origin="uem.tag_update.proto", UseProtoMembersOnly=true)]
    public sealed class TagUpdate : IUpdateEvent, IEquatable<TagUpdate>, IEvent, ITagEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;

        private Guid _TagUuidField;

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

        [Alias("tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name="tenant_uuid")]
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
                var val = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = val ?? DefaultValue.For<Guid>();
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TagUuid
        {
            get
            {
                return _TagUuidField;
            }

            set
            {
                _TagUuidField = Validator.ValidateAndReturn(this, "tag_uuid", value, false);
            }
        }

        [Alias("tag_uuid", IsNullable=false)]
        [ProtoMember(2, Name="tag_uuid")]
        [JsonProperty("tag_uuid")]
        [JsonPropertyName("tag_uuid")]
        public string SerializedTagUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TagUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                var val = ConvertLogicalType.FromSerializedUuid(value);
                TagUuid = val ?? DefaultValue.For<Guid>();
            }
        }

        [Alias("changes", IsNullable=false)]
        [ProtoMember(3, Name="changes", DataFormat=DataFormat.Default)]
        [JsonProperty("changes")]
        [JsonPropertyName("changes")]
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

        [Alias("sequence_number", IsNullable=false)]
        [ProtoMember(4, Name="sequence_number")]
        [JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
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

        [Alias("customer_uuid", IsNullable=true)]
        [ProtoMember(5, Name="customer_uuid", IsRequired=false, DataFormat=DataFormat.Default)]
        [NullWrappedValue]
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
                var val = ConvertLogicalType.FromSerializedUuid(value);
                CustomerUuid = val;
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(TagUpdate left, TagUpdate right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(TagUpdate left, TagUpdate right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(TagUpdate other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TagUpdate);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return (TenantUuid, TagUuid, CollectionKey.Of(Changes), SequenceNumber, CustomerUuid);
        }

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            TagUuid = value.TagUuid;
            Changes = value.Changes;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
