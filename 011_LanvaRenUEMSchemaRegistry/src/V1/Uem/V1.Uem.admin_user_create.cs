/*
 * Carries one admin-user creation event: the created AdminUser object and a sequence number, both
 * required. Setters pass each value and its schema field name through Validator.ValidateAndReturn.
 * The Protobuf and JSON attributes bind the properties directly, with no string conversion step.
 * Two events are equal when their AdminUser objects are equal by AdminUser's own Equals and their
 * sequence numbers match.
 */
#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Immutable;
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
	/// Sent whenever a new admin_user was created
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.admin_user_create", SchemaUri = "avro://uem/admin_user_create")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemAdminUserCreate", Origin = "uem.admin_user_create.proto")]
	public sealed class AdminUserCreate : IValidatable, IValidatableInternal, IEvent, IUserEvent, IEquatable<AdminUserCreate>
	{
		private AdminUser _AdminUserField;
		private long _SequenceNumberField;

		/// <summary>Represents the underlying admin_user.</summary>
		[ProtoBuf.ProtoMemberAttribute(1, Name="admin_user")]
		[Alias("admin_user", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("admin_user")]
		[TextJsonProperty("admin_user")]
		public AdminUser AdminUser
		{
			get
			{
				return this._AdminUserField;
			}
			set
			{
				// Unlike the long below, this is a reference type, so null can actually arrive
				// here; isNullable: false tells the validator that null is not an accepted value
				// for "admin_user".
				this._AdminUserField = Validator.ValidateAndReturn<AdminUserCreate, AdminUser>(this, "admin_user", value, isNullable: false);
			}
		}

		[ProtoBuf.ProtoMemberAttribute(2, Name="sequence_number")]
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
				this._SequenceNumberField = Validator.ValidateAndReturn<AdminUserCreate, long>(this, "sequence_number", value, isNullable: false);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

		public static bool operator ==(AdminUserCreate left, AdminUserCreate right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(AdminUserCreate left, AdminUserCreate right)
		{
			return !Equals(left, right);
		}

		public bool Equals(AdminUserCreate other)
		{
			// The AdminUser member inside the anonymous object is compared with AdminUser's own
			// Equals. If that type compares by reference, two events built from separate but
			// identical AdminUser objects are unequal.
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as AdminUserCreate);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<AdminUserCreate>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new
			{
				AdminUser = this.AdminUser,
				SequenceNumber = this.SequenceNumber,
			};
		}

		/// <summary>
		/// Both values go through the property setters and are therefore validated; a missing
		/// member or an incompatible type on value fails at runtime in the dynamic binder.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			this.AdminUser = (AdminUser)value.AdminUser;
			this.SequenceNumber = (long)value.SequenceNumber;
		}
	}
}
#pragma warning restore 1591
