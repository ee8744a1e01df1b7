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
    ///The UEM event produced for admin user statistics
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name="UemAdminUserStatistics", UseProtoMembersOnly=true, Origin="uem.admin_user_statistics.proto")]
    [Alias("uem.admin_user_statistics", SchemaUri="avro://uem/admin_user_statistics")]
    public sealed class AdminUserStatistics : IEquatable<AdminUserStatistics>, IEvent, IUserEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;
        /// <summary>
        ///Tenant UUID.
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
                this._TenantUuidField = Validator.ValidateAndReturn<AdminUserStatistics, Guid>(this, "tenant_uuid", value, false);
            }
        }
        /// <summary>
        ///Tenant UUID.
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

        private Guid _CustomerUuidField;
        /// <summary>
        ///Customer UUID.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn<AdminUserStatistics, Guid>(this, "customer_uuid", value, false);
            }
        }
        /// <summary>
        ///Customer UUID.
        /// </summary>
        [Alias("customer_uuid", IsNullable=false)]
        [ProtoMember(2, Name="customer_uuid")]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                Guid? g = ConvertLogicalType.FromSerializedUuid(value);

                this.CustomerUuid = g != null ? g.GetValueOrDefault() : DefaultValue.For<Guid>();
            }
        }

        private int _CountField;
        /// <summary>
        ///Count
        /// </summary>
        [Alias("count", IsNullable=false)]
        [ProtoMember(3, Name="count")]
        [JsonProperty("count")]
        [System.Text.Json.Serialization.JsonPropertyName("count")]
        public int Count
        {
            get
            {
                return this._CountField;
            }
            set
            {
                this._CountField = Validator.ValidateAndReturn<AdminUserStatistics, int>(this, "count", value, false);
            }
        }

        public static bool operator == (AdminUserStatistics left, AdminUserStatistics right)
        {
 
            return Object.Equals(left, right);
        }

        public static bool operator != (AdminUserStatistics left, AdminUserStatistics right)
        {
            return !Object.Equals(left, right);
        }

        public bool Equals(AdminUserStatistics other)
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
            return Equals(obj as AdminUserStatistics);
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
                CustomerUuid = this.CustomerUuid,
                Count = this.Count
            };
        }
        
        private void SetUniqueKeys(dynamic value) {
            this.TenantUuid = value.TenantUuid;
            this.CustomerUuid = value.CustomerUuid;
            this.Count = value.Count;
        }
        

    }
}
