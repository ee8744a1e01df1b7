/*
 * Defines an update event for a certificate authority, carrying tenant and authority identifiers,
 * a list of attribute changes, a sequence number and an optional customer identifier. Each value
 * sits in a private field that is written only through its setter, and each setter routes the
 * value through Validator.ValidateAndReturn along with its schema field name. Guid values are held
 * natively but reach protobuf and both JSON libraries only as string properties that convert on
 * read and write. Equality and hashing both come from one anonymous key object built from all five
 * values, so the two stay consistent.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    #region Schemas

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.certificate_authority_update", SchemaUri = "avro://uem/certificate_authority_update")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name="UemCertificateAuthorityUpdate", Origin = "uem.certificate_authority_update.proto")]
    public sealed class CertificateAuthorityUpdate : global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, global::System.IEquatable<CertificateAuthorityUpdate>, ICertificateAuthorityEvent, IEvent, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Static object.Equals treats two nulls as equal and a single null as unequal before it
        /// calls the instance Equals, so these operators accept null on either side.
        /// </summary>
        public static bool operator ==(CertificateAuthorityUpdate left, CertificateAuthorityUpdate right) => object.Equals(left, right);
        public static bool operator !=(CertificateAuthorityUpdate left, CertificateAuthorityUpdate right) => !object.Equals(left, right);
        /// <summary>
        /// Equality compares the anonymous key objects, which compare member by member; Changes
        /// compares item by item, so two events with equal but separate change lists are equal.
        /// </summary>
        public bool Equals(CertificateAuthorityUpdate other) => ((other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys()));
        /// <summary>
        /// Any object that is not a CertificateAuthorityUpdate becomes null through the as cast and
        /// so compares unequal.
        /// </summary>
        public override bool Equals(object obj) => this.Equals(obj as CertificateAuthorityUpdate);
        /// <summary>Returns a hash code for this instance.</summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Hands this instance and the group name to Validator.ConvertErrorMap, and the result can
        /// be reached only through the IValidatable interface.
        /// </summary>
        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private global::System.Guid _TenantUuidField;

        /// <summary>
        /// The Guid form is hidden from both JSON serializers. It has no ProtoMember attribute
        /// while UseProtoMembersOnly is set, so protobuf skips it too, and only
        /// SerializedTenantUuid is serialized.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Guid TenantUuid {
            get => this._TenantUuidField;
            set {
                // Stores whatever the validator returns rather than the raw value; the false flag
                // matches IsNullable = false on the serialized alias.
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        /// <summary>
        /// Proto member numbers 1 to 5 identify the fields on the wire, so renumbering one breaks
        /// reading data written with the old numbers.
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name="tenant_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
        public string SerializedTenantUuid {
            // When conversion yields null, the getter falls back to the string default and the
            // setter falls back to the default Guid, so the non-nullable Guid always receives a
            // value.
            get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        private global::System.Guid _CertificateAuthorityUuidField;

        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Guid CertificateAuthorityUuid {
            get => this._CertificateAuthorityUuidField;
            set {
                this._CertificateAuthorityUuidField = Validator.ValidateAndReturn(this, "certificate_authority_uuid", value, false);
            }
        }

        [Alias("certificate_authority_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name="certificate_authority_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("certificate_authority_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("certificate_authority_uuid")]
        public string SerializedCertificateAuthorityUuid {
            get => ConvertLogicalType.ToSerializedUuid(this.CertificateAuthorityUuid) ?? DefaultValue.For<string>();
            set => CertificateAuthorityUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;

        [Alias("changes", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name="changes")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("changes")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("changes")]
        public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes {
            get => this._ChangesField;
            set {
                this._ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
            }
        }

        private long _SequenceNumberField;

        [Alias("sequence_number", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name="sequence_number")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
        public long SequenceNumber {
            get => this._SequenceNumberField;
            set {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        private global::System.Nullable<global::System.Guid> _CustomerUuidField;

        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.Guid> CustomerUuid {
            get => this._CustomerUuidField;
            set {
                // Unlike the other identifiers, this one passes true and so allows null, and its
                // serialized form below has no default fallback, so null stays null in both
                // directions.
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        /// <summary>
        /// NullWrappedValue tells protobuf-net to wrap the value so that a null can be represented
        /// on the wire.
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name="customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
        public string SerializedCustomerUuid {
            get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        /// <summary>
        /// Surface hidden properties and methods for errors.
        /// </summary>

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap {get;} = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// Builds the single key behind Equals and GetHashCode. Because every property is settable,
        /// changing one after the event has been placed in a hash set or dictionary leaves it
        /// stored under a stale hash.
        /// </summary>
        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid = this.TenantUuid,
                CertificateAuthorityUuid = this.CertificateAuthorityUuid,
                Changes = CollectionKey.Of(this.Changes),
                SequenceNumber = this.SequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }
        /// <summary>
        /// Reads each member by name at run time, so a value that lacks one fails when binding.
        /// Each assignment goes through the public setter, so validation runs for every field.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.CertificateAuthorityUuid = value.CertificateAuthorityUuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
    #endregion Schemas
}
