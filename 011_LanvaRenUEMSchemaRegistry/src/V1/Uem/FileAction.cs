using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
  [ProtoContract(UseProtoMembersOnly = true, Name = @"UemFileAction", Origin = @"uem.file_action.proto")]
  [Alias(@"uem.file_action", SchemaUri = @"avro://uem/file_action")]
  [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  public sealed class FileAction : ICreatable<FileAction, FileActionCreate>, IEntityRef<FileAction>, IDeletable<FileAction, FileActionDelete>, IUpdatable<FileAction, FileActionUpdate>, IFullStateCapturable<FileAction, FileActionFullState>, IHasOrganizationGroupUuid, IComparable<FileAction>, IEquatable<FileAction>, IAuditable, IEntity, IFileActionEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
  {
    private Guid _TenantUuidField;
    /// <remarks>json:tenant_uuid avro:logicalType=uuid</remarks>
    /// <value>
    /// Tenant that this object belongs to
    /// </value>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid TenantUuid {
        get {
            return _TenantUuidField;
        }
        set {
				this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value);
        }
    }

    [Alias(@"tenant_uuid", IsNullable = false)]
    [ProtoMember(1, Name = @"tenant_uuid")]
    [Newtonsoft.Json.JsonProperty("tenant_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    public string SerializedTenantUuid {
        get {
            return (ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>());
        }
        set {
            this.TenantUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>());
        }
        }

    public static bool operator== (FileAction left, FileAction right)
    {
        return Equals(left, right);
    }

    public static bool operator !=(FileAction left, FileAction right)
    {
        return !Equals(left, right);
    }

    private Guid _UuidField;
    /// <remarks>json:uuid avro:logicalType=uuid</remarks>
    /// <value>
    /// Unique identifier for object, useful for diagnostics and traceability
    /// </value>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid Uuid {
        get {
            return _UuidField;
        }
        set {
				this._UuidField = Validator.ValidateAndReturn(this, "uuid", value);
        }
    }

    [Alias(@"uuid", IsNullable = false)]
    [ProtoMember(2, Name = @"uuid")]
    [Newtonsoft.Json.JsonProperty("uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("uuid")]
    public string SerializedUuid {
        get {
            return (ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>());
        }
        set {
            this.Uuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>());
        }
        }

    private string _NameField;
    /// <value>
    /// Unique identifier for object which can be user defined, useful for human readable input
    /// </value>
    [Alias(@"name", IsNullable = false)]
    [ProtoMember(3, Name = @"name")]
    [Newtonsoft.Json.JsonProperty("name")]
    [System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name {
        get {
            return _NameField;
        }
        set {
				this._NameField = Validator.ValidateAndReturn(this, "name", value);
        }
    }

    private Audit _AuditField;
    /// <value>
    /// General authorship and auditing metadata
    /// </value>
    [Alias(@"audit", IsNullable = false)]
    [ProtoMember(4, Name = @"audit")]
    [Newtonsoft.Json.JsonProperty("audit")]
    [System.Text.Json.Serialization.JsonPropertyName("audit")]
    public Audit Audit {
        get {
            return _AuditField;
        }
        set {
				this._AuditField = Validator.ValidateAndReturn(this, "audit", value);
        }
    }

    private Guid _OrganizationGroupUuidField;
    /// <remarks>json:organization_group_uuid avro:logicalType=uuid</remarks>
    /// <value>
    /// Identifier of organization group immediately responsible for this object
    /// </value>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid OrganizationGroupUuid {
        get {
            return _OrganizationGroupUuidField;
        }
        set {
				this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value);
        }
    }

    [Alias(@"organization_group_uuid", IsNullable = false)]
    [ProtoMember(5, Name = @"organization_group_uuid")]
    [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
    public string SerializedOrganizationGroupUuid {
        get {
            return (ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>());
        }
        set {
            this.OrganizationGroupUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>());
        }
        }

    private IList<Guid> _ParentOrganizationGroupUuidsField;
    /// <remarks>json:parent_organization_group_uuids avro:arrayLogicalType=uuid</remarks>
    /// <value>
    /// Hierarchy of parents organization groups from nearest to top level 
    /// </value>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public IList<Guid> ParentOrganizationGroupUuids {
        get {
            return _ParentOrganizationGroupUuidsField;
        }
        set {
				this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value);
        }
    }

    [Alias(@"parent_organization_group_uuids", IsNullable = false)]
    [ProtoMember(6, Name = @"parent_organization_group_uuids")]
    [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
    [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
    public IImmutableList<string> SerializedParentOrganizationGroupUuids {
        get {
            return this.ParentOrganizationGroupUuids.Select((val) => (ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>())).ToImmutableList();
        }
        set {
            this.ParentOrganizationGroupUuids = value.Select((val) => (ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<Guid>())).ToList();
        }
        }

    private SupportedFileActionStatus _StatusField;
    /// <value>
    /// Status of the file action. Cannot be edited or deleted if its status is active.
    /// </value>
    [Alias(@"status", IsNullable = false)]
    [ProtoMember(7, Name = @"status")]
    [Newtonsoft.Json.JsonProperty("status")]
    [System.Text.Json.Serialization.JsonPropertyName("status")]
    public SupportedFileActionStatus Status {
        get {
            return _StatusField;
        }
        set {
				this._StatusField = Validator.ValidateAndReturn(this, "status", value);
        }
    }

    private int _VersionField;
    /// <remarks>json:version avro:logicalType=uint</remarks>
    /// <value>
    /// Unsigned integer version number
    /// </value>
    [Alias(@"version", IsNullable = false)]
    [ProtoMember(8, Name = @"version")]
    [Newtonsoft.Json.JsonProperty("version")]
    [System.Text.Json.Serialization.JsonPropertyName("version")]
    public int Version {
        get {
            return _VersionField;
        }
        set {
				this._VersionField = Validator.ValidateAndReturn(this, "version", value);
        }
    }

    private SupportedDeviceType _DeviceTypeField;
    /// <value>
    /// Device type for which the FileAction will be eligible
    /// </value>
    [Alias(@"device_type", IsNullable = false)]
    [ProtoMember(9, Name = @"device_type")]
    [Newtonsoft.Json.JsonProperty("device_type")]
    [System.Text.Json.Serialization.JsonPropertyName("device_type")]
    public SupportedDeviceType DeviceType {
        get {
            return _DeviceTypeField;
        }
        set {
				this._DeviceTypeField = Validator.ValidateAndReturn(this, "device_type", value);
        }
    }

    private Nullable<Guid> _CustomerUuidField;
    /// <remarks>json:customer_uuid avro:logicalType=uuid</remarks>
    /// <value>
    /// Customer that this object belongs to
    /// </value>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public Nullable<Guid> CustomerUuid {
        get {
            return _CustomerUuidField;
        }
        set {
				this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }
    }

    [Alias(@"customer_uuid", IsNullable = true)]
    [ProtoMember(10, Name = @"customer_uuid"), ProtoBuf.NullWrappedValue]
    [Newtonsoft.Json.JsonProperty("customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    public string SerializedCustomerUuid {
        get {
            return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
        }
        set {
            this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
        }

    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    object IEntityRef<FileAction>.UniqueKeys => GetUniqueKeys();

    object IUpdatable<FileAction, FileActionUpdate>.UniqueKeys 
    {
       get => GetUniqueKeys();
       set => SetUniqueKeys(value);
    }
    
    FileActionCreate ICreatable<FileAction, FileActionCreate>.GetEventPayload(Int64 sequenceNumber) => new FileActionCreate { FileAction = this, SequenceNumber = sequenceNumber, };

    FileActionDelete IDeletable<FileAction, FileActionDelete>.GetEventPayload(Int64 sequenceNumber) => new FileActionDelete { TenantUuid = this.TenantUuid, FileActionUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid, };

    FileActionUpdate IUpdatable<FileAction, FileActionUpdate>.GetEventPayload(Int64 sequenceNumber) => new FileActionUpdate { TenantUuid = this.TenantUuid, FileActionUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid, };

    FileActionFullState IFullStateCapturable<FileAction, FileActionFullState>.GetEventPayload(Int64 sequenceNumber) => new FileActionFullState { TenantUuid = this.TenantUuid, FileActionUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid, };

    public int CompareTo(FileAction other)
    {
        if (other == null)
        {
            return 1;
        }
        int cmp;
        cmp = this.Uuid.CompareTo(other.Uuid);
        if (0 != cmp) return cmp;
        return 0;
    }

    public bool Equals(FileAction other)
    {
        return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as FileAction);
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
        this.Uuid = ((dynamic)value).Uuid;
    }
  }
}
