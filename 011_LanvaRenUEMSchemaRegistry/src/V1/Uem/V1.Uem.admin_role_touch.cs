/*
 * Carries one admin-role update event: tenant, admin role, sequence number and an optional
 * customer identifier. Each Guid is held as a Guid but reaches Protobuf and both JSON serializers
 * only through a string twin property. The twin converts with ConvertLogicalType and assigns
 * through the Guid setter, so deserialized values also pass Validator.ValidateAndReturn.
 * Per-instance findings live in ErrorMap, which Validate hands to Validator.ConvertErrorMap.
 * Equality and hashing compare all four values together.
 */
#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.ComponentModel;
	using global::Avro;
	using global::Avro.Specific;
	using global::Avro.IO;
	using global::Avro.Reflect;
	using global::ProtoBuf;
	using JsonProperty = global::Newtonsoft.Json.JsonPropertyAttribute;
	using TextJsonProperty = global::System.Text.Json.Serialization.JsonPropertyNameAttribute;
	using JsonIgnore = global::Newtonsoft.Json.JsonIgnoreAttribute;
	using TextJsonIgnore = global::System.Text.Json.Serialization.JsonIgnoreAttribute;

	/// <summary>
	/// Sent whenever an AdminRole was updated
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.admin_role_touch", SchemaUri = "avro://uem/admin_role_touch")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemAdminRoleTouch", Origin = "uem.admin_role_touch.proto")]
	public sealed class AdminRoleTouch : IValidatable, IValidatableInternal, IEvent, IUserEvent, IEquatable<AdminRoleTouch>
	{
		private global::System.Guid _TenantUuidField;
		private global::System.Guid _AdminRoleUuidField;
		private long _SequenceNumberField;
		private global::System.Guid? _CustomerUuidField;

		/// <summary>Unique tenant identifier</summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get
			{
				return this._TenantUuidField;
			}
			set
			{
				// Stores the validator's return value rather than value itself, tagged with
				// "tenant_uuid", the same field name the Alias and Protobuf attributes use on the
				// string twin.
				this._TenantUuidField = Validator.ValidateAndReturn<AdminRoleTouch, global::System.Guid>(this, "tenant_uuid", value, isNullable: false);
			}
		}

		/// <summary>
		/// Protobuf field 1 and the JSON key "tenant_uuid" bind here rather than to TenantUuid, so
		/// the wire form of this identifier is a string.
		/// </summary>
		[ProtoBuf.ProtoMemberAttribute(1, Name="tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[TextJsonProperty("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				// A null conversion result is replaced by DefaultValue.For<string>() instead of
				// being emitted, in line with IsNullable = false.
				return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				// A null conversion result becomes DefaultValue.For<Guid>(), and assigning through
				// TenantUuid rather than the field lets the validator see it.
				TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}
		/// <summary>Unique admin_role identifier</summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid AdminRoleUuid
		{
			get
			{
				return this._AdminRoleUuidField;
			}
			set
			{
				this._AdminRoleUuidField = Validator.ValidateAndReturn<AdminRoleTouch, global::System.Guid>(this, "admin_role_uuid", value, isNullable: false);
			}
		}

		[ProtoBuf.ProtoMemberAttribute(2, Name="admin_role_uuid")]
		[Alias("admin_role_uuid", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("admin_role_uuid")]
		[TextJsonProperty("admin_role_uuid")]
		public string SerializedAdminRoleUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(AdminRoleUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				AdminRoleUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}

		[ProtoBuf.ProtoMemberAttribute(3, Name="sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[TextJsonProperty("sequence_number")]
		public long SequenceNumber
		{
			get
			{
				return this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = Validator.ValidateAndReturn<AdminRoleTouch, long>(this, "sequence_number", value, isNullable: false);
			}
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? CustomerUuid
		{
			get
			{
				return this._CustomerUuidField;
			}
			set
			{
				this._CustomerUuidField = Validator.ValidateAndReturn<AdminRoleTouch, global::System.Guid?>(this, "customer_uuid", value, isNullable: true);
			}
		}

		[ProtoBuf.ProtoMemberAttribute(4, Name="customer_uuid")]
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoBuf.NullWrappedValueAttribute()]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[TextJsonProperty("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				// Unlike the required Guids, neither direction substitutes a default, so null can
				// pass through in both directions for this nullable field.
				return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			}
			set
			{
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

		/// <summary>
		/// Static object.Equals returns true for the same reference or two nulls and false when
		/// only one side is null; otherwise it calls the overridden Equals(object).
		/// </summary>
		public static bool operator ==(AdminRoleTouch left, AdminRoleTouch right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(AdminRoleTouch left, AdminRoleTouch right)
		{
			return !Equals(left, right);
		}

		public bool Equals(AdminRoleTouch other)
		{
			// The overloaded != reaches object.Equals(other, null), which returns false for a null
			// without calling back into this method. The anonymous objects then compare member by
			// member, so two events differing only in SequenceNumber 5 versus 6 are unequal.
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as AdminRoleTouch);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<AdminRoleTouch>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			// Anonymous types compare and hash by the values of their properties, which gives
			// Equals and GetHashCode content-based results over all four fields.
			return new
			{
				TenantUuid = this.TenantUuid,
				AdminRoleUuid = this.AdminRoleUuid,
				SequenceNumber = this.SequenceNumber,
				CustomerUuid = this.CustomerUuid,
			};
		}

		private void SetUniqueKeys(dynamic value)
		{
			// Assigning through the properties runs each value through the validator; a missing
			// member or an incompatible type on value fails at runtime in the dynamic binder.
			this.TenantUuid = (global::System.Guid)value.TenantUuid;
			this.AdminRoleUuid = (global::System.Guid)value.AdminRoleUuid;
			this.SequenceNumber = (long)value.SequenceNumber;
			this.CustomerUuid = (global::System.Guid?)value.CustomerUuid;
		}
	}
}
#pragma warning restore 1591
