/*
 * Defines a generated message for a device filter notification request with six fields, each
 * exposed as a property whose setter passes the value through Validator.ValidateAndReturn with its
 * wire name and a nullability flag. The two Guid fields are hidden from JSON and travel as strings
 * through companion Serialized properties that convert via ConvertLogicalType. Equality and
 * hashing both compare an anonymous object built from all six property values. A per-instance
 * error map is exposed through IValidatableInternal, and IValidatable.Validate hands the instance
 * and group name to Validator.ConvertErrorMap.
 */
using System; using System.Collections.Generic; using System.Collections.Immutable;
#pragma warning disable CS0108, CS9107 // Hide inherited member; Parameter is captured into the state of the enclosing type
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;
#nullable enable
#pragma warning restore CS0108

[Alias("uem.device_filter_notification_request", SchemaUri = "avro://uem/device_filter_notification_request")]
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[global::ProtoBuf.ProtoContract(Name = @"UemDeviceFilterNotificationRequest", Origin = "uem.device_filter_notification_request.proto", UseProtoMembersOnly = true)]
public sealed class DeviceFilterNotificationRequest: IEquatable<DeviceFilterNotificationRequest>, IDeviceNotificationEvent, IEvent, IValidatable, IValidatableInternal
{
    /// <summary>
    /// The backing fields are written only by the property setters below, so each stored value is
    /// whatever Validator.ValidateAndReturn returned for it.
    /// </summary>
    private
    global::System.Guid _tenantUuidField;
    private
    global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedNotificationPriority _priorityField;
    private
    global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2 _selectionCriteriaField;
    private
    global::System.Guid _organizationGroupUuidField;
    private
    global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _resourceTypeField;
    private
    global::System.String? _additionalNotificationDataField;
  
    /// <summary>
    /// Both JSON serializers skip this Guid, and protobuf ignores it because UseProtoMembersOnly is
    /// set, so its wire form is SerializedTenantUuid under tenant_uuid.
    /// </summary>
    [global::Newtonsoft.Json.JsonIgnore]
    [global::System.Text.Json.Serialization.JsonIgnore]
    public
    global::System.Guid TenantUuid
    {
        get { return _tenantUuidField;  }
        // The last argument is false here and true only for additional_notification_data, matching
        // each field's Alias IsNullable flag.
        set { _tenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }
    }
    
    /// <summary>
    /// Universally unique identifier for the record.
    /// </summary>
    [Alias("tenant_uuid", IsNullable = false)]
    [ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
    [Newtonsoft.Json.JsonProperty("tenant_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    public
    string SerializedTenantUuid
    {
        // When the conversion yields null, the default string is returned instead.
        get {  return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
        // Assigning through TenantUuid rather than the field keeps validation on the
        // deserialization path, and a null conversion result is stored as the default Guid.
        set {  this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>(); }
    }             
    
    
    [Alias("priority", IsNullable = false)]
    [ProtoBuf.ProtoMember(2, Name = "priority")]
    [Newtonsoft.Json.JsonProperty("priority")]
    [System.Text.Json.Serialization.JsonPropertyName("priority")]
    public
    global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedNotificationPriority Priority
    {
        get { return _priorityField;  }
        set { _priorityField = Validator.ValidateAndReturn(this, "priority", value, false); }
    }
    
    [Alias("selection_criteria", IsNullable = false)]
    [ProtoBuf.ProtoMember(3, Name = "selection_criteria")]
    [Newtonsoft.Json.JsonProperty("selection_criteria")]
    [System.Text.Json.Serialization.JsonPropertyName("selection_criteria")]
    public
    global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2 SelectionCriteria
    {
        get { return _selectionCriteriaField;  }
        set { _selectionCriteriaField = Validator.ValidateAndReturn(this, "selection_criteria", value, false); }
    }
    
    [global::Newtonsoft.Json.JsonIgnore]
    [global::System.Text.Json.Serialization.JsonIgnore]
    public
    global::System.Guid OrganizationGroupUuid
    {
        get { return _organizationGroupUuidField;  }
        // As with TenantUuid, this value has no wire form of its own and is carried by
        // SerializedOrganizationGroupUuid.
        set { _organizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false); }
    }
    
    /// <summary>
    /// Universally unique identifier for the record.
    /// </summary>
    [Alias("organization_group_uuid", IsNullable = false)]
    [ProtoBuf.ProtoMember(4, Name = "organization_group_uuid")]
    [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
    public
    string SerializedOrganizationGroupUuid
    {
        // Same conversion and null fallback as SerializedTenantUuid, applied to the organization
        // group uuid.
        get {  return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>(); }
        set {  this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>(); }
    }             
    
    
    [Alias("resource_type", IsNullable = false)]
    [ProtoBuf.ProtoMember(5, Name = "resource_type")]
    [Newtonsoft.Json.JsonProperty("resource_type")]
    [System.Text.Json.Serialization.JsonPropertyName("resource_type")]
    public
    global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType ResourceType
    {
        get { return _resourceTypeField;  }
        set { _resourceTypeField = Validator.ValidateAndReturn(this, "resource_type", value, false); }
    }
    
    /// <summary>
    /// Any additional notification data that you'd like to accompany the Notification.
    /// </summary>
    [Alias("additional_notification_data", IsNullable = true)]
    [ProtoBuf.ProtoMember(6, Name = "additional_notification_data")]
    [ProtoBuf.NullWrappedValue]
    [Newtonsoft.Json.JsonProperty("additional_notification_data")]
    [System.Text.Json.Serialization.JsonPropertyName("additional_notification_data")]
    public
    string? AdditionalNotificationData
    {
        get { return _additionalNotificationDataField;  }
        // This is the only setter that passes true, and protobuf writes the string in a null
        // wrapper so that an absent value can be told apart from a present one.
        set { _additionalNotificationDataField = Validator.ValidateAndReturn(this, "additional_notification_data", value, true); }
    }

    /// <summary>
    /// This map has no setter and is created by its initializer, so it is fixed at construction.
    /// </summary>
    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    /// The static object.Equals returns true for the same reference, false when exactly one side is
    /// null, and otherwise calls the overridden Equals, so two nulls compare equal.
    /// </summary>
    public static bool operator ==(DeviceFilterNotificationRequest? left, DeviceFilterNotificationRequest right) {
      return Equals(left, right);
    }

    public static bool operator !=(DeviceFilterNotificationRequest? left, DeviceFilterNotificationRequest right) {
        return !Equals(left, right);
    }

    public bool Equals(DeviceFilterNotificationRequest? other) {
      // Anonymous type equality compares each member with its default equality comparer, so
      // SelectionCriteria is compared by its own Equals.
      return other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

      public override bool Equals(object? obj) {
          return Equals(obj as DeviceFilterNotificationRequest);
      }

      /// <summary>
      /// The hash comes from the same anonymous object as Equals, so equal instances always produce
      /// equal hashes.
      /// </summary>
      public override int GetHashCode() { return GetUniqueKeys().GetHashCode(); }
      IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, null, groupName);
    
          /// <summary>
          /// Adding, removing or reordering a property here changes both equality and the hash
          /// code.
          /// </summary>
          private object GetUniqueKeys() => new {
            TenantUuid,
            Priority,
            SelectionCriteria,
            OrganizationGroupUuid,
            ResourceType,
            AdditionalNotificationData,
          };
      /// <summary>
      /// Members are resolved by name at runtime, so a null value or a missing member throws a
      /// RuntimeBinderException. Each assignment runs the property setter and its validation, and
      /// if a later assignment fails, the earlier ones stay applied.
      /// </summary>
      void SetUniqueKeys(dynamic? value) {
          TenantUuid              = value.TenantUuid;
          Priority                = value.Priority;
          SelectionCriteria       = value.SelectionCriteria;
          OrganizationGroupUuid   = value.OrganizationGroupUuid;
          ResourceType            = value.ResourceType;
          AdditionalNotificationData = value.AdditionalNotificationData;
      }
      
}
