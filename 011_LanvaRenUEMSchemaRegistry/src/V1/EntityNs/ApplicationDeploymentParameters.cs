namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.ComponentModel;
    using global::Avro;
    using global::Avro.Specific;
    using Newtonsoft.Json;
    using ProtoBuf;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("entity_ns.application_deployment_parameters", SchemaUri="avro://entity_ns/application_deployment_parameters")]
    [ProtoContract(UseProtoMembersOnly=true, Name="EntityApplicationDeploymentParameters", Origin="entity_ns.application_deployment_parameters.proto")]
    public sealed class ApplicationDeploymentParameters : System.IEquatable<ApplicationDeploymentParameters>, ICommonEntity, IValidatable, IValidatableInternal
    {
        private System.Nullable<System.Guid> _AfwVpnConfigUuidField;
        
        private System.Nullable<System.Guid> _AttributesBlobUuidField;
        
        private System.Nullable<SupportedApplicationAutoUpdatePriority> _AutoUpdatePriorityField;
        
        private System.Nullable<System.Guid> _ConfigurationBlobUuidField;
        
        private System.Nullable<bool> _IsBackupPreventedField;
        
        private System.Nullable<bool> _IsManagementAllowedField;
        
        private System.Nullable<bool> _IsRemovalPreventedField;
        
        private System.Nullable<bool> _IsRemovedOnUnenrollField;
        
        private System.Nullable<int> _PreReleaseVersionField;
        
        private System.Nullable<System.Guid> _ProvisioningProfileUuidField;
        
        private System.Nullable<System.Guid> _SdkSettingsConfigUuidField;
        
        private System.Nullable<System.Guid> _SettingsConfigUuidField;
        
        private System.Nullable<System.Guid> _VpnConfigUuidField;
        
        private System.Guid _UuidField;
        
        private System.Nullable<System.Guid> _PolicyBlobUuidField;
        
        private System.Nullable<System.Guid> _AmapiVpnConfigUuidField;
        
        private System.Nullable<System.Guid> _RelayProfileUuidField;
        
        private System.Nullable<System.Guid> _ContentFilterProfileUuidField;
        
        private System.Nullable<System.Guid> _DnsProxyProfileUuidField;
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> AfwVpnConfigUuid {
            get {
                return this._AfwVpnConfigUuidField;
            }
            set {
                _AfwVpnConfigUuidField = Validator.ValidateAndReturn(this, "afw_vpn_config_uuid", value, true);
            }
        }
        
        [Alias("afw_vpn_config_uuid", IsNullable = true)]
        [ProtoMember(1, Name="afw_vpn_config_uuid")]
        [NullWrappedValue]
        [JsonProperty("afw_vpn_config_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("afw_vpn_config_uuid")]
        public string SerializedAfwVpnConfigUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.AfwVpnConfigUuid);
            }
            set {
                this.AfwVpnConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> AttributesBlobUuid {
            get {
                return this._AttributesBlobUuidField;
            }
            set {
                _AttributesBlobUuidField = Validator.ValidateAndReturn(this, "attributes_blob_uuid", value, true);
            }
        }
        
        [Alias("attributes_blob_uuid", IsNullable = true)]
        [ProtoMember(2, Name="attributes_blob_uuid")]
        [NullWrappedValue]
        [JsonProperty("attributes_blob_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("attributes_blob_uuid")]
        public string SerializedAttributesBlobUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.AttributesBlobUuid);
            }
            set {
                this.AttributesBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [Alias("auto_update_priority", IsNullable = true)]
        [ProtoMember(3, Name="auto_update_priority")]
        [JsonProperty("auto_update_priority")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("auto_update_priority")]
        public System.Nullable<SupportedApplicationAutoUpdatePriority> AutoUpdatePriority {
            get {
                return this._AutoUpdatePriorityField;
            }
            set {
                _AutoUpdatePriorityField = Validator.ValidateAndReturn(this, "auto_update_priority", value, true);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> ConfigurationBlobUuid {
            get {
                return this._ConfigurationBlobUuidField;
            }
            set {
                _ConfigurationBlobUuidField = Validator.ValidateAndReturn(this, "configuration_blob_uuid", value, true);
            }
        }
        
        [Alias("configuration_blob_uuid", IsNullable = true)]
        [ProtoMember(4, Name="configuration_blob_uuid")]
        [NullWrappedValue]
        [JsonProperty("configuration_blob_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("configuration_blob_uuid")]
        public string SerializedConfigurationBlobUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.ConfigurationBlobUuid);
            }
            set {
                this.ConfigurationBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [Alias("is_backup_prevented", IsNullable = true)]
        [ProtoMember(5, Name="is_backup_prevented")]
        [NullWrappedValue]
        [JsonProperty("is_backup_prevented")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_backup_prevented")]
        public System.Nullable<bool> IsBackupPrevented {
            get {
                return this._IsBackupPreventedField;
            }
            set {
                _IsBackupPreventedField = Validator.ValidateAndReturn(this, "is_backup_prevented", value, true);
            }
        }
        
        [Alias("is_management_allowed", IsNullable = true)]
        [ProtoMember(6, Name="is_management_allowed")]
        [NullWrappedValue]
        [JsonProperty("is_management_allowed")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_management_allowed")]
        public System.Nullable<bool> IsManagementAllowed {
            get {
                return this._IsManagementAllowedField;
            }
            set {
                _IsManagementAllowedField = Validator.ValidateAndReturn(this, "is_management_allowed", value, true);
            }
        }
        
        [Alias("is_removal_prevented", IsNullable = true)]
        [ProtoMember(7, Name="is_removal_prevented")]
        [NullWrappedValue]
        [JsonProperty("is_removal_prevented")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_removal_prevented")]
        public System.Nullable<bool> IsRemovalPrevented {
            get {
                return this._IsRemovalPreventedField;
            }
            set {
                _IsRemovalPreventedField = Validator.ValidateAndReturn(this, "is_removal_prevented", value, true);
            }
        }
        
        [Alias("is_removed_on_unenroll", IsNullable = true)]
        [ProtoMember(8, Name="is_removed_on_unenroll")]
        [NullWrappedValue]
        [JsonProperty("is_removed_on_unenroll")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_removed_on_unenroll")]
        public System.Nullable<bool> IsRemovedOnUnenroll {
            get {
                return this._IsRemovedOnUnenrollField;
            }
            set {
                _IsRemovedOnUnenrollField = Validator.ValidateAndReturn(this, "is_removed_on_unenroll", value, true);
            }
        }
        
        [Alias("pre_release_version", IsNullable = true)]
        [ProtoMember(9, Name="pre_release_version")]
        [NullWrappedValue]
        [JsonProperty("pre_release_version")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("pre_release_version")]
        public System.Nullable<int> PreReleaseVersion {
            get {
                return this._PreReleaseVersionField;
            }
            set {
                _PreReleaseVersionField = Validator.ValidateAndReturn(this, "pre_release_version", value, true);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> ProvisioningProfileUuid {
            get {
                return this._ProvisioningProfileUuidField;
            }
            set {
                _ProvisioningProfileUuidField = Validator.ValidateAndReturn(this, "provisioning_profile_uuid", value, true);
            }
        }
        
        [Alias("provisioning_profile_uuid", IsNullable = true)]
        [ProtoMember(10, Name="provisioning_profile_uuid")]
        [NullWrappedValue]
        [JsonProperty("provisioning_profile_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("provisioning_profile_uuid")]
        public string SerializedProvisioningProfileUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.ProvisioningProfileUuid);
            }
            set {
                this.ProvisioningProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> SdkSettingsConfigUuid {
            get {
                return this._SdkSettingsConfigUuidField;
            }
            set {
                _SdkSettingsConfigUuidField = Validator.ValidateAndReturn(this, "sdk_settings_config_uuid", value, true);
            }
        }
        
        [Alias("sdk_settings_config_uuid", IsNullable = true)]
        [ProtoMember(11, Name="sdk_settings_config_uuid")]
        [NullWrappedValue]
        [JsonProperty("sdk_settings_config_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sdk_settings_config_uuid")]
        public string SerializedSdkSettingsConfigUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.SdkSettingsConfigUuid);
            }
            set {
                this.SdkSettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> SettingsConfigUuid {
            get {
                return this._SettingsConfigUuidField;
            }
            set {
                _SettingsConfigUuidField = Validator.ValidateAndReturn(this, "settings_config_uuid", value, true);
            }
        }
        
        [Alias("settings_config_uuid", IsNullable = true)]
        [ProtoMember(12, Name="settings_config_uuid")]
        [NullWrappedValue]
        [JsonProperty("settings_config_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("settings_config_uuid")]
        public string SerializedSettingsConfigUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.SettingsConfigUuid);
            }
            set {
                this.SettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> VpnConfigUuid {
            get {
                return this._VpnConfigUuidField;
            }
            set {
                _VpnConfigUuidField = Validator.ValidateAndReturn(this, "vpn_config_uuid", value, true);
            }
        }
        
        [Alias("vpn_config_uuid", IsNullable = true)]
        [ProtoMember(13, Name="vpn_config_uuid")]
        [NullWrappedValue]
        [JsonProperty("vpn_config_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("vpn_config_uuid")]
        public string SerializedVpnConfigUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.VpnConfigUuid);
            }
            set {
                this.VpnConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Guid Uuid {
            get {
                return this._UuidField;
            }
            set {
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }
        
        [Alias("uuid", IsNullable = false)]
        [ProtoMember(14, Name="uuid")]
        [JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("uuid")]
        public string SerializedUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            }
            set {
                global::System.Nullable<System.Guid> temp = ConvertLogicalType.FromSerializedUuid(value);
                this.Uuid = temp.HasValue ? temp.GetValueOrDefault() : DefaultValue.For<System.Guid>();
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> PolicyBlobUuid {
            get {
                return this._PolicyBlobUuidField;
            }
            set {
                _PolicyBlobUuidField = Validator.ValidateAndReturn(this, "policy_blob_uuid", value, true);
            }
        }
        
        [Alias("policy_blob_uuid", IsNullable = true)]
        [ProtoMember(15, Name="policy_blob_uuid")]
        [NullWrappedValue]
        [JsonProperty("policy_blob_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("policy_blob_uuid")]
        public string SerializedPolicyBlobUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.PolicyBlobUuid);
            }
            set {
                this.PolicyBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> AmapiVpnConfigUuid {
            get {
                return this._AmapiVpnConfigUuidField;
            }
            set {
                _AmapiVpnConfigUuidField = Validator.ValidateAndReturn(this, "amapi_vpn_config_uuid", value, true);
            }
        }
        
        [Alias("amapi_vpn_config_uuid", IsNullable = true)]
        [ProtoMember(16, Name="amapi_vpn_config_uuid")]
        [NullWrappedValue]
        [JsonProperty("amapi_vpn_config_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("amapi_vpn_config_uuid")]
        public string SerializedAmapiVpnConfigUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.AmapiVpnConfigUuid);
            }
            set {
                this.AmapiVpnConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> RelayProfileUuid {
            get {
                return this._RelayProfileUuidField;
            }
            set {
                _RelayProfileUuidField = Validator.ValidateAndReturn(this, "relay_profile_uuid", value, true);
            }
        }
        
        [Alias("relay_profile_uuid", IsNullable = true)]
        [ProtoMember(17, Name="relay_profile_uuid")]
        [NullWrappedValue]
        [JsonProperty("relay_profile_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("relay_profile_uuid")]
        public string SerializedRelayProfileUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.RelayProfileUuid);
            }
            set {
                this.RelayProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> ContentFilterProfileUuid {
            get {
                return this._ContentFilterProfileUuidField;
            }
            set {
                _ContentFilterProfileUuidField = Validator.ValidateAndReturn(this, "content_filter_profile_uuid", value, true);
            }
        }
        
        [Alias("content_filter_profile_uuid", IsNullable = true)]
        [ProtoMember(18, Name="content_filter_profile_uuid")]
        [NullWrappedValue]
        [JsonProperty("content_filter_profile_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("content_filter_profile_uuid")]
        public string SerializedContentFilterProfileUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.ContentFilterProfileUuid);
            }
            set {
                this.ContentFilterProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public System.Nullable<System.Guid> DnsProxyProfileUuid {
            get {
                return this._DnsProxyProfileUuidField;
            }
            set {
                _DnsProxyProfileUuidField = Validator.ValidateAndReturn(this, "dns_proxy_profile_uuid", value, true);
            }
        }
        
        [Alias("dns_proxy_profile_uuid", IsNullable = true)]
        [ProtoMember(19, Name="dns_proxy_profile_uuid")]
        [NullWrappedValue]
        [JsonProperty("dns_proxy_profile_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("dns_proxy_profile_uuid")]
        public string SerializedDnsProxyProfileUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.DnsProxyProfileUuid);
            }
            set {
                this.DnsProxyProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator ==(ApplicationDeploymentParameters left, ApplicationDeploymentParameters right) {
            return object.Equals(left, right);
        }
        
        public static bool operator !=(ApplicationDeploymentParameters left, ApplicationDeploymentParameters right) {
            return !object.Equals(left, right);
        }
        
        public bool Equals(ApplicationDeploymentParameters other) {
            return (other != null) &&
             this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj) {
            return Equals(obj as ApplicationDeploymentParameters);
        }
        
        public override int GetHashCode() {
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        object GetUniqueKeys() {
            return new 
            {
                AfwVpnConfigUuid = this.AfwVpnConfigUuid,
                AttributesBlobUuid = this.AttributesBlobUuid,
                AutoUpdatePriority = this.AutoUpdatePriority,
                ConfigurationBlobUuid = this.ConfigurationBlobUuid,
                IsBackupPrevented = this.IsBackupPrevented,
                IsManagementAllowed = this.IsManagementAllowed,
                IsRemovalPrevented = this.IsRemovalPrevented,
                IsRemovedOnUnenroll = this.IsRemovedOnUnenroll,
                PreReleaseVersion = this.PreReleaseVersion,
                ProvisioningProfileUuid = this.ProvisioningProfileUuid,
                SdkSettingsConfigUuid = this.SdkSettingsConfigUuid,
                SettingsConfigUuid = this.SettingsConfigUuid,
                VpnConfigUuid = this.VpnConfigUuid,
                Uuid = this.Uuid,
                PolicyBlobUuid = this.PolicyBlobUuid,
                AmapiVpnConfigUuid = this.AmapiVpnConfigUuid,
                RelayProfileUuid = this.RelayProfileUuid,
                ContentFilterProfileUuid = this.ContentFilterProfileUuid,
                DnsProxyProfileUuid = this.DnsProxyProfileUuid
            };
        }
        
        void SetUniqueKeys(dynamic value) {
            AfwVpnConfigUuid = value.AfwVpnConfigUuid;
            AttributesBlobUuid = value.AttributesBlobUuid;
            AutoUpdatePriority = value.AutoUpdatePriority;
            ConfigurationBlobUuid = value.ConfigurationBlobUuid;
            IsBackupPrevented = value.IsBackupPrevented;
            IsManagementAllowed = value.IsManagementAllowed;
            IsRemovalPrevented = value.IsRemovalPrevented;
            IsRemovedOnUnenroll = value.IsRemovedOnUnenroll;
            PreReleaseVersion = value.PreReleaseVersion;
            ProvisioningProfileUuid = value.ProvisioningProfileUuid;
            SdkSettingsConfigUuid = value.SdkSettingsConfigUuid;
            SettingsConfigUuid = value.SettingsConfigUuid;
            VpnConfigUuid = value.VpnConfigUuid;
            Uuid = value.Uuid;
            PolicyBlobUuid = value.PolicyBlobUuid;
            AmapiVpnConfigUuid = value.AmapiVpnConfigUuid;
            RelayProfileUuid = value.RelayProfileUuid;
            ContentFilterProfileUuid = value.ContentFilterProfileUuid;
            DnsProxyProfileUuid = value.DnsProxyProfileUuid;
        }
    }
}
