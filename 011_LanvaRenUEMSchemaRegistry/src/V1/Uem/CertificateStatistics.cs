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
    // Generated from AVRO message "uem.certificate_statistics" 
	[Alias("uem.certificate_statistics", SchemaUri = "avro://uem/certificate_statistics")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCertificateStatistics", Origin = "uem.certificate_statistics.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class CertificateStatistics : IEquatable<CertificateStatistics>, ICertificateEvent, IEvent, IValidatable, IValidatableInternal
    {
        // Generated from AVRO field: uem.certificate_statistics.tenant_uuid
        private global::System.Guid _TenantUuidField;
        // Generated from AVRO field: uem.certificate_statistics.tenant_uuid
        [ProtoIgnore]
        [JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        // Generated from AVRO field: uem.certificate_statistics.tenant_uuid
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid)??DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value)??DefaultValue.For<global::System.Guid>();
        }

        // Generated from AVRO field: uem.certificate_statistics.customer_uuid
        private global::System.Guid _CustomerUuidField;
        // Generated from AVRO field: uem.certificate_statistics.customer_uuid
        [ProtoIgnore]
        [JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid CustomerUuid
        {
            get => _CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
        }

        // Generated from AVRO field: uem.certificate_statistics.customer_uuid
        [Alias("customer_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "customer_uuid")]
        [JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid)??DefaultValue.For<string>();
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value)??DefaultValue.For<global::System.Guid>();
        }

        // Generated from AVRO field: uem.certificate_statistics.count
        private int _CountField;
        // Generated from AVRO field: uem.certificate_statistics.count
        [Alias("count", IsNullable = false)]
        [ProtoMember(3, Name = "count")]
        [JsonProperty("count")]
		[System.Text.Json.Serialization.JsonPropertyName("count")]
        public int Count
        {
            get => _CountField;
            set => _CountField = Validator.ValidateAndReturn(this, "count", value, false);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(CertificateStatistics left, CertificateStatistics right) => Equals(left, right);
        public static bool operator !=(CertificateStatistics left, CertificateStatistics right) => !Equals(left, right);
        public bool Equals(CertificateStatistics other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as CertificateStatistics);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        private object GetUniqueKeys() => (TenantUuid, CustomerUuid, Count);
        private void SetUniqueKeys(dynamic value)
        {
            TenantUuid = value.TenantUuid;
            CustomerUuid = value.CustomerUuid;
            Count = value.Count;
        }
    }
}
