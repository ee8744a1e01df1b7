#pragma warning disable 1591, 8019, 8609, 8632, 8765, 8601
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::Avro;
    using global::ProtoBuf;
    using global::Newtonsoft.Json;
    using global::System.Text.Json.Serialization;

    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.baseline_touch", SchemaUri = "avro://uem/baseline_touch")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemBaselineTouch", Origin = "uem.baseline_touch.proto")]
    public sealed class BaselineTouch : System.IEquatable<BaselineTouch>, IBaselineEvent, IEvent, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        /// <summary>
        /// The book tenant uuid, mandatory.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set { _TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }
        }

        /// <summary>
        /// The book tenant uuid, mandatory.
        /// </summary>
        [Alias("tenant_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        private System.Guid _UuidField;
        /// <summary>
        /// The book uuid, mandatory.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public System.Guid Uuid
        {
            get => _UuidField;
            set { _UuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "uuid", value, false); }
        }

        /// <summary>
        /// The book uuid, mandatory.
        /// </summary>
        [Alias("uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name = "uuid")]
        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        private long _SequenceNumberField;
        /// <summary>
        /// Book sequence number.
        /// </summary>
        [Alias("sequence_number", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(3, Name = "sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set { _SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, false); }
        }

        private System.Guid? _CustomerUuidField;
        /// <summary>
        /// the customer uuid associated with the tenant
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public System.Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set { _CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "customer_uuid", value, true); }
        }

        /// <summary>
        /// the customer uuid associated with the tenant
        /// </summary>
        [Alias("customer_uuid", IsNullable=true)]
        [global::ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
        IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();
        public static bool operator==(BaselineTouch left, BaselineTouch right) => object.Equals(left, right);
        public static bool operator!=(BaselineTouch left, BaselineTouch right) => !object.Equals(left, right);
        public bool Equals(BaselineTouch other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => this.Equals(obj as BaselineTouch);
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
        IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new { TenantUuid, Uuid, SequenceNumber, CustomerUuid };
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.Uuid = value.Uuid;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
#pragma warning restore 1591
