using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using System.Text.Json.Serialization;
using Avro;
using Avro.IO;
using Avro.Specific;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using Newtonsoft.Json;
using ProtoBuf;

#pragma warning disable 1591
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199"), Alias("uem.admin_user", SchemaUri = "avro://uem/admin_user"), ProtoContract(Name = "UemAdminUser", Origin = "uem.admin_user.proto", UseProtoMembersOnly = true)]
	public sealed class AdminUser : ICreatable<AdminUser, AdminUserCreate>, IEntityRef<AdminUser>, IDeletable<AdminUser, AdminUserDelete>, IUpdatable<AdminUser, AdminUserUpdate>, IFullStateCapturable<AdminUser, AdminUserFullState>, IHasOrganizationGroupUuid, IComparable<AdminUser>, IEquatable<AdminUser>, IAuditable, IEntity, IHasDefinedUniqueKeys, IUserEntity, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;
		private Guid _UuidField;
		private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
		private string _EmailAddressField;
		private Guid _OrganizationGroupUuidField;
		private IList<Guid> _ParentOrganizationGroupUuidsField;
		private string _UserNameField;
		private string _CultureCodeField;
		private string _FirstNameField;
		private string _MiddleNameField;
		private string _LastNameField;
		private bool? _IsActiveField;
		private DateTimeOffset? _LastLoginField;
		private bool? _IsShadowAdminField;
		private IList<Guid> _AdminRoleUuidsField;
		private Guid? _CustomerUuidField;
		private bool? _IsSeededAdminField;

		#region InlinedEntityInterfaceMethod
		object IEntityRef<AdminUser>.UniqueKeys => GetUniqueKeys();
		#endregion

		#region InlinedEntityInterfaceMethod
		object IUpdatable<AdminUser, AdminUserUpdate>.UniqueKeys
		{
			get => GetUniqueKeys();
			set => SetUniqueKeys(value);
		}
		#endregion

		#region InlinedEntityInterfaceMethod
		AdminUserCreate ICreatable<AdminUser, AdminUserCreate>.GetEventPayload(long sequenceNumber) => new()
		{ AdminUser = this, SequenceNumber = sequenceNumber };
		#endregion

		#region InlinedEntityInterfaceMethod
		AdminUserDelete IDeletable<AdminUser, AdminUserDelete>.GetEventPayload(long sequenceNumber) =>
			new()
			{ TenantUuid = TenantUuid, AdminUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
		#endregion

		#region InlinedEntityInterfaceMethod
		AdminUserUpdate IUpdatable<AdminUser, AdminUserUpdate>.GetEventPayload(long sequenceNumber) => new()
		{ TenantUuid = TenantUuid, AdminUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
		#endregion

		#region InlinedEntityInterfaceMethod
		AdminUserFullState IFullStateCapturable<AdminUser, AdminUserFullState>.GetEventPayload(long sequenceNumber) =>
			new()
			{ TenantUuid = TenantUuid, AdminUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };
		#endregion

		#region InlinedEntityPropertyGetter
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}
		#endregion

		#region InlinedEntityPropertySetter
		[Alias("tenant_uuid", IsNullable = false), ProtoMember(1, Name = "tenant_uuid")]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid {
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid Uuid
		{
			get => _UuidField;
			set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
		}
		#endregion

		#region InlinedEntityPropertySetter
		[Alias("uuid", IsNullable = false), ProtoMember(2, Name = "uuid")]
		[Newtonsoft.Json.JsonProperty("uuid")]
		[JsonPropertyName("uuid")]
		public string SerializedUuid {
			get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
			set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("audit", IsNullable = false), ProtoMember(3, Name = "audit")]
		[Newtonsoft.Json.JsonProperty("audit")]
		[JsonPropertyName("audit")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
		{
			get => _AuditField;
			set => _AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("email_address", IsNullable = false), ProtoMember(4, Name = "email_address")]
		[Newtonsoft.Json.JsonProperty("email_address")]
		[JsonPropertyName("email_address")]
		public string EmailAddress
		{
			get => _EmailAddressField;
			set => _EmailAddressField = Validator.ValidateAndReturn(this, "email_address", value, false);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid OrganizationGroupUuid
		{
			get => _OrganizationGroupUuidField;
			set => _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
		}
		#endregion

		#region InlinedEntityPropertySetter
		[Alias("organization_group_uuid", IsNullable = false), ProtoMember(5, Name = "organization_group_uuid")]
		[Newtonsoft.Json.JsonProperty("organization_group_uuid")]
		[JsonPropertyName("organization_group_uuid")]
		public string SerializedOrganizationGroupUuid {
			get => ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
			set => OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public IList<Guid> ParentOrganizationGroupUuids
		{
			get => _ParentOrganizationGroupUuidsField;
			set => _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
		}
		#endregion

		#region InlinedEntityPropertySetter
		[Alias("parent_organization_group_uuids", IsNullable = false), ProtoMember(6, Name = "parent_organization_group_uuids")]
		[Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
		[JsonPropertyName("parent_organization_group_uuids")]
		public IImmutableList<string> SerializedParentOrganizationGroupUuids {
			get => ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
			set => ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<Guid>()).ToList();
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("user_name", IsNullable = false), ProtoMember(7, Name = "user_name")]
		[Newtonsoft.Json.JsonProperty("user_name")]
		[JsonPropertyName("user_name")]
		public string UserName
		{
			get => _UserNameField;
			set => _UserNameField = Validator.ValidateAndReturn(this, "user_name", value, false);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("culture_code", IsNullable = true), ProtoMember(8, Name = "culture_code"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("culture_code")]
		[JsonPropertyName("culture_code")]
		public string CultureCode
		{
			get => _CultureCodeField;
			set => _CultureCodeField = Validator.ValidateAndReturn(this, "culture_code", value, true);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("first_name", IsNullable = true), ProtoMember(9, Name = "first_name"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("first_name")]
		[JsonPropertyName("first_name")]
		public string FirstName
		{
			get => _FirstNameField;
			set => _FirstNameField = Validator.ValidateAndReturn(this, "first_name", value, true);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("middle_name", IsNullable = true), ProtoMember(10, Name = "middle_name"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("middle_name")]
		[JsonPropertyName("middle_name")]
		public string MiddleName
		{
			get => _MiddleNameField;
			set => _MiddleNameField = Validator.ValidateAndReturn(this, "middle_name", value, true);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("last_name", IsNullable = true), ProtoMember(11, Name = "last_name"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("last_name")]
		[JsonPropertyName("last_name")]
		public string LastName
		{
			get => _LastNameField;
			set => _LastNameField = Validator.ValidateAndReturn(this, "last_name", value, true);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("is_active", IsNullable = true), ProtoMember(12, Name = "is_active"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("is_active")]
		[JsonPropertyName("is_active")]
		public bool? IsActive
		{
			get => _IsActiveField;
			set => _IsActiveField = Validator.ValidateAndReturn(this, "is_active", value, true);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? LastLogin
		{
			get => _LastLoginField;
			set => _LastLoginField = Validator.ValidateAndReturn(this, "last_login", value, true);
		}
		#endregion

		#region InlinedEntityPropertySetter
		[Alias("last_login", IsNullable = true), ProtoMember(13, Name = "last_login"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("last_login")]
		[JsonPropertyName("last_login")]
		public string SerializedLastLogin {
			get => ConvertLogicalType.ToSerializedIso8601Utc(LastLogin);
			set => LastLogin = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("is_shadow_admin", IsNullable = true), ProtoMember(14, Name = "is_shadow_admin"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("is_shadow_admin")]
		[JsonPropertyName("is_shadow_admin")]
		public bool? IsShadowAdmin
		{
			get => _IsShadowAdminField;
			set => _IsShadowAdminField = Validator.ValidateAndReturn(this, "is_shadow_admin", value, true);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public IList<Guid>? AdminRoleUuids
		{
			get => _AdminRoleUuidsField;
			set => _AdminRoleUuidsField = Validator.ValidateAndReturn(this, "admin_role_uuids", value, true);
		}
		#endregion

		#region InlinedEntityPropertySetter
		[Alias("admin_role_uuids", IsNullable = true), ProtoMember(15, Name = "admin_role_uuids")]
		[Newtonsoft.Json.JsonProperty("admin_role_uuids")]
		[JsonPropertyName("admin_role_uuids")]
		public IImmutableList<string>? SerializedAdminRoleUuids {
			get => AdminRoleUuids?.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
			set => AdminRoleUuids = value?.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<Guid>()).ToList();
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
		#endregion

		#region InlinedEntityPropertySetter
		[Alias("customer_uuid", IsNullable = true), ProtoMember(16, Name = "customer_uuid"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid {
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}
		#endregion

		#region InlinedEntityPropertyGetter
		[Alias("is_seeded_admin", IsNullable = true), ProtoMember(17, Name = "is_seeded_admin"), NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("is_seeded_admin")]
		[JsonPropertyName("is_seeded_admin")]
		public bool? IsSeededAdmin
		{
			get => _IsSeededAdminField;
			set => _IsSeededAdminField = Validator.ValidateAndReturn(this, "is_seeded_admin", value, true);
		}
		#endregion

		IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(AdminUser left, AdminUser right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(AdminUser left, AdminUser right)
		{
			return !Equals(left, right);
		}

		#region InlinedEntityMethod
		public int CompareTo(AdminUser? other)
		{
			if (other == null)
			{
				return 1;
			}
			int eqCmp = 0
			     + (Uuid!.CompareTo(other.Uuid));
			if (eqCmp != 0)
			{
				return eqCmp;
			}

			return 0;
		}
		#endregion

		#region InlinedEntityMethod
		public bool Equals(AdminUser? other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		#endregion

		#region InlinedEntityMethod
		public override bool Equals(object? obj) => Equals(obj as AdminUser);
		#endregion

		#region InlinedEntityMethod
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		#endregion

		#region InlinedEntityInterfaceMethod
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<AdminUser>(this, null, groupName);
		#endregion

		#region InlinedEntityMethod
		private object GetUniqueKeys() =>
			new { Uuid };
		#endregion

		#region InlinedEntityMethod
		private void SetUniqueKeys(dynamic value)
		{
			Uuid = value.Uuid;
		}
		#endregion
	}
}
