/*
 * Holds one profile-touch event record, keyed by tenant, profile, sequence number and an optional
 * customer, for Protobuf, Newtonsoft and System.Text.Json serialization. Each typed property
 * setter passes its value through Validator.ValidateAndReturn before storing it in a private
 * field. The Guid properties are hidden from JSON, and serializers use string-typed Serialized*
 * companions that convert through ConvertLogicalType and write back through those same validating
 * setters. Equality and hashing compare all four key values together, and validation results are
 * read through the explicit IValidatable.Validate.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using Avro;
using Avro.Specific;
using Avro.Reflect;

#pragma warning disable CS0162

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Unstructured content representing current profile state. This type represents an unprocessed submission of profile sections for tracking and measuring erros with payload sizes at ingestion.
    /// </summary>
    [Alias("uem.profile_touch", SchemaUri = "avro://uem/profile_touch")]
    [ProtoContract(Name = "UemProfileTouch", Origin = "uem.profile_touch.proto", UseProtoMembersOnly = true)]
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class ProfileTouch : global::System.IEquatable<ProfileTouch>, IEvent, IProfileEvent, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Backing fields that the shown code writes only from the property setters, so every
        /// stored value has passed through ValidateAndReturn.
        /// </summary>
        private global::System.Guid _TenantUuidField;
        private global::System.Guid _ProfileUuidField;
        private long _SequenceNumberField;
        private global::System.Nullable<global::System.Guid> _CustomerUuidField;

        /// <summary>
        /// Gets or sets the tenant uuid
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                // Tenant is declared non-nullable here, unlike customer_uuid.
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = @"tenant_uuid")]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // When the conversion yields null, DefaultValue.For<string>() is returned instead,
                // so this required field is not written out as null.
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                // Assigns through TenantUuid instead of the field so the validator also sees
                // values that arrive by deserialization; a null conversion result becomes the
                // default Guid first.
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        /// <summary>
        /// Gets or sets the profile uuid
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid ProfileUuid
        {
            get
            {
                return _ProfileUuidField;
            }
            set
            {
                _ProfileUuidField = Validator.ValidateAndReturn(this, "profile_uuid", value, isNullable: false);
            }
        }

        [Alias("profile_uuid", IsNullable = false)]
        [ProtoMember(2, Name = @"profile_uuid")]
        [JsonProperty("profile_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("profile_uuid")]
        public string SerializedProfileUuid
        {
            get
            {
                // Same fallback pattern as SerializedTenantUuid, applied to profile_uuid.
                return ConvertLogicalType.ToSerializedUuid(this.ProfileUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                // Routed through ProfileUuid so deserialized values are validated like direct
                // assignments.
                this.ProfileUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        /// <summary>
        /// Gets or sets the sequence number
        /// </summary>
        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(3, Name = @"sequence_number")]
        [JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumberField;
            }
            set
            {
                // SequenceNumber has no string companion: the long itself carries the proto and
                // JSON attributes.
                _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
            }
        }

        /// <summary>
        /// Gets or sets the customer uuid
        /// </summary>
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Nullable<global::System.Guid> CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                // The only key passed with isNullable true, matching the nullable Guid type.
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
            }
        }

        /// <summary>
        /// Proto field 4 is marked NullWrappedValue, and the getter below has no default fallback,
        /// so an absent customer stays null.
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(4, Name = @"customer_uuid")]
        [NullWrappedValue]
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

        #region Operators and overrides

        /// <inheritdoc cref="global::System.IEquatable{T}.Equals(T)" />
        public static bool operator ==(ProfileTouch left, ProfileTouch right)
        {
            // object.Equals returns true for two nulls and false when only one side is null;
            // otherwise it calls the instance Equals.
            return object.Equals(left, right);
        }

        /// <inheritdoc cref="global::System.IEquatable{T}.Equals(T)" />
        public static bool operator !=(ProfileTouch left, ProfileTouch right)
        {
            return !object.Equals(left, right);
        }

        /// <inheritdoc cref="global::System.IEquatable{T}.Equals(T)" />
        public bool Equals(ProfileTouch other)
        {
            // other != null goes through operator !=, which returns without calling Equals again
            // when one side is null, so there is no recursion.
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <inheritdoc cref="global::System.IEquatable{T}.Equals(T)" />
        public override bool Equals(object obj)
        {
            return this.Equals(obj as ProfileTouch);
        }

        /// <inheritdoc cref="global::System.IEquatable{T}.Equals(T)" />
        public override int GetHashCode()
        {
            // Built from the same key object as Equals, so equal instances hash alike; reassigning
            // any key property changes the hash.
            return this.GetUniqueKeys().GetHashCode();
        }

        /// <inheritdoc cref="IValidatable.Validate(string)" />
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            // Hands this instance and the group name to Validator.ConvertErrorMap; the second
            // argument is passed as null.
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        /// <inheritdoc cref="IValidatableInternal.ErrorMap" />
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        private object GetUniqueKeys()
        {
            // Anonymous types compare property by property with default equality. Example: tenant
            // A, profile B, sequence 5 and a null customer on both sides are equal; sequence 5
            // against 6 is not.
            return new { this.TenantUuid, this.ProfileUuid, this.SequenceNumber, this.CustomerUuid };
        }

        private void SetUniqueKeys(object value)
        {
            // dynamic resolves the four property names at runtime, so an object lacking one fails
            // binding when that line runs.
            dynamic keys = value;
            // Assigning through the properties runs each validating setter, in the order tenant,
            // profile, sequence, customer.
            TenantUuid = keys.TenantUuid;
            ProfileUuid = keys.ProfileUuid;
            SequenceNumber = keys.SequenceNumber;
            CustomerUuid = keys.CustomerUuid;
        }

        #endregion
    }
}

#pragma warning restore CS0162
