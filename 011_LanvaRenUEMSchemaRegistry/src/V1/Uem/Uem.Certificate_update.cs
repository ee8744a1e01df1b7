namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Runtime.CompilerServices;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using global::Avro;
    using global::Avro.Generic;
    using global::Avro.IO;
    using ProtoBuf;
    using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;
    using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;

    /// <summary>
    ///     Certificate record update event.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.certificate_update", SchemaUri = "avro://uem/certificate_update")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCertificateUpdate", Origin = "uem.certificate_update.proto")]
    public sealed class CertificateUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, IEquatable<CertificateUpdate>, ICertificateEvent, IValidatable, IValidatableInternal {

        private Guid _TenantUuidField;

        private Guid _CertificateUuidField;

        private IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;

        private long _SequenceNumberField;

        private Guid? _CustomerUuidField;



        /// <summary>
        /// UUID for certificate tenant.
        /// <para>Required property</para>
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid {
            get {
                return _TenantUuidField;
            }
            set {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
#pragma warning disable CS8776
        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set {
                TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }
#pragma warning restore CS8776

        /// <summary>
        /// UUID for certificate.
        /// <para>Required property</para>
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid CertificateUuid {
            get {
                return _CertificateUuidField;
            }
            set {
                _CertificateUuidField = Validator.ValidateAndReturn(this, "certificate_uuid", value, false);
            }
        }
#pragma warning disable CS8776
        [Alias("certificate_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "certificate_uuid")]
        [JsonProperty("certificate_uuid")]
        [JsonPropertyName("certificate_uuid")]
        public string SerializedCertificateUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(CertificateUuid) ?? DefaultValue.For<string>();
            }
            set {
                CertificateUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
            }
        }
#pragma warning restore CS8776

        /// <summary>
        /// Attribute changes to certificate.
        /// <para>Required property</para>
        /// </summary>
        [Alias("changes", IsNullable = false)]
        [ProtoMember(3, Name = "changes")]
        [JsonProperty("changes")]
        [JsonPropertyName("changes")]
        public IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes {
            get {
                return _ChangesField;
            }
            set {
                _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
            }
        }

        /// <summary>
        /// This is a monotonically increasing sequence number.
        /// <para>Required property</para>
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(4, Name = "sequence_number")]
        [JsonProperty("sequence_number")]
        [JsonPropertyName("sequence_number")]
        public long SequenceNumber {
            get {
                return _SequenceNumberField;
            }
            set {
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        /// <summary>
        /// UUID for a certificate customer.
        /// <para>Optional property</para>
        /// </summary>
        /// <para><b>NOTE:</b> This property must be manually serialized. See <see cref="SerializedCustomerUuid"/></para>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CustomerUuid {
            get {
                return _CustomerUuidField;
            }
            set {
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
#pragma warning disable CS8776
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(5, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
#pragma warning restore CS8776

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator==(CertificateUpdate left, CertificateUpdate right)
        {
            return Equals(left, right);
        }

        public static bool operator!=(CertificateUpdate left, CertificateUpdate right)
        {
            return !Equals(left, right);
        }

        public bool Equals(CertificateUpdate other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CertificateUpdate);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        /// <summary>
        ///     Validate the properties for this instance.
        /// </summary>
        /// <param name="groupName"> Optional name of the property group to be validated. E.g. "REST". </param>
        /// <returns>Returns an empty collection when valid, otherwise returns collection of errors keyed by property names.</returns>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new
        {
            TenantUuid = this.TenantUuid
            ,
            CertificateUuid = this.CertificateUuid
            ,
            Changes = CollectionKey.Of(this.Changes)
            ,
            SequenceNumber = this.SequenceNumber
            ,
            CustomerUuid = this.CustomerUuid
        };

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid
            ;
            this.CertificateUuid = value.CertificateUuid
            ;
            this.Changes = value.Changes
            ;
            this.SequenceNumber = value.SequenceNumber
            ;
            this.CustomerUuid = value.CustomerUuid
            ;
        }
#pragma warning restore CS1591
    }
}
