#pragma warning disable
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using LanvaRen.UEM.SchemaRegistry.Events;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.application", SchemaUri = "avro://uem/application")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemApplication", Origin = "uem.application.proto")]
    [GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class Application : ICreatable<Application, ApplicationCreate>, IEntityRef<Application>,
	     IDeletable<Application, ApplicationDelete>, IUpdatable<Application, ApplicationUpdate>,
	     IFullStateCapturable<Application, ApplicationFullState>, IHasOrganizationGroupUuid,
	     IComparable<Application>, IEquatable<Application>, IApplicationEntity,
	     IAuditable, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
    {
        private global::System.Guid _TenantUuidField;

        private global::System.Guid _UuidField;

        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;

        private string _ActualVersionField;

        private string _BundleIdentifierField;

        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;

        private bool _IsActiveField;

        private bool _IsBetaField;

        private string _NameField;

        private global::System.Guid _OrganizationGroupUuidField;

        private global::System.Collections.Generic.IList<global::System.Guid> _ParentOrganizationGroupUuidsField;

        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedApplicationType _TypeField;

        private string _UemVersionField;

        private global::System.Nullable<double> _BundleSizeKilobytesField;

        private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ApplicationCost _CostField;

        private string _DescriptionField;

        private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ApplicationDeveloper _DeveloperField;

        private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ApplicationSupport _SupportField;

        private global::System.Nullable<int> _VersionCodeField;

        private global::System.Nullable<global::System.Guid> _CustomerUuidField;

        private global::System.Nullable<bool> _IsSystemAppField;

        private global::System.Nullable<bool> _IsProvisioningEnabledField;

        private string _DisplayNameField;

        object IEntityRef<Application>.UniqueKeys => GetUniqueKeys();

        object IUpdatable<Application, ApplicationUpdate>.UniqueKeys { get => GetUniqueKeys(); set => SetUniqueKeys( value); }

        ApplicationCreate ICreatable<Application, ApplicationCreate>.GetEventPayload(long sequenceNumber)
        {
            return new ApplicationCreate() { Application = this, SequenceNumber = sequenceNumber };
        }


        ApplicationDelete IDeletable<Application, ApplicationDelete>.GetEventPayload(long sequenceNumber)
        {
            return new ApplicationDelete() { TenantUuid = this.TenantUuid, ApplicationUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid };
        }


        ApplicationUpdate IUpdatable<Application, ApplicationUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new ApplicationUpdate() { TenantUuid = this.TenantUuid, ApplicationUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid };
        }


        ApplicationFullState IFullStateCapturable<Application, ApplicationFullState>.GetEventPayload(long sequenceNumber)
        {
            return new ApplicationFullState() { TenantUuid = this.TenantUuid, ApplicationUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid };
        }


        #pragma warning disable 0109
        

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid { get => _TenantUuidField; set => _TenantUuidField = Validator.ValidateAndReturn((Application)this, "tenant_uuid", value, false); }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty( "tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid { get => ConvertLogicalType.ToSerializedUuid( TenantUuid) ?? DefaultValue.For<string>(); set => TenantUuid = ConvertLogicalType.FromSerializedUuid( value) ?? DefaultValue.For<global::System.Guid>(); }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid Uuid { get => _UuidField; set => _UuidField = Validator.ValidateAndReturn((Application)this, "uuid", value, false); }

        [Alias("uuid", IsNullable = false)]
        [ProtoMember(2, Name = "uuid")]
        [JsonProperty( "uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid { get => ConvertLogicalType.ToSerializedUuid( Uuid) ?? DefaultValue.For<string>(); set => Uuid = ConvertLogicalType.FromSerializedUuid( value) ?? DefaultValue.For<global::System.Guid>(); }

        [Alias("resource_match_hash", IsNullable = false)]
        [ProtoMember(3, Name = "resource_match_hash")]
        [JsonProperty( "resource_match_hash")]
        [System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
        public byte[] ResourceMatchHash { get => ComputedValue.Sha256Bytes(BundleIdentifier, ActualVersion, Uuid); private set {} }

        [Alias("audit", IsNullable = false)]
        [ProtoMember(4, Name = "audit")]
        [JsonProperty( "audit")]
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit { get => _AuditField; set => _AuditField = Validator.ValidateAndReturn((Application)this, "audit", value, false); }

        [Alias("actual_version", IsNullable = false)]
        [ProtoMember(5, Name = "actual_version")]
        [JsonProperty( "actual_version")]
        [System.Text.Json.Serialization.JsonPropertyName("actual_version")]
        public string ActualVersion { get => _ActualVersionField; set => _ActualVersionField = Validator.ValidateAndReturn((Application)this, "actual_version", value, false); }

        [Alias("bundle_identifier", IsNullable = false)]
        [ProtoMember(6, Name = "bundle_identifier")]
        [JsonProperty( "bundle_identifier")]
        [System.Text.Json.Serialization.JsonPropertyName("bundle_identifier")]
        public string BundleIdentifier { get => _BundleIdentifierField; set => _BundleIdentifierField = Validator.ValidateAndReturn((Application)this, "bundle_identifier", value, false); }

        [Alias("device_type", IsNullable = false)]
        [ProtoMember(7, Name = "device_type")]
        [JsonProperty( "device_type")]
        [System.Text.Json.Serialization.JsonPropertyName("device_type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType { get => _DeviceTypeField; set => _DeviceTypeField = Validator.ValidateAndReturn((Application)this, "device_type", value, false); }

        [Alias("is_active", IsNullable = false)]
        [ProtoMember(8, Name = "is_active")]
        [JsonProperty( "is_active")]
        [System.Text.Json.Serialization.JsonPropertyName("is_active")]
        public bool IsActive { get => _IsActiveField; set => _IsActiveField = Validator.ValidateAndReturn((Application)this, "is_active", value, false); }

        [Alias("is_beta", IsNullable = false)]
        [ProtoMember(9, Name = "is_beta")]
        [JsonProperty( "is_beta")]
        [System.Text.Json.Serialization.JsonPropertyName("is_beta")]
        public bool IsBeta { get => _IsBetaField; set => _IsBetaField = Validator.ValidateAndReturn((Application)this, "is_beta", value, false); }

        [Alias("name", IsNullable = false)]
        [ProtoMember(10, Name = "name")]
        [JsonProperty( "name")]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name { get => _NameField; set => _NameField = Validator.ValidateAndReturn((Application)this, "name", value, false); }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid OrganizationGroupUuid { get => _OrganizationGroupUuidField; set => _OrganizationGroupUuidField = Validator.ValidateAndReturn((Application)this, "organization_group_uuid", value, false); }

        [Alias("organization_group_uuid", IsNullable = false)]
        [ProtoMember(11, Name = "organization_group_uuid")]
        [JsonProperty( "organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid { get => ConvertLogicalType.ToSerializedUuid( OrganizationGroupUuid) ?? DefaultValue.For<string>(); set => OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid( value) ?? DefaultValue.For<global::System.Guid>(); }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Collections.Generic.IList<global::System.Guid> ParentOrganizationGroupUuids { get => _ParentOrganizationGroupUuidsField; set => _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn((Application)this, "parent_organization_group_uuids", value, false); }

        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [ProtoMember(12, Name = "parent_organization_group_uuids")]
        [JsonProperty( "parent_organization_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids { get => ParentOrganizationGroupUuids.Select( (global::System.Guid val) => ConvertLogicalType.ToSerializedUuid( val) ?? DefaultValue.For<string>()).ToImmutableList(); set => ParentOrganizationGroupUuids = value.Select( (string val) => ConvertLogicalType.FromSerializedUuid( val) ?? DefaultValue.For<global::System.Guid>()).ToList(); }

        [Alias("type", IsNullable = false)]
        [ProtoMember(13, Name = "type")]
        [JsonProperty( "type")]
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedApplicationType Type { get => _TypeField; set => _TypeField = Validator.ValidateAndReturn((Application)this, "type", value, false); }

        [Alias("uem_version", IsNullable = false)]
        [ProtoMember(14, Name = "uem_version")]
        [JsonProperty( "uem_version")]
        [System.Text.Json.Serialization.JsonPropertyName("uem_version")]
        public string UemVersion { get => _UemVersionField; set => _UemVersionField = Validator.ValidateAndReturn((Application)this, "uem_version", value, false); }

        [Alias("bundle_size_kilobytes", IsNullable = true)]
        [ProtoMember(15, Name = "bundle_size_kilobytes")]
        [NullWrappedValue]
        [JsonProperty( "bundle_size_kilobytes")]
        [System.Text.Json.Serialization.JsonPropertyName("bundle_size_kilobytes")]
        public global::System.Nullable<double> BundleSizeKilobytes { get => _BundleSizeKilobytesField; set => _BundleSizeKilobytesField = Validator.ValidateAndReturn((Application)this, "bundle_size_kilobytes", value, true); }

        [Alias("cost", IsNullable = true)]
        [ProtoMember(16, Name = "cost")]
        [JsonProperty( "cost")]
        [System.Text.Json.Serialization.JsonPropertyName("cost")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ApplicationCost Cost { get => _CostField; set => _CostField = Validator.ValidateAndReturn((Application)this, "cost", value, true); }

        [Alias("description", IsNullable = true)]
        [ProtoMember(17, Name = "description")]
        [NullWrappedValue]
        [JsonProperty( "description")]
        [System.Text.Json.Serialization.JsonPropertyName("description")]
        public string Description { get => _DescriptionField; set => _DescriptionField = Validator.ValidateAndReturn((Application)this, "description", value, true); }

        [Alias("developer", IsNullable = true)]
        [ProtoMember(18, Name = "developer")]
        [JsonProperty( "developer")]
        [System.Text.Json.Serialization.JsonPropertyName("developer")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ApplicationDeveloper Developer { get => _DeveloperField; set => _DeveloperField = Validator.ValidateAndReturn((Application)this, "developer", value, true); }

        [Alias("support", IsNullable = true)]
        [ProtoMember(19, Name = "support")]
        [JsonProperty( "support")]
        [System.Text.Json.Serialization.JsonPropertyName("support")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ApplicationSupport Support { get => _SupportField; set => _SupportField = Validator.ValidateAndReturn((Application)this, "support", value, true); }

        [Alias("version_code", IsNullable = true)]
        [ProtoMember(20, Name = "version_code")]
        [NullWrappedValue]
        [JsonProperty( "version_code")]
        [System.Text.Json.Serialization.JsonPropertyName("version_code")]
        public global::System.Nullable<int> VersionCode { get => _VersionCodeField; set => _VersionCodeField = Validator.ValidateAndReturn((Application)this, "version_code", value, true); }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Nullable<global::System.Guid> CustomerUuid { get => _CustomerUuidField; set => _CustomerUuidField = Validator.ValidateAndReturn((Application)this, "customer_uuid", value, true); }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(21, Name = "customer_uuid")]
        [NullWrappedValue]
        [JsonProperty( "customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid { get => ConvertLogicalType.ToSerializedUuid( CustomerUuid); set => CustomerUuid = ConvertLogicalType.FromSerializedUuid( value); }

        [Alias("is_system_app", IsNullable = true)]
        [ProtoMember(22, Name = "is_system_app")]
        [NullWrappedValue]
        [JsonProperty( "is_system_app")]
        [System.Text.Json.Serialization.JsonPropertyName("is_system_app")]
        public global::System.Nullable<bool> IsSystemApp { get => _IsSystemAppField; set => _IsSystemAppField = Validator.ValidateAndReturn((Application)this, "is_system_app", value, true); }

        [Alias("is_provisioning_enabled", IsNullable = true)]
        [ProtoMember(23, Name = "is_provisioning_enabled")]
        [NullWrappedValue]
        [JsonProperty( "is_provisioning_enabled")]
        [System.Text.Json.Serialization.JsonPropertyName("is_provisioning_enabled")]
        public global::System.Nullable<bool> IsProvisioningEnabled { get => _IsProvisioningEnabledField; set => _IsProvisioningEnabledField = Validator.ValidateAndReturn((Application)this, "is_provisioning_enabled", value, true); }

        [Alias("display_name", IsNullable = true)]
        [ProtoMember(24, Name = "display_name")]
        [NullWrappedValue]
        [JsonProperty( "display_name")]
        [System.Text.Json.Serialization.JsonPropertyName("display_name")]
        public string DisplayName { get => _DisplayNameField; set => _DisplayNameField = Validator.ValidateAndReturn((Application)this, "display_name", value, true); }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Application left, Application right)
        => object.Equals(left, right);

        public static bool operator !=(Application left, Application right)
        => !object.Equals(left, right);


        public int CompareTo(Application other)
        {
            if (other == null)
            {
                return 1;
            }

            int tempComparison;

            tempComparison = Uuid.CompareTo( other.Uuid);
            if(tempComparison != 0)
            {
                return tempComparison;
            }


            return 0;
        }

        public bool Equals(Application other)
        => other != null && this.GetUniqueKeys().Equals( other.GetUniqueKeys());

        public override bool Equals(object obj)
        => Equals(obj as Application);

        public override int GetHashCode()
        => this.GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        => Validator.ConvertErrorMap<Application>( this, null, groupName);


        private object GetUniqueKeys()
        {
            return new { this.Uuid };
        }

        private void SetUniqueKeys( object value)
        {
            this.Uuid = (global::System.Guid)((dynamic)value).Uuid;
        }


        #pragma warning restore 0109
    }
}
