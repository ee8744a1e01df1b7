using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
   [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
   [ProtoContract(Name = "UemDeviceEntitlement", Origin = "uem.device_entitlements.proto", UseProtoMembersOnly = true)]
   public sealed class DeviceEntitlement : IEquatable<DeviceEntitlement>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal {
      [JsonIgnore]
      [System.Text.Json.Serialization.JsonIgnore]
      public DateTimeOffset LastUpdatedAt { get; set; }
      private SupportedDeviceEntitlementStatus _StatusField;

      [Alias("status", IsNullable = false)]
      [ProtoMember(1, Name = "status")]
      [JsonProperty("status")]
      [System.Text.Json.Serialization.JsonPropertyName("status")]
      public SupportedDeviceEntitlementStatus Status {
         get => _StatusField;
         set => _StatusField = Validator.ValidateAndReturn<DeviceEntitlement, SupportedDeviceEntitlementStatus>(this, "status", value, false);
      }

      private Guid _ResourceUuidField;

      [JsonIgnore]
      [System.Text.Json.Serialization.JsonIgnore]
      public Guid ResourceUuid {
         get => _ResourceUuidField;
         set => _ResourceUuidField = Validator.ValidateAndReturn<DeviceEntitlement, Guid>(this, "resource_uuid", value, false);
      }

      [Alias("resource_uuid", IsNullable = false)]
      [ProtoMember(2, Name = "resource_uuid")]
      [JsonProperty("resource_uuid")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_uuid")]
      public string SerializedResourceUuid {
         get => ConvertLogicalType.ToSerializedUuid(ResourceUuid) ?? DefaultValue.For<string>();
         set => ResourceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
      }

      private SupportedResourceType _ResourceTypeField;

      [Alias("resource_type", IsNullable = false)]
      [ProtoMember(3, Name = "resource_type")]
      [JsonProperty("resource_type")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_type")]
      public SupportedResourceType ResourceType {
         get => _ResourceTypeField;
         set => _ResourceTypeField = Validator.ValidateAndReturn<DeviceEntitlement, SupportedResourceType>(this, "resource_type", value, false);
      }

      private Guid _ResourceManagedByOrganizationGroupUuidField;

      [JsonIgnore]
      [System.Text.Json.Serialization.JsonIgnore]
      public Guid ResourceManagedByOrganizationGroupUuid {
         get => _ResourceManagedByOrganizationGroupUuidField;
         set => _ResourceManagedByOrganizationGroupUuidField = Validator.ValidateAndReturn<DeviceEntitlement, Guid>(this, "resource_managed_by_organization_group_uuid", value, false);
      }

      [Alias("resource_managed_by_organization_group_uuid", IsNullable = false)]
      [ProtoMember(4, Name = "resource_managed_by_organization_group_uuid")]
      [JsonProperty("resource_managed_by_organization_group_uuid")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_managed_by_organization_group_uuid")]
      public string SerializedResourceManagedByOrganizationGroupUuid {
         get => ConvertLogicalType.ToSerializedUuid(ResourceManagedByOrganizationGroupUuid) ?? DefaultValue.For<string>();
         set => ResourceManagedByOrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
      }

      private String? _VersionAgnosticIdentifierField;

      [Alias("version_agnostic_identifier", IsNullable = true)]
      [ProtoMember(5, Name = "version_agnostic_identifier")]
      [NullWrappedValue]
      [JsonProperty("version_agnostic_identifier")]
      [System.Text.Json.Serialization.JsonPropertyName("version_agnostic_identifier")]
      public String? VersionAgnosticIdentifier {
         get => _VersionAgnosticIdentifierField;
         set => _VersionAgnosticIdentifierField = Validator.ValidateAndReturn<DeviceEntitlement, String?>(this, "version_agnostic_identifier", value, true);
      }

      private String? _ResourceVersionField;

      [Alias("resource_version", IsNullable = true)]
      [ProtoMember(6, Name = "resource_version")]
      [NullWrappedValue]
      [JsonProperty("resource_version")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_version")]
      public String? ResourceVersion {
         get => _ResourceVersionField;
         set => _ResourceVersionField = Validator.ValidateAndReturn<DeviceEntitlement, String?>(this, "resource_version", value, true);
      }

      [Alias("resource_match_hash", IsNullable = false)]
      [ProtoMember(7, Name = "resource_match_hash")]
      [JsonProperty("resource_match_hash")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_match_hash")]
      public Byte[] ResourceMatchHash {
         get => ComputedValue.Sha256Bytes(VersionAgnosticIdentifier, ResourceVersion, ResourceUuid);
         private set { }
      }

      private DeviceEntitlementResourceSubType? _ResourceSubTypeField;

      [Alias("resource_sub_type", IsNullable = true)]
      [ProtoMember(8, Name = "resource_sub_type")]
      [JsonProperty("resource_sub_type")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_sub_type")]
      public DeviceEntitlementResourceSubType? ResourceSubType {
         get => _ResourceSubTypeField;
         set => _ResourceSubTypeField = Validator.ValidateAndReturn<DeviceEntitlement, DeviceEntitlementResourceSubType?>(this, "resource_sub_type", value, true);
      }

      private String? _ResourceNameField;

      [Alias("resource_name", IsNullable = true)]
      [ProtoMember(9, Name = "resource_name")]
      [NullWrappedValue]
      [JsonProperty("resource_name")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_name")]
      public String? ResourceName {
         get => _ResourceNameField;
         set => _ResourceNameField = Validator.ValidateAndReturn<DeviceEntitlement, String?>(this, "resource_name", value, true);
      }

      private SupportedResourceAssignmentType? _AssignmentTypeField;

      [Alias("assignment_type", IsNullable = true)]
      [ProtoMember(10, Name = "assignment_type")]
      [JsonProperty("assignment_type")]
      [System.Text.Json.Serialization.JsonPropertyName("assignment_type")]
      public SupportedResourceAssignmentType? AssignmentType {
         get => _AssignmentTypeField;
         set => _AssignmentTypeField = Validator.ValidateAndReturn<DeviceEntitlement, SupportedResourceAssignmentType?>(this, "assignment_type", value, true);
      }

      private Boolean? _IsResourceBackupPreventedField;

      [Alias("is_resource_backup_prevented", IsNullable = true)]
      [ProtoMember(11, Name = "is_resource_backup_prevented")]
      [NullWrappedValue]
      [JsonProperty("is_resource_backup_prevented")]
      [System.Text.Json.Serialization.JsonPropertyName("is_resource_backup_prevented")]
      public Boolean? IsResourceBackupPrevented {
         get => _IsResourceBackupPreventedField;
         set => _IsResourceBackupPreventedField = Validator.ValidateAndReturn<DeviceEntitlement, Boolean?>(this, "is_resource_backup_prevented", value, true);
      }

      private Boolean? _IsResourceRemovedOnUnenrollField;

      [Alias("is_resource_removed_on_unenroll", IsNullable = true)]
      [ProtoMember(12, Name = "is_resource_removed_on_unenroll")]
      [NullWrappedValue]
      [JsonProperty("is_resource_removed_on_unenroll")]
      [System.Text.Json.Serialization.JsonPropertyName("is_resource_removed_on_unenroll")]
      public Boolean? IsResourceRemovedOnUnenroll {
         get => _IsResourceRemovedOnUnenrollField;
         set => _IsResourceRemovedOnUnenrollField = Validator.ValidateAndReturn<DeviceEntitlement, Boolean?>(this, "is_resource_removed_on_unenroll", value, true);
      }

      private String? _AssignmentSourceField;

      [Alias("assignment_source", IsNullable = true)]
      [ProtoMember(13, Name = "assignment_source")]
      [NullWrappedValue]
      [JsonProperty("assignment_source")]
      [System.Text.Json.Serialization.JsonPropertyName("assignment_source")]
      public String? AssignmentSource {
         get => _AssignmentSourceField;
         set => _AssignmentSourceField = Validator.ValidateAndReturn<DeviceEntitlement, String?>(this, "assignment_source", value, true);
      }

      private DateTimeOffset? _ResourceEffectiveAtField;

      [JsonIgnore]
      [System.Text.Json.Serialization.JsonIgnore]
      public DateTimeOffset? ResourceEffectiveAt {
         get => _ResourceEffectiveAtField;
         set => _ResourceEffectiveAtField = Validator.ValidateAndReturn<DeviceEntitlement, DateTimeOffset?>(this, "resource_effective_at", value, true);
      }

      [Alias("resource_effective_at", IsNullable = true)]
      [ProtoMember(14, Name = "resource_effective_at")]
      [NullWrappedValue]
      [JsonProperty("resource_effective_at")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_effective_at")]
      public String? SerializedResourceEffectiveAt {
         get => ConvertLogicalType.ToSerializedIso8601Utc(ResourceEffectiveAt);
         set => ResourceEffectiveAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
      }

      private Guid? _PhaseUuidField;

      [JsonIgnore]
      [System.Text.Json.Serialization.JsonIgnore]
      public Guid? PhaseUuid {
         get => _PhaseUuidField;
         set => _PhaseUuidField = Validator.ValidateAndReturn<DeviceEntitlement, Guid?>(this, "phase_uuid", value, true);
      }

      [Alias("phase_uuid", IsNullable = true)]
      [ProtoMember(15, Name = "phase_uuid")]
      [NullWrappedValue]
      [JsonProperty("phase_uuid")]
      [System.Text.Json.Serialization.JsonPropertyName("phase_uuid")]
      public String? SerializedPhaseUuid {
         get => ConvertLogicalType.ToSerializedUuid(PhaseUuid);
         set => PhaseUuid = ConvertLogicalType.FromSerializedUuid(value);
      }

      private SupportedDeviceEntitlementResourceContext? _ResourceContextField;

      [Alias("resource_context", IsNullable = true)]
      [ProtoMember(16, Name = "resource_context")]
      [JsonProperty("resource_context")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_context")]
      public SupportedDeviceEntitlementResourceContext? ResourceContext {
         get => _ResourceContextField;
         set => _ResourceContextField = Validator.ValidateAndReturn<DeviceEntitlement, SupportedDeviceEntitlementResourceContext?>(this, "resource_context", value, true);
      }

      private SupportedDeviceEntitlementResourceTarget? _ResourceTargetField;

      [Alias("resource_target", IsNullable = true)]
      [ProtoMember(17, Name = "resource_target")]
      [JsonProperty("resource_target")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_target")]
      public SupportedDeviceEntitlementResourceTarget? ResourceTarget {
         get => _ResourceTargetField;
         set => _ResourceTargetField = Validator.ValidateAndReturn<DeviceEntitlement, SupportedDeviceEntitlementResourceTarget?>(this, "resource_target", value, true);
      }

      private String? _PhaseNameField;

      [Alias("phase_name", IsNullable = true)]
      [ProtoMember(18, Name = "phase_name")]
      [NullWrappedValue]
      [JsonProperty("phase_name")]
      [System.Text.Json.Serialization.JsonPropertyName("phase_name")]
      public String? PhaseName {
         get => _PhaseNameField;
         set => _PhaseNameField = Validator.ValidateAndReturn<DeviceEntitlement, String?>(this, "phase_name", value, true);
      }

      private String? _ResourceTemplateNameField;

      [Alias("resource_template_name", IsNullable = true)]
      [ProtoMember(19, Name = "resource_template_name")]
      [NullWrappedValue]
      [JsonProperty("resource_template_name")]
      [System.Text.Json.Serialization.JsonPropertyName("resource_template_name")]
      public String? ResourceTemplateName {
         get => _ResourceTemplateNameField;
         set => _ResourceTemplateNameField = Validator.ValidateAndReturn<DeviceEntitlement, String?>(this, "resource_template_name", value, true);
      }

      private Boolean? _IsResourceComplianceNotApplicableField;

      [Alias("is_resource_compliance_not_applicable", IsNullable = true)]
      [ProtoMember(20, Name = "is_resource_compliance_not_applicable")]
      [NullWrappedValue]
      [JsonProperty("is_resource_compliance_not_applicable")]
      [System.Text.Json.Serialization.JsonPropertyName("is_resource_compliance_not_applicable")]
      public Boolean? IsResourceComplianceNotApplicable {
         get => _IsResourceComplianceNotApplicableField;
         set => _IsResourceComplianceNotApplicableField = Validator.ValidateAndReturn<DeviceEntitlement, Boolean?>(this, "is_resource_compliance_not_applicable", value, true);
      }
      IDictionary<string, dynamic?> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, dynamic?>();

      public static bool operator ==(DeviceEntitlement? left, DeviceEntitlement? right) => Object.Equals(left, right);

      public static bool operator !=(DeviceEntitlement? left, DeviceEntitlement? right) => !Object.Equals(left, right);

      /// <inheritdoc />
      public bool Equals(DeviceEntitlement? other) => other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

      /// <inheritdoc />
      public override bool Equals(object? obj) => this.Equals(obj as DeviceEntitlement);

      /// <inheritdoc />
      public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

      System.Collections.Immutable.IImmutableDictionary<string, dynamic?> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap<DeviceEntitlement>(this, null, groupName);

      /// <summary>
      /// Returns a value representing a composite of the unique keys of this object for comparison purposes.
      /// </summary>
      private object GetUniqueKeys() =>
         new {
            status = this.Status,
            resource_uuid = this.ResourceUuid,
            resource_type = this.ResourceType,
            resource_managed_by_organization_group_uuid = this.ResourceManagedByOrganizationGroupUuid,
            version_agnostic_identifier = this.VersionAgnosticIdentifier,
            resource_version = this.ResourceVersion,
            resource_sub_type = this.ResourceSubType,
            resource_name = this.ResourceName,
            assignment_type = this.AssignmentType,
            is_resource_backup_prevented = this.IsResourceBackupPrevented,
            is_resource_removed_on_unenroll = this.IsResourceRemovedOnUnenroll,
            assignment_source = this.AssignmentSource,
            resource_effective_at = this.ResourceEffectiveAt,
            phase_uuid = this.PhaseUuid,
            resource_context = this.ResourceContext,
            resource_target = this.ResourceTarget,
            phase_name = this.PhaseName,
            resource_template_name = this.ResourceTemplateName,
            is_resource_compliance_not_applicable = this.IsResourceComplianceNotApplicable
         };

      /// <summary>
      /// Populates the object using a composite value as defined in GetUniqueKeys.
      /// </summary>
      private void SetUniqueKeys(dynamic value) {
         this.Status = value.status;
         this.ResourceUuid = value.resource_uuid;
         this.ResourceType = value.resource_type;
         this.ResourceManagedByOrganizationGroupUuid = value.resource_managed_by_organization_group_uuid;
         this.VersionAgnosticIdentifier = value.version_agnostic_identifier;
         this.ResourceVersion = value.resource_version;
         this.ResourceSubType = value.resource_sub_type;
         this.ResourceName = value.resource_name;
         this.AssignmentType = value.assignment_type;
         this.IsResourceBackupPrevented = value.is_resource_backup_prevented;
         this.IsResourceRemovedOnUnenroll = value.is_resource_removed_on_unenroll;
         this.AssignmentSource = value.assignment_source;
         this.ResourceEffectiveAt = value.resource_effective_at;
         this.PhaseUuid = value.phase_uuid;
         this.ResourceContext = value.resource_context;
         this.ResourceTarget = value.resource_target;
         this.PhaseName = value.phase_name;
         this.ResourceTemplateName = value.resource_template_name;
         this.IsResourceComplianceNotApplicable = value.is_resource_compliance_not_applicable;
      }
   }
}
