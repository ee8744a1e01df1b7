using Avro;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.configuration_statistics", SchemaUri = "avro://uem/configuration_statistics")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemConfigurationStatistics", Origin = "uem.configuration_statistics.proto")]
    public sealed class ConfigurationStatistics : IEquatable<ConfigurationStatistics>, IConfigurationEvent, IEvent, IValidatable, IValidatableInternal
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
        /// UUID of tenant
        /// </summary>
        private Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get => this._TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("customer_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "customer_uuid")]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        /// <summary>
        /// UUID of customer
        /// </summary>
        private Guid _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid CustomerUuid
        {
            get => this._CustomerUuidField;
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
        }

        private int _CountField;
        [Alias("count", IsNullable = false)]
        [ProtoMember(3, Name = "count")]
        [JsonProperty("count")]
        [System.Text.Json.Serialization.JsonPropertyName("count")]
        public int Count
        {
            get => this._CountField;
            set => _CountField = Validator.ValidateAndReturn(this, "count", value, false);
        }

        // IEquatable<ConfigurationStatistics>
        public static bool operator ==(ConfigurationStatistics left, ConfigurationStatistics right) => object.Equals(left, right);

        public static bool operator !=(ConfigurationStatistics left, ConfigurationStatistics right) => !object.Equals(left, right);

        public bool Equals(ConfigurationStatistics other) => other != null &&
                                                             this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => this.Equals(obj as ConfigurationStatistics);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        // IValidatable
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new
        {
            this.TenantUuid,
            this.CustomerUuid,
            this.Count,
        };

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.CustomerUuid = value.CustomerUuid;
            this.Count = value.Count;
        }
    }
}
