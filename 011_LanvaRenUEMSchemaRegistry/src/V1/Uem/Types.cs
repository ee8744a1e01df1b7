/*
 * Defines two event message classes, one for a touched content item and one for a created custom
 * attribute, each mapped to protobuf field numbers and to snake_case names for two JSON libraries.
 * Every property setter passes the incoming value to Validator.ValidateAndReturn with its schema
 * field name and a nullability flag. Each instance keeps an ErrorMap reachable only through the
 * internal interface, and Validate hands the instance and a group name to
 * Validator.ConvertErrorMap. Equality and hashing are value-based over all properties through an
 * anonymous-type snapshot. This disable pairs with the restore at the end, silencing missing XML
 * doc warnings.
 */
#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using ProtoBuf;

	/// <summary>
	/// Carries tenant, content and optional customer identifiers plus a sequence number; the Guid
	/// properties are kept out of JSON, and their Serialized string counterparts carry them on the
	/// wire instead.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.content_touch", SchemaUri="avro://uem/content_touch")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemContentTouch", Origin="uem.content_touch.proto")]
	public sealed class ContentTouch : System.IEquatable<ContentTouch>, IContentEvent, IValidatable, IValidatableInternal
	{
		private System.Guid _TenantUuidField;
		private System.Guid _ContentUuidField;
		private long _SequenceNumberField;
		/// <summary>
		/// Nullable, unlike the other two identifiers: it goes to the validator with the nullable
		/// flag set to true and is written with NullWrappedValue.
		/// </summary>
		private System.Guid? _CustomerUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid {
			get => this._TenantUuidField;
			// The name passed here is the same snake_case name the Alias and wire attributes use,
			// and false mirrors IsNullable=false on the serialized property.
			set => this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}
		[Alias("tenant_uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid {
			// The conversion result is cast to string and falls back to DefaultValue.For<string>()
			// when that yields null, so the non-nullable wire field gets that default rather than
			// null.
			get => (ConvertLogicalType.ToSerializedUuid(this.TenantUuid) as string) ?? DefaultValue.For<string>();
			// Writes through TenantUuid rather than the field, so a deserialized value also passes
			// the validator; when the converter returns null the Guid becomes
			// DefaultValue.For<Guid>().
			set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid ContentUuid {
			get => this._ContentUuidField;
			set => this._ContentUuidField = Validator.ValidateAndReturn(this, "content_uuid", value, false);
		}
		[Alias("content_uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMember(2, Name = "content_uuid")]
		[global::Newtonsoft.Json.JsonProperty("content_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("content_uuid")]
		public string SerializedContentUuid {
			get => (ConvertLogicalType.ToSerializedUuid(this.ContentUuid) as string) ?? DefaultValue.For<string>();
			set => this.ContentUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}
		[Alias("sequence_number", IsNullable=false)]
		[global::ProtoBuf.ProtoMember(3, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber {
			get => this._SequenceNumberField;
			set => this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid {
			get => this._CustomerUuidField;
			set => this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
		[Alias("customer_uuid", IsNullable=true)]
		[global::ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid {
			// No fallback here: a null CustomerUuid stays null in both directions, matching
			// IsNullable=true.
			get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}
		/// <summary>
		/// Case-insensitive under the invariant culture, so keys such as customer_uuid and
		/// Customer_Uuid share one entry.
		/// </summary>
		System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
		public static bool operator ==(ContentTouch left, ContentTouch right) {
			// When left is null the result is whether right is also null, so two nulls compare
			// equal and null never equals an instance.
			return left?.Equals(right) ?? right is null;
		}
		public static bool operator !=(ContentTouch left, ContentTouch right) {
			return !(left == right);
		}
		public bool Equals(ContentTouch other) {
			// Anonymous types compare each property with its default equality comparer, so two
			// events are equal only when all four keys match, a null CustomerUuid matching only
			// another null.
			return !(other is null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public sealed override bool Equals(object? obj) {
			return this.Equals(obj as ContentTouch);
		}
		public sealed override int GetHashCode() {
			// Built from the same snapshot as Equals, so equal instances hash alike; changing a
			// property while the instance is a set member or dictionary key changes its hash.
			return this.GetUniqueKeys().GetHashCode();
		}
		System.Collections.Immutable.IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		private object GetUniqueKeys() {
			return new {
				TenantUuid = this.TenantUuid, 
				ContentUuid = this.ContentUuid, 
				SequenceNumber = this.SequenceNumber, 
				CustomerUuid = this.CustomerUuid
			};
		}
		/// <summary>
		/// Members are bound by name at runtime, so any object with these four properties works and
		/// a missing one throws a RuntimeBinderException; each assignment goes through the
		/// validating setters in the order shown.
		/// </summary>
		private void SetUniqueKeys(dynamic value) {
			this.TenantUuid = value.TenantUuid;
			this.ContentUuid = value.ContentUuid;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
		}
	}
}

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using ProtoBuf;

	/// <summary>
	/// Wraps a whole CustomAttribute with a sequence number; the attribute object is serialized
	/// directly as message field 1, with no string counterpart.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.custom_attribute_create", SchemaUri="avro://uem/custom_attribute_create")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemCustomAttributeCreate", Origin="uem.custom_attribute_create.proto")]
	public sealed class CustomAttributeCreate : System.IEquatable<CustomAttributeCreate>, ICustomAttributeEvent, IValidatable, IValidatableInternal
	{
		private CustomAttribute _CustomAttributeField;
		private long _SequenceNumberField;
		[Alias("custom_attribute", IsNullable=false)]
		[global::ProtoBuf.ProtoMember(1, Name = "custom_attribute")]
		[global::Newtonsoft.Json.JsonProperty("custom_attribute")]
		[global::System.Text.Json.Serialization.JsonPropertyName("custom_attribute")]
		public CustomAttribute CustomAttribute {
			get => this._CustomAttributeField;
			set => this._CustomAttributeField = Validator.ValidateAndReturn(this, "custom_attribute", value, false);
		}
		[Alias("sequence_number", IsNullable=false)]
		[global::ProtoBuf.ProtoMember(2, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber {
			get => this._SequenceNumberField;
			set => this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}
		System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
		public static bool operator ==(CustomAttributeCreate left, CustomAttributeCreate right) {
			return left?.Equals(right) ?? right is null;
		}
		public static bool operator !=(CustomAttributeCreate left, CustomAttributeCreate right) {
			return !(left == right);
		}
		public bool Equals(CustomAttributeCreate other) {
			// The first key's comparison defers to CustomAttribute's own Equals, and
			// SequenceNumber must match exactly.
			return !(other is null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public sealed override bool Equals(object? obj) {
			return this.Equals(obj as CustomAttributeCreate);
		}
		public sealed override int GetHashCode() {
			return this.GetUniqueKeys().GetHashCode();
		}
		System.Collections.Immutable.IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		private object GetUniqueKeys() {
			return new {
				CustomAttribute = this.CustomAttribute, 
				SequenceNumber = this.SequenceNumber
			};
		}
		/// <summary>
		/// Same runtime binding as the other event's version: the argument needs CustomAttribute
		/// and SequenceNumber members, both assigned through their validating setters.
		/// </summary>
		private void SetUniqueKeys(dynamic value) {
			this.CustomAttribute = value.CustomAttribute;
			this.SequenceNumber = value.SequenceNumber;
		}
	}
}
#pragma warning restore 1591
