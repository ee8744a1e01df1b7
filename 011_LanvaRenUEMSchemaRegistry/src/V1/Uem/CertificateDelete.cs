using Avro;
using Avro.Generic;
using Avro.Specific;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using Newtonsoft.Json;
using SR = System.Reflection;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    // Generated from AVRO message "uem.certificate_delete" 
	[Alias("uem.certificate_delete", SchemaUri = "avro://uem/certificate_delete")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCertificateDelete", Origin = "uem.certificate_delete.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class CertificateDelete : IEquatable<CertificateDelete>, ICertificateEvent, IEvent, IValidatable, IValidatableInternal
    {
        // Generated from AVRO field: uem.certificate_delete.tenant_uuid
        private global::System.Guid _TenantUuidField;
        // Generated from AVRO field: uem.certificate_delete.tenant_uuid
        [ProtoIgnore]
        [JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        // Generated from AVRO field: uem.certificate_delete.tenant_uuid
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid)??DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value)??DefaultValue.For<global::System.Guid>();
        }

        // Generated from AVRO field: uem.certificate_delete.certificate_uuid
        private global::System.Guid _CertificateUuidField;
        // Generated from AVRO field: uem.certificate_delete.certificate_uuid
        [ProtoIgnore]
        [JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid CertificateUuid
        {
            get => _CertificateUuidField;
            set => _CertificateUuidField = Validator.ValidateAndReturn(this, "certificate_uuid", value, false);
        }

        // Generated from AVRO field: uem.certificate_delete.certificate_uuid
        [Alias("certificate_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "certificate_uuid")]
        [JsonProperty("certificate_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("certificate_uuid")]
        public string SerializedCertificateUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CertificateUuid)??DefaultValue.For<string>();
            set => CertificateUuid = ConvertLogicalType.FromSerializedUuid(value)??DefaultValue.For<global::System.Guid>();
        }

        // Generated from AVRO field: uem.certificate_delete.sequence_number
        private long _SequenceNumberField;
        // Generated from AVRO field: uem.certificate_delete.sequence_number
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(3, Name = "sequence_number")]
        [JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }

        // Generated from AVRO field: uem.certificate_delete.customer_uuid
        private global::System.Guid? _CustomerUuidField;
        // Generated from AVRO field: uem.certificate_delete.customer_uuid
        [ProtoIgnore]
        [JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid? CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        // Generated from AVRO field: uem.certificate_delete.customer_uuid
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(4, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(CertificateDelete left, CertificateDelete right) => Equals(left, right);
        public static bool operator !=(CertificateDelete left, CertificateDelete right) => !Equals(left, right);
        public bool Equals(CertificateDelete other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as CertificateDelete);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        private object GetUniqueKeys() => (TenantUuid, CertificateUuid, SequenceNumber, CustomerUuid);
        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            CertificateUuid = value.CertificateUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
