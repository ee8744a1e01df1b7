using Avro;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.configuration_delete", SchemaUri = "avro://uem/configuration_delete")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemConfigurationDelete", Origin = "uem.configuration_delete.proto")]
    public sealed class ConfigurationDelete : IEquatable<ConfigurationDelete>, IConfigurationEvent, IEvent, IValidatable, IValidatableInternal
    {
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        /// <summary>
        /// Uuid of the tenant
        /// </summary>
        private Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get => this._TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("organization_group_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "organization_group_uuid")]
        [JsonProperty("organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
            set => OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        /// <summary>
        /// Uuid of the organization group
        /// </summary>
        private Guid _OrganizationGroupUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid OrganizationGroupUuid
        {
            get => this._OrganizationGroupUuidField;
            set => _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
        }

        private long _SequenceNumberField;
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(3, Name = "sequence_number")]
        [JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => this._SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }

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

        /// <summary>
        /// Uuid of the customer, may be null
        /// </summary>
        private Guid? _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get => this._CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }

        // IEquatable<ConfigurationDelete>
        public static bool operator ==(ConfigurationDelete left, ConfigurationDelete right) => object.Equals(left, right);

        public static bool operator !=(ConfigurationDelete left, ConfigurationDelete right) => !object.Equals(left, right);

        public bool Equals(ConfigurationDelete other) => other != null &&
                                                         this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => this.Equals(obj as ConfigurationDelete);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        // IValidatable
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new
        {
            this.TenantUuid,
            this.OrganizationGroupUuid,
            this.SequenceNumber,
            this.CustomerUuid,
        };

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.OrganizationGroupUuid = value.OrganizationGroupUuid;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
