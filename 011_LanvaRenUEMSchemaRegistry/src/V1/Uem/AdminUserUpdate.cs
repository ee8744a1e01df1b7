using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text.Json.Serialization;

#pragma warning disable CS8073

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.admin_user_update", SchemaUri = "avro://uem/admin_user_update")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemAdminUserUpdate", Origin = "uem.admin_user_update.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class AdminUserUpdate :
        EventNs.IUpdateEvent,
        IEquatable<AdminUserUpdate>,
        IEvent,
        IUserEvent,
        IValidatable,
        IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        private System.Guid _AdminUuidField;
        private System.Collections.Generic.IList<EventNs.AttributeChange> _ChangesField;
        private long _SequenceNumberField;
        private System.Guid? _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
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

        [Alias("tenant_uuid", IsNullable = false)]
        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        [ProtoMember(1, Name = "tenant_uuid")]
        public string? SerializedTenantUuid 
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid AdminUuid 
        {
            get
            {
                return this._AdminUuidField;
            }
            set
            {
                this._AdminUuidField = Validator.ValidateAndReturn(this, "admin_uuid", value, false);
            }
        }

        [Alias("admin_uuid", IsNullable = false)]
        [JsonProperty("admin_uuid")]
        [JsonPropertyName("admin_uuid")]
        [ProtoMember(2, Name = "admin_uuid")]
        public string? SerializedAdminUuid 
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.AdminUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                this.AdminUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }

        [Alias("changes", IsNullable = false)]
        [JsonProperty("changes")]
        [JsonPropertyName("changes")]
        [ProtoMember(3, Name = "changes")]
        public System.Collections.Generic.IList<EventNs.AttributeChange> Changes 
        {
            get
            {
                return this._ChangesField;
            }
            set
            {
                this._ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
            }
        }

        [Alias("sequence_number", IsNullable = false)]
        [JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
        [ProtoMember(4, Name = "sequence_number")]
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

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid 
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

        [Alias("customer_uuid", IsNullable = true)]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        public string? SerializedCustomerUuid 
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(AdminUserUpdate? left, AdminUserUpdate? right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(AdminUserUpdate? left, AdminUserUpdate? right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(AdminUserUpdate? other) => other is not null && this.AsUniqueKeys().Equals(other.AsUniqueKeys());

        public override bool Equals(object? obj) => this.Equals(obj as AdminUserUpdate);

        public override int GetHashCode() => this.AsUniqueKeys().GetHashCode();

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string? groupName)
        {
            return Validator.ConvertErrorMap(this, null!, groupName);
        }

        private object AsUniqueKeys()
        {
            return (TenantUuid, AdminUuid, Changes, SequenceNumber, CustomerUuid);
        }

        private void SetUniqueKeys(object value)
        {
            this.TenantUuid = ((dynamic)value).TenantUuid;
            this.AdminUuid = ((dynamic)value).AdminUuid;
            this.Changes = ((dynamic)value).Changes;
            this.SequenceNumber = ((dynamic)value).SequenceNumber;
            this.CustomerUuid = ((dynamic)value).CustomerUuid;
        }
    }
}

#pragma warning restore CS8073
