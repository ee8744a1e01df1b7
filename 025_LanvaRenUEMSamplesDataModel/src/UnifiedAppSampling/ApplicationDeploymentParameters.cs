using System.CodeDom.Compiler;
using System.Diagnostics;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling
{
    #region Messages
    [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
    public sealed class ApplicationDeploymentParameters : pb::IMessage<ApplicationDeploymentParameters>
        , pb::IBufferMessage
    {
        private static readonly pb::MessageParser<ApplicationDeploymentParameters> _parser = new pb::MessageParser<ApplicationDeploymentParameters>(() => new ApplicationDeploymentParameters());
        private pb::UnknownFieldSet _unknownFields;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static pb::MessageParser<ApplicationDeploymentParameters> Parser { get { return _parser; } }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.ApplicationSampleRequstV1ModelReflection.Descriptor.MessageTypes[0]; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplicationDeploymentParameters() {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplicationDeploymentParameters(ApplicationDeploymentParameters other) : this() {
          afwVpnConfigUuid_ = other.afwVpnConfigUuid_;
          amapiVpnConfigUuid_ = other.amapiVpnConfigUuid_;
          attributesBlobUuid_ = other.attributesBlobUuid_;
          autoUpdatePriority_ = other.autoUpdatePriority_;
          configurationBlobUuid_ = other.configurationBlobUuid_;
          isBackupPrevented_ = other.isBackupPrevented_;
          isManagementAllowed_ = other.isManagementAllowed_;
          isRemovalPrevented_ = other.isRemovalPrevented_;
          isRemovedOnUnenroll_ = other.isRemovedOnUnenroll_;
          policyBlobUuid_ = other.policyBlobUuid_;
          preReleaseVersion_ = other.preReleaseVersion_;
          provisioningProfileUuid_ = other.provisioningProfileUuid_;
          sdkSettingsConfigUuid_ = other.sdkSettingsConfigUuid_;
          settingsConfigUuid_ = other.settingsConfigUuid_;
          uuid_ = other.uuid_;
          vpnConfigUuid_ = other.vpnConfigUuid_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ApplicationDeploymentParameters Clone() {
          return new ApplicationDeploymentParameters(this);
        }

        /// <summary>Field number for the "AfwVpnConfigUuid" field.</summary>
        public const int AfwVpnConfigUuidFieldNumber = 1;
        private pb::ByteString afwVpnConfigUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString AfwVpnConfigUuid {
          get { return afwVpnConfigUuid_; }
          set {
            afwVpnConfigUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "AmapiVpnConfigUuid" field.</summary>
        public const int AmapiVpnConfigUuidFieldNumber = 2;
        private pb::ByteString amapiVpnConfigUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString AmapiVpnConfigUuid {
          get { return amapiVpnConfigUuid_; }
          set {
            amapiVpnConfigUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "AttributesBlobUuid" field.</summary>
        public const int AttributesBlobUuidFieldNumber = 3;
        private pb::ByteString attributesBlobUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString AttributesBlobUuid {
          get { return attributesBlobUuid_; }
          set {
            attributesBlobUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "AutoUpdatePriority" field.</summary>
        public const int AutoUpdatePriorityFieldNumber = 5;
        private global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority autoUpdatePriority_ = global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority.Unknown;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority AutoUpdatePriority {
          get { return autoUpdatePriority_; }
          set {
            autoUpdatePriority_ = value;
          }
        }

        /// <summary>Field number for the "ConfigurationBlobUuid" field.</summary>
        public const int ConfigurationBlobUuidFieldNumber = 6;
        private pb::ByteString configurationBlobUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString ConfigurationBlobUuid {
          get { return configurationBlobUuid_; }
          set {
            configurationBlobUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "IsBackupPrevented" field.</summary>
        public const int IsBackupPreventedFieldNumber = 7;
        private bool isBackupPrevented_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsBackupPrevented {
          get { return isBackupPrevented_; }
          set {
            isBackupPrevented_ = value;
          }
        }

        /// <summary>Field number for the "IsManagementAllowed" field.</summary>
        public const int IsManagementAllowedFieldNumber = 8;
        private bool isManagementAllowed_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsManagementAllowed {
          get { return isManagementAllowed_; }
          set {
            isManagementAllowed_ = value;
          }
        }

        /// <summary>Field number for the "IsRemovalPrevented" field.</summary>
        public const int IsRemovalPreventedFieldNumber = 9;
        private bool isRemovalPrevented_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsRemovalPrevented {
          get { return isRemovalPrevented_; }
          set {
            isRemovalPrevented_ = value;
          }
        }

        /// <summary>Field number for the "IsRemovedOnUnenroll" field.</summary>
        public const int IsRemovedOnUnenrollFieldNumber = 10;
        private bool isRemovedOnUnenroll_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool IsRemovedOnUnenroll {
          get { return isRemovedOnUnenroll_; }
          set {
            isRemovedOnUnenroll_ = value;
          }
        }

        /// <summary>Field number for the "PolicyBlobUuid" field.</summary>
        public const int PolicyBlobUuidFieldNumber = 11;
        private pb::ByteString policyBlobUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString PolicyBlobUuid {
          get { return policyBlobUuid_; }
          set {
            policyBlobUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "PreReleaseVersion" field.</summary>
        public const int PreReleaseVersionFieldNumber = 12;
        private long preReleaseVersion_;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public long PreReleaseVersion {
          get { return preReleaseVersion_; }
          set {
            preReleaseVersion_ = value;
          }
        }

        /// <summary>Field number for the "ProvisioningProfileUuid" field.</summary>
        public const int ProvisioningProfileUuidFieldNumber = 13;
        private pb::ByteString provisioningProfileUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString ProvisioningProfileUuid {
          get { return provisioningProfileUuid_; }
          set {
            provisioningProfileUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "SdkSettingsConfigUuid" field.</summary>
        public const int SdkSettingsConfigUuidFieldNumber = 14;
        private pb::ByteString sdkSettingsConfigUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString SdkSettingsConfigUuid {
          get { return sdkSettingsConfigUuid_; }
          set {
            sdkSettingsConfigUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "SettingsConfigUuid" field.</summary>
        public const int SettingsConfigUuidFieldNumber = 15;
        private pb::ByteString settingsConfigUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString SettingsConfigUuid {
          get { return settingsConfigUuid_; }
          set {
            settingsConfigUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "Uuid" field.</summary>
        public const int UuidFieldNumber = 16;
        private pb::ByteString uuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString Uuid {
          get { return uuid_; }
          set {
            uuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "VpnConfigUuid" field.</summary>
        public const int VpnConfigUuidFieldNumber = 17;
        private pb::ByteString vpnConfigUuid_ = pb::ByteString.Empty;
        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public pb::ByteString VpnConfigUuid {
          get { return vpnConfigUuid_; }
          set {
            vpnConfigUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
          return Equals(other as ApplicationDeploymentParameters);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(ApplicationDeploymentParameters other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (AfwVpnConfigUuid != other.AfwVpnConfigUuid) return false;
          if (AmapiVpnConfigUuid != other.AmapiVpnConfigUuid) return false;
          if (AttributesBlobUuid != other.AttributesBlobUuid) return false;
          if (AutoUpdatePriority != other.AutoUpdatePriority) return false;
          if (ConfigurationBlobUuid != other.ConfigurationBlobUuid) return false;
          if (IsBackupPrevented != other.IsBackupPrevented) return false;
          if (IsManagementAllowed != other.IsManagementAllowed) return false;
          if (IsRemovalPrevented != other.IsRemovalPrevented) return false;
          if (IsRemovedOnUnenroll != other.IsRemovedOnUnenroll) return false;
          if (PolicyBlobUuid != other.PolicyBlobUuid) return false;
          if (PreReleaseVersion != other.PreReleaseVersion) return false;
          if (ProvisioningProfileUuid != other.ProvisioningProfileUuid) return false;
          if (SdkSettingsConfigUuid != other.SdkSettingsConfigUuid) return false;
          if (SettingsConfigUuid != other.SettingsConfigUuid) return false;
          if (Uuid != other.Uuid) return false;
          if (VpnConfigUuid != other.VpnConfigUuid) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode() {
          int hash = 1;
          if (AfwVpnConfigUuid.Length != 0) hash ^= AfwVpnConfigUuid.GetHashCode();
          if (AmapiVpnConfigUuid.Length != 0) hash ^= AmapiVpnConfigUuid.GetHashCode();
          if (AttributesBlobUuid.Length != 0) hash ^= AttributesBlobUuid.GetHashCode();
          if (AutoUpdatePriority != global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority.Unknown) hash ^= AutoUpdatePriority.GetHashCode();
          if (ConfigurationBlobUuid.Length != 0) hash ^= ConfigurationBlobUuid.GetHashCode();
          if (IsBackupPrevented != false) hash ^= IsBackupPrevented.GetHashCode();
          if (IsManagementAllowed != false) hash ^= IsManagementAllowed.GetHashCode();
          if (IsRemovalPrevented != false) hash ^= IsRemovalPrevented.GetHashCode();
          if (IsRemovedOnUnenroll != false) hash ^= IsRemovedOnUnenroll.GetHashCode();
          if (PolicyBlobUuid.Length != 0) hash ^= PolicyBlobUuid.GetHashCode();
          if (PreReleaseVersion != 0L) hash ^= PreReleaseVersion.GetHashCode();
          if (ProvisioningProfileUuid.Length != 0) hash ^= ProvisioningProfileUuid.GetHashCode();
          if (SdkSettingsConfigUuid.Length != 0) hash ^= SdkSettingsConfigUuid.GetHashCode();
          if (SettingsConfigUuid.Length != 0) hash ^= SettingsConfigUuid.GetHashCode();
          if (Uuid.Length != 0) hash ^= Uuid.GetHashCode();
          if (VpnConfigUuid.Length != 0) hash ^= VpnConfigUuid.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (AfwVpnConfigUuid.Length != 0) {
            output.WriteRawTag(10);
            output.WriteBytes(AfwVpnConfigUuid);
          }
          if (AmapiVpnConfigUuid.Length != 0) {
            output.WriteRawTag(18);
            output.WriteBytes(AmapiVpnConfigUuid);
          }
          if (AttributesBlobUuid.Length != 0) {
            output.WriteRawTag(26);
            output.WriteBytes(AttributesBlobUuid);
          }
          if (AutoUpdatePriority != global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority.Unknown) {
            output.WriteRawTag(40);
            output.WriteEnum((int) AutoUpdatePriority);
          }
          if (ConfigurationBlobUuid.Length != 0) {
            output.WriteRawTag(50);
            output.WriteBytes(ConfigurationBlobUuid);
          }
          if (IsBackupPrevented != false) {
            output.WriteRawTag(56);
            output.WriteBool(IsBackupPrevented);
          }
          if (IsManagementAllowed != false) {
            output.WriteRawTag(64);
            output.WriteBool(IsManagementAllowed);
          }
          if (IsRemovalPrevented != false) {
            output.WriteRawTag(72);
            output.WriteBool(IsRemovalPrevented);
          }
          if (IsRemovedOnUnenroll != false) {
            output.WriteRawTag(80);
            output.WriteBool(IsRemovedOnUnenroll);
          }
          if (PolicyBlobUuid.Length != 0) {
            output.WriteRawTag(90);
            output.WriteBytes(PolicyBlobUuid);
          }
          if (PreReleaseVersion != 0L) {
            output.WriteRawTag(96);
            output.WriteInt64(PreReleaseVersion);
          }
          if (ProvisioningProfileUuid.Length != 0) {
            output.WriteRawTag(106);
            output.WriteBytes(ProvisioningProfileUuid);
          }
          if (SdkSettingsConfigUuid.Length != 0) {
            output.WriteRawTag(114);
            output.WriteBytes(SdkSettingsConfigUuid);
          }
          if (SettingsConfigUuid.Length != 0) {
            output.WriteRawTag(122);
            output.WriteBytes(SettingsConfigUuid);
          }
          if (Uuid.Length != 0) {
            output.WriteRawTag(130, 1);
            output.WriteBytes(Uuid);
          }
          if (VpnConfigUuid.Length != 0) {
            output.WriteRawTag(138, 1);
            output.WriteBytes(VpnConfigUuid);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public int CalculateSize() {
          int size = 0;
          if (AfwVpnConfigUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(AfwVpnConfigUuid);
          }
          if (AmapiVpnConfigUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(AmapiVpnConfigUuid);
          }
          if (AttributesBlobUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(AttributesBlobUuid);
          }
          if (AutoUpdatePriority != global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority.Unknown) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) AutoUpdatePriority);
          }
          if (ConfigurationBlobUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(ConfigurationBlobUuid);
          }
          if (IsBackupPrevented != false) {
            size += 1 + 1;
          }
          if (IsManagementAllowed != false) {
            size += 1 + 1;
          }
          if (IsRemovalPrevented != false) {
            size += 1 + 1;
          }
          if (IsRemovedOnUnenroll != false) {
            size += 1 + 1;
          }
          if (PolicyBlobUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(PolicyBlobUuid);
          }
          if (PreReleaseVersion != 0L) {
            size += 1 + pb::CodedOutputStream.ComputeInt64Size(PreReleaseVersion);
          }
          if (ProvisioningProfileUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(ProvisioningProfileUuid);
          }
          if (SdkSettingsConfigUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(SdkSettingsConfigUuid);
          }
          if (SettingsConfigUuid.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeBytesSize(SettingsConfigUuid);
          }
          if (Uuid.Length != 0) {
            size += 2 + pb::CodedOutputStream.ComputeBytesSize(Uuid);
          }
          if (VpnConfigUuid.Length != 0) {
            size += 2 + pb::CodedOutputStream.ComputeBytesSize(VpnConfigUuid);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(ApplicationDeploymentParameters other) {
          if (other == null) {
            return;
          }
          if (other.AfwVpnConfigUuid.Length != 0) {
            AfwVpnConfigUuid = other.AfwVpnConfigUuid;
          }
          if (other.AmapiVpnConfigUuid.Length != 0) {
            AmapiVpnConfigUuid = other.AmapiVpnConfigUuid;
          }
          if (other.AttributesBlobUuid.Length != 0) {
            AttributesBlobUuid = other.AttributesBlobUuid;
          }
          if (other.AutoUpdatePriority != global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority.Unknown) {
            AutoUpdatePriority = other.AutoUpdatePriority;
          }
          if (other.ConfigurationBlobUuid.Length != 0) {
            ConfigurationBlobUuid = other.ConfigurationBlobUuid;
          }
          if (other.IsBackupPrevented != false) {
            IsBackupPrevented = other.IsBackupPrevented;
          }
          if (other.IsManagementAllowed != false) {
            IsManagementAllowed = other.IsManagementAllowed;
          }
          if (other.IsRemovalPrevented != false) {
            IsRemovalPrevented = other.IsRemovalPrevented;
          }
          if (other.IsRemovedOnUnenroll != false) {
            IsRemovedOnUnenroll = other.IsRemovedOnUnenroll;
          }
          if (other.PolicyBlobUuid.Length != 0) {
            PolicyBlobUuid = other.PolicyBlobUuid;
          }
          if (other.PreReleaseVersion != 0L) {
            PreReleaseVersion = other.PreReleaseVersion;
          }
          if (other.ProvisioningProfileUuid.Length != 0) {
            ProvisioningProfileUuid = other.ProvisioningProfileUuid;
          }
          if (other.SdkSettingsConfigUuid.Length != 0) {
            SdkSettingsConfigUuid = other.SdkSettingsConfigUuid;
          }
          if (other.SettingsConfigUuid.Length != 0) {
            SettingsConfigUuid = other.SettingsConfigUuid;
          }
          if (other.Uuid.Length != 0) {
            Uuid = other.Uuid;
          }
          if (other.VpnConfigUuid.Length != 0) {
            VpnConfigUuid = other.VpnConfigUuid;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
          if ((tag & 7) == 4) {
            // Abort on any end group tag.
            return;
          }
          switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 10: {
                AfwVpnConfigUuid = input.ReadBytes();
                break;
              }
              case 18: {
                AmapiVpnConfigUuid = input.ReadBytes();
                break;
              }
              case 26: {
                AttributesBlobUuid = input.ReadBytes();
                break;
              }
              case 40: {
                AutoUpdatePriority = (global::LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling.AutoUpdatePriority) input.ReadEnum();
                break;
              }
              case 50: {
                ConfigurationBlobUuid = input.ReadBytes();
                break;
              }
              case 56: {
                IsBackupPrevented = input.ReadBool();
                break;
              }
              case 64: {
                IsManagementAllowed = input.ReadBool();
                break;
              }
              case 72: {
                IsRemovalPrevented = input.ReadBool();
                break;
              }
              case 80: {
                IsRemovedOnUnenroll = input.ReadBool();
                break;
              }
              case 90: {
                PolicyBlobUuid = input.ReadBytes();
                break;
              }
              case 96: {
                PreReleaseVersion = input.ReadInt64();
                break;
              }
              case 106: {
                ProvisioningProfileUuid = input.ReadBytes();
                break;
              }
              case 114: {
                SdkSettingsConfigUuid = input.ReadBytes();
                break;
              }
              case 122: {
                SettingsConfigUuid = input.ReadBytes();
                break;
              }
              case 130: {
                Uuid = input.ReadBytes();
                break;
              }
              case 138: {
                VpnConfigUuid = input.ReadBytes();
                break;
              }
            }
          }
        }
      
    }
    #endregion
}
