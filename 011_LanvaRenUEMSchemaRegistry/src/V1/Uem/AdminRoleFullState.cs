/*
 * Holds one full-state snapshot of an admin role: its tenant, the role, its attribute changes, the
 * sequence number of the change that produced it, and an optional customer. Every public setter
 * passes its value through Validator.ValidateAndReturn under the field's wire alias, with a flag
 * that marks whether null is allowed. The Guid properties are hidden from both JSON serializers.
 * String twins carry the Alias, ProtoMember and JSON names instead, and they write through the
 * Guid setters, so values that arrive through them are validated too. Equality and hashing are
 * both built from one anonymous key object, so the two always agree.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using global::Avro;
	using global::Avro.Specific;
	using global::Newtonsoft.Json;
	using System;
	using System.CodeDom.Compiler;
	using System.Buffers;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using Microsoft.Extensions.ObjectPool;
	using LanvaRen.UEM.Messaging;
	using ProtoBuf;
	using global::System.Text.Json.Serialization;

	/// <summary>
	/// A full-state event describing an admin role and its attribute changes.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.admin_role_full_state", SchemaUri = "avro://uem/admin_role_full_state")]
	[ProtoContract(Name = @"UemAdminRoleFullState", UseProtoMembersOnly = true, Origin = "uem.admin_role_full_state.proto")]
	public sealed partial class AdminRoleFullState
		: global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent
		, global::System.IEquatable<AdminRoleFullState>, IValidatable, IValidatableInternal
	{
		/// <summary>
		/// Backing fields are written only through the validating setters below, apart from their
		/// default values at construction.
		/// </summary>
		private System.Guid _TenantUuidField;
		private System.Guid _AdminRoleUuidField;
		private IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
		private long _SequenceNumberField;
		private Nullable<System.Guid> _CustomerUuidField;
		/// <summary>
		/// The UUID of the tenant.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}

		/// <summary>
		/// Because UseProtoMembersOnly is set, protobuf-net serializes this string and never the
		/// Guid property. Tags 1 to 5 fix the wire layout, so existing encoded data depends on
		/// these numbers staying the same.
		/// </summary>
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = @"tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			// If ToSerializedUuid yields null, the getter returns the DefaultValue fallback, so
			// this non-nullable field is never emitted as null.
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			// If FromSerializedUuid returns null, for example on a null input string, the
			// DefaultValue Guid is stored instead of null. That value still goes through the
			// validating TenantUuid setter.
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}
		/// <summary>
		/// admin role DTO uuid
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid AdminRoleUuid
		{
			get => _AdminRoleUuidField;
			set => _AdminRoleUuidField = Validator.ValidateAndReturn(this, "admin_role_uuid", value, false);
		}

		[Alias("admin_role_uuid", IsNullable = false)]
		[ProtoMember(2, Name = @"admin_role_uuid")]
		[global::Newtonsoft.Json.JsonProperty("admin_role_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("admin_role_uuid")]
		public string SerializedAdminRoleUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(AdminRoleUuid) ?? DefaultValue.For<string>();
			set => AdminRoleUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		/// <summary>
		/// The DTO attribute changes associated with this event.
		/// </summary>
		[Alias("attributes", IsNullable = false)]
		[ProtoMember(3, Name = @"attributes")]
		[global::Newtonsoft.Json.JsonProperty("attributes")]
		[global::System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
		{
			get => _AttributesField;
			set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
		}

		/// <summary>
		/// the sequence number of the cdc event that generated this event.
		/// </summary>
		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(4, Name = @"sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}

		/// <summary>
		/// The uuid of the customer related to the tenant of this DTO
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Nullable<System.Guid> CustomerUuid
		{
			get => _CustomerUuidField;
			// This setter alone passes true for the nullable flag, matching IsNullable = true on
			// its serialized twin.
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}

		[ProtoMember(5, Name = @"customer_uuid")]
		[NullWrappedValue]
		[Alias("customer_uuid", IsNullable = true)]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			// Unlike the two required UUIDs, there is no ?? fallback here, so a null customer
			// stays null in both directions.
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		/// <summary>
		/// Each instance gets its own dictionary, which Validate later reads through
		/// Validator.ConvertErrorMap.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// Object.Equals returns true when both operands are null and false when only one is.
		/// Otherwise it calls the virtual Equals(object).
		/// </summary>
		public static bool operator ==(AdminRoleFullState left, AdminRoleFullState right) => System.Object.Equals(left, right);

		public static bool operator !=(AdminRoleFullState left, AdminRoleFullState right) => !System.Object.Equals(left, right);

		/// <summary>
		/// Equality compares all five fields through an anonymous type, so each field uses its own
		/// default Equals. Attributes is compared item by item, so two snapshots holding equal but
		/// separate lists are equal.
		/// </summary>
		public bool Equals(AdminRoleFullState other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		/// <summary>
		/// The other != null check in Equals(AdminRoleFullState) goes through the != operator. That
		/// operator reaches Object.Equals, which returns false for a null operand without calling
		/// back into Equals, so there is no recursion.
		/// </summary>
		public override bool Equals(object obj) => Equals(obj as AdminRoleFullState);
		/// <summary>
		/// The hash comes from mutable properties, so changing a field alters the hash of an
		/// instance that is already stored in a hashed collection.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<AdminRoleFullState>(this, null, groupName);
		/// <summary>
		/// Anonymous types compare and hash member by member with each member's default comparer.
		/// Wrapping Attributes in CollectionKey.Of is what decides how the list takes part.
		/// </summary>
		private object GetUniqueKeys() => new { TenantUuid, AdminRoleUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid };
		/// <summary>
		/// Assignment goes through the public setters, so each value is validated again. The
		/// binding of dynamic is resolved at runtime, so an argument that lacks one of these
		/// members fails only when this method runs.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			AdminRoleUuid = value.AdminRoleUuid;
			Attributes = value.Attributes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
