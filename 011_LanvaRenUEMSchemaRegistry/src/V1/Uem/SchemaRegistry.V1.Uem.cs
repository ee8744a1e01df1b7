using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.CodeDom.Compiler;
using Avro;
using Avro.Specific;
using LanvaRen.UEM.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using System.Text.Encodings.Web;
using System.Text.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.enrollment_user_delete", SchemaUri = "avro://uem/enrollment_user_delete")]
    [ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemEnrollmentUserDelete", Origin="uem.enrollment_user_delete.proto")]
    public sealed class EnrollmentUserDelete: System.IEquatable<EnrollmentUserDelete>, IEvent, IUserEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        private System.Guid _EnrollmentUserUuidField;
        private System.Int64 _SequenceNumberField;
        private System.Nullable<System.Guid> _CustomerUuidField;
        
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid {
            get {
                return this._TenantUuidField;
            }
            set {
                this._TenantUuidField = Validator.ValidateAndReturn<EnrollmentUserDelete, System.Guid>(this, "tenant_uuid", value, false);
            }
        }
        
        [Alias("tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name="tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<System.String>();
            }
            set {
                var parsedUuid = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = parsedUuid ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid EnrollmentUserUuid {
            get {
                return this._EnrollmentUserUuidField;
            }
            set {
                this._EnrollmentUserUuidField = Validator.ValidateAndReturn<EnrollmentUserDelete, System.Guid>(this, "enrollment_user_uuid", value, false);
            }
        }
        
        [Alias("enrollment_user_uuid", IsNullable=false)]
        [ProtoMember(2, Name="enrollment_user_uuid")]
        [global::Newtonsoft.Json.JsonProperty("enrollment_user_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("enrollment_user_uuid")]
        public string SerializedEnrollmentUserUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(EnrollmentUserUuid) ?? DefaultValue.For<System.String>();
            }
            set {
                var parsedUuid = ConvertLogicalType.FromSerializedUuid(value);
                EnrollmentUserUuid = parsedUuid ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [Alias("sequence_number", IsNullable=false)]
        [ProtoMember(3, Name="sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public System.Int64 SequenceNumber {
            get {
                return this._SequenceNumberField;
            }
            set {
                this._SequenceNumberField = Validator.ValidateAndReturn<EnrollmentUserDelete, System.Int64>(this, "sequence_number", value, false);
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid {
            get {
                return this._CustomerUuidField;
            }
            set {
                this._CustomerUuidField = Validator.ValidateAndReturn<EnrollmentUserDelete, System.Nullable<System.Guid>>(this, "customer_uuid", value, true);
            }
        }
        
        [Alias("customer_uuid", IsNullable=true)]
        [ProtoMember(4, Name="customer_uuid")]
        [NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        System.Collections.Generic.IDictionary<global::System.String, global::System.Object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator ==(EnrollmentUserDelete left, EnrollmentUserDelete right) {
            return object.Equals(left, right);
        }
        
        public static bool operator !=(EnrollmentUserDelete left, EnrollmentUserDelete right) {
            return !object.Equals(left, right);
        }
        
        public bool Equals(EnrollmentUserDelete other) {
            return !ReferenceEquals(other, null) && GetUniqueKeys().Equals((other.GetUniqueKeys()));
        }
        
        public override bool Equals(object obj) {
            return this.Equals((obj as EnrollmentUserDelete));
        }
        
        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<global::System.String, global::System.Object> IValidatable.Validate(
                    global::System.String groupName) {
            return Validator.ConvertErrorMap<EnrollmentUserDelete>(this, null, groupName);
        }
        
        private object GetUniqueKeys() {
            return new
            {
                TenantUuid = this.TenantUuid,
                EnrollmentUserUuid = this.EnrollmentUserUuid,
                SequenceNumber = this.SequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };
        }
        
        private void SetUniqueKeys(dynamic value) {
            TenantUuid = value.TenantUuid;
            EnrollmentUserUuid = value.EnrollmentUserUuid;
            SequenceNumber = value.SequenceNumber;
            CustomerUuid = value.CustomerUuid;
        }
    }
}
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.enrollment_user_statistics", SchemaUri = "avro://uem/enrollment_user_statistics")]
    [ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemEnrollmentUserStatistics", Origin="uem.enrollment_user_statistics.proto")]
    public sealed class EnrollmentUserStatistics: System.IEquatable<EnrollmentUserStatistics>, IEvent, IUserEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        private System.Guid _CustomerUuidField;
        private System.Int32 _CountField;
        
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid {
            get {
                return this._TenantUuidField;
            }
            set {
                this._TenantUuidField = Validator.ValidateAndReturn<EnrollmentUserStatistics, System.Guid>(this, "tenant_uuid", value, false);
            }
        }
        
        [Alias("tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name="tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<System.String>();
            }
            set {
                var parsedUuid = ConvertLogicalType.FromSerializedUuid(value);
                TenantUuid = parsedUuid ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid CustomerUuid {
            get {
                return this._CustomerUuidField;
            }
            set {
                this._CustomerUuidField = Validator.ValidateAndReturn<EnrollmentUserStatistics, System.Guid>(this, "customer_uuid", value, false);
            }
        }
        
        [Alias("customer_uuid", IsNullable=false)]
        [ProtoMember(2, Name="customer_uuid")]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<System.String>();
            }
            set {
                var parsedUuid = ConvertLogicalType.FromSerializedUuid(value);
                CustomerUuid = parsedUuid ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [Alias("count", IsNullable=false)]
        [ProtoMember(3, Name="count")]
        [global::Newtonsoft.Json.JsonProperty("count")]
        [global::System.Text.Json.Serialization.JsonPropertyName("count")]
        public System.Int32 Count {
            get {
                return this._CountField;
            }
            set {
                this._CountField = Validator.ValidateAndReturn<EnrollmentUserStatistics, System.Int32>(this, "count", value, false);
            }
        }
        System.Collections.Generic.IDictionary<global::System.String, global::System.Object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator ==(EnrollmentUserStatistics left, EnrollmentUserStatistics right) {
            return object.Equals(left, right);
        }
        
        public static bool operator !=(EnrollmentUserStatistics left, EnrollmentUserStatistics right) {
            return !object.Equals(left, right);
        }
        
        public bool Equals(EnrollmentUserStatistics other) {
            return !ReferenceEquals(other, null) && GetUniqueKeys().Equals((other.GetUniqueKeys()));
        }
        
        public override bool Equals(object obj) {
            return this.Equals((obj as EnrollmentUserStatistics));
        }
        
        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<global::System.String, global::System.Object> IValidatable.Validate(
                    global::System.String groupName) {
            return Validator.ConvertErrorMap<EnrollmentUserStatistics>(this, null, groupName);
        }
        
        private object GetUniqueKeys() {
            return new
            {
                TenantUuid = this.TenantUuid,
                CustomerUuid = this.CustomerUuid,
                Count = this.Count,
            };
        }
        
        private void SetUniqueKeys(dynamic value) {
            TenantUuid = value.TenantUuid;
            CustomerUuid = value.CustomerUuid;
            Count = value.Count;
        }
    }
}
