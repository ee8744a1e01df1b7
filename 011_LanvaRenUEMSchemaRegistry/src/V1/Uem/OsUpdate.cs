using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Linq;
using Avro;
using Avro.Specific;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.Events;
using STJsonIgnore = System.Text.Json.Serialization.JsonIgnoreAttribute;
using STJsonProperty = System.Text.Json.Serialization.JsonPropertyNameAttribute;


namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
  [Alias("uem.os_update", SchemaUri = "avro://uem/os_update")]
  [ProtoContract(Name = "UemOsUpdate", Origin = "uem.os_update.proto", UseProtoMembersOnly = true)]
  [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  public sealed class OsUpdate : ICreatable<OsUpdate, OsUpdateCreate>, IEntityRef<OsUpdate>, IDeletable<OsUpdate, OsUpdateDelete>, IUpdatable<OsUpdate, OsUpdateUpdate>, IFullStateCapturable<OsUpdate, OsUpdateFullState>, IHasOrganizationGroupUuid, IComparable<OsUpdate>, IEquatable<OsUpdate>, IAuditable, IEntity, IHasDefinedUniqueKeys, IOsUpdateEntity, IValidatable, IValidatableInternal
  {
    object IEntityRef<OsUpdate>.UniqueKeys
    {
      get
      {
        return GetUniqueKeys();
      }
    }
    object IUpdatable<OsUpdate, OsUpdateUpdate>.UniqueKeys
    {
      get
      {
        return GetUniqueKeys();
      }
      set
      {
        SetUniqueKeys(value);
      }
    }

    OsUpdateCreate ICreatable<OsUpdate, OsUpdateCreate>.GetEventPayload(long sequenceNumber)
    {
      return new OsUpdateCreate()
      {
        OsUpdate = this,
        SequenceNumber = sequenceNumber
      };
    }

    OsUpdateDelete IDeletable<OsUpdate, OsUpdateDelete>.GetEventPayload(long sequenceNumber)
    {
      return new OsUpdateDelete()
      {
        TenantUuid = this.TenantUuid,
        UpdateIdentifier = this.UpdateIdentifier,
        SequenceNumber = sequenceNumber,
        CustomerUuid = this.CustomerUuid
      };
    }

    OsUpdateUpdate IUpdatable<OsUpdate, OsUpdateUpdate>.GetEventPayload(long sequenceNumber)
    {
      return new OsUpdateUpdate()
      {
        TenantUuid = this.TenantUuid,
        UpdateIdentifier = this.UpdateIdentifier,
        SequenceNumber = sequenceNumber,
        CustomerUuid = this.CustomerUuid
      };
    }

    OsUpdateFullState IFullStateCapturable<OsUpdate, OsUpdateFullState>.GetEventPayload(long sequenceNumber)
    {
      return new OsUpdateFullState()
      {
        TenantUuid = this.TenantUuid,
        UpdateIdentifier = this.UpdateIdentifier,
        SequenceNumber = sequenceNumber,
        CustomerUuid = this.CustomerUuid
      };
    }
    private Guid _TenantUuidField;
    private string _UpdateIdentifierField;
    private V1.EntityNs.Audit _AuditField;
    private V1.EntityNs.SupportedDeviceType _DeviceTypeField;
    private DateTimeOffset _ExpiryAtField;
    private bool _IsPreviewField;
    private Guid _OrganizationGroupUuidField;
    private IList<Guid> _ParentOrganizationGroupUuidsField;
    private DateTimeOffset _PostedAtField;
    private string _UpdateTypeField;
    private Guid? _CustomerUuidField;

    [STJsonIgnore]
    [JsonIgnore]
    public Guid TenantUuid
    {
      get
      {
        return _TenantUuidField;

      }

      set
      {
        _TenantUuidField = Validator.ValidateAndReturn<OsUpdate, Guid>(this, "tenant_uuid", value, false);
      }
    }

    [Alias("tenant_uuid", IsNullable = false)]
    [ProtoMember(1, Name = "tenant_uuid")]
    [STJsonProperty("tenant_uuid")]
    [JsonProperty("tenant_uuid")]
    public string SerializedTenantUuid
    {
      get
      {
        return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
      }
      set
      {
        this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();;
      }
    }

    [STJsonIgnore]
    [JsonIgnore]
    public Guid Uuid
    {
      get
      {
        return ComputedValue.Md5Guid(this.UpdateIdentifier);

      }
    }
    [Alias("uuid", IsNullable = false)]
    [ProtoMember(2, Name = "uuid")]
    [STJsonProperty("uuid")]
    [JsonProperty("uuid")]
    public string SerializedUuid
    {
      get
      {
        return ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
      }
      private set
      {
      }
    }

    [Alias("update_identifier", IsNullable = false)]
    [ProtoMember(3, Name = "update_identifier")]
    [STJsonProperty("update_identifier")]
    [JsonProperty("update_identifier")]
    public string UpdateIdentifier
    {
      get
      {
        return _UpdateIdentifierField;

      }

      set
      {
        _UpdateIdentifierField = Validator.ValidateAndReturn<OsUpdate, string>(this, "update_identifier", value, false);
      }
    }
    [Alias("audit", IsNullable = false)]
    [ProtoMember(4, Name = "audit")]
    [STJsonProperty("audit")]
    [JsonProperty("audit")]
    public V1.EntityNs.Audit Audit
    {
      get
      {
        return _AuditField;

      }

      set
      {
        _AuditField = Validator.ValidateAndReturn<OsUpdate, V1.EntityNs.Audit>(this, "audit", value, false);
      }
    }
    [Alias("device_type", IsNullable = false)]
    [ProtoMember(5, Name = "device_type")]
    [STJsonProperty("device_type")]
    [JsonProperty("device_type")]
    public V1.EntityNs.SupportedDeviceType DeviceType
    {
      get
      {
        return _DeviceTypeField;

      }

      set
      {
        _DeviceTypeField = Validator.ValidateAndReturn<OsUpdate, V1.EntityNs.SupportedDeviceType>(this, "device_type", value, false);
      }
    }

    [STJsonIgnore]
    [JsonIgnore]
    public DateTimeOffset ExpiryAt
    {
      get
      {
        return _ExpiryAtField;

      }

      set
      {
        _ExpiryAtField = Validator.ValidateAndReturn<OsUpdate, DateTimeOffset>(this, "expiry_at", value, false);
      }
    }

    [Alias("expiry_at", IsNullable = false)]
    [ProtoMember(6, Name = "expiry_at")]
    [STJsonProperty("expiry_at")]
    [JsonProperty("expiry_at")]
    public string SerializedExpiryAt
    {
      get
      {
        return ConvertLogicalType.ToSerializedIso8601Utc(this.ExpiryAt) ?? DefaultValue.For<string>();
      }
      set
      {
        this.ExpiryAt = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<DateTimeOffset>();;
      }
    }

    [Alias("is_preview", IsNullable = false)]
    [ProtoMember(7, Name = "is_preview")]
    [STJsonProperty("is_preview")]
    [JsonProperty("is_preview")]
    public bool IsPreview
    {
      get
      {
        return _IsPreviewField;

      }

      set
      {
        _IsPreviewField = Validator.ValidateAndReturn<OsUpdate, bool>(this, "is_preview", value, false);
      }
    }

    [STJsonIgnore]
    [JsonIgnore]
    public Guid OrganizationGroupUuid
    {
      get
      {
        return _OrganizationGroupUuidField;

      }

      set
      {
        _OrganizationGroupUuidField = Validator.ValidateAndReturn<OsUpdate, Guid>(this, "organization_group_uuid", value, false);
      }
    }

    [Alias("organization_group_uuid", IsNullable = false)]
    [ProtoMember(8, Name = "organization_group_uuid")]
    [STJsonProperty("organization_group_uuid")]
    [JsonProperty("organization_group_uuid")]
    public string SerializedOrganizationGroupUuid
    {
      get
      {
        return ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
      }
      set
      {
        this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();;
      }
    }

    [STJsonIgnore]
    [JsonIgnore]
    public IList<Guid> ParentOrganizationGroupUuids
    {
      get
      {
        return _ParentOrganizationGroupUuidsField;

      }

      set
      {
        _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn<OsUpdate, IList<Guid>>(this, "parent_organization_group_uuids", value, false);
      }
    }

    [Alias("parent_organization_group_uuids", IsNullable = false)]
    [ProtoMember(9, Name = "parent_organization_group_uuids")]
    [STJsonProperty("parent_organization_group_uuids")]
    [JsonProperty("parent_organization_group_uuids")]
    public IImmutableList<string> SerializedParentOrganizationGroupUuids
    {
      get
      {
        return this.ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
      }
      set
      {
        this.ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<Guid>()).ToList();
      }
    }

    [STJsonIgnore]
    [JsonIgnore]
    public DateTimeOffset PostedAt
    {
      get
      {
        return _PostedAtField;

      }

      set
      {
        _PostedAtField = Validator.ValidateAndReturn<OsUpdate, DateTimeOffset>(this, "posted_at", value, false);
      }
    }

    [Alias("posted_at", IsNullable = false)]
    [ProtoMember(10, Name = "posted_at")]
    [STJsonProperty("posted_at")]
    [JsonProperty("posted_at")]
    public string SerializedPostedAt
    {
      get
      {
        return ConvertLogicalType.ToSerializedIso8601Utc(this.PostedAt) ?? DefaultValue.For<string>();
      }
      set
      {
        this.PostedAt = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<DateTimeOffset>();;
      }
    }
    [Alias("update_type", IsNullable = false)]
    [ProtoMember(11, Name = "update_type")]
    [STJsonProperty("update_type")]
    [JsonProperty("update_type")]
    public string UpdateType
    {
      get
      {
        return _UpdateTypeField;

      }

      set
      {
        _UpdateTypeField = Validator.ValidateAndReturn<OsUpdate, string>(this, "update_type", value, false);
      }
    }

    [STJsonIgnore]
    [JsonIgnore]
    public Guid? CustomerUuid
    {
      get
      {
        return _CustomerUuidField;

      }

      set
      {
        _CustomerUuidField = Validator.ValidateAndReturn<OsUpdate, Guid?>(this, "customer_uuid", value, true);
      }
    }

    [Alias("customer_uuid", IsNullable = true)]
    [ProtoMember(12, Name = "customer_uuid")]
    [NullWrappedValue]
    [STJsonProperty("customer_uuid")]
    [JsonProperty("customer_uuid")]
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

    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    public static bool operator ==(OsUpdate left, OsUpdate right)
    {
      return Equals(left, right);
    }

    public static bool operator !=(OsUpdate left, OsUpdate right)
    {
      return !Equals(left, right);
    }

    public int CompareTo(OsUpdate other)
    {
      if (other == null) { return 1; }
      int _compareToResult = 0;
      _compareToResult = this.Uuid.CompareTo(other.Uuid);
      if (_compareToResult != 0) { return _compareToResult; }
      return 0;
    }

    public bool Equals(OsUpdate other)
    {
      return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as OsUpdate);
    }

    public override int GetHashCode()
    {
      return this.GetUniqueKeys().GetHashCode();
    }

    IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
      return Validator.ConvertErrorMap<OsUpdate>(this, null, groupName);
    }

    private object GetUniqueKeys()
    {
      return new
      {
        UpdateIdentifier = this.UpdateIdentifier
      };
    }

    private void SetUniqueKeys(dynamic value)
    {
      this.UpdateIdentifier = value.UpdateIdentifier;
    }
  }
}
