using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Dynamic;
using System.Linq;
using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;



[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
[Alias("uem.book", SchemaUri = "avro://uem/book")]
[ProtoContract(UseProtoMembersOnly = true, Name = "UemBook", Origin = "uem.book.proto")]
public sealed class Book :
    ICreatable<Book, BookCreate>,
    IEntityRef<Book>,
    IDeletable<Book, BookDelete>,
    IUpdatable<Book, BookUpdate>,
    IFullStateCapturable<Book, BookFullState>,
    Events.IHasOrganizationGroupUuid,
    System.IComparable<Book>,
    System.IEquatable<Book>,
    IAuditable,
    IBookEntity,
    IEntity,
    IHasDefinedUniqueKeys,
    IValidatable,
    IValidatableInternal
{
    
    private System.Guid _TenantUuidField;
    
    /// <value>This is the unique identifier of the tenant on the platform</value>
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public System.Guid TenantUuid
    {
        get
        {
            return this._TenantUuidField;
        }
        set
        {
            this._TenantUuidField = Validator.ValidateAndReturn<Book, System.Guid>(this, "tenant_uuid", value, false);
        }
    }
    
    /// <summary>For serialization use only. Please do not modify</summary>
    [ProtoMember(1, Name = "tenant_uuid")]
    [Alias("tenant_uuid", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    [JsonProperty("tenant_uuid")]
    public string SerializedTenantUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
        }
        set
        {
            this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }
    }
    
    private string _PersistentIdentifierField;
    
    [Alias("persistent_identifier", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("persistent_identifier")]
    [JsonProperty("persistent_identifier")]
    [ProtoMember(2, Name = "persistent_identifier")]
    [NullWrappedValue]
    public string PersistentIdentifier
    {
        get
        {
            return this._PersistentIdentifierField;
        }
        set
        {
            this._PersistentIdentifierField = Validator.ValidateAndReturn<Book, string>(this, "persistent_identifier", value, true);
        }
    }
    
    private System.Guid _UuidField;
    
    /// <value>This is the unique identifier of an Entity on the platform</value>
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public System.Guid Uuid
    {
        get
        {
            return this._UuidField;
        }
        set
        {
            this._UuidField = Validator.ValidateAndReturn<Book, System.Guid>(this, "uuid", value, false);
        }
    }
    
    /// <summary>For serialization use only. Please do not modify</summary>
    [ProtoMember(3, Name = "uuid")]
    [Alias("uuid", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("uuid")]
    [JsonProperty("uuid")]
    public string SerializedUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
        }
        set
        {
            this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }
    }
    
    [Alias("resource_match_hash", IsNullable = false)]
    [ProtoMember(4, Name = "resource_match_hash")]
    [System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
    [JsonProperty("resource_match_hash")]
    public byte[] ResourceMatchHash
    {
        get
        {
            return ComputedValue.Sha256Bytes(
                this.PersistentIdentifier,
                this.StoreId);
        }
        private set
        {
            
        }
    }
    
    private string _StoreIdField;
    
    [Alias("store_id", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("store_id")]
    [JsonProperty("store_id")]
    [ProtoMember(5, Name = "store_id")]
    [NullWrappedValue]
    public string StoreId
    {
        get
        {
            return this._StoreIdField;
        }
        set
        {
            this._StoreIdField = Validator.ValidateAndReturn<Book, string>(this, "store_id", value, true);
        }
    }
    
    private V1.EntityNs.Audit _AuditField;
    
    [Alias("audit", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("audit")]
    [JsonProperty("audit")]
    [ProtoMember(6, Name = "audit")]
    public V1.EntityNs.Audit Audit
    {
        get
        {
            return this._AuditField;
        }
        set
        {
            this._AuditField = Validator.ValidateAndReturn<Book, V1.EntityNs.Audit>(this, "audit", value, false);
        }
    }
    
    private SupportedBookType _TypeField;
    
    [Alias("type", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("type")]
    [JsonProperty("type")]
    [ProtoMember(7, Name = "type")]
    public SupportedBookType Type
    {
        get
        {
            return this._TypeField;
        }
        set
        {
            this._TypeField = Validator.ValidateAndReturn<Book, SupportedBookType>(this, "type", value, false);
        }
    }
    
    private Nullable<SupportedInternalBookFileType> _FileTypeField;
    
    [Alias("file_type", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("file_type")]
    [JsonProperty("file_type")]
    [ProtoMember(8, Name = "file_type")]
    public Nullable<SupportedInternalBookFileType> FileType
    {
        get
        {
            return this._FileTypeField;
        }
        set
        {
            this._FileTypeField = Validator.ValidateAndReturn<Book, Nullable<SupportedInternalBookFileType>>(this, "file_type", value, true);
        }
    }
    
    private string _NameField;
    
    [Alias("name", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("name")]
    [JsonProperty("name")]
    [ProtoMember(9, Name = "name")]
    public string Name
    {
        get
        {
            return this._NameField;
        }
        set
        {
            this._NameField = Validator.ValidateAndReturn<Book, string>(this, "name", value, false);
        }
    }
    
    private bool _IsActiveField;
    
    [Alias("is_active", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("is_active")]
    [JsonProperty("is_active")]
    [ProtoMember(10, Name = "is_active")]
    public bool IsActive
    {
        get
        {
            return this._IsActiveField;
        }
        set
        {
            this._IsActiveField = Validator.ValidateAndReturn<Book, bool>(this, "is_active", value, false);
        }
    }
    
    private SupportedDeviceType _DeviceTypeField;
    
    [Alias("device_type", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("device_type")]
    [JsonProperty("device_type")]
    [ProtoMember(11, Name = "device_type")]
    public SupportedDeviceType DeviceType
    {
        get
        {
            return this._DeviceTypeField;
        }
        set
        {
            this._DeviceTypeField = Validator.ValidateAndReturn<Book, SupportedDeviceType>(this, "device_type", value, false);
        }
    }
    
    private System.Guid _OrganizationGroupUuidField;
    
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public System.Guid OrganizationGroupUuid
    {
        get
        {
            return this._OrganizationGroupUuidField;
        }
        set
        {
            this._OrganizationGroupUuidField = Validator.ValidateAndReturn<Book, System.Guid>(this, "organization_group_uuid", value, false);
        }
    }
    
    /// <summary>For serialization use only. Please do not modify</summary>
    [ProtoMember(12, Name = "organization_group_uuid")]
    [Alias("organization_group_uuid", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
    [JsonProperty("organization_group_uuid")]
    public string SerializedOrganizationGroupUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
        }
        set
        {
            this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
        }
    }
    
    private IList<System.Guid> _ParentOrganizationGroupUuidsField;
    
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public IList<System.Guid> ParentOrganizationGroupUuids
    {
        get
        {
            return this._ParentOrganizationGroupUuidsField;
        }
        set
        {
            this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn<Book, IList<System.Guid>>(this, "parent_organization_group_uuids", value, false);
        }
    }
    
    /// <summary>For serialization use only. Please do not modify</summary>
    [ProtoMember(13, Name = "parent_organization_group_uuids")]
    [Alias("parent_organization_group_uuids", IsNullable = false)]
    [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
    [JsonProperty("parent_organization_group_uuids")]
    public IImmutableList<string> SerializedParentOrganizationGroupUuids
    {
        get
        {
            return this.ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
        }
        set
        {
            this.ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList();
        }
    }
    
    private BookCost _CostField;
    
    /// <value>Cost of the book</value>
    [Alias("cost", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("cost")]
    [JsonProperty("cost")]
    [ProtoMember(14, Name = "cost")]
    public BookCost Cost
    {
        get
        {
            return this._CostField;
        }
        set
        {
            this._CostField = Validator.ValidateAndReturn<Book, BookCost>(this, "cost", value, true);
        }
    }
    
    private string _DescriptionField;
    
    /// <value>Description of the asset</value>
    [Alias("description", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("description")]
    [JsonProperty("description")]
    [ProtoMember(15, Name = "description")]
    [NullWrappedValue]
    public string Description
    {
        get
        {
            return this._DescriptionField;
        }
        set
        {
            this._DescriptionField = Validator.ValidateAndReturn<Book, string>(this, "description", value, true);
        }
    }
    
    private BookDeveloper _DeveloperField;
    
    [Alias("developer", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("developer")]
    [JsonProperty("developer")]
    [ProtoMember(16, Name = "developer")]
    public BookDeveloper Developer
    {
        get
        {
            return this._DeveloperField;
        }
        set
        {
            this._DeveloperField = Validator.ValidateAndReturn<Book, BookDeveloper>(this, "developer", value, true);
        }
    }
    
    private BookSupport _SupportField;
    
    [Alias("support", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("support")]
    [JsonProperty("support")]
    [ProtoMember(17, Name = "support")]
    public BookSupport Support
    {
        get
        {
            return this._SupportField;
        }
        set
        {
            this._SupportField = Validator.ValidateAndReturn<Book, BookSupport>(this, "support", value, true);
        }
    }
    
    private Nullable<System.Guid> _CustomerUuidField;
    
    [System.Text.Json.Serialization.JsonIgnore]
    [JsonIgnore]
    public Nullable<System.Guid> CustomerUuid
    {
        get
        {
            return this._CustomerUuidField;
        }
        set
        {
            this._CustomerUuidField = Validator.ValidateAndReturn<Book, Nullable<System.Guid>>(this, "customer_uuid", value, true);
        }
    }
    
    /// <summary>For serialization use only. Please do not modify</summary>
    [ProtoMember(18, Name = "customer_uuid")]
    [Alias("customer_uuid", IsNullable = true)]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    [JsonProperty("customer_uuid")]
    [NullWrappedValue]
    public string SerializedCustomerUuid
    {
        get
        {
            return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
        }
        set
        {
            this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
    }
    
    public static bool operator ==(Book left, Book right)
    {
        return System.Object.Equals(left, right);
    }
    
    public static bool operator !=(Book left, Book right)
    {
        return !System.Object.Equals(left, right);
    }
    
    public int CompareTo(Book other)
    {
        if (other == null)
        {
            return 1;
        }
        int cmp = default(int);
        
        cmp = this.Uuid.CompareTo(other.Uuid);
        if (cmp != 0)
        {
            return cmp;
        }
        
        return 0;
    }
    
    public bool Equals(Book other)
    {
        return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    
    public override bool Equals(object obj)
    {
        return this.Equals(obj as Book);
    }
    
    public override int GetHashCode()
    {
        return this.GetUniqueKeys().GetHashCode();
    }
    
    object IEntityRef<Book>.UniqueKeys => this.GetUniqueKeys();
    
    object IUpdatable<Book, BookUpdate>.UniqueKeys
    {
        get
        {
            return this.GetUniqueKeys();
        }
        set
        {
            this.SetUniqueKeys(value);
        }
    }
    
    BookCreate ICreatable<Book, BookCreate>.GetEventPayload(long sequenceNumber)
    {
        var result = new BookCreate()
        {
            Book = this,
            SequenceNumber = sequenceNumber,
        };
        return result;
    }
    
    BookDelete IDeletable<Book, BookDelete>.GetEventPayload(long sequenceNumber)
    {
        var result = new BookDelete()
        {
            TenantUuid = this.TenantUuid,
            Uuid = this.Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = this.CustomerUuid,
        };
        return result;
    }
    
    BookUpdate IUpdatable<Book, BookUpdate>.GetEventPayload(long sequenceNumber)
    {
        var result = new BookUpdate()
        {
            TenantUuid = this.TenantUuid,
            Uuid = this.Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = this.CustomerUuid,
        };
        return result;
    }
    
    BookFullState IFullStateCapturable<Book, BookFullState>.GetEventPayload(long sequenceNumber)
    {
        var result = new BookFullState()
        {
            TenantUuid = this.TenantUuid,
            Uuid = this.Uuid,
            SequenceNumber = sequenceNumber,
            CustomerUuid = this.CustomerUuid,
        };
        return result;
    }
    
    System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        return Validator.ConvertErrorMap<Book>(this, null, groupName);
    }
    
    System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    
    private object GetUniqueKeys()
    {
        object result = new { this.Uuid };
        return result;
    }
    
    private void SetUniqueKeys(dynamic value)
    {
        this.Uuid = value.Uuid;
    }
}
