using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System;
using Avro;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry;
using ProtoBuf;
using Newtonsoft.Json;
using System.Text.Json.Serialization;


namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCustomAttributeStatistics", Origin = "uem.custom_attribute_statistics.proto")]
    [Alias("uem.custom_attribute_statistics", SchemaUri = "avro://uem/custom_attribute_statistics")]
    public sealed class CustomAttributeStatistics : ICustomAttributeEvent, IValidatable, IValidatableInternal, IEquatable<CustomAttributeStatistics>
    {
        private Guid _TenantUuidField;
        private Guid _CustomerUuidField;
        private int _CountField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid {
    			get { return _TenantUuidField;}
            			set { _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        [ProtoMember(1, Name = "tenant_uuid")]
        public string SerializedTenantUuid {
            get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
            set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid CustomerUuid {
    			get { return _CustomerUuidField;}
            			set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false); }
        }

        [Alias("customer_uuid", IsNullable = false)]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        [ProtoMember(2, Name = "customer_uuid")]
        public string SerializedCustomerUuid {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>(); }
            set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
        }

        [Alias("count", IsNullable = false)]
        [JsonProperty("count")]
        [JsonPropertyName("count")]
        [ProtoMember(3, Name = "count")]
        public int Count {
    			get { return _CountField;}
            			set { _CountField = Validator.ValidateAndReturn(this, "count", value, false); }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        public static bool operator == (CustomAttributeStatistics left, CustomAttributeStatistics right) {
            return Equals(left, right);
        }

        public static bool operator != (CustomAttributeStatistics left, CustomAttributeStatistics right) {
            return !(left == right);
        }

        public bool Equals(CustomAttributeStatistics other) {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj) {
            return Equals(obj as CustomAttributeStatistics);
        }

        public override int GetHashCode(){
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys() {
            return new { TenantUuid, CustomerUuid, Count };
        }

        private void SetUniqueKeys(dynamic value) {
            TenantUuid = value.TenantUuid;
            CustomerUuid = value.CustomerUuid;
            Count = value.Count;
        }
    }
}
