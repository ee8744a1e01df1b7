using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json.Serialization;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// User Group Entity
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.user_group", SchemaUri = "avro://uem/user_group")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemUserGroup", Origin = "uem.user_group.proto")]
	public sealed class UserGroup : ICreatable<UserGroup, UserGroupCreate>, IEntityRef<UserGroup>, IDeletable<UserGroup, UserGroupDelete>, IUpdatable<UserGroup, UserGroupUpdate>, IFullStateCapturable<UserGroup, UserGroupFullState>, IHasOrganizationGroupUuid, IEquatable<UserGroup>, IComparable<UserGroup>, IAuditable, IEntity, IHasDefinedUniqueKeys, IUserEntity, IValidatable, IValidatableInternal
	{
		#region Private Declarations

		private Guid _TenantUuidField;
		private Guid _UuidField;
		private Audit _AuditField;
		private Guid? _CustomerUuidField;
		private Guid _OrganizationGroupUuidField;
		private IList<Guid> _ParentOrganizationGroupUuidsField;
		private string _FriendlyNameField;
		private IList<Management> _ManagementField;

		#endregion Private Declarations

		#region Public Interface

		/// <summary>
		/// The uuid of the tenant
		/// </summary>
		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
		}

		/// <summary>
		/// The uuid of the tenant
		/// </summary>
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name="tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		/// <summary>
		/// The uuid of the User Group
		/// </summary>
		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public Guid Uuid
		{
			get => _UuidField;
			set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
		}

		/// <summary>
		/// The uuid of the User Group
		/// </summary>
		[Alias("uuid", IsNullable = false)]
		[ProtoMember(2, Name="uuid")]
		[JsonPropertyName("uuid")]
		[Newtonsoft.Json.JsonProperty("uuid")]
		public string SerializedUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
			set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		/// <summary>
		/// The audit info including created by, created at, updated by, updated at
		/// </summary>
		[Alias("audit", IsNullable = false)]
		[ProtoMember(3, Name="audit")]
		[JsonPropertyName("audit")]
		[Newtonsoft.Json.JsonProperty("audit")]
		public Audit Audit
		{
			get => _AuditField;
			set => _AuditField = Validator.ValidateAndReturn(this, "audit", value, isNullable: false);
		}

		/// <summary>
		/// The uuid of the organization group who has the User Group
		/// </summary>
		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public Guid OrganizationGroupUuid
		{
			get => _OrganizationGroupUuidField;
			set => _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, isNullable: false);
		}

		/// <summary>
		/// The uuid of the organization group who has the User Group
		/// </summary>
		[Alias("organization_group_uuid", IsNullable = false)]
		[ProtoMember(4, Name="organization_group_uuid")]
		[JsonPropertyName("organization_group_uuid")]
		[Newtonsoft.Json.JsonProperty("organization_group_uuid")]
		public string SerializedOrganizationGroupUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
			set => OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		/// <summary>
		/// The uuids of the parent organization groups of the organization group who has the user group
		/// </summary>
		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public IList<Guid> ParentOrganizationGroupUuids
		{
			get => _ParentOrganizationGroupUuidsField;
			set => _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, isNullable: false);
		}

		/// <summary>
		/// The uuids of the parent organization groups of the organization group who has the user group
		/// </summary>
		[Alias("parent_organization_group_uuids", IsNullable = false)]
		[ProtoMember(5, Name="parent_organization_group_uuids")]
		[JsonPropertyName("parent_organization_group_uuids")]
		[Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
		public IImmutableList<string> SerializedParentOrganizationGroupUuids
		{
			get => ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
			set => ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<Guid>()).ToList();
		}

		/// <summary>
		/// The friendly name of distributed entity
		/// </summary>
		[Alias("friendly_name", IsNullable = true)]
		[ProtoMember(6, Name="friendly_name")]
		[NullWrappedValue]
		[JsonPropertyName("friendly_name")]
		[Newtonsoft.Json.JsonProperty("friendly_name")]
		public string FriendlyName
		{
			get => _FriendlyNameField;
			set => _FriendlyNameField = Validator.ValidateAndReturn(this, "friendly_name", value, isNullable: true);
		}

		/// <summary>
		/// List of source system and source system management type
		/// </summary>
		[Alias("management", IsNullable = true)]
		[ProtoMember(7, Name="management")]
		[JsonPropertyName("management")]
		[Newtonsoft.Json.JsonProperty("management")]
		public IList<Management> Management
		{
			get => _ManagementField;
			set => _ManagementField = Validator.ValidateAndReturn(this, "management", value, isNullable: true);
		}

		/// <summary>
		/// The uuid of the customer
		/// </summary>
		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
		}

		/// <summary>
		/// The uuid of the customer
		/// </summary>
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(8, Name="customer_uuid")]
		[NullWrappedValue]
		[JsonPropertyName("customer_uuid")]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>(capacity: 3);
		UserGroupCreate ICreatable<UserGroup, UserGroupCreate>.GetEventPayload(long sequenceNumber) 
			=> new UserGroupCreate { UserGroup = this, SequenceNumber = sequenceNumber };

		UserGroupDelete IDeletable<UserGroup, UserGroupDelete>.GetEventPayload(long sequenceNumber) 
			=> new UserGroupDelete { TenantUuid = TenantUuid, UserGroupUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };

		object IEntityRef<UserGroup>.UniqueKeys => GetUniqueKeys();

		UserGroupUpdate IUpdatable<UserGroup, UserGroupUpdate>.GetEventPayload(long sequenceNumber) 
			=> new UserGroupUpdate { TenantUuid = TenantUuid, UserGroupUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };

		UserGroupFullState IFullStateCapturable<UserGroup, UserGroupFullState>.GetEventPayload(long sequenceNumber) 
			=> new UserGroupFullState { TenantUuid = TenantUuid, UserGroupUuid = Uuid, SequenceNumber = sequenceNumber, CustomerUuid = CustomerUuid };

		object IUpdatable<UserGroup, UserGroupUpdate>.UniqueKeys { get => GetUniqueKeys(); set => SetUniqueKeys(value); }

		public static bool operator ==(UserGroup left, UserGroup right) => object.Equals(left, right);
		public static bool operator !=(UserGroup left, UserGroup right) => !object.Equals(left, right);
		public int CompareTo(UserGroup other)
		{
			if (other == null)
				return 1;

			// first sort by uuid
			var compare = Uuid.CompareTo(other.Uuid);
			if (compare != 0)
				return compare;

			return 0;
		}

		public bool Equals(UserGroup other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as UserGroup);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<UserGroup>(this, null, groupName);

		#endregion Public Interface

		#region Logical Key

		private object GetUniqueKeys()
			=> new
			{
				Uuid
			};

		private void SetUniqueKeys(object value)
		{
			Uuid = ((dynamic)value).Uuid;
		}

		#endregion Logical Key
	}
}
