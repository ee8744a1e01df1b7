#pragma warning disable 168 // variable declared but not used
#pragma warning disable 612 // 'x.y()' is obsolete
#pragma warning disable 618 // 'x.y' is obsolete
#pragma warning disable 1591 // Missing XML comment
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    
    /// <summary>
    /// The class is sealed, so the explicit interface members and the equality logic here are
    /// final. The protobuf contract is published as DeviceSystemCapability rather than the class
    /// name, and UseProtoMembersOnly means protobuf-net serializes only the twenty-eight members
    /// that carry a ProtoMember tag. The ErrorMap property and the private helpers are therefore
    /// never put on the protobuf wire.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"DeviceSystemCapability", Origin=@"device_ns.system.proto")]
    public sealed class SystemCapability : global::System.IEquatable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability>, LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Each backing field is nullable, and null means the value was never set or was sent as
        /// absent. The fields are written only through the property setters below, so anything
        /// stored has already passed through Validator.ValidateAndReturn.
        /// </summary>
        private int? _EnterpriseApiVersionField;
        /// <summary>
        /// Each boolean flag has three states: true, false, and null for unknown. Code reading
        /// these should not treat null as false, because equality keeps the two apart.
        /// </summary>
        private bool? _IsLauncherActiveField;
        private bool? _IsAppAtScaleSupportedField;
        private bool? _IsProfileAtScaleSupportedField;
        private bool? _IsDeviceTrustSupportedField;
        private bool? _IsDsmSupportedField;
        private bool? _IsThirdPartyRemoteManagementEnabledField;
        private bool? _IsRefreshSensorsSupportedField;
        private bool? _IsEnterpriseResetSupportedField;
        private bool? _IsDeviceReassignmentSupportedField;
        private bool? _IsDeviceReassignmentEnabledField;
        private bool? _IsUnifiedAppSamplingEnabledField;
        private bool? _IsSfdDeliveryViaHubEnabledField;
        private bool? _IsHubManagedResourceRetentionEnabledField;
        private bool? _IsOfflineDomainJoinEnhancementEnabledField;
        private bool? _IsBaselineDeliveryViaDsmEnabledField;
        private bool? _IsRelinquishOwnershipForCopeSupportedField;
        private bool? _IsHubManagedModeSupportedField;
        private bool? _IsTargetedSystemUpdateSupportedField;
        private bool? _IsStepUpEnrollmentSupportedField;
        private bool? _IsDeemConfigurationSupportedField;
        private bool? _IsResourceSigningSupportedField;
        private bool? _IsRelayServerContentTransferSupportedField;
        private bool? _IsCompliancePolicySupportedField;
        private bool? _IsCertificateSamplingViaHubSupportedField;
        private bool? _IsCertificateProfileDeliveryViaHubSupportedField;
        private bool? _IsProvisioningProductModStackSupportedField;
        private bool? _IsTimeScheduleProfilesDeliveryViaHubSupportedField;
    
        /// <summary>
        /// The same key string appears in the Newtonsoft, System.Text.Json, protobuf, Alias and
        /// setter arguments. Renaming it in one place but not the others would make the formats
        /// disagree on field names. Protobuf tag 1 must stay fixed, because data already encoded
        /// with this tag would otherwise decode into the wrong member.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("enterprise_api_version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("enterprise_api_version")]
        [global::ProtoBuf.ProtoMember(1, Name=@"enterprise_api_version")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("enterprise_api_version",IsNullable=true)]
        public int? EnterpriseApiVersion
        {
            // Reads return the stored field directly, so no validation happens on the way out.
            get => _EnterpriseApiVersionField;
            // The validator receives this instance, the wire name and isNullable: true, so null is
            // passed to it as an allowed value. This is the only int member, so 0 and null are
            // distinct states: 0 is a reported version and null is no report. NullWrappedValue
            // makes protobuf-net wrap the value so that an unset field is not confused with 0.
            set => _EnterpriseApiVersionField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, int?>(this, "enterprise_api_version", value, isNullable: true);
        }
    
        /// <summary>
        /// Tag 2 starts the run of boolean flags. Every flag from here to tag 28 uses the same
        /// attribute set and the same validated setter, differing only in its key string and tag.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_launcher_active")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_launcher_active")]
        [global::ProtoBuf.ProtoMember(2, Name=@"is_launcher_active")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_launcher_active",IsNullable=true)]
        public bool? IsLauncherActive
        {
            // The getter returns the raw nullable field.
            get => _IsLauncherActiveField;
            // Passing this lets the validator see the whole instance while this single value is
            // being set.
            set => _IsLauncherActiveField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_launcher_active", value, isNullable: true);
        }
    
        /// <summary>
        /// Tags continue consecutively from 3, one per property in declaration order. New members
        /// must take unused numbers rather than reuse or shift existing ones.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_app_at_scale_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_app_at_scale_supported")]
        [global::ProtoBuf.ProtoMember(3, Name=@"is_app_at_scale_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_app_at_scale_supported",IsNullable=true)]
        public bool? IsAppAtScaleSupported
        {
            get => _IsAppAtScaleSupportedField;
            set => _IsAppAtScaleSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_app_at_scale_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_profile_at_scale_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_profile_at_scale_supported")]
        [global::ProtoBuf.ProtoMember(4, Name=@"is_profile_at_scale_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_profile_at_scale_supported",IsNullable=true)]
        public bool? IsProfileAtScaleSupported
        {
            get => _IsProfileAtScaleSupportedField;
            set => _IsProfileAtScaleSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_profile_at_scale_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_device_trust_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_device_trust_supported")]
        [global::ProtoBuf.ProtoMember(5, Name=@"is_device_trust_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_device_trust_supported",IsNullable=true)]
        public bool? IsDeviceTrustSupported
        {
            get => _IsDeviceTrustSupportedField;
            set => _IsDeviceTrustSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_device_trust_supported", value, isNullable: true);
        }
    
        /// <summary>
        /// Tag 6. The NullWrappedValue attribute keeps null distinct from false on the protobuf
        /// wire, just as equality keeps them distinct in memory.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_dsm_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_dsm_supported")]
        [global::ProtoBuf.ProtoMember(6, Name=@"is_dsm_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_dsm_supported",IsNullable=true)]
        public bool? IsDsmSupported
        {
            get => _IsDsmSupportedField;
            set => _IsDsmSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_dsm_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_third_party_remote_management_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_third_party_remote_management_enabled")]
        [global::ProtoBuf.ProtoMember(7, Name=@"is_third_party_remote_management_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_third_party_remote_management_enabled",IsNullable=true)]
        public bool? IsThirdPartyRemoteManagementEnabled
        {
            get => _IsThirdPartyRemoteManagementEnabledField;
            set => _IsThirdPartyRemoteManagementEnabledField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_third_party_remote_management_enabled", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_refresh_sensors_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_refresh_sensors_supported")]
        [global::ProtoBuf.ProtoMember(8, Name=@"is_refresh_sensors_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_refresh_sensors_supported",IsNullable=true)]
        public bool? IsRefreshSensorsSupported
        {
            get => _IsRefreshSensorsSupportedField;
            set => _IsRefreshSensorsSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_refresh_sensors_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_enterprise_reset_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_enterprise_reset_supported")]
        [global::ProtoBuf.ProtoMember(9, Name=@"is_enterprise_reset_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_enterprise_reset_supported",IsNullable=true)]
        public bool? IsEnterpriseResetSupported
        {
            get => _IsEnterpriseResetSupportedField;
            set => _IsEnterpriseResetSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_enterprise_reset_supported", value, isNullable: true);
        }
    
        /// <summary>
        /// Tags 10 and 11 are stored independently. Nothing in this type ties whether reassignment
        /// is enabled to whether it is supported, so any combination, including enabled true with
        /// supported false, is accepted here.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_device_reassignment_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_device_reassignment_supported")]
        [global::ProtoBuf.ProtoMember(10, Name=@"is_device_reassignment_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_device_reassignment_supported",IsNullable=true)]
        public bool? IsDeviceReassignmentSupported
        {
            get => _IsDeviceReassignmentSupportedField;
            set => _IsDeviceReassignmentSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_device_reassignment_supported", value, isNullable: true);
        }
    
        /// <summary>
        /// Tag 11 pairs with tag 10 only by name. The setter validates it on its own key,
        /// is_device_reassignment_enabled.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_device_reassignment_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_device_reassignment_enabled")]
        [global::ProtoBuf.ProtoMember(11, Name=@"is_device_reassignment_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_device_reassignment_enabled",IsNullable=true)]
        public bool? IsDeviceReassignmentEnabled
        {
            get => _IsDeviceReassignmentEnabledField;
            set => _IsDeviceReassignmentEnabledField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_device_reassignment_enabled", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_unified_app_sampling_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_unified_app_sampling_enabled")]
        [global::ProtoBuf.ProtoMember(12, Name=@"is_unified_app_sampling_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_unified_app_sampling_enabled",IsNullable=true)]
        public bool? IsUnifiedAppSamplingEnabled
        {
            get => _IsUnifiedAppSamplingEnabledField;
            set => _IsUnifiedAppSamplingEnabledField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_unified_app_sampling_enabled", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_sfd_delivery_via_hub_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_sfd_delivery_via_hub_enabled")]
        [global::ProtoBuf.ProtoMember(13, Name=@"is_sfd_delivery_via_hub_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_sfd_delivery_via_hub_enabled",IsNullable=true)]
        public bool? IsSfdDeliveryViaHubEnabled
        {
            get => _IsSfdDeliveryViaHubEnabledField;
            set => _IsSfdDeliveryViaHubEnabledField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_sfd_delivery_via_hub_enabled", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_hub_managed_resource_retention_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_hub_managed_resource_retention_enabled")]
        [global::ProtoBuf.ProtoMember(14, Name=@"is_hub_managed_resource_retention_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_hub_managed_resource_retention_enabled",IsNullable=true)]
        public bool? IsHubManagedResourceRetentionEnabled
        {
            get => _IsHubManagedResourceRetentionEnabledField;
            set => _IsHubManagedResourceRetentionEnabledField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_hub_managed_resource_retention_enabled", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_offline_domain_join_enhancement_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_offline_domain_join_enhancement_enabled")]
        [global::ProtoBuf.ProtoMember(15, Name=@"is_offline_domain_join_enhancement_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_offline_domain_join_enhancement_enabled",IsNullable=true)]
        public bool? IsOfflineDomainJoinEnhancementEnabled
        {
            get => _IsOfflineDomainJoinEnhancementEnabledField;
            set => _IsOfflineDomainJoinEnhancementEnabledField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_offline_domain_join_enhancement_enabled", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_baseline_delivery_via_dsm_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_baseline_delivery_via_dsm_enabled")]
        [global::ProtoBuf.ProtoMember(16, Name=@"is_baseline_delivery_via_dsm_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_baseline_delivery_via_dsm_enabled",IsNullable=true)]
        public bool? IsBaselineDeliveryViaDsmEnabled
        {
            get => _IsBaselineDeliveryViaDsmEnabledField;
            set => _IsBaselineDeliveryViaDsmEnabledField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_baseline_delivery_via_dsm_enabled", value, isNullable: true);
        }
    
        /// <summary>
        /// Tag 17. Like every setter here, the key string passed to the validator matches the JSON
        /// and protobuf name exactly.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_relinquish_ownership_for_cope_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_relinquish_ownership_for_cope_supported")]
        [global::ProtoBuf.ProtoMember(17, Name=@"is_relinquish_ownership_for_cope_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_relinquish_ownership_for_cope_supported",IsNullable=true)]
        public bool? IsRelinquishOwnershipForCopeSupported
        {
            get => _IsRelinquishOwnershipForCopeSupportedField;
            set => _IsRelinquishOwnershipForCopeSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_relinquish_ownership_for_cope_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_hub_managed_mode_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_hub_managed_mode_supported")]
        [global::ProtoBuf.ProtoMember(18, Name=@"is_hub_managed_mode_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_hub_managed_mode_supported",IsNullable=true)]
        public bool? IsHubManagedModeSupported
        {
            get => _IsHubManagedModeSupportedField;
            set => _IsHubManagedModeSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_hub_managed_mode_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_targeted_system_update_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_targeted_system_update_supported")]
        [global::ProtoBuf.ProtoMember(19, Name=@"is_targeted_system_update_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_targeted_system_update_supported",IsNullable=true)]
        public bool? IsTargetedSystemUpdateSupported
        {
            get => _IsTargetedSystemUpdateSupportedField;
            set => _IsTargetedSystemUpdateSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_targeted_system_update_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_step_up_enrollment_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_step_up_enrollment_supported")]
        [global::ProtoBuf.ProtoMember(20, Name=@"is_step_up_enrollment_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_step_up_enrollment_supported",IsNullable=true)]
        public bool? IsStepUpEnrollmentSupported
        {
            get => _IsStepUpEnrollmentSupportedField;
            set => _IsStepUpEnrollmentSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_step_up_enrollment_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_deem_configuration_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_deem_configuration_supported")]
        [global::ProtoBuf.ProtoMember(21, Name=@"is_deem_configuration_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_deem_configuration_supported",IsNullable=true)]
        public bool? IsDeemConfigurationSupported
        {
            get => _IsDeemConfigurationSupportedField;
            set => _IsDeemConfigurationSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_deem_configuration_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_resource_signing_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_resource_signing_supported")]
        [global::ProtoBuf.ProtoMember(22, Name=@"is_resource_signing_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_resource_signing_supported",IsNullable=true)]
        public bool? IsResourceSigningSupported
        {
            get => _IsResourceSigningSupportedField;
            set => _IsResourceSigningSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_resource_signing_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_relay_server_content_transfer_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_relay_server_content_transfer_supported")]
        [global::ProtoBuf.ProtoMember(23, Name=@"is_relay_server_content_transfer_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_relay_server_content_transfer_supported",IsNullable=true)]
        public bool? IsRelayServerContentTransferSupported
        {
            get => _IsRelayServerContentTransferSupportedField;
            set => _IsRelayServerContentTransferSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_relay_server_content_transfer_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_compliance_policy_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_compliance_policy_supported")]
        [global::ProtoBuf.ProtoMember(24, Name=@"is_compliance_policy_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_compliance_policy_supported",IsNullable=true)]
        public bool? IsCompliancePolicySupported
        {
            get => _IsCompliancePolicySupportedField;
            set => _IsCompliancePolicySupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_compliance_policy_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_certificate_sampling_via_hub_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_certificate_sampling_via_hub_supported")]
        [global::ProtoBuf.ProtoMember(25, Name=@"is_certificate_sampling_via_hub_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_certificate_sampling_via_hub_supported",IsNullable=true)]
        public bool? IsCertificateSamplingViaHubSupported
        {
            get => _IsCertificateSamplingViaHubSupportedField;
            set => _IsCertificateSamplingViaHubSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_certificate_sampling_via_hub_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_certificate_profile_delivery_via_hub_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_certificate_profile_delivery_via_hub_supported")]
        [global::ProtoBuf.ProtoMember(26, Name=@"is_certificate_profile_delivery_via_hub_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_certificate_profile_delivery_via_hub_supported",IsNullable=true)]
        public bool? IsCertificateProfileDeliveryViaHubSupported
        {
            get => _IsCertificateProfileDeliveryViaHubSupportedField;
            set => _IsCertificateProfileDeliveryViaHubSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_certificate_profile_delivery_via_hub_supported", value, isNullable: true);
        }
    
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_provisioning_product_mod_stack_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_provisioning_product_mod_stack_supported")]
        [global::ProtoBuf.ProtoMember(27, Name=@"is_provisioning_product_mod_stack_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_provisioning_product_mod_stack_supported",IsNullable=true)]
        public bool? IsProvisioningProductModStackSupported
        {
            get => _IsProvisioningProductModStackSupportedField;
            set => _IsProvisioningProductModStackSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_provisioning_product_mod_stack_supported", value, isNullable: true);
        }
    
        /// <summary>
        /// Tag 28 is the highest in use, so a new capability would take 29 or above. It would also
        /// need its own backing field and entries in GetUniqueKeys and SetUniqueKeys.
        /// </summary>
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_time_schedule_profiles_delivery_via_hub_supported")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_time_schedule_profiles_delivery_via_hub_supported")]
        [global::ProtoBuf.ProtoMember(28, Name=@"is_time_schedule_profiles_delivery_via_hub_supported")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("is_time_schedule_profiles_delivery_via_hub_supported",IsNullable=true)]
        public bool? IsTimeScheduleProfilesDeliveryViaHubSupported
        {
            get => _IsTimeScheduleProfilesDeliveryViaHubSupportedField;
            // Last validated setter, and last element of the equality tuple and of SetUniqueKeys.
            set => _IsTimeScheduleProfilesDeliveryViaHubSupportedField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability, bool?>(this, "is_time_schedule_profiles_delivery_via_hub_supported", value, isNullable: true);
        }
        /// <summary>
        /// The error map is created empty for each instance and is reachable only through a cast to
        /// IValidatableInternal, because it is an explicit interface implementation. It has no
        /// serializer attributes and is left out of GetUniqueKeys, so it never affects equality,
        /// hashing or protobuf output.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        /// <summary>
        /// object.Equals returns true when both sides are the same reference, including both null,
        /// and false when only one is null. Otherwise it calls the virtual Equals(object), which
        /// leads to the value comparison below. For example, with a null and b null, a == b is
        /// true, while a null and b non-null gives false without calling any instance method.
        /// </summary>
        public static bool operator == (LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability left, LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability right) => object.Equals(left, right);
        
        /// <summary>
        /// This is the negation of the same object.Equals path, so == and != always give opposite
        /// answers for the same pair.
        /// </summary>
        public static bool operator != (LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability left, LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability right) => !object.Equals(left, right);
            
        /// <summary>
        /// Here other != null uses the overloaded operator, which reduces to object.Equals(other,
        /// null) and returns at the reference check without recursing back into this method. For a
        /// non-null other, the result is whether the two boxed 28-element tuples are equal element
        /// by element. For example, IsDsmSupported true on both with everything else null is equal,
        /// while null on one side and false on the other is not.
        /// </summary>
        public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
            
        /// <summary>
        /// A non-SystemCapability argument becomes null through the as cast, so comparing with any
        /// other type returns false.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemCapability);
        
        /// <summary>
        /// The hash is taken from the same tuple as Equals, so equal instances always hash alike.
        /// Because every property is settable, changing any of them changes the hash, so an
        /// instance must not be changed while it is a key in a dictionary or hash set.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        
        /// <summary>
        /// The call passes null as the second argument and forwards groupName unchanged. The result
        /// is whatever immutable dictionary Validator.ConvertErrorMap builds for this instance, and
        /// the method is callable only through an IValidatable reference.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
            
        /// <summary>
        /// Builds a value tuple of all twenty-eight properties in declaration order. A tuple this
        /// long is stored as nested ValueTuples, since each level holds seven items plus a rest
        /// element, but comparison and hashing still cover every element. The result is boxed as
        /// object, so Equals and GetHashCode use the tuple's structural overrides rather than
        /// reference identity. A property left out of this list would be ignored by ==, Equals and
        /// GetHashCode.
        /// </summary>
        private object GetUniqueKeys() => (
        EnterpriseApiVersion,
        IsLauncherActive,
        IsAppAtScaleSupported,
        IsProfileAtScaleSupported,
        IsDeviceTrustSupported,
        IsDsmSupported,
        IsThirdPartyRemoteManagementEnabled,
        IsRefreshSensorsSupported,
        IsEnterpriseResetSupported,
        IsDeviceReassignmentSupported,
        IsDeviceReassignmentEnabled,
        IsUnifiedAppSamplingEnabled,
        IsSfdDeliveryViaHubEnabled,
        IsHubManagedResourceRetentionEnabled,
        IsOfflineDomainJoinEnhancementEnabled,
        IsBaselineDeliveryViaDsmEnabled,
        IsRelinquishOwnershipForCopeSupported,
        IsHubManagedModeSupported,
        IsTargetedSystemUpdateSupported,
        IsStepUpEnrollmentSupported,
        IsDeemConfigurationSupported,
        IsResourceSigningSupported,
        IsRelayServerContentTransferSupported,
        IsCompliancePolicySupported,
        IsCertificateSamplingViaHubSupported,
        IsCertificateProfileDeliveryViaHubSupported,
        IsProvisioningProductModStackSupported,
        IsTimeScheduleProfilesDeliveryViaHubSupported);
            
        /// <summary>
        /// Copies values from any object by reading members with these exact names through dynamic
        /// binding, in the listed order. Each assignment goes through the validated setter, so
        /// validation runs once per member. The source must expose every name at run time, since a
        /// missing member throws a RuntimeBinderException partway through. If that happens, the
        /// members already assigned keep their new values.
        /// </summary>
        private void SetUniqueKeys(object value)
        {
            // The dynamic result is converted to int? at run time, so a source member of an
            // incompatible type fails here, before any flag is touched.
            EnterpriseApiVersion = ((dynamic)value).EnterpriseApiVersion;
            // From this line on, each source value is converted to bool?. A null source value is
            // carried over as null rather than false.
            IsLauncherActive = ((dynamic)value).IsLauncherActive;
            IsAppAtScaleSupported = ((dynamic)value).IsAppAtScaleSupported;
            IsProfileAtScaleSupported = ((dynamic)value).IsProfileAtScaleSupported;
            IsDeviceTrustSupported = ((dynamic)value).IsDeviceTrustSupported;
            IsDsmSupported = ((dynamic)value).IsDsmSupported;
            IsThirdPartyRemoteManagementEnabled = ((dynamic)value).IsThirdPartyRemoteManagementEnabled;
            IsRefreshSensorsSupported = ((dynamic)value).IsRefreshSensorsSupported;
            IsEnterpriseResetSupported = ((dynamic)value).IsEnterpriseResetSupported;
            IsDeviceReassignmentSupported = ((dynamic)value).IsDeviceReassignmentSupported;
            // The supported and enabled reassignment flags are copied separately, so the source
            // can set either one without the other.
            IsDeviceReassignmentEnabled = ((dynamic)value).IsDeviceReassignmentEnabled;
            IsUnifiedAppSamplingEnabled = ((dynamic)value).IsUnifiedAppSamplingEnabled;
            IsSfdDeliveryViaHubEnabled = ((dynamic)value).IsSfdDeliveryViaHubEnabled;
            IsHubManagedResourceRetentionEnabled = ((dynamic)value).IsHubManagedResourceRetentionEnabled;
            IsOfflineDomainJoinEnhancementEnabled = ((dynamic)value).IsOfflineDomainJoinEnhancementEnabled;
            IsBaselineDeliveryViaDsmEnabled = ((dynamic)value).IsBaselineDeliveryViaDsmEnabled;
            IsRelinquishOwnershipForCopeSupported = ((dynamic)value).IsRelinquishOwnershipForCopeSupported;
            IsHubManagedModeSupported = ((dynamic)value).IsHubManagedModeSupported;
            IsTargetedSystemUpdateSupported = ((dynamic)value).IsTargetedSystemUpdateSupported;
            IsStepUpEnrollmentSupported = ((dynamic)value).IsStepUpEnrollmentSupported;
            IsDeemConfigurationSupported = ((dynamic)value).IsDeemConfigurationSupported;
            IsResourceSigningSupported = ((dynamic)value).IsResourceSigningSupported;
            IsRelayServerContentTransferSupported = ((dynamic)value).IsRelayServerContentTransferSupported;
            IsCompliancePolicySupported = ((dynamic)value).IsCompliancePolicySupported;
            IsCertificateSamplingViaHubSupported = ((dynamic)value).IsCertificateSamplingViaHubSupported;
            IsCertificateProfileDeliveryViaHubSupported = ((dynamic)value).IsCertificateProfileDeliveryViaHubSupported;
            IsProvisioningProductModStackSupported = ((dynamic)value).IsProvisioningProductModStackSupported;
            // This final assignment runs only if all twenty-seven earlier reads and setter calls
            // succeeded.
            IsTimeScheduleProfilesDeliveryViaHubSupported = ((dynamic)value).IsTimeScheduleProfilesDeliveryViaHubSupported;
        }
    }
}
#pragma warning restore 1591
