using Avro;
using Avro.Specific;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs{
    /// <summary>
    /// Geneated by LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator v8.2.9692.199
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "ApplicationAdpDeliveryIos", Origin = "application_ns.adp_delivery_ios.proto")]
    [Alias("application_ns.adp_delivery_ios", SchemaUri = "avro://application_ns/adp_delivery_ios")]
    public sealed class AdpDeliveryIos : IAdpDeliveryGroup, IEquatable<AdpDeliveryIos>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// An empty group, for deserializers.
        /// </summary>
        public AdpDeliveryIos()
        {
        }

        /// <summary>
        /// The iOS group of the given deployment parameters; an assets block only where one of its values is set.
        /// </summary>
        public AdpDeliveryIos(global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ApplicationDeploymentParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }

            SdkSettingsConfigUuid = parameters.SdkSettingsConfigUuid;
            SettingsConfigUuid = parameters.SettingsConfigUuid;
            ProvisioningProfileUuid = parameters.ProvisioningProfileUuid;

            if (parameters.IsRemovalPrevented != null || parameters.AttributesBlobUuid != null || parameters.ConfigurationBlobUuid != null || parameters.VpnConfigUuid != null
                || parameters.DnsProxyProfileUuid != null || parameters.ContentFilterProfileUuid != null || parameters.RelayProfileUuid != null)
            {
                SettingsAssets = new ApplicationSettingsAssets
                {
                    IsRemovalPrevented = parameters.IsRemovalPrevented,
                    AttributesBlobUuid = parameters.AttributesBlobUuid,
                    ConfigurationBlobUuid = parameters.ConfigurationBlobUuid,
                    VpnConfigUuid = parameters.VpnConfigUuid,
                    DnsProxyProfileUuid = parameters.DnsProxyProfileUuid,
                    ContentFilterProfileUuid = parameters.ContentFilterProfileUuid,
                    RelayProfileUuid = parameters.RelayProfileUuid,
                };
            }

            if (parameters.IsRemovedOnUnenroll != null || parameters.IsBackupPrevented != null || parameters.IsManagementAllowed != null)
            {
                InstallationAssets = new ApplicationInstallationAssets
                {
                    IsRemovedOnUnenroll = parameters.IsRemovedOnUnenroll,
                    IsBackupPrevented = parameters.IsBackupPrevented,
                    IsManagementAllowed = parameters.IsManagementAllowed,
                };
            }
        }

        #region "Backing Fields"

        private Guid? _SdkSettingsConfigUuidField;

        private Guid? _SettingsConfigUuidField;

        private Guid? _ProvisioningProfileUuidField;

        private ApplicationSettingsAssets? _SettingsAssetsField;

        private ApplicationInstallationAssets? _InstallationAssetsField;
        #endregion

        #region IAdpDeliveryGroup Properties
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Guid? SdkSettingsConfigUuid
        {
            get
            {
                return _SdkSettingsConfigUuidField;
            }
            set
            {
                _SdkSettingsConfigUuidField = Validator.ValidateAndReturn(this, "sdk_settings_config_uuid", value, true);
            }
        }
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [Alias("sdk_settings_config_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(1, Name = "sdk_settings_config_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [JsonPropertyName("sdk_settings_config_uuid")]
        [Newtonsoft.Json.JsonProperty("sdk_settings_config_uuid")]
        public string SerializedSdkSettingsConfigUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(SdkSettingsConfigUuid);
            }
            set
            {
                SdkSettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Guid? SettingsConfigUuid
        {
            get
            {
                return _SettingsConfigUuidField;
            }
            set
            {
                _SettingsConfigUuidField = Validator.ValidateAndReturn(this, "settings_config_uuid", value, true);
            }
        }
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [Alias("settings_config_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(2, Name = "settings_config_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [JsonPropertyName("settings_config_uuid")]
        [Newtonsoft.Json.JsonProperty("settings_config_uuid")]
        public string SerializedSettingsConfigUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(SettingsConfigUuid);
            }
            set
            {
                SettingsConfigUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Guid? ProvisioningProfileUuid
        {
            get
            {
                return _ProvisioningProfileUuidField;
            }
            set
            {
                _ProvisioningProfileUuidField = Validator.ValidateAndReturn(this, "provisioning_profile_uuid", value, true);
            }
        }
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [Alias("provisioning_profile_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(3, Name = "provisioning_profile_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [JsonPropertyName("provisioning_profile_uuid")]
        [Newtonsoft.Json.JsonProperty("provisioning_profile_uuid")]
        public string SerializedProvisioningProfileUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(ProvisioningProfileUuid);
            }
            set
            {
                ProvisioningProfileUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        /// <summary>
        /// Nullable entity type as property
        /// </summary>
        [Alias("settings_assets", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(4, Name = "settings_assets")]
        [JsonPropertyName("settings_assets")]
        [Newtonsoft.Json.JsonProperty("settings_assets")]
        public ApplicationSettingsAssets? SettingsAssets
        {
            get
            {
                return _SettingsAssetsField;
            }
            set
            {
                _SettingsAssetsField = Validator.ValidateAndReturn(this, "settings_assets", value, true);
            }
        }
        /// <summary>
        /// Nullable entity type as property
        /// </summary>
        [Alias("installation_assets", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(5, Name = "installation_assets")]
        [JsonPropertyName("installation_assets")]
        [Newtonsoft.Json.JsonProperty("installation_assets")]
        public ApplicationInstallationAssets? InstallationAssets
        {
            get
            {
                return _InstallationAssetsField;
            }
            set
            {
                _InstallationAssetsField = Validator.ValidateAndReturn(this, "installation_assets", value, true);
            }
        }
        #endregion
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        #region IEquatable Methods
        #pragma warning disable CS0660, CS0661
        public static bool operator ==(AdpDeliveryIos left, AdpDeliveryIos right)
        {
            return object.Equals(left, right);
        }
        #pragma warning restore CS0660, CS0661
        public static bool operator !=(AdpDeliveryIos left, AdpDeliveryIos right)
        {
            return !object.Equals(left, right);
        }
        public bool Equals(AdpDeliveryIos other)
        {
            return other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as AdpDeliveryIos);
        }
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }
        #endregion
        #region IValidation Methods

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        #endregion
        #region Unique Key Filters

        /// <summary>
        /// Retrieve the values of the properties that make this object unique.
        /// </summary>
        /// <remarks>
        /// This function can be used to determine if there exists an object with a specific
        /// combination of values in storage. The resulting object can be used to invoke a call to check
        /// and likely invoke update. (Normally this is used with the Create function).
        /// This method also gets used extensively in the Equals and GetHashCode overrides that this class uses.
        /// </remarks>
        private object GetUniqueKeys()
        {
            return new
            {
                SdkSettingsConfigUuid,
                SettingsConfigUuid,
                ProvisioningProfileUuid,
                SettingsAssets,
                InstallationAssets
            };
        }

        /// <summary>
        /// Set the values for the unique properties we read off the database into our structure.
        /// </summary>
        /// <param name="value">Should be an anonymous object as returned by GetUniqueKeys. Properties 
        /// can be of any order as long as the property names and type match that of the unique keys.
        /// </param>
        private void SetUniqueKeys(dynamic value)
        {
            SdkSettingsConfigUuid = value.SdkSettingsConfigUuid;
            SettingsConfigUuid = value.SettingsConfigUuid;
            ProvisioningProfileUuid = value.ProvisioningProfileUuid;
            SettingsAssets = value.SettingsAssets;
            InstallationAssets = value.InstallationAssets;
        }
        #endregion
    }
}
