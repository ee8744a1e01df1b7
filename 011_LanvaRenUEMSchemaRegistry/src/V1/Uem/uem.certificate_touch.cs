using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;

using Newtonsoft.Json;

using ProtoBuf;

using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.certificate_touch", SchemaUri = "avro://uem/certificate_touch")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = "UemCertificateTouch", Origin = "uem.certificate_touch.proto", UseProtoMembersOnly = true)]
    public sealed class CertificateTouch:
        System.IEquatable<CertificateTouch>, ICertificateEvent, IEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;

        private System.Guid _CertificateUuidField;

        private long _SequenceNumberField;

        private System.Guid? _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid CertificateUuid
        {
            get => _CertificateUuidField;
            set => _CertificateUuidField = Validator.ValidateAndReturn(this, "certificate_uuid", value, false);
        }

        [Alias("certificate_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "certificate_uuid")]
        [Newtonsoft.Json.JsonProperty("certificate_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("certificate_uuid")]
        public string SerializedCertificateUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CertificateUuid) ?? DefaultValue.For<string>();
            set => CertificateUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }

        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(3, Name = "sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(4, Name = "customer_uuid")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(CertificateTouch left, CertificateTouch right) => object.Equals(left, right);

        public static bool operator !=(CertificateTouch left, CertificateTouch right) => !object.Equals(left, right);

        public bool Equals(CertificateTouch other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object other) => Equals(other as CertificateTouch);

        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new { TenantUuid, CertificateUuid, SequenceNumber, CustomerUuid };

        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            CertificateUuid = value.CertificateUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
