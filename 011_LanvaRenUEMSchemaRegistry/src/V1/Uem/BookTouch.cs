/*
 * Models a book touch event holding tenant, event and optional customer identifiers plus a
 * sequence number, mapped to JSON and protobuf under snake_case names. Each Guid lives in a
 * JSON-ignored typed property, and a paired string property carrying the wire name converts
 * through ConvertLogicalType, so serializers see only the string forms. Every setter passes its
 * value, wire name and nullability flag to Validator.ValidateAndReturn and stores what it returns.
 * Equality and hashing compare all four values as one anonymous-type key.
 */
#pragma warning disable CS0219, CS8618, CS0235

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using Newtonsoft.Json;
    using ProtoBuf;

    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.book_touch", SchemaUri = "avro://uem/book_touch")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemBookTouch", Origin = "uem.book_touch.proto")]
    public sealed class BookTouch : IEquatable<BookTouch>, IBookEvent, IEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        private System.Guid _UuidField;
        private long _SequenceNumberField;
        private System.Guid? _CustomerUuidField;

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get { return this._TenantUuidField; }
            set { this._TenantUuidField = Validator.ValidateAndReturn(this, @"tenant_uuid", value, isNullable: false); }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty("tenant_uuid"), System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public global::System.String SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<System.String>(); }
            // When the string converts to null, TenantUuid gets DefaultValue.For<Guid>() instead,
            // and the assignment still runs through the validating TenantUuid setter.
            set { this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid Uuid
        {
            get { return this._UuidField; }
            set { this._UuidField = Validator.ValidateAndReturn(this, @"uuid", value, isNullable: false); }
        }

        [Alias("uuid", IsNullable = false)]
        [ProtoMember(2, Name = "uuid")]
        [JsonProperty("uuid"), System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public global::System.String SerializedUuid
        {
            // The getter falls back to DefaultValue.For<string>() when conversion yields null, so
            // this required field is never written as null.
            get { return ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<System.String>(); }
            set { this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
        }

        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(3, Name = "sequence_number")]
        [JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get { return this._SequenceNumberField; }
            set { this._SequenceNumberField = Validator.ValidateAndReturn(this, @"sequence_number", value, isNullable: false); }
        }

        [JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get { return this._CustomerUuidField; }
            set { this._CustomerUuidField = Validator.ValidateAndReturn(this, @"customer_uuid", value, isNullable: true); }
        }

        /// <summary>
        /// No default fallback applies here, so a null conversion leaves CustomerUuid null, and
        /// NullWrappedValue marks proto field 4 as null-wrapped.
        /// </summary>
        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(4, Name = "customer_uuid"), NullWrappedValue]
        [JsonProperty("customer_uuid"), System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public global::System.String SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid); }
            set { this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
        }

        /// <summary>
        /// Each instance starts with its own empty error map, reachable only through
        /// IValidatableInternal.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Returns true if values are equal.
        /// </summary>
        public static bool operator ==(BookTouch left, BookTouch right) => Equals(left, right);

        /// <summary>
        /// Returns false if values are equal.
        /// </summary>
        public static bool operator !=(BookTouch left, BookTouch right) => !Equals(left, right);

        /// <inheritdoc/>
        public bool Equals(BookTouch other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <inheritdoc/>
        public override bool Equals(object obj) => Equals(obj as BookTouch);

        /// <inheritdoc/>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Passes this instance, a null second argument and the group name to
        /// Validator.ConvertErrorMap and returns its immutable result.
        /// </summary>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<BookTouch>(this, null, groupName);

        /// <summary>
        /// Anonymous types compare and hash member by member, so two events are equal only when all
        /// four values match; for example, events differing only in CustomerUuid, one null and one
        /// set, are unequal.
        /// </summary>
        private object GetUniqueKeys() => new
        {
            TenantUuid,
            Uuid,
            SequenceNumber,
            CustomerUuid
        };

        /// <summary>
        /// Members are bound at runtime through dynamic, so a value lacking one of these names
        /// throws at that line, after earlier assignments have already gone through their
        /// validating setters.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.Uuid = value.Uuid;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
