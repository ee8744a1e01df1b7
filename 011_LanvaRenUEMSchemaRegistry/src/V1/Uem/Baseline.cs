using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.SchemaRegistry.Events;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using Newtonsoft.Json;
using ProtoBuf;
using Avro;
using System.ComponentModel;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem{
    using System;
    using global::Avro;
    using global::Avro.Specific;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(Name=@"UemBaseline", UseProtoMembersOnly=true, Origin=@"uem.baseline.proto")]
    [Alias("uem.baseline", SchemaUri="avro://uem/baseline")]
    public sealed class Baseline : ICreatable<Baseline, BaselineCreate>, IEntityRef<Baseline>, IDeletable<Baseline, BaselineDelete>, IUpdatable<Baseline, BaselineUpdate>, IFullStateCapturable<Baseline, BaselineFullState>, IHasOrganizationGroupUuid, IComparable<Baseline>, IEquatable<Baseline>, IAuditable, IBaselineEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal{
        /// <summary>
        /// isolates this data according to tenant level groups
        /// </summary>
        private System.Guid _TenantUuidField;
        
        object IEntityRef<Baseline>.UniqueKeys => this.GetUniqueKeys();
        
        object IUpdatable<Baseline, BaselineUpdate>.UniqueKeys {
            get {
                return this.GetUniqueKeys();
            }
            set {
                this.SetUniqueKeys(value);
            }
        }
        
        BaselineCreate ICreatable<Baseline, BaselineCreate>.GetEventPayload(long sequenceNumber) {
            return new BaselineCreate {
                    Baseline = this,
                    SequenceNumber = sequenceNumber,

                };
        }
        
        BaselineDelete IDeletable<Baseline, BaselineDelete>.GetEventPayload(long sequenceNumber) {
            return new BaselineDelete {
                    TenantUuid = this.TenantUuid,
                    Uuid = this.Uuid,
                    SequenceNumber = sequenceNumber,
                    CustomerUuid = CustomerUuid,
                };
        }
        
        BaselineUpdate IUpdatable<Baseline, BaselineUpdate>.GetEventPayload(long sequenceNumber) {
            return new BaselineUpdate {
                    TenantUuid = this.TenantUuid,
                    Uuid = this.Uuid,
                    SequenceNumber = sequenceNumber,
                    CustomerUuid = CustomerUuid,
                };
        }
        
        BaselineFullState IFullStateCapturable<Baseline, BaselineFullState>.GetEventPayload(long sequenceNumber) {
            return new BaselineFullState {
                    TenantUuid = this.TenantUuid,
                    Uuid = this.Uuid,
                    SequenceNumber = sequenceNumber,
                    CustomerUuid = CustomerUuid,
                };
        }
        
        /// <summary>
        /// isolates this data according to tenant level groups
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Guid TenantUuid {
            get {
                return this._TenantUuidField;
            }
            set {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [Alias("tenant_uuid", IsNullable=false)]
        [ProtoMember(1, Name=@"tenant_uuid")]
        public string SerializedTenantUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set {
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }
        
        /// <summary>
        /// This is the ID of an entity that can be referenced outside of a tenant. Example: Customer-ID
        /// </summary>
        private System.Guid _UuidField;
        
        /// <summary>
        /// This is the ID of an entity that can be referenced outside of a tenant. Example: Customer-ID
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Guid Uuid {
            get {
                return this._UuidField;
            }
            set {
                this._UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [Alias("uuid", IsNullable=false)]
        [ProtoMember(2, Name=@"uuid")]
        public string SerializedUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            }
            set {
                this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }
        
        private string _NameField;
        
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [Newtonsoft.Json.JsonProperty("name")]
        [Alias("name", IsNullable=false)]
        [ProtoMember(3, Name=@"name")]
        public string Name {
            get {
                return this._NameField;
            }
            set {
                this._NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }
        
        private int _VersionField;
        
        [System.Text.Json.Serialization.JsonPropertyName("version")]
        [Newtonsoft.Json.JsonProperty("version")]
        [Alias("version", IsNullable=false)]
        [ProtoMember(4, Name=@"version")]
        public int Version {
            get {
                return this._VersionField;
            }
            set {
                this._VersionField = Validator.ValidateAndReturn(this, "version", value, false);
            }
        }
        
        private bool _IsCustomizedField;
        
        [System.Text.Json.Serialization.JsonPropertyName("is_customized")]
        [Newtonsoft.Json.JsonProperty("is_customized")]
        [Alias("is_customized", IsNullable=false)]
        [ProtoMember(5, Name=@"is_customized")]
        public bool IsCustomized {
            get {
                return this._IsCustomizedField;
            }
            set {
                this._IsCustomizedField = Validator.ValidateAndReturn(this, "is_customized", value, false);
            }
        }
        
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;
        
        [System.Text.Json.Serialization.JsonPropertyName("device_type")]
        [Newtonsoft.Json.JsonProperty("device_type")]
        [Alias("device_type", IsNullable=false)]
        [ProtoMember(6, Name=@"device_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType {
            get {
                return this._DeviceTypeField;
            }
            set {
                this._DeviceTypeField = Validator.ValidateAndReturn(this, "device_type", value, false);
            }
        }
        
        /// <summary>
        /// Represents the id of the enterprise, customer, or partner (based on the role of the owner)
        /// owning the given entity
        /// </summary>
        private System.Guid _OrganizationGroupUuidField;
        
        /// <summary>
        /// Represents the id of the enterprise, customer, or partner (based on the role of the owner)
        /// owning the given entity
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Guid OrganizationGroupUuid {
            get {
                return this._OrganizationGroupUuidField;
            }
            set {
                this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [Alias("organization_group_uuid", IsNullable=false)]
        [ProtoMember(7, Name=@"organization_group_uuid")]
        public string SerializedOrganizationGroupUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }
            set {
                this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }
        
        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        [Newtonsoft.Json.JsonProperty("audit")]
        [Alias("audit", IsNullable=false)]
        [ProtoMember(8, Name=@"audit")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit {
            get {
                return this._AuditField;
            }
            set {
                this._AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
            }
        }
        
        /// <summary>
        /// the uuid of the organization group to which this map is a child.   _Not_ a foreign key.
        /// This is the complete list of parents to the highest-level organization group the user can
        /// see.  This is useful for making comparisons across regions and against environment-level
        /// metrics.
        /// </summary>
        private System.Collections.Generic.IList<System.Guid> _ParentOrganizationGroupUuidsField;
        
        /// <summary>
        /// the uuid of the organization group to which this map is a child.   _Not_ a foreign key.
        /// This is the complete list of parents to the highest-level organization group the user can
        /// see.  This is useful for making comparisons across regions and against environment-level
        /// metrics.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public System.Collections.Generic.IList<System.Guid> ParentOrganizationGroupUuids {
            get {
                return this._ParentOrganizationGroupUuidsField;
            }
            set {
                this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
            }
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [Alias("parent_organization_group_uuids", IsNullable=false)]
        [ProtoMember(9, Name=@"parent_organization_group_uuids")]
        public IImmutableList<string> SerializedParentOrganizationGroupUuids {
            get {
                return this.ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set {
                this.ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList();
            }
        }
        
        private SupportedBaselineTemplateType _TemplateTypeField;
        
        [System.Text.Json.Serialization.JsonPropertyName("template_type")]
        [Newtonsoft.Json.JsonProperty("template_type")]
        [Alias("template_type", IsNullable=false)]
        [ProtoMember(10, Name=@"template_type")]
        public SupportedBaselineTemplateType TemplateType {
            get {
                return this._TemplateTypeField;
            }
            set {
                this._TemplateTypeField = Validator.ValidateAndReturn(this, "template_type", value, false);
            }
        }
        
        private string _OsVersionNameField;
        
        [System.Text.Json.Serialization.JsonPropertyName("os_version_name")]
        [Newtonsoft.Json.JsonProperty("os_version_name")]
        [Alias("os_version_name", IsNullable=false)]
        [ProtoMember(11, Name=@"os_version_name")]
        public string OsVersionName {
            get {
                return this._OsVersionNameField;
            }
            set {
                this._OsVersionNameField = Validator.ValidateAndReturn(this, "os_version_name", value, false);
            }
        }
        
        private string _PlatformNameField;
        
        [System.Text.Json.Serialization.JsonPropertyName("platform_name")]
        [Newtonsoft.Json.JsonProperty("platform_name")]
        [Alias("platform_name", IsNullable=false)]
        [ProtoMember(12, Name=@"platform_name")]
        public string PlatformName {
            get {
                return this._PlatformNameField;
            }
            set {
                this._PlatformNameField = Validator.ValidateAndReturn(this, "platform_name", value, false);
            }
        }
        
        private Nullable<System.Guid> _PlatformUuidField;
        
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public Nullable<System.Guid> PlatformUuid {
            get {
                return this._PlatformUuidField;
            }
            set {
                this._PlatformUuidField = Validator.ValidateAndReturn(this, "platform_uuid", value, true);
            }
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("platform_uuid")]
        [Newtonsoft.Json.JsonProperty("platform_uuid")]
        [Alias("platform_uuid", IsNullable=true)]
        [NullWrappedValue()]
        [ProtoMember(13, Name=@"platform_uuid")]
        public string SerializedPlatformUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.PlatformUuid);
            }
            set {
                this.PlatformUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        private Nullable<System.Guid> _OsVersionUuidField;
        
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public Nullable<System.Guid> OsVersionUuid {
            get {
                return this._OsVersionUuidField;
            }
            set {
                this._OsVersionUuidField = Validator.ValidateAndReturn(this, "os_version_uuid", value, true);
            }
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("os_version_uuid")]
        [Newtonsoft.Json.JsonProperty("os_version_uuid")]
        [Alias("os_version_uuid", IsNullable=true)]
        [NullWrappedValue()]
        [ProtoMember(14, Name=@"os_version_uuid")]
        public string SerializedOsVersionUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.OsVersionUuid);
            }
            set {
                this.OsVersionUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        private Nullable<System.Guid> _CustomerUuidField;
        
        [System.Text.Json.Serialization.JsonIgnoreAttribute]
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public Nullable<System.Guid> CustomerUuid {
            get {
                return this._CustomerUuidField;
            }
            set {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [Alias("customer_uuid", IsNullable=true)]
        [NullWrappedValue()]
        [ProtoMember(15, Name=@"customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        private string _DescriptionField;
        
        [System.Text.Json.Serialization.JsonPropertyName("description")]
        [Newtonsoft.Json.JsonProperty("description")]
        [Alias("description", IsNullable=true)]
        [NullWrappedValue()]
        [ProtoMember(16, Name=@"description")]
        public string Description {
            get {
                return this._DescriptionField;
            }
            set {
                this._DescriptionField = Validator.ValidateAndReturn(this, "description", value, true);
            }
        }
        
        private string _TemplateNameField;
        
        [System.Text.Json.Serialization.JsonPropertyName("template_name")]
        [Newtonsoft.Json.JsonProperty("template_name")]
        [Alias("template_name", IsNullable=true)]
        [NullWrappedValue()]
        [ProtoMember(17, Name=@"template_name")]
        public string TemplateName {
            get {
                return this._TemplateNameField;
            }
            set {
                this._TemplateNameField = Validator.ValidateAndReturn(this, "template_name", value, true);
            }
        }
        
        private Nullable<int> _TemplateVersionField;
        
        [System.Text.Json.Serialization.JsonPropertyName("template_version")]
        [Newtonsoft.Json.JsonProperty("template_version")]
        [Alias("template_version", IsNullable=true)]
        [NullWrappedValue()]
        [ProtoMember(18, Name=@"template_version")]
        public Nullable<int> TemplateVersion {
            get {
                return this._TemplateVersionField;
            }
            set {
                this._TemplateVersionField = Validator.ValidateAndReturn(this, "template_version", value, true);
            }
        }
        
        private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.BaselineNs.Policy> _PoliciesField;
        
        [System.Text.Json.Serialization.JsonPropertyName("policies")]
        [Newtonsoft.Json.JsonProperty("policies")]
        [Alias("policies", IsNullable=true)]
        [ProtoMember(19, Name=@"policies")]
        public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.BaselineNs.Policy> Policies {
            get {
                return this._PoliciesField;
            }
            set {
                this._PoliciesField = Validator.ValidateAndReturn(this, "policies", value, true);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Baseline left, Baseline right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(Baseline left, Baseline right)
        {
            return !object.Equals(left, right);
        }

        public int CompareTo(Baseline other)
        {
            if (other == null)
                return 1;
            int comparison = 0;
            comparison = this.Uuid.CompareTo(other.Uuid);
            if (comparison != 0)
                return comparison;
            return 0;
        }

        public bool Equals(Baseline other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(Object obj)
        {
            return this.Equals(obj as Baseline);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { this.Uuid };
        }

        private void SetUniqueKeys(object value)
        {
            Uuid = ((dynamic) value).Uuid;
        }

    }
}
