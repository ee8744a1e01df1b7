#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Immutable;
using ProtoBuf;
using Newtonsoft.Json;
using Avro;
using Avro.Generic;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
  /// <summary>
  ///   schema uem / device_action
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  [ProtoContract(Name = @"UemDeviceAction", UseProtoMembersOnly = true, Origin = @"uem.device_action.proto")]
  [Alias(@"uem.device_action", SchemaUri = "avro://uem/device_action")]
  public sealed class DeviceAction : LanvaRen.UEM.SchemaRegistry.Events.ICustomHash, LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Device>, System.IComparable<DeviceAction>, System.IEquatable<DeviceAction>, IDeviceEvent, IEvent, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
  {
    private System.Guid _TenantUuidField;
    private System.Guid _ChannelUuidField;
    private System.Guid _DeviceUuidField;
    private System.Guid _UserUuidField;
    private string _ActionField;
    private System.DateTimeOffset _LastModifiedAtField;
    private System.Guid _ResourceUuidField;
    private string _ResourceIdentifierField;
    private global::System.Collections.Generic.IList<DeviceActionSource?> _SourcesField;
    private SupportedDeviceActionStatus _StatusField;
    private string _TargetField;
    private string? _VersionField;
    private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _ResourceTypeField;
    private SupportedDeviceActionStatusReason? _StatusReasonField;
    private System.Guid? _CustomerUuidField;
    private string? _StatusReasonDescriptionField;

    public IEnumerable<byte[]> GetHashableBytes()
    {
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(TenantUuid);
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(ChannelUuid);
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(DeviceUuid);
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(UserUuid);
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(ResourceUuid);
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(ResourceIdentifier);
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(Action);
      yield return LanvaRen.UEM.SchemaRegistry.Events.CustomHashExtensions.ToHashableBytes(Status);
      yield break;
    }
    /// <summary>
    ///   property schema tenant_uuid
    /// </summary>
    [JsonIgnore, global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public System.Guid TenantUuid { get => _TenantUuidField; set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);}
    [Alias(@"tenant_uuid", IsNullable = false)]
    [ProtoMember(1, Name = @"tenant_uuid")]
    [JsonProperty("tenant_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    public string SerializedTenantUuid { get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<System.String>(); set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();}
    /// <summary>
    ///   property schema channel_uuid
    /// </summary>
    [JsonIgnore, global::System.Text.Json.Serialization.JsonIgnoreAttribute] 
    public System.Guid ChannelUuid { get => _ChannelUuidField; set => _ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, false);}
    [Alias(@"channel_uuid", IsNullable = false)]
    [ProtoMember(2, Name = @"channel_uuid")]
    [JsonProperty("channel_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
    public string SerializedChannelUuid { get => ConvertLogicalType.ToSerializedUuid(ChannelUuid) ?? DefaultValue.For<System.String>(); set => ChannelUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();}
    /// <summary>
    ///   property schema device_uuid
    /// </summary>
    [JsonIgnore, global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public System.Guid DeviceUuid { get => _DeviceUuidField; set => _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);}
    [Alias(@"device_uuid", IsNullable = false)]
    [ProtoMember(3, Name = @"device_uuid")]
    [JsonProperty("device_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
    public string SerializedDeviceUuid { get => ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<System.String>(); set => DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();}
    /// <summary>
    ///   property schema user_uuid
    /// </summary>
    [JsonIgnore, global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public System.Guid UserUuid { get => _UserUuidField; set => _UserUuidField = Validator.ValidateAndReturn(this, "user_uuid", value, false);}
    [Alias(@"user_uuid", IsNullable = false)]
    [ProtoMember(4, Name = @"user_uuid")]
    [JsonProperty("user_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("user_uuid")]
    public string SerializedUserUuid { get => ConvertLogicalType.ToSerializedUuid(UserUuid) ?? DefaultValue.For<System.String>(); set => UserUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();}
    /// <summary>
    ///   property schema action
    /// </summary>
    [Alias(@"action", IsNullable = false)]
    [ProtoMember(5, Name = @"action")]
    [JsonProperty("action"), global::System.Text.Json.Serialization.JsonPropertyName("action")]
    public string Action { get => _ActionField; set => _ActionField = Validator.ValidateAndReturn(this, "action", value, false);}
    /// <summary>
    ///   property schema last_modified_at
    /// </summary>
    [JsonIgnore, global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public System.DateTimeOffset LastModifiedAt { get => _LastModifiedAtField; set => _LastModifiedAtField = Validator.ValidateAndReturn(this, "last_modified_at", value, false);}
    [Alias(@"last_modified_at", IsNullable = false)]
    [ProtoMember(6, Name = @"last_modified_at")]
    [JsonProperty("last_modified_at"), global::System.Text.Json.Serialization.JsonPropertyName("last_modified_at")]
    public string SerializedLastModifiedAt { get => ConvertLogicalType.ToSerializedIso8601Utc(LastModifiedAt) ?? DefaultValue.For<System.String>(); set => LastModifiedAt = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<System.DateTimeOffset>();}
    /// <summary>
    ///   property schema resource_uuid
    /// </summary>
    [JsonIgnore, global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public System.Guid ResourceUuid { get => _ResourceUuidField; set => _ResourceUuidField = Validator.ValidateAndReturn(this, "resource_uuid", value, false);}
    [Alias(@"resource_uuid", IsNullable = false)]
    [ProtoMember(7, Name = @"resource_uuid")]
    [JsonProperty("resource_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("resource_uuid")]
    public string SerializedResourceUuid { get => ConvertLogicalType.ToSerializedUuid(ResourceUuid) ?? DefaultValue.For<System.String>(); set => ResourceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();}
    /// <summary>
    ///   property schema resource_identifier
    /// </summary>
    [Alias(@"resource_identifier", IsNullable = false)]
    [ProtoMember(8, Name = @"resource_identifier")]
    [JsonProperty("resource_identifier"), global::System.Text.Json.Serialization.JsonPropertyName("resource_identifier")]
    public string ResourceIdentifier { get => _ResourceIdentifierField; set => _ResourceIdentifierField = Validator.ValidateAndReturn(this, "resource_identifier", value, false);}
    /// <summary>
    ///   property schema sources
    /// </summary>
    [Alias(@"sources", IsNullable = false)]
    [ProtoMember(9, Name = @"sources")]
    [JsonProperty("sources"), global::System.Text.Json.Serialization.JsonPropertyName("sources")]
    public global::System.Collections.Generic.IList<DeviceActionSource?> Sources { get => _SourcesField; set => _SourcesField = Validator.ValidateAndReturn(this, "sources", value, false);}
    /// <summary>
    ///   property schema status
    /// </summary>
    [Alias(@"status", IsNullable = false)]
    [ProtoMember(10, Name = @"status")]
    [JsonProperty("status"), global::System.Text.Json.Serialization.JsonPropertyName("status")]
    public SupportedDeviceActionStatus Status { get => _StatusField; set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);}
    /// <summary>
    ///   property schema target
    /// </summary>
    [Alias(@"target", IsNullable = false)]
    [ProtoMember(11, Name = @"target")]
    [JsonProperty("target"), global::System.Text.Json.Serialization.JsonPropertyName("target")]
    public string Target { get => _TargetField; set => _TargetField = Validator.ValidateAndReturn(this, "target", value, false);}
    /// <summary>
    ///   property schema version
    /// </summary>
    [Alias(@"version", IsNullable = true)]
    [ProtoMember(12, Name = @"version")]
    [NullWrappedValue]
    [JsonProperty("version"), global::System.Text.Json.Serialization.JsonPropertyName("version")]
    public string? Version { get => _VersionField; set => _VersionField = Validator.ValidateAndReturn(this, "version", value, true);}
    /// <summary>
    ///   property schema resource_type
    /// </summary>
    [Alias(@"resource_type", IsNullable = false)]
    [ProtoMember(13, Name = @"resource_type")]
    [JsonProperty("resource_type"), global::System.Text.Json.Serialization.JsonPropertyName("resource_type")]
    public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType ResourceType { get => _ResourceTypeField; set => _ResourceTypeField = Validator.ValidateAndReturn(this, "resource_type", value, false);}
    /// <summary>
    ///   property schema status_reason
    /// </summary>
    [Alias(@"status_reason", IsNullable = true)]
    [ProtoMember(14, Name = @"status_reason")]
    [JsonProperty("status_reason"), global::System.Text.Json.Serialization.JsonPropertyName("status_reason")]
    public SupportedDeviceActionStatusReason? StatusReason { get => _StatusReasonField; set => _StatusReasonField = Validator.ValidateAndReturn(this, "status_reason", value, true);}
    /// <summary>
    ///   property schema customer_uuid
    /// </summary>
    [JsonIgnore, global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    public System.Guid? CustomerUuid { get => _CustomerUuidField; set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);}
    [Alias(@"customer_uuid", IsNullable = true)]
    [ProtoMember(15, Name = @"customer_uuid")]
    [NullWrappedValue]
    [JsonProperty("customer_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    public string? SerializedCustomerUuid { get => ConvertLogicalType.ToSerializedUuid(CustomerUuid); set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);}
    [Alias(@"resource_match_hash", IsNullable = false)]
    [ProtoMember(16, Name = @"resource_match_hash")]
    [JsonProperty("resource_match_hash"), global::System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
    public byte[] ResourceMatchHash { get => ComputedValue.Sha256Bytes(new object[] { ResourceIdentifier, Version, ResourceUuid }); private set { } }
    /// <summary>
    ///   property schema status_reason_description
    /// </summary>
    [Alias(@"status_reason_description", IsNullable = true)]
    [ProtoMember(17, Name = @"status_reason_description")]
    [NullWrappedValue]
    [JsonProperty("status_reason_description"), global::System.Text.Json.Serialization.JsonPropertyName("status_reason_description")]
    public string? StatusReasonDescription { get => _StatusReasonDescriptionField; set => _StatusReasonDescriptionField = Validator.ValidateAndReturn(this, "status_reason_description", value, true);}
    System.Guid LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Device>.TenantUuid {get => TenantUuid; set => TenantUuid = value;}
    object LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Device>.UniqueKeys => ((LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Device>)new Device 
      { TenantUuid = TenantUuid, Uuid = DeviceUuid, ChannelUuid = ChannelUuid }).UniqueKeys;
    
    IDictionary<string,object> IValidatableInternal.ErrorMap {get;}=System.Linq.Enumerable.ToDictionary(System.Linq.Enumerable.Where(new []{new{Key="tenant_uuid",Value=(Object)Validator.CanValidateProperty<System.Guid>(typeof(DeviceAction).GetProperty(nameof(TenantUuid),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="channel_uuid",Value=(Object)Validator.CanValidateProperty<System.Guid>(typeof(DeviceAction).GetProperty(nameof(ChannelUuid),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="device_uuid",Value=(Object)Validator.CanValidateProperty<System.Guid>(typeof(DeviceAction).GetProperty(nameof(DeviceUuid),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="user_uuid",Value=(Object)Validator.CanValidateProperty<System.Guid>(typeof(DeviceAction).GetProperty(nameof(UserUuid),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="action",Value=(Object)Validator.CanValidateProperty<System.String>(typeof(DeviceAction).GetProperty(nameof(Action),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="last_modified_at",Value=(Object)Validator.CanValidateProperty<System.DateTimeOffset>(typeof(DeviceAction).GetProperty(nameof(LastModifiedAt),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="resource_uuid",Value=(Object)Validator.CanValidateProperty<System.Guid>(typeof(DeviceAction).GetProperty(nameof(ResourceUuid),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="resource_identifier",Value=(Object)Validator.CanValidateProperty<System.String>(typeof(DeviceAction).GetProperty(nameof(ResourceIdentifier),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="sources",Value=(Object)Validator.CanValidateProperty<System.Collections.Generic.IList<DeviceActionSource?>>(typeof(DeviceAction).GetProperty(nameof(Sources),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="status",Value=(Object)Validator.CanValidateProperty<SupportedDeviceActionStatus>(typeof(DeviceAction).GetProperty(nameof(Status),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="target",Value=(Object)Validator.CanValidateProperty<System.String>(typeof(DeviceAction).GetProperty(nameof(Target),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="version",Value=(Object)Validator.CanValidateProperty<System.String?>(typeof(DeviceAction).GetProperty(nameof(Version),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="resource_type",Value=(Object)Validator.CanValidateProperty<LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType>(typeof(DeviceAction).GetProperty(nameof(ResourceType),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="status_reason",Value=(Object)Validator.CanValidateProperty<SupportedDeviceActionStatusReason?>(typeof(DeviceAction).GetProperty(nameof(StatusReason),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="customer_uuid",Value=(Object)Validator.CanValidateProperty<System.Guid?>(typeof(DeviceAction).GetProperty(nameof(CustomerUuid),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="resource_match_hash",Value=(Object)Validator.CanValidateProperty<System.Byte[]>(typeof(DeviceAction).GetProperty(nameof(ResourceMatchHash),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))},new{Key="status_reason_description",Value=(Object)Validator.CanValidateProperty<System.String?>(typeof(DeviceAction).GetProperty(nameof(StatusReasonDescription),System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance))}},p=>p.Value!=null),p=>p.Key,p=>p.Value);

    #region Hash and Equality

    /// <summary>
    ///   Check equality
    /// </summary>
    public static bool operator==(DeviceAction left, DeviceAction right) 
      => System.Object.Equals(left,right);

    /// <summary>
    ///   Check inequality
    /// </summary>
    public static bool operator!=(DeviceAction left, DeviceAction right) 
      => !System.Object.Equals(left,right);

    /// <summary>
    ///   Compare unique keys
    /// </summary>
    public int CompareTo(DeviceAction other)
    {
        if (other == default(DeviceAction)) return 1;
        var __compareResult = 0;
        {
          __compareResult = ChannelUuid.CompareTo(other.ChannelUuid);
          if (__compareResult != 0) return __compareResult;
        }
        {
          __compareResult = DeviceUuid.CompareTo(other.DeviceUuid);
          if (__compareResult != 0) return __compareResult;
        }
        {
          __compareResult = ResourceUuid.CompareTo(other.ResourceUuid);
          if (__compareResult != 0) return __compareResult;
        }
        return 0;
    }

    /// <inheritdoc />
    public bool Equals(DeviceAction other)
    {
      if (other == default(DeviceAction)) return false;
      return GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      return Equals(obj as DeviceAction);
    }
    /// <inheritdoc />
    public override int GetHashCode()
    {
      return GetUniqueKeys().GetHashCode();
    }

    System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys()
    {
      return new
      {
        ChannelUuid,
        DeviceUuid,
        ResourceUuid
      };
    }

    private void SetUniqueKeys(dynamic value)
    {
      ChannelUuid = value.ChannelUuid;
      DeviceUuid = value.DeviceUuid;
      ResourceUuid = value.ResourceUuid;
    }

    #endregion
  }
}
