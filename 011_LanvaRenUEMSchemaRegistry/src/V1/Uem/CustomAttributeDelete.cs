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
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCustomAttributeDelete", Origin = "uem.custom_attribute_delete.proto")]
    [Alias("uem.custom_attribute_delete", SchemaUri = "avro://uem/custom_attribute_delete")]
    public sealed class CustomAttributeDelete : ICustomAttributeEvent, IValidatable, IValidatableInternal, IEquatable<CustomAttributeDelete>
    {
        private Guid _TenantUuidField;
        private string _ApplicationGroupNameField;
        private string _NameField;
        private long _SequenceNumberField;
        private Nullable<Guid> _CustomerUuidField;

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

        [Alias("application_group_name", IsNullable = false)]
        [JsonProperty("application_group_name")]
        [JsonPropertyName("application_group_name")]
        [ProtoMember(2, Name = "application_group_name")]
        public string ApplicationGroupName {
    			get { return _ApplicationGroupNameField;}
            			set { _ApplicationGroupNameField = Validator.ValidateAndReturn(this, "application_group_name", value, false); }
        }

        [Alias("name", IsNullable = false)]
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        [ProtoMember(3, Name = "name")]
        public string Name {
    			get { return _NameField;}
            			set { _NameField = Validator.ValidateAndReturn(this, "name", value, false); }
        }

        [Alias("sequence_number", IsNullable = false)]
        [JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
        [ProtoMember(4, Name = "sequence_number")]
        public long SequenceNumber {
    			get { return _SequenceNumberField;}
            			set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Nullable<Guid> CustomerUuid {
    			get { return _CustomerUuidField;}
            			set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true); }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        [ProtoMember(5, Name = "customer_uuid"), NullWrappedValue]
        public string SerializedCustomerUuid {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
            set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

        public static bool operator == (CustomAttributeDelete left, CustomAttributeDelete right) {
            return Equals(left, right);
        }

        public static bool operator != (CustomAttributeDelete left, CustomAttributeDelete right) {
            return !(left == right);
        }

        public bool Equals(CustomAttributeDelete other) {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj) {
            return Equals(obj as CustomAttributeDelete);
        }

        public override int GetHashCode(){
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys() {
            return new { TenantUuid, ApplicationGroupName, Name, SequenceNumber, CustomerUuid };
        }

        private void SetUniqueKeys(dynamic value) {
            TenantUuid = value.TenantUuid;
            ApplicationGroupName = value.ApplicationGroupName;
            Name = value.Name;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
