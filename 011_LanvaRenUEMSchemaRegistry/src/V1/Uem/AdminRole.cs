/*
 * Defines the admin role entity. Every property setter passes its value through
 * Validator.ValidateAndReturn with a nullability flag before storing it in a private backing
 * field. Each Guid property is hidden from JSON and paired with a string "Serialized" twin that
 * carries the wire name and protobuf field number, converting through ConvertLogicalType.
 * Equality, hashing and ordering depend only on Uuid, taken from GetUniqueKeys. The event payload
 * methods combine identifying fields with a sequence number supplied by the caller.
 */
#pragma warning disable MA0004 // Use Task.ConfigureAwait when awaiting Tasks that may execute on another thread
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using global::Avro;
using global::Avro.Specific;
using LanvaRen.UEM.SchemaRegistry.Events;
using PD = System.ComponentModel.PropertyDescriptor;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::LanvaRen.UEM.SchemaRegistry.Alias("uem.admin_role", SchemaUri="avro://uem/admin_role")]
[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name=@"UemAdminRole", Origin="uem.admin_role.proto")]
public sealed class AdminRole : ICreatable<AdminRole, AdminRoleCreate>, IEntityRef<AdminRole>, IDeletable<AdminRole, AdminRoleDelete>, IUpdatable<AdminRole, AdminRoleUpdate>, IFullStateCapturable<AdminRole, AdminRoleFullState>, IHasOrganizationGroupUuid, IComparable<AdminRole>, IEquatable<AdminRole>, IAuditable, IEntity, IHasDefinedUniqueKeys, IUserEntity, IValidatable, IValidatableInternal {

	/// <summary>
	/// Backing fields are assigned only inside their property setters, so every write, including
	/// those made through the serialized twins, goes through validation.
	/// </summary>
	private System.Guid _TenantUuidField;
	private System.Guid _UuidField;
	private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
	private string _NameField;
	private System.Guid _OrganizationGroupUuidField;
	private IList<System.Guid> _ParentOrganizationGroupUuidsField;
	private System.Guid? _CustomerUuidField;
	/// <summary>
	/// JSON and protobuf skip the Guid form; SerializedTenantUuid below is what goes on the wire as
	/// field 1.
	/// </summary>
	[global::Newtonsoft.Json.JsonIgnore]
	[global::System.Text.Json.Serialization.JsonIgnore]
	public System.Guid TenantUuid
	{
		get
		{
			return this._TenantUuidField;
		}
		set
		{
			// The false flag marks the value as non-nullable, in line with IsNullable = false on
			// the serialized twin.
			_TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}
	}

	[global::LanvaRen.UEM.SchemaRegistry.Alias("tenant_uuid", IsNullable = false)]
	[global::ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
	[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
	[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
	public string SerializedTenantUuid
	{
		// When a conversion yields null, the getter substitutes DefaultValue.For<string>() and the
		// setter substitutes DefaultValue.For<Guid>(). The setter then assigns through TenantUuid,
		// so the parsed value is still validated.
		get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
		set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
	}

	[global::Newtonsoft.Json.JsonIgnore]
	[global::System.Text.Json.Serialization.JsonIgnore]
	public System.Guid Uuid
	{
		get
		{
			return this._UuidField;
		}
		set
		{
			_UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
		}
	}

	[global::LanvaRen.UEM.SchemaRegistry.Alias("uuid", IsNullable = false)]
	[global::ProtoBuf.ProtoMember(2, Name=@"uuid")]
	[global::Newtonsoft.Json.JsonProperty("uuid")]
	[global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
	public string SerializedUuid
	{
		get => ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
		set => this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
	}

	/// <summary>
	/// Audit has no serialized twin, so the same property serves both code and the wire.
	/// </summary>
	[global::LanvaRen.UEM.SchemaRegistry.Alias("audit", IsNullable = false)]
	[global::ProtoBuf.ProtoMember(3, Name=@"audit")]
	[global::Newtonsoft.Json.JsonProperty("audit")]
	[global::System.Text.Json.Serialization.JsonPropertyName("audit")]
	public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
	{
		get
		{
			return this._AuditField;
		}
		set
		{
			_AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
		}
	}

	/// <summary>
	/// Name needs no conversion and is serialized directly as protobuf field 4.
	/// </summary>
	[global::LanvaRen.UEM.SchemaRegistry.Alias("name", IsNullable = false)]
	[global::ProtoBuf.ProtoMember(4, Name=@"name")]
	[global::Newtonsoft.Json.JsonProperty("name")]
	[global::System.Text.Json.Serialization.JsonPropertyName("name")]
	public string Name
	{
		get
		{
			return this._NameField;
		}
		set
		{
			_NameField = Validator.ValidateAndReturn(this, "name", value, false);
		}
	}

	[global::Newtonsoft.Json.JsonIgnore]
	[global::System.Text.Json.Serialization.JsonIgnore]
	public System.Guid OrganizationGroupUuid
	{
		get
		{
			return this._OrganizationGroupUuidField;
		}
		set
		{
			_OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
		}
	}

	[global::LanvaRen.UEM.SchemaRegistry.Alias("organization_group_uuid", IsNullable = false)]
	[global::ProtoBuf.ProtoMember(5, Name=@"organization_group_uuid")]
	[global::Newtonsoft.Json.JsonProperty("organization_group_uuid")]
	[global::System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
	public string SerializedOrganizationGroupUuid
	{
		get => ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
		set => this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
	}

	/// <summary>
	/// Only the list reference is validated on assignment; adding items to the list afterwards
	/// bypasses the setter.
	/// </summary>
	[global::Newtonsoft.Json.JsonIgnore]
	[global::System.Text.Json.Serialization.JsonIgnore]
	public IList<System.Guid> ParentOrganizationGroupUuids
	{
		get
		{
			return this._ParentOrganizationGroupUuidsField;
		}
		set
		{
			_ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
		}
	}

	[global::LanvaRen.UEM.SchemaRegistry.Alias("parent_organization_group_uuids", IsNullable = false)]
	[global::ProtoBuf.ProtoMember(6, Name=@"parent_organization_group_uuids")]
	[global::Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
	[global::System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
	public IImmutableList<string> SerializedParentOrganizationGroupUuids
	{
		// The getter builds a new immutable list of strings on each call, so it is a snapshot that
		// does not follow later changes to ParentOrganizationGroupUuids. The setter builds a fresh
		// List<Guid>, so the entity keeps a converted copy, not the caller's collection.
		get => this.ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
		set => this.ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList();
	}

	[global::Newtonsoft.Json.JsonIgnore]
	[global::System.Text.Json.Serialization.JsonIgnore]
	public System.Guid? CustomerUuid
	{
		get
		{
			return this._CustomerUuidField;
		}
		set
		{
			// True here allows null, matching IsNullable = true on SerializedCustomerUuid.
			_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
	}

	[global::LanvaRen.UEM.SchemaRegistry.Alias("customer_uuid", IsNullable = true)]
	[global::ProtoBuf.ProtoMember(7, Name=@"customer_uuid")]
	[global::ProtoBuf.NullWrappedValue]
	[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
	[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
	public string SerializedCustomerUuid
	{
		// There is no DefaultValue fallback here, so a null CustomerUuid becomes a null string and
		// a null string becomes a null Guid?.
		get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
		set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
	}
	/// <summary>
	/// object.Equals treats two nulls as equal and returns false for exactly one null; otherwise it
	/// calls the Equals(object) override below.
	/// </summary>
	public static bool operator ==(AdminRole left, AdminRole right) => object.Equals(left, right);

	public static bool operator !=(AdminRole left, AdminRole right) => !object.Equals(left, right);

	/// <summary>
	/// The create payload carries the whole entity, while the delete, update and full-state
	/// payloads carry only the tenant, role and customer identifiers.
	/// </summary>
	AdminRoleCreate ICreatable<AdminRole, AdminRoleCreate>.GetEventPayload(long sequenceNumber)
	{
		return new AdminRoleCreate { AdminRole = this, SequenceNumber = sequenceNumber };
	}
	AdminRoleDelete IDeletable<AdminRole, AdminRoleDelete>.GetEventPayload(long sequenceNumber)
	{
		return new AdminRoleDelete { TenantUuid = TenantUuid, AdminRoleUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
	}
	AdminRoleUpdate IUpdatable<AdminRole, AdminRoleUpdate>.GetEventPayload(long sequenceNumber)
	{
		return new AdminRoleUpdate { TenantUuid = TenantUuid, AdminRoleUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
	}
	AdminRoleFullState IFullStateCapturable<AdminRole, AdminRoleFullState>.GetEventPayload(long sequenceNumber)
	{
		return new AdminRoleFullState { TenantUuid = TenantUuid, AdminRoleUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
	}
	/// <summary>
	/// The anonymous key object from GetUniqueKeys is exposed through the interfaces without naming
	/// its type.
	/// </summary>
	object IEntityRef<AdminRole>.UniqueKeys => GetUniqueKeys();
	object IUpdatable<AdminRole, AdminRoleUpdate>.UniqueKeys
	{
		get => GetUniqueKeys();
		// The value must expose a Uuid member assignable to Guid. SetUniqueKeys reads it
		// dynamically, so a mismatch fails only at run time.
		set => SetUniqueKeys(value);
	}

	/// <summary>
	/// A null is ordered before any instance; for example, a.CompareTo(null) returns +1. Otherwise
	/// the result is Guid.CompareTo on Uuid alone.
	/// </summary>
	public int CompareTo(AdminRole? other)
	{
		if (other is null)
		{
			return +1;
		}
		int results = 0;
		results = this.Uuid.CompareTo(other.Uuid);
		if (results != 0)
		{
			return results;
		}
		return results;
	}

	public bool Equals(AdminRole? other)
	{
		// Anonymous objects compare member by member, so two roles with the same Uuid but
		// different Name or TenantUuid are equal.
		return other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
	}

	public override bool Equals(object? obj)
	{
		return this.Equals(obj as AdminRole);
	}

	public override int GetHashCode()
	{
		// The hash comes from the same key object as Equals, so equal roles always share a hash
		// code.
		return GetUniqueKeys().GetHashCode();
	}

	/// <summary>
	/// Each instance gets its own empty error map through the IValidatableInternal contract.
	/// </summary>
	IDictionary<string, object?> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
	IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName)
	{
		// Validation results come from Validator.ConvertErrorMap, which receives this instance and
		// the optional group name.
		return Validator.ConvertErrorMap(this, null, groupName);
	}
	/// <summary>
	/// Uuid is the only key. Adding a member here changes equality, hashing and UniqueKeys, and
	/// SetUniqueKeys would need to read the new member as well.
	/// </summary>
	private object GetUniqueKeys()
	{
		return new
		{
			Uuid = this.Uuid,
		};
	}
	private void SetUniqueKeys(object value)
	{
		dynamic dynVal = value;
		// Assigning through the Uuid property, rather than the field, means the incoming key is
		// validated like any other write.
		this.Uuid = dynVal.Uuid;
	}
}
