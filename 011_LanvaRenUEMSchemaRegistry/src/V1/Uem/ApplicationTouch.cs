namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.Text.Json.Serialization;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using ConvertLogicalType = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType;
    using Newtonsoft.Json;
    using System.CodeDom.Compiler;
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name="UemApplicationTouch", Origin="uem.application_touch.proto")]
    [Alias("uem.application_touch", SchemaUri="avro://uem/application_touch")]
    public sealed class ApplicationTouch : IEquatable<ApplicationTouch>, IApplicationEvent, IEvent, IValidatable, IValidatableInternal {
        
        private System.Guid _TenantUuidField;
        
        private System.Guid _ApplicationUuidField;
        
        private long _SequenceNumberField;
        
        private Nullable<System.Guid> _CustomerUuidField;
        
        [global::System.Text.Json.Serialization.JsonIgnore()]
        [global::Newtonsoft.Json.JsonIgnore()]
        public System.Guid TenantUuid {
            get {
                return this._TenantUuidField;
            }
            set {
                this._TenantUuidField = Validator.ValidateAndReturn<ApplicationTouch, System.Guid>(this, "tenant_uuid", value, false);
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
        public System.Guid ApplicationUuid {
            get {
                return this._ApplicationUuidField;
            }
            set {
                this._ApplicationUuidField = Validator.ValidateAndReturn<ApplicationTouch, System.Guid>(this, "application_uuid", value, false);
            }
        }
        
        [Alias("application_uuid",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name="application_uuid")]
        [global::Newtonsoft.Json.JsonProperty("application_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("application_uuid")]
        public string SerializedApplicationUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.ApplicationUuid)
                ?? DefaultValue.For<string>();
            }
            set {
                this.ApplicationUuid = ConvertLogicalType.FromSerializedUuid(value)
                ?? DefaultValue.For<System.Guid>();
            }
        }
        
        [Alias("sequence_number",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(3, Name="sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber {
            get {
                return this._SequenceNumberField;
            }
            set {
                this._SequenceNumberField = Validator.ValidateAndReturn<ApplicationTouch, long>(this, "sequence_number", value, false);
            }
        }
        
        [global::System.Text.Json.Serialization.JsonIgnore()]
        [global::Newtonsoft.Json.JsonIgnore()]
        public Nullable<System.Guid> CustomerUuid {
            get {
                return this._CustomerUuidField;
            }
            set {
                this._CustomerUuidField = Validator.ValidateAndReturn<ApplicationTouch, Nullable<System.Guid>>(this, "customer_uuid", value, true);
            }
        }
        
        [Alias("customer_uuid",IsNullable=true)]
        [global::ProtoBuf.ProtoMember(4, Name="customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator == (ApplicationTouch left, ApplicationTouch right) {
            return object.Equals(left, right);
        }
        
        public static bool operator != (ApplicationTouch left, ApplicationTouch right) {
            return !(object.Equals(left, right));
        }
        
        public bool Equals(ApplicationTouch other) {
            return !(other == null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj) {
            return this.Equals((obj as ApplicationTouch));
        }
        
        public override int GetHashCode() {
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        private object GetUniqueKeys() {
            return new ValueTuple<System.Guid, System.Guid, long, Nullable<System.Guid>>(this.TenantUuid, this.ApplicationUuid, this.SequenceNumber, this.CustomerUuid);
        }
        
        private void SetUniqueKeys(dynamic value) {
            this.TenantUuid = ((System.Guid)(value.TenantUuid));
            this.ApplicationUuid = ((System.Guid)(value.ApplicationUuid));
            this.SequenceNumber = ((long)(value.SequenceNumber));
            this.CustomerUuid = ((Nullable<System.Guid>)(value.CustomerUuid));
        }
    }
}
