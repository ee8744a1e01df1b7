using LanvaRen.UEM.Messaging;
using Avro;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using Json = System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Avro event that records an observed touch for a tag.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.tag_touch", SchemaUri = "avro://uem/tag_touch")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemTagTouch", Origin = "uem.tag_touch.proto")]
    public sealed class TagTouch : IEquatable<TagTouch>, IEvent, ITagEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        /// <summary>
        /// Owning tenant identifier.
        /// </summary>
        [Json.JsonIgnore, JsonIgnore]
        public Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid"), Json.JsonPropertyName("tenant_uuid"), JsonProperty("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        private Guid _TagUuidField;
        /// <summary>
        /// Identifier of the tag being touched.
        /// </summary>
        [Json.JsonIgnore, JsonIgnore]
        public Guid TagUuid
        {
            get => _TagUuidField;
            set => _TagUuidField = Validator.ValidateAndReturn(this, "tag_uuid", value);
        }

        [Alias("tag_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "tag_uuid"), Json.JsonPropertyName("tag_uuid"), JsonProperty("tag_uuid")]
        public string SerializedTagUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TagUuid) ?? DefaultValue.For<string>();
            set => TagUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        private long _SequenceNumberField;
        /// <summary>
        /// Sequence number, used together with tag_uuid to form a unique key.
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(3, Name = "sequence_number"), Json.JsonPropertyName("sequence_number"), JsonProperty("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value);
        }

        private Guid? _CustomerUuidField;
        /// <summary>
        /// Optional customer identifier.
        /// </summary>
        [Json.JsonIgnore, JsonIgnore]
        public Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(4, Name = "customer_uuid"), NullWrappedValue, Json.JsonPropertyName("customer_uuid"), JsonProperty("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public override bool Equals(object obj) => Equals(obj as TagTouch);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        public static bool operator ==(TagTouch left, TagTouch right) => Equals(left, right);

        public static bool operator !=(TagTouch left, TagTouch right) => !Equals(left, right);
        public bool Equals(TagTouch other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, groupName: groupName);

        private object GetUniqueKeys() => new
        {
            TenantUuid,
            TagUuid,
            SequenceNumber,
            CustomerUuid
        };

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            TagUuid = value.TagUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
