/*
 * Carries an OS-update event as a mutable record of four values, serialized through Avro aliases,
 * protobuf tags 1 to 4 and both JSON libraries. Each public setter passes its value to
 * Validator.ValidateAndReturn with the field name and a nullability flag before storing the
 * result. Validate hands the instance and group name to Validator.ConvertErrorMap. The two GUIDs
 * are held as Guid values but reach the wire only as strings, through the Serialized wrapper
 * properties. Equality and hashing combine all four values.
 */
#nullable enable
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Immutable;
  using System.Numerics;
  using global::Avro;
  using global::Avro.Specific;
  using ProtoBuf;
  using LanvaRen.UEM.Messaging;

	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.os_update_touch", SchemaUri = "avro://uem/os_update_touch")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemOsUpdateTouch", Origin = "uem.os_update_touch.proto")]
	public sealed class OsUpdateTouch : IEquatable<OsUpdateTouch>, global::LanvaRen.UEM.SchemaRegistry.IEvent, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IOsUpdateEvent, IValidatable, IValidatableInternal
	{
		private global::System.Guid _TenantUuidField;
		private string _UpdateIdentifierField;
		private long _SequenceNumberField;
		private global::System.Guid? _CustomerUuidField;

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{      
			get
			{
				return  this._TenantUuidField;
			}
			set
			{
				// The false flag matches IsNullable = false on this field's alias, while
				// CustomerUuid passes true.
				this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
			}
		}


		/// <summary>
		/// Wire form of TenantUuid under protobuf tag 1; the Guid property itself is ignored by
		/// both JSON serializers and has no tag.
		/// </summary>
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{      
			get
			{
				// If the conversion yields null, the default string is emitted in its place, so
				// this non-nullable field is not written as null.
				return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				// Input that converts to null falls back to the default Guid, which then still
				// goes through the TenantUuid setter and its validation.
				this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}


		[Alias("update_identifier", IsNullable = false)]
		[ProtoMember(2, Name = "update_identifier")]
		[global::Newtonsoft.Json.JsonProperty("update_identifier")]
		[global::System.Text.Json.Serialization.JsonPropertyName("update_identifier")]
		public string UpdateIdentifier
		{      
			get
			{
				return  this._UpdateIdentifierField;
			}
			set
			{
				this._UpdateIdentifierField = Validator.ValidateAndReturn(this, "update_identifier", value, false);
			}
		}


		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(3, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{      
			get
			{
				return  this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
			}
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? CustomerUuid
		{      
			get
			{
				return  this._CustomerUuidField;
			}
			set
			{
				this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
			}
		}


		/// <summary>
		/// Unlike SerializedTenantUuid, null passes straight through in both directions with no
		/// default substituted, so an absent customer stays null.
		/// </summary>
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(4, Name = "customer_uuid")]
		[NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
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

		/// <summary>
		/// One dictionary per instance, created at construction, never replaced, and reachable only
		/// through the IValidatableInternal interface.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// object.Equals returns true for two nulls and false when only one side is null, and
		/// otherwise calls Equals(object), so these operators never throw on null.
		/// </summary>
		public static bool operator ==(OsUpdateTouch left, OsUpdateTouch right) {
			return object.Equals((object)left, (object)right);
		}

		public static bool operator !=(OsUpdateTouch left, OsUpdateTouch right) {
			return !object.Equals((object)left, (object)right);
		}

		public bool Equals(OsUpdateTouch other) {
			// The null test goes through operator !=, which settles a null operand by reference
			// before calling any Equals, so it does not recurse.
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj) {
			return Equals(obj as OsUpdateTouch);
		}

		/// <summary>
		/// The hash comes from the current values, so it changes whenever any of the four
		/// properties is set.
		/// </summary>
		public override int GetHashCode() {
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}

		private object GetUniqueKeys() {
			// Anonymous-type equality compares each member with its default comparer, so two
			// events are equal exactly when all four values match, including when both
			// CustomerUuid values are null.
			return new { TenantUuid, UpdateIdentifier, SequenceNumber, CustomerUuid };
		}

		/// <summary>
		/// Assigns through the public setters so each value is validated again; value is bound at
		/// runtime and must expose all four member names.
		/// </summary>
		private void SetUniqueKeys(dynamic value) {
			this.TenantUuid = value.TenantUuid;
			this.UpdateIdentifier = value.UpdateIdentifier;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
		}
	}
}
