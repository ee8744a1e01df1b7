namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using LanvaRen.UEM.SchemaRegistry;
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    using Newtonsoft.Json;
    using ProtoBuf;
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Text.Json.Serialization;
    
    [Alias(@"uem.organization_group_touch", SchemaUri=@"avro://uem/organization_group_touch")]
    [ProtoContract(Name=@"UemOrganizationGroupTouch", Origin=@"uem.organization_group_touch.proto", UseProtoMembersOnly=true)]
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class OrganizationGroupTouch : System.IEquatable<OrganizationGroupTouch>, IEvent, IOrganizationGroupEvent, IValidatable, IValidatableInternal
    {
        
        private System.Guid _TenantUuidField;
        
        private System.Guid _OrganizationGroupUuidField;
        
        private long _SequenceNumberField;
        
        private System.Nullable<System.Guid> _CustomerUuidField;
        
        [Newtonsoft.Json.JsonIgnore()]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
        
        [Alias(@"tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name=@"tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<System.String>();
            }
            set
            {
                System.Guid? _uuid;
                _uuid = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = _uuid ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [Newtonsoft.Json.JsonIgnore()]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
            get
            {
                return this._OrganizationGroupUuidField;
            }
            set
            {
                this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }
        
        [Alias(@"organization_group_uuid", IsNullable=false)]
        [ProtoMember(2, Name=@"organization_group_uuid")]
        [JsonProperty("organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<System.String>();
            }
            set
            {
                System.Guid? _uuid;
                _uuid = ConvertLogicalType.FromSerializedUuid(value);
                OrganizationGroupUuid = _uuid ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [Alias(@"sequence_number", IsNullable=false)]
        [ProtoMember(3, Name=@"sequence_number")]
        [JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }
            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }
        
        [Newtonsoft.Json.JsonIgnore()]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
        
        [Alias(@"customer_uuid", IsNullable=true)]
        [ProtoMember(4, Name=@"customer_uuid")]
        [NullWrappedValue()]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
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
        
        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator ==(OrganizationGroupTouch left, OrganizationGroupTouch right)
        {
            return object.Equals(left, right);
        }
        
        public static bool operator !=(OrganizationGroupTouch left, OrganizationGroupTouch right)
        {
            return !(object.Equals(left, right));
        }
        
        public bool Equals(OrganizationGroupTouch other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as OrganizationGroupTouch);
        }
        
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid = this.TenantUuid,
                OrganizationGroupUuid = this.OrganizationGroupUuid,
                SequenceNumber = this.SequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };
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
