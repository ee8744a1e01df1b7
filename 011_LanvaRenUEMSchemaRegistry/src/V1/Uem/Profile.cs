using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using LanvaRen.UEM.SchemaRegistry.Events;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    
    
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = "UemProfile", UseProtoMembersOnly = true, Origin = "uem.profile.proto")]
    [Alias("uem.profile", SchemaUri = "avro://uem/profile")]
    public sealed class Profile : ICreatable<Profile, ProfileCreate>, IEntityRef<Profile>, IDeletable<Profile, ProfileDelete>, IUpdatable<Profile, ProfileUpdate>, IFullStateCapturable<Profile, ProfileFullState>, IHasOrganizationGroupUuid, IComparable<Profile>, IEquatable<Profile>, IAuditable, IEntity, IHasDefinedUniqueKeys, IProfileEntity, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        
        private System.Guid _UuidField;
        
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceAssignmentType _AssignmentTypeField;
        
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedProfileConfigurationType _ConfigurationTypeField;
        
        private string _DescriptionField;
        
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;
        
        private bool _IsActiveField;
        
        private bool _IsManagedField;
        
        private bool _IsProvisioningEnabledField;
        
        private bool _IsSystemProfileField;
        
        private string _NameField;
        
        private System.Guid _OrganizationGroupUuidField;
        
        private System.Collections.Generic.IList<System.Guid> _ParentOrganizationGroupUuidsField;
        
        private System.Collections.Generic.IList<string> _PayloadTypesField;
        
        private string _CrossPlatformParentProfileUuidField;
        
        private System.Nullable<System.Guid> _CustomerUuidField;
        
        private System.Nullable<bool> _IsOrphanField;
        
        object IEntityRef<Profile>.UniqueKeys =>
          GetUniqueKeys();
        object IUpdatable<Profile, ProfileUpdate>.UniqueKeys
        {
          get{return GetUniqueKeys();}
          set{SetUniqueKeys(value);}
        }
        
        ProfileCreate ICreatable<Profile, ProfileCreate>.GetEventPayload(long sequenceNumber)
        {
          return new ProfileCreate {
            Profile = this,
            SequenceNumber = sequenceNumber
          };
        }
        ProfileDelete IDeletable<Profile, ProfileDelete>.GetEventPayload(long sequenceNumber)
        {
          return new ProfileDelete {
            TenantUuid = TenantUuid,
            ProfileUuid = Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
          };
        }
        ProfileUpdate IUpdatable<Profile, ProfileUpdate>.GetEventPayload(long sequenceNumber)
        {
          return new ProfileUpdate {
            TenantUuid = TenantUuid,
            ProfileUuid = Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
          };
        }
        ProfileFullState IFullStateCapturable<Profile, ProfileFullState>.GetEventPayload(long sequenceNumber)
        {
          return new ProfileFullState {
            TenantUuid = TenantUuid,
            ProfileUuid = Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
          };
        }
        
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Guid TenantUuid
        {
          get
          {
            return this._TenantUuidField;
          }
          set
          {
            this._TenantUuidField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, false));
          }
        }
        
        [Alias("tenant_uuid", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [ProtoMember(1, Name = "tenant_uuid")]
        public string SerializedTenantUuid {
          get {
            return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
          }
          set {
              TenantUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
          }
        }
        
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Guid Uuid
        {
          get
          {
            return this._UuidField;
          }
          set
          {
            this._UuidField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "uuid", value, false));
          }
        }
        
        [Alias("uuid", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [ProtoMember(2, Name = "uuid")]
        public string SerializedUuid {
          get {
            return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(Uuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
          }
          set {
              Uuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
          }
        }
        
        [Alias("assignment_type", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("assignment_type")]
        [Newtonsoft.Json.JsonProperty("assignment_type")]
        [ProtoMember(3, Name = "assignment_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceAssignmentType AssignmentType
        {
          get
          {
            return this._AssignmentTypeField;
          }
          set
          {
            this._AssignmentTypeField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "assignment_type", value, false));
          }
        }
        
        [Alias("audit", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        [Newtonsoft.Json.JsonProperty("audit")]
        [ProtoMember(4, Name = "audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
          get
          {
            return this._AuditField;
          }
          set
          {
            this._AuditField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "audit", value, false));
          }
        }
        
        [Alias("configuration_type", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("configuration_type")]
        [Newtonsoft.Json.JsonProperty("configuration_type")]
        [ProtoMember(5, Name = "configuration_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedProfileConfigurationType ConfigurationType
        {
          get
          {
            return this._ConfigurationTypeField;
          }
          set
          {
            this._ConfigurationTypeField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "configuration_type", value, false));
          }
        }
        
        [Alias("description", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("description")]
        [Newtonsoft.Json.JsonProperty("description")]
        [ProtoMember(6, Name = "description")]
        public string Description
        {
          get
          {
            return this._DescriptionField;
          }
          set
          {
            this._DescriptionField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "description", value, false));
          }
        }
        
        [Alias("device_type", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("device_type")]
        [Newtonsoft.Json.JsonProperty("device_type")]
        [ProtoMember(7, Name = "device_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType
        {
          get
          {
            return this._DeviceTypeField;
          }
          set
          {
            this._DeviceTypeField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "device_type", value, false));
          }
        }
        
        [Alias("is_active", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("is_active")]
        [Newtonsoft.Json.JsonProperty("is_active")]
        [ProtoMember(8, Name = "is_active")]
        public bool IsActive
        {
          get
          {
            return this._IsActiveField;
          }
          set
          {
            this._IsActiveField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "is_active", value, false));
          }
        }
        
        [Alias("is_managed", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("is_managed")]
        [Newtonsoft.Json.JsonProperty("is_managed")]
        [ProtoMember(9, Name = "is_managed")]
        public bool IsManaged
        {
          get
          {
            return this._IsManagedField;
          }
          set
          {
            this._IsManagedField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "is_managed", value, false));
          }
        }
        
        [Alias("is_provisioning_enabled", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("is_provisioning_enabled")]
        [Newtonsoft.Json.JsonProperty("is_provisioning_enabled")]
        [ProtoMember(10, Name = "is_provisioning_enabled")]
        public bool IsProvisioningEnabled
        {
          get
          {
            return this._IsProvisioningEnabledField;
          }
          set
          {
            this._IsProvisioningEnabledField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "is_provisioning_enabled", value, false));
          }
        }
        
        [Alias("is_system_profile", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("is_system_profile")]
        [Newtonsoft.Json.JsonProperty("is_system_profile")]
        [ProtoMember(11, Name = "is_system_profile")]
        public bool IsSystemProfile
        {
          get
          {
            return this._IsSystemProfileField;
          }
          set
          {
            this._IsSystemProfileField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "is_system_profile", value, false));
          }
        }
        
        [Alias("name", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [Newtonsoft.Json.JsonProperty("name")]
        [ProtoMember(12, Name = "name")]
        public string Name
        {
          get
          {
            return this._NameField;
          }
          set
          {
            this._NameField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "name", value, false));
          }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
          get
          {
            return this._OrganizationGroupUuidField;
          }
          set
          {
            this._OrganizationGroupUuidField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "organization_group_uuid", value, false));
          }
        }
        
        [Alias("organization_group_uuid", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [ProtoMember(13, Name = "organization_group_uuid")]
        public string SerializedOrganizationGroupUuid {
          get {
            return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
          }
          set {
              OrganizationGroupUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
          }
        }
        
        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.IList<System.Guid> ParentOrganizationGroupUuids
        {
          get
          {
            return this._ParentOrganizationGroupUuidsField;
          }
          set
          {
            this._ParentOrganizationGroupUuidsField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false));
          }
        }
        
        [Alias("parent_organization_group_uuids", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [ProtoMember(14, Name = "parent_organization_group_uuids")]
        public System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids {
          get {
            return ParentOrganizationGroupUuids.Select(val => 
            LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(val) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>()).ToImmutableList();
          }
          set {
              ParentOrganizationGroupUuids = value.Select(val => 
              LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(val) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>()).ToList();
          }
        }
        
        [Alias("payload_types", IsNullable=false)]
        [System.Text.Json.Serialization.JsonPropertyName("payload_types")]
        [Newtonsoft.Json.JsonProperty("payload_types")]
        [ProtoMember(15, Name = "payload_types")]
        public System.Collections.Generic.IList<string> PayloadTypes
        {
          get
          {
            return this._PayloadTypesField;
          }
          set
          {
            this._PayloadTypesField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "payload_types", value, false));
          }
        }
        
        [Alias("cross_platform_parent_profile_uuid", IsNullable=true)]
        [ProtoMember(16, Name = "cross_platform_parent_profile_uuid")][NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("cross_platform_parent_profile_uuid")]
        [Newtonsoft.Json.JsonProperty("cross_platform_parent_profile_uuid")]
        public string CrossPlatformParentProfileUuid
        {
          get
          {
            return this._CrossPlatformParentProfileUuidField;
          }
          set
          {
            this._CrossPlatformParentProfileUuidField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "cross_platform_parent_profile_uuid", value, true));
          }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Guid? CustomerUuid
        {
          get
          {
            return this._CustomerUuidField;
          }
          set
          {
            this._CustomerUuidField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "customer_uuid", value, true));
          }
        }
        
        [Alias("customer_uuid", IsNullable=true)]
        [ProtoMember(17, Name = "customer_uuid")][NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        public string SerializedCustomerUuid {
          get {
            return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(CustomerUuid);
          }
          set {
              CustomerUuid = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
          }
        }

        [Alias("is_orphan", IsNullable=true)]
        [ProtoMember(18, Name = "is_orphan")][NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("is_orphan")]
        [Newtonsoft.Json.JsonProperty("is_orphan")]
        public System.Nullable<bool> IsOrphan
        {
          get
          {
            return this._IsOrphanField;
          }
          set
          {
            this._IsOrphanField = (LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "is_orphan", value, true));
          }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap {get;} = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Profile left, Profile right) => object.Equals(left, right);
        public static bool operator !=(Profile left, Profile right) => !object.Equals(left, right);
        
        public int CompareTo(Profile other)
        {
            if (other == null) return 1;

            
            int cmp = 0;
            cmp = Uuid.CompareTo(other.Uuid);
            if (cmp != 0) return cmp;
            
            return 0;
        }
        
        public bool Equals(Profile other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
            
        public override bool Equals(object obj) => Equals(obj as Profile);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        
        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<Profile>(this, null, groupName);

        private object GetUniqueKeys() =>
          new { Uuid };
        private void SetUniqueKeys(object value)
        {
          Uuid = ((dynamic)value).Uuid;
        }
    }
}
