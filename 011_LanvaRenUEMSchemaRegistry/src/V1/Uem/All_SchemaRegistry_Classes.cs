using Avro;
using Avro.Specific;
using Newtonsoft.Json;
using ProtoBuf;
using ProtoBuf.Serializers;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.smart_group_touch", SchemaUri = "avro://uem/smart_group_touch")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"UemSmartGroupTouch", Origin = "uem.smart_group_touch.proto")]
    public sealed class SmartGroupTouch : global::System.IEquatable<SmartGroupTouch>, IEvent, ISmartGroupEvent, IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        public static bool operator ==(SmartGroupTouch left, SmartGroupTouch right) => object.Equals(left, right);
        public static bool operator !=(SmartGroupTouch left, SmartGroupTouch right) => !object.Equals(left, right);

        public bool Equals(SmartGroupTouch other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as SmartGroupTouch);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        private System.Guid _TenantUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(1, Name = @"tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        private System.Guid _SmartGroupUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid SmartGroupUuid
        {
            get => _SmartGroupUuidField;
            set => _SmartGroupUuidField = Validator.ValidateAndReturn(this, "smart_group_uuid", value);
        }

        [Alias("smart_group_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = @"smart_group_uuid")]
        [Newtonsoft.Json.JsonProperty("smart_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("smart_group_uuid")]
        public string SerializedSmartGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(SmartGroupUuid) ?? DefaultValue.For<string>();
            set => SmartGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        private long _SequenceNumberField;

        [Alias("sequence_number", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(3, Name = @"sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value);
        }

        private System.Guid? _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(4, Name = @"customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName);
        
        
        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid,
                SmartGroupUuid,
                SequenceNumber,
                CustomerUuid
            };
        }
        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            SmartGroupUuid = value.SmartGroupUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.tag_create", SchemaUri = "avro://uem/tag_create")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"UemTagCreate", Origin = "uem.tag_create.proto")]
    public sealed class TagCreate : global::System.IEquatable<TagCreate>, IEvent, ITagEvent, IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        public static bool operator ==(TagCreate left, TagCreate right) => object.Equals(left, right);
        public static bool operator !=(TagCreate left, TagCreate right) => !object.Equals(left, right);

        public bool Equals(TagCreate other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as TagCreate);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        private Tag _TagField;

        [Alias("tag", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(1, Name = @"tag")]
        [Newtonsoft.Json.JsonProperty("tag")]
        [System.Text.Json.Serialization.JsonPropertyName("tag")]
        public Tag Tag
        {
            get => _TagField;
            set => _TagField = Validator.ValidateAndReturn(this, "tag", value);
        }

        private long _SequenceNumberField;

        [Alias("sequence_number", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = @"sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName);
        
        
        private object GetUniqueKeys()
        {
            return new
            {
                Tag,
                SequenceNumber
            };
        }
        private void SetUniqueKeys(dynamic value)
        {
            Tag = value.Tag;
            SequenceNumber = value.SequenceNumber;
        }
    }
}
