namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using Newtonsoft.Json;
    using ProtoBuf;

    [ProtoContract(Origin = "application_ns.adp_delivery_ios.proto", UseProtoMembersOnly = true, Name = "ApplicationApplicationInstallationAssets")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class ApplicationInstallationAssets : IEquatable<ApplicationInstallationAssets>, IApplicationEntity, IValidatable, IValidatableInternal
    {
        private bool? _IsRemovedOnUnenrollField;

        [Alias("is_removed_on_unenroll", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(1, Name = "is_removed_on_unenroll")]
        [global::ProtoBuf.NullWrappedValue]
        [JsonProperty("is_removed_on_unenroll")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_removed_on_unenroll")]
        public bool? IsRemovedOnUnenroll
        {
            get
            {
                return _IsRemovedOnUnenrollField;
            }
            set
            {
                _IsRemovedOnUnenrollField = Validator.ValidateAndReturn(this, "is_removed_on_unenroll", value, isNullable: true);
            }
        }

        private bool? _IsBackupPreventedField;

        [Alias("is_backup_prevented", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(2, Name = "is_backup_prevented")]
        [global::ProtoBuf.NullWrappedValue]
        [JsonProperty("is_backup_prevented")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_backup_prevented")]
        public bool? IsBackupPrevented
        {
            get
            {
                return _IsBackupPreventedField;
            }
            set
            {
                _IsBackupPreventedField = Validator.ValidateAndReturn(this, "is_backup_prevented", value, isNullable: true);
            }
        }

        private bool? _IsManagementAllowedField;

        [Alias("is_management_allowed", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(3, Name = "is_management_allowed")]
        [global::ProtoBuf.NullWrappedValue]
        [JsonProperty("is_management_allowed")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_management_allowed")]
        public bool? IsManagementAllowed
        {
            get
            {
                return _IsManagementAllowedField;
            }
            set
            {
                _IsManagementAllowedField = Validator.ValidateAndReturn(this, "is_management_allowed", value, isNullable: true);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(ApplicationInstallationAssets left, ApplicationInstallationAssets right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ApplicationInstallationAssets left, ApplicationInstallationAssets right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(ApplicationInstallationAssets other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ApplicationInstallationAssets);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, groupName: groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                IsRemovedOnUnenroll,
                IsBackupPrevented,
                IsManagementAllowed
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            IsRemovedOnUnenroll = value.IsRemovedOnUnenroll;
            IsBackupPrevented = value.IsBackupPrevented;
            IsManagementAllowed = value.IsManagementAllowed;
        }
    }
}
