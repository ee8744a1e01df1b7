namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.Text.Json.Serialization;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using ConvertLogicalType = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType;
    using Newtonsoft.Json;
    using System.CodeDom.Compiler;
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name="UemApplicationStatistics", Origin="uem.application_statistics.proto")]
    [Alias("uem.application_statistics", SchemaUri="avro://uem/application_statistics")]
    public sealed class ApplicationStatistics : IEquatable<ApplicationStatistics>, IApplicationEvent, IEvent, IValidatable, IValidatableInternal {
        
        private System.Guid _TenantUuidField;
        
        private System.Guid _CustomerUuidField;
        
        private int _CountField;
        
        [global::System.Text.Json.Serialization.JsonIgnore()]
        [global::Newtonsoft.Json.JsonIgnore()]
        public System.Guid TenantUuid {
            get {
                return this._TenantUuidField;
            }
            set {
                this._TenantUuidField = Validator.ValidateAndReturn<ApplicationStatistics, System.Guid>(this, "tenant_uuid", value, false);
            }
        }
        
        [Alias("tenant_uuid",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name="tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid)
                ?? DefaultValue.For<string>();
            }
            set {
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value)
                ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [global::System.Text.Json.Serialization.JsonIgnore()]
        [global::Newtonsoft.Json.JsonIgnore()]
        public System.Guid CustomerUuid {
            get {
                return this._CustomerUuidField;
            }
            set {
                this._CustomerUuidField = Validator.ValidateAndReturn<ApplicationStatistics, System.Guid>(this, "customer_uuid", value, false);
            }
        }
        
        [Alias("customer_uuid",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name="customer_uuid")]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid)
                ?? DefaultValue.For<string>();
            }
            set {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value)
                ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [Alias("count",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(3, Name="count")]
        [global::Newtonsoft.Json.JsonProperty("count")]
        [global::System.Text.Json.Serialization.JsonPropertyName("count")]
        public int Count {
            get {
                return this._CountField;
            }
            set {
                this._CountField = Validator.ValidateAndReturn<ApplicationStatistics, int>(this, "count", value, false);
            }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator == (ApplicationStatistics left, ApplicationStatistics right) {
            return object.Equals(left, right);
        }
        
        public static bool operator != (ApplicationStatistics left, ApplicationStatistics right) {
            return !(object.Equals(left, right));
        }
        
        public bool Equals(ApplicationStatistics other) {
            return !(other == null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj) {
            return this.Equals((obj as ApplicationStatistics));
        }
        
        public override int GetHashCode() {
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        private object GetUniqueKeys() {
            return new ValueTuple<System.Guid, System.Guid, int>(this.TenantUuid, this.CustomerUuid, this.Count);
        }
        
        private void SetUniqueKeys(dynamic value) {
            this.TenantUuid = ((System.Guid)(value.TenantUuid));
            this.CustomerUuid = ((System.Guid)(value.CustomerUuid));
            this.Count = ((int)(value.Count));
        }
    }
}
