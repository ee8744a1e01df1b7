#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Text.Json.Serialization;
	using global::Avro;
	using global::Avro.Generic;
	using global::Avro.Specific;
	using LanvaRen.UEM.Messaging;
	
	/// <summary>
	///		Generated based on schema
	///		
	///		schemaId: uem.admin_role_create
	///		schemaUri: avro://uem/admin_role_create
	///	</summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.admin_role_create", SchemaUri = "avro://uem/admin_role_create")]
	[global::ProtoBuf.ProtoContractAttribute(Name = @"UemAdminRoleCreate", UseProtoMembersOnly = true, Origin = @"uem.admin_role_create.proto")]
	public sealed class AdminRoleCreate : global::System.IEquatable<AdminRoleCreate>, global::LanvaRen.UEM.SchemaRegistry.IEvent, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IUserEvent, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
	{
		#region Private Fields
	
		private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminRole _AdminRoleField;
	
		private global::System.Int64 _SequenceNumberField;
		
		#endregion
		
		#region Public Typed Properties

		/// <summary>
		/// AdminRole is a nested schema type; equality uses AdminRole's own Equals, so two events
		/// match only when that type reports equal and the sequence numbers agree.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("admin_role")]
		[global::Newtonsoft.Json.JsonProperty("admin_role")]
		[Alias("admin_role", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(1, Name = @"admin_role")]
		public LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminRole AdminRole
		{
			get
			{
				return this._AdminRoleField;
			}
			set
			{
				this._AdminRoleField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "admin_role", value, false);
			}
		}

		/// <summary>
		/// A required Int64 with no fallback; an unset value stays 0 and takes part in equality as
		/// 0.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(2, Name = @"sequence_number")]
		public System.Int64 SequenceNumber
		{
			get
			{
				return this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, false);
			}
		}

		#endregion

		#region Private Error Maps

		System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		#endregion

		#region Comparison

		/// <summary>
		/// object.Equals handles nulls and then calls the key-based Equals, so == never compares
		/// references.
		/// </summary>
		public static bool operator==(AdminRoleCreate left, AdminRoleCreate right) { return object.Equals(left, right); }

		public static bool operator!=(AdminRoleCreate left, AdminRoleCreate right) { return !object.Equals(left, right); }

		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance using unique keys.
		/// </summary>
		/// <param name="other">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(AdminRoleCreate other)
		{
			// The keys are AdminRole together with SequenceNumber, so the same role sent again
			// with a new sequence number is a different event.
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance using unique keys.
		/// </summary>
		/// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as AdminRoleCreate);
		}

		/// <summary>
		/// Returns a hash code for this instance using unique keys.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
		/// </returns>
		public override int GetHashCode()
		{
			return this.GetUniqueKeys().GetHashCode();
		}
		
		/// <summary>
		/// Returns the unique keys of the object.
		/// </summary>
		/// <returns>An anonymous type with the unique properties.</returns>
		private object GetUniqueKeys()
		{
			// GetHashCode hashes the AdminRole instance, so changing that role object or
			// SequenceNumber after storing this event in a hash set or dictionary loses the entry.
			return new { this.AdminRole, this.SequenceNumber };
		}
		
		/// <summary>
		/// Sets the unique keys of the object.
		/// </summary>
		/// <param name="value">An anonymous type with unique properties.</param>
		private void SetUniqueKeys(dynamic value)
		{
			// Both keys pass through the validating setters, and the AdminRole setter is declared
			// non-nullable.
			this.AdminRole = value.AdminRole;
			this.SequenceNumber = value.SequenceNumber;
		}

		#endregion

		#region Validation
		
		/// <summary>
		/// Validates this instance.
		/// </summary>
		/// <param name="groupName">Name of the validation group.</param>
		/// <returns>Invalid properties.</returns>
		global::System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
		{
			return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<AdminRoleCreate>(this, null, groupName);
		}

		#endregion
	}
}
#pragma warning restore 1591
