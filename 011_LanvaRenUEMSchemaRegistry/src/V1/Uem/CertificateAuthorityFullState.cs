#nullable enable
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Generated from the <c>uem.certificate_authority_full_state</c> schema. Full state of a certificate authority.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.certificate_authority_full_state", SchemaUri = "avro://uem/certificate_authority_full_state")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemCertificateAuthorityFullState", Origin = "uem.certificate_authority_full_state.proto")]
    public sealed class CertificateAuthorityFullState : System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState>, global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent, ICertificateAuthorityEvent, IValidatable, IValidatableInternal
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
                _TenantUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState, System.Guid>(this, "tenant_uuid", value, false);
            }
        }
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            }
            set
            {
                TenantUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
            }
        }
        private System.Guid _CertificateAuthorityUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid CertificateAuthorityUuid
        {
            get
            {
                return _CertificateAuthorityUuidField;
            }
            set
            {
                _CertificateAuthorityUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState, System.Guid>(this, "certificate_authority_uuid", value, false);
            }
        }
        [Alias("certificate_authority_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "certificate_authority_uuid")]
        [Newtonsoft.Json.JsonProperty("certificate_authority_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("certificate_authority_uuid")]
        public string SerializedCertificateAuthorityUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(CertificateAuthorityUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            }
            set
            {
                CertificateAuthorityUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
            }
        }
        private System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
        [Alias("attributes", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = "attributes")]
        [Newtonsoft.Json.JsonProperty("attributes")]
        [System.Text.Json.Serialization.JsonPropertyName("attributes")]
        public System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
        {
            get
            {
                return _AttributesField;
            }
            set
            {
                _AttributesField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState, System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>>(this, "attributes", value, false);
            }
        }
        private long _SequenceNumberField;
        [Alias("sequence_number", IsNullable = false)]
        [ProtoBuf.ProtoMember(4, Name = "sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }
            set
            {
                _SequenceNumberField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState, long>(this, "sequence_number", value, false);
            }
        }
        private System.Nullable<System.Guid> _CustomerUuidField;
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                _CustomerUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState, System.Nullable<System.Guid>>(this, "customer_uuid", value, true);
            }
        }
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoBuf.ProtoMember(5, Name = "customer_uuid")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set
            {
                CustomerUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// Compares the values of all suitable fields in two <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState"/> objects for equality using natural equality rules.
        /// </summary>
        public static bool operator ==(CertificateAuthorityFullState left, CertificateAuthorityFullState right)
        {
            return (object)left == right || (((left is null) != (right is null)) == false && left is not null && left.Equals(right));
        }
        /// <summary>
        /// Compares the values of all suitable fields in two <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState"/> objects for inequality using natural comparison rules.
        /// </summary>
        public static bool operator !=(CertificateAuthorityFullState left, CertificateAuthorityFullState right)
        {
            return !(left == right);
        }
        /// <inheritdoc cref="System.IEquatable{T}.Equals(T)"/>
        public bool Equals(CertificateAuthorityFullState? other)
        {
            return other is not null && ((object)this == (object)other || GetUniqueKeys().Equals(other.GetUniqueKeys()));
        }
        /// <inheritdoc cref="object.Equals(object?)"/>
        public override bool Equals(object? obj)
        {
            return this.Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState);
        }
        /// <inheritdoc cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string? groupName)
        {
            return Validator.ConvertErrorMap<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.CertificateAuthorityFullState?>(this, null, groupName);
        }
        private object GetUniqueKeys()
        {
            return (TenantUuid, CertificateAuthorityUuid, CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid);
        }
        private void SetUniqueKeys(object value)
        {
            dynamic keys = value;
            this.TenantUuid = keys.TenantUuid;
            this.CertificateAuthorityUuid = keys.CertificateAuthorityUuid;
            this.Attributes = keys.Attributes;
            this.SequenceNumber = keys.SequenceNumber;
            this.CustomerUuid = keys.CustomerUuid;
        }
    }
}
