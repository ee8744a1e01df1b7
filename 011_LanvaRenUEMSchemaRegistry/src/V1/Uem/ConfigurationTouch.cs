using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(Name = "UemConfigurationTouch", UseProtoMembersOnly = true, Origin = "uem.configuration_touch.proto")]
    [Alias("uem.configuration_touch", SchemaUri = "avro://uem/configuration_touch")]
    public sealed class ConfigurationTouch : IEquatable<ConfigurationTouch>, IConfigurationEvent, IEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }

            set
            {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }

        }

        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        [ProtoBuf.ProtoMember(1
        ,Name = @"tenant_uuid"
        )]
        [Alias("tenant_uuid", IsNullable=false)]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }

        }

        private System.Guid _OrganizationGroupUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
            get
            {
                return _OrganizationGroupUuidField;
            }

            set
            {
                _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }

        }

        [JsonProperty("organization_group_uuid")]
        [JsonPropertyName("organization_group_uuid")]
        [ProtoBuf.ProtoMember(2
        ,Name = @"organization_group_uuid"
        )]
        [Alias("organization_group_uuid", IsNullable=false)]
        public string SerializedOrganizationGroupUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }

        }

        private long _SequenceNumberField;
        [ProtoBuf.ProtoMember(3,Name = @"sequence_number" )]
        [Alias("sequence_number", IsNullable = false)]
        [JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }

            set
            {
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }

        }

        private System.Guid? _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }

            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }

        }

        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        [ProtoBuf.ProtoMember(4
        ,Name = @"customer_uuid"
        )]
        [ProtoBuf.NullWrappedValue]
        [Alias("customer_uuid", IsNullable=true)]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }

            set
            {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }

        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(ConfigurationTouch left, ConfigurationTouch right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ConfigurationTouch left, ConfigurationTouch right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(ConfigurationTouch other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ConfigurationTouch);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { TenantUuid = this.TenantUuid, OrganizationGroupUuid = this.OrganizationGroupUuid, SequenceNumber = this.SequenceNumber, CustomerUuid = this.CustomerUuid, };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.OrganizationGroupUuid = value.OrganizationGroupUuid;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
