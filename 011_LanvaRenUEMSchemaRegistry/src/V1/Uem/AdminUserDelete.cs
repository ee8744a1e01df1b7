#pragma warning disable 1591
#pragma warning disable RS1035

using Avro;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.CSharp.RuntimeBinder;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using System.Text.Json;
using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    ///The UEM event produced after an admin user is deleted
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name="UemAdminUserDelete", UseProtoMembersOnly=true, Origin="uem.admin_user_delete.proto")]
    [Alias("uem.admin_user_delete", SchemaUri="avro://uem/admin_user_delete")]
    public sealed class AdminUserDelete : IEquatable<AdminUserDelete>, IEvent, IUserEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        /// <summary>
        ///Tenant UUID
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn<AdminUserDelete, Guid>(this, "tenant_uuid", value, false);
            }
        }
        /// <summary>
        ///Tenant UUID
        /// </summary>
        [Alias("tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name="tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                Guid? g = ConvertLogicalType.FromSerializedUuid(value);

                this.TenantUuid = g != null ? g.GetValueOrDefault() : DefaultValue.For<Guid>();
            }
        }

        private Guid _AdminUuidField;
        /// <summary>
        ///Admin User UUID
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid AdminUuid
        {
            get
            {
                return this._AdminUuidField;
            }
            set
            {
                this._AdminUuidField = Validator.ValidateAndReturn<AdminUserDelete, Guid>(this, "admin_uuid", value, false);
            }
        }
        /// <summary>
        ///Admin User UUID
        /// </summary>
        [Alias("admin_uuid", IsNullable=false)]
        [ProtoMember(2, Name="admin_uuid")]
        [JsonProperty("admin_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("admin_uuid")]
        public string SerializedAdminUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.AdminUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                Guid? g = ConvertLogicalType.FromSerializedUuid(value);

                this.AdminUuid = g != null ? g.GetValueOrDefault() : DefaultValue.For<Guid>();
            }
        }

        private long _SequenceNumberField;
        /// <summary>
        ///Event Sequence Number
        /// </summary>
        [Alias("sequence_number", IsNullable=false)]
        [ProtoMember(3, Name="sequence_number")]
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
                this._SequenceNumberField = Validator.ValidateAndReturn<AdminUserDelete, long>(this, "sequence_number", value, false);
            }
        }

        private Guid? _CustomerUuidField;
        /// <summary>
        ///Customer UUID
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn<AdminUserDelete, Guid?>(this, "customer_uuid", value, true);
            }
        }
        /// <summary>
        ///Customer UUID
        /// </summary>
        [Alias("customer_uuid", IsNullable=true)]
        [ProtoMember(4, Name="customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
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

        public static bool operator == (AdminUserDelete left, AdminUserDelete right)
        {
 
            return Object.Equals(left, right);
        }

        public static bool operator != (AdminUserDelete left, AdminUserDelete right)
        {
            return !Object.Equals(left, right);
        }

        public bool Equals(AdminUserDelete other)
        {
            if (other == null)
            {
                return false;
            } 
            else
            {
                return GetUniqueKeys().Equals(other.GetUniqueKeys());
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AdminUserDelete);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid = this.TenantUuid,
                AdminUuid = this.AdminUuid,
                SequenceNumber = this.SequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }
        
        private void SetUniqueKeys(dynamic value) {
            this.TenantUuid = value.TenantUuid;
            this.AdminUuid = value.AdminUuid;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
        

    }
}
