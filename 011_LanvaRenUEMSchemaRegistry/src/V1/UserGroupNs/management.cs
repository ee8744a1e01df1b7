using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Avro;
using Avro.IO;
using Avro.Specific;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[AliasAttribute("user_group_ns.management", SchemaUri="avro://user_group_ns/management")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"UserGroupManagement", Origin=@"user_group_ns.management.proto")]
	public sealed class Management : System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management>, LanvaRen.UEM.SchemaRegistry.IEntity, LanvaRen.UEM.SchemaRegistry.V1.Uem.IUserEntity, LanvaRen.UEM.SchemaRegistry.IValidatable , LanvaRen.UEM.SchemaRegistry.IValidatableInternal
	{
		private global::System.Guid _ManagedByOrganizationGroupUuidField;
		private LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.SupportedManagementPermission _PermissionField;
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid ManagedByOrganizationGroupUuid
		{
			get
			{
				return this._ManagedByOrganizationGroupUuidField;
			}
			set
			{
				this._ManagedByOrganizationGroupUuidField = Validator.ValidateAndReturn(this, "managed_by_organization_group_uuid", value, false);
			}
		}
		[AliasAttribute("managed_by_organization_group_uuid", IsNullable=false)]
		[ProtoMember(1, Name = "managed_by_organization_group_uuid")]
		[JsonProperty("managed_by_organization_group_uuid")]
		[JsonPropertyName("managed_by_organization_group_uuid")]
		public string SerializedManagedByOrganizationGroupUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(ManagedByOrganizationGroupUuid) ?? DefaultValue.For<string>();
			set => ManagedByOrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[AliasAttribute("permission", IsNullable=false)]
		[ProtoBuf.ProtoMemberAttribute(2, Name=@"permission")]
		[JsonProperty(@"permission")]
		[JsonPropertyName(@"permission")]
		public LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.SupportedManagementPermission Permission
		{
			get
			{
				return this._PermissionField;
			}
			set
			{
				this._PermissionField = Validator.ValidateAndReturn(this, "permission", value, false);
			}
		}
		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management left, global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management right) => Object.Equals(left, right);
		public static bool operator !=(global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management left, global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management right) => !Object.Equals(left, right);
		public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		/// <inheritdoc/>
		public override bool Equals(object obj) => Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management);
		/// <inheritdoc/>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<global::LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.Management>(this, null, groupName);
		private object GetUniqueKeys() => new { ManagedByOrganizationGroupUuid = (System.Guid)this.ManagedByOrganizationGroupUuid, Permission = (LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.SupportedManagementPermission)this.Permission };
		private void SetUniqueKeys(object value)
		{
			this.ManagedByOrganizationGroupUuid = (System.Guid)((dynamic)value).ManagedByOrganizationGroupUuid;
			this.Permission = (LanvaRen.UEM.SchemaRegistry.V1.UserGroupNs.SupportedManagementPermission)((dynamic)value).Permission;
		}
	}
}
