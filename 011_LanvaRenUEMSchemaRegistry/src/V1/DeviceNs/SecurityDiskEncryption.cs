/*
 * Holds one device's disk-encryption state as a sealed record of seven nullable values. Each value
 * maps to the same snake_case name for System.Text.Json, Newtonsoft.Json, protobuf-net and the
 * Alias attribute. Every setter sends the incoming value through Validator.ValidateAndReturn and
 * stores whatever comes back. Equality and hashing are by value: GetUniqueKeys packs all seven
 * properties into an anonymous object, and the compiler-generated Equals and GetHashCode of that
 * object compare its members one by one. Errors are read through the explicit
 * IValidatable.Validate, which hands this instance and a group name to Validator.ConvertErrorMap.
 */
using LanvaRen.UEM.Messaging;
using System;
using System.CodeDom.Compiler;
using Avro;
using Avro.Specific;
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{

    /// <summary>
    /// With UseProtoMembersOnly set, only properties carrying ProtoMember take part in protobuf-net
    /// serialization. The tags 1 to 7 therefore define the wire layout, and renumbering any of them
    /// breaks the reading of payloads written with the old numbers.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199"), global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = @"DeviceSecurityDiskEncryption", Origin = @"device_ns.security.proto")]
    public sealed class SecurityDiskEncryption : global::System.IEquatable<SecurityDiskEncryption>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityDiskEncryptionStatus? _EncryptionStatusField;
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"encryption_status")]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"encryption_status")]
        [global::Newtonsoft.Json.JsonPropertyAttribute(@"encryption_status")]
        [Alias("encryption_status", IsNullable = true)]
        public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityDiskEncryptionStatus? EncryptionStatus
        {
            get => _EncryptionStatusField;
            // Every assignment runs through the validator, including assignments made by
            // SetUniqueKeys. Each field passes its own alias name and the same true flag, so the
            // field is identified by its serialized name.
            set => _EncryptionStatusField = Validator.ValidateAndReturn(this, "encryption_status", value, true);
        }

        private global::System.Nullable<bool> _IsEncryptedField;
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"is_encrypted")]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"is_encrypted"), global::ProtoBuf.NullWrappedValueAttribute]
        [global::Newtonsoft.Json.JsonPropertyAttribute(@"is_encrypted")]
        [Alias("is_encrypted", IsNullable = true)]
        public bool? IsEncrypted
        {
            get => _IsEncryptedField;
            set => _IsEncryptedField = Validator.ValidateAndReturn(this, "is_encrypted", value, true);
        }

        /// <summary>
        /// The recovery key is one of the seven equality keys. Two records that differ only in this
        /// string are unequal and usually hash differently.
        /// </summary>
        private string _RecoveryKeyField;
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"recovery_key")]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"recovery_key"), global::ProtoBuf.NullWrappedValueAttribute]
        [global::Newtonsoft.Json.JsonPropertyAttribute(@"recovery_key")]
        [Alias("recovery_key", IsNullable = true)]
        public string RecoveryKey
        {
            get => _RecoveryKeyField;
            set => _RecoveryKeyField = Validator.ValidateAndReturn(this, "recovery_key", value, true);
        }

        private global::System.Nullable<int> _HardwareEncryptionCapabilitiesField;
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"hardware_encryption_capabilities")]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"hardware_encryption_capabilities"), global::ProtoBuf.NullWrappedValueAttribute]
        [global::Newtonsoft.Json.JsonPropertyAttribute(@"hardware_encryption_capabilities")]
        [Alias("hardware_encryption_capabilities", IsNullable = true)]
        public int? HardwareEncryptionCapabilities
        {
            get => _HardwareEncryptionCapabilitiesField;
            set => _HardwareEncryptionCapabilitiesField = Validator.ValidateAndReturn(this, "hardware_encryption_capabilities", value, true);
        }

        private global::System.Nullable<bool> _AnyDriveNotEncryptedField;
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"any_drive_not_encrypted")]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"any_drive_not_encrypted"), global::ProtoBuf.NullWrappedValueAttribute]
        [global::Newtonsoft.Json.JsonPropertyAttribute(@"any_drive_not_encrypted")]
        [Alias("any_drive_not_encrypted", IsNullable = true)]
        public bool? AnyDriveNotEncrypted
        {
            get => _AnyDriveNotEncryptedField;
            set => _AnyDriveNotEncryptedField = Validator.ValidateAndReturn(this, "any_drive_not_encrypted", value, true);
        }

        private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityDiskEncryptionMethod? _EncryptionMethodField;
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"encryption_method")]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"encryption_method")]
        [global::Newtonsoft.Json.JsonPropertyAttribute(@"encryption_method")]
        [Alias("encryption_method", IsNullable = true)]
        public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityDiskEncryptionMethod? EncryptionMethod
        {
            get => _EncryptionMethodField;
            set => _EncryptionMethodField = Validator.ValidateAndReturn(this, "encryption_method", value, true);
        }

        private global::System.Nullable<bool> _IsRecoveryKeyPresentField;
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"is_recovery_key_present")]
        [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"is_recovery_key_present"), global::ProtoBuf.NullWrappedValueAttribute]
        [global::Newtonsoft.Json.JsonPropertyAttribute(@"is_recovery_key_present")]
        [Alias("is_recovery_key_present", IsNullable = true)]
        public bool? IsRecoveryKeyPresent
        {
            get => _IsRecoveryKeyPresentField;
            set => _IsRecoveryKeyPresentField = Validator.ValidateAndReturn(this, "is_recovery_key_present", value, true);
        }

        /// <summary>
        /// object.Equals handles null on both sides before calling the virtual Equals. Two null
        /// operands compare equal, and a single null operand makes the result false.
        /// </summary>
        public static bool operator ==(SecurityDiskEncryption left, SecurityDiskEncryption right) => object.Equals(left, right);
        public static bool operator !=(SecurityDiskEncryption left, SecurityDiskEncryption right) => !object.Equals(left, right);
        /// <summary>
        /// The anonymous key objects compare member by member, with nullable values compared by
        /// value. For example, two instances with IsEncrypted = true and every other property null
        /// are equal.
        /// </summary>
        public bool Equals(SecurityDiskEncryption other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => Equals(obj as SecurityDiskEncryption);

        /// <summary>
        /// The hash comes from all seven properties. Changing any of them while the instance is a
        /// dictionary key or a HashSet member changes its hash, so that collection can no longer
        /// find the instance.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// The second argument is passed as null. The resulting immutable dictionary is built from
        /// this instance and the given group name.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<SecurityDiskEncryption>(this, null, groupName);
        /// <summary>
        /// Each instance gets its own mutable error map when it is constructed. The map is not
        /// among the equality keys, so two records with different errors can still be equal.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        /// <summary>
        /// Each cast names the member's type explicitly. Every cast matches its property's type, so
        /// no value changes, but the resulting anonymous type stays fixed even if a property type
        /// drifts.
        /// </summary>
        private object GetUniqueKeys() => new
        {
            EncryptionStatus = (global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityDiskEncryptionStatus?)EncryptionStatus,
            IsEncrypted = (global::System.Nullable<bool>)IsEncrypted,
            RecoveryKey = (string)RecoveryKey,
            HardwareEncryptionCapabilities = (global::System.Nullable<int>)HardwareEncryptionCapabilities,
            AnyDriveNotEncrypted = (global::System.Nullable<bool>)AnyDriveNotEncrypted,
            EncryptionMethod = (global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityDiskEncryptionMethod?)EncryptionMethod,
            IsRecoveryKeyPresent = (global::System.Nullable<bool>)IsRecoveryKeyPresent
        };
        /// <summary>
        /// The members are bound by name at run time, so any object exposing the seven property
        /// names works. If a name is missing, a RuntimeBinderException is thrown and any earlier
        /// assignments stay in place.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            // The values are assigned through the public setters in declaration order, so each one
            // is validated exactly as an outside assignment would be.
            EncryptionStatus = value.EncryptionStatus;
            IsEncrypted = value.IsEncrypted;
            RecoveryKey = value.RecoveryKey;
            HardwareEncryptionCapabilities = value.HardwareEncryptionCapabilities;
            AnyDriveNotEncrypted = value.AnyDriveNotEncrypted;
            EncryptionMethod = value.EncryptionMethod;
            IsRecoveryKeyPresent = value.IsRecoveryKeyPresent;
        }
    }
}
