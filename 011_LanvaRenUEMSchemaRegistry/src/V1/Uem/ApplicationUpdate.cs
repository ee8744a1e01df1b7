namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
    using ProtoBuf;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.application_update", SchemaUri = "avro://uem/application_update")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemApplicationUpdate", Origin = "uem.application_update.proto")]
    public sealed class ApplicationUpdate : 
        IUpdateEvent,
        System.IEquatable<ApplicationUpdate>,
        IApplicationEvent,
        IEvent,
        IValidatable,
        IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get { return _TenantUuidField; }
            set { _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>(); }
            set { this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }

        private System.Guid _ApplicationUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid ApplicationUuid
        {
            get { return _ApplicationUuidField; }
            set { _ApplicationUuidField = Validator.ValidateAndReturn(this, "application_uuid", value, false); }
        }

        [Alias("application_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "application_uuid")]
        [Newtonsoft.Json.JsonProperty("application_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("application_uuid")]
        public string SerializedApplicationUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(this.ApplicationUuid) ?? DefaultValue.For<string>(); }
            set { this.ApplicationUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }

        private IList<AttributeChange> _ChangesField;
        [Alias("changes", IsNullable = false)]
        [ProtoMember(3, Name = "changes")]
        [Newtonsoft.Json.JsonProperty("changes")]
        [System.Text.Json.Serialization.JsonPropertyName("changes")]
        public IList<AttributeChange> Changes
        {
            get { return _ChangesField; }
            set { _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false); }
        }

        private long _SequenceNumberField;
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get { return _SequenceNumberField; }
            set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }
        }

        private System.Guid? _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get { return _CustomerUuidField; }
            set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true); }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid); }
            set { this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(ApplicationUpdate left, ApplicationUpdate right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ApplicationUpdate left, ApplicationUpdate right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(ApplicationUpdate other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ApplicationUpdate);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<ApplicationUpdate>(this, null, groupName);
        }
        
        private object GetUniqueKeys()
        {
            return new
            {
                this.TenantUuid,
                this.ApplicationUuid,
                Changes = CollectionKey.Of(this.Changes),
                this.SequenceNumber,
                this.CustomerUuid,
            };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.ApplicationUuid = value.ApplicationUuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
