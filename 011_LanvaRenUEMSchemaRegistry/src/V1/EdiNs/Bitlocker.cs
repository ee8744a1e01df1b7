using System;
using System.Collections.Immutable;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Generic;
using JsonIgnore = Newtonsoft.Json.JsonIgnoreAttribute;
using JsonProperty = Newtonsoft.Json.JsonPropertyAttribute;
using JsonIgnoreST = System.Text.Json.Serialization.JsonIgnoreAttribute;
using JsonPropertyST = System.Text.Json.Serialization.JsonPropertyNameAttribute;
using ProtoContract = ProtoBuf.ProtoContractAttribute;
using ProtoMember = ProtoBuf.ProtoMemberAttribute;
namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    /// <summary>
    /// One drive-encryption report per device. Field numbers and names are shared by Avro, protobuf
    /// and both JSON serializers, so renaming or renumbering a member breaks records that are
    /// already stored.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("edi_ns.bitlocker", SchemaUri = "avro://edi_ns/bitlocker")]
    [ProtoContract(Name = "EdiBitlocker", UseProtoMembersOnly = true, Origin = "edi_ns.bitlocker.proto")]
    public sealed class Bitlocker : IEquatable<Bitlocker>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// UUID of the iOS/iPadOS/macOS device or Android device
        /// </summary>
        /// <value>UUID of the iOS/iPadOS/macOS device or Android device</value>
        /// <remarks>
        /// Private backing field for property <see cref="DeviceUuid"/>.
        /// </remarks>
        private Guid _DeviceUuidField;

        /// <summary>
        /// Property backed by <see cref="_DeviceUuidField"/>.
        /// </summary>
        /// <remarks>UUID of the iOS/iPadOS/macOS device or Android device</remarks>
        [JsonIgnore]
        [JsonIgnoreST]
        public Guid DeviceUuid
        { 
            get
            {
                return _DeviceUuidField;
            }
            set
            {
                // The validator runs on every write, including writes made during deserialization.
                // Empty values are not rejected here.
                _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, isNullable: false);
            }
       }


        /// <summary>
        /// This string is the only form of the device UUID on the wire. DeviceUuid itself is hidden
        /// from both JSON serializers and is not a proto member.
        /// </summary>
        [Alias("device_uuid", IsNullable = false), ProtoMember(1, Name = "device_uuid"), JsonProperty("device_uuid"), JsonPropertyST("device_uuid")]
        public string SerializedDeviceUuid
        {
            get
            {
                // If the conversion gives null, the default string is written so the field is
                // never left unset.
                return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
            }
                set
                {
                    var result = ConvertLogicalType.FromSerializedUuid(value);
                    // If the conversion gives null, the property falls back to the default Guid
                    // instead of keeping its previous value.
                    DeviceUuid = result ?? DefaultValue.For<Guid>();
                }
        
        }

        /// <summary>
        /// LanvaRen device ID explicitly defined using the key AW_DEVICE_ID in the bitlocker payload.
        /// </summary>
        /// <value>string</value>
        /// <remarks>
        /// Private backing field for property <see cref="DeviceId"/>.
        /// </remarks>
        private string _DeviceIdField;

        /// <summary>
        /// Property backed by <see cref="_DeviceIdField"/>.
        /// </summary>
        /// <remarks>LanvaRen device ID explicitly defined using the key AW_DEVICE_ID in the bitlocker payload.</remarks>
        [Alias("device_id", IsNullable = false), ProtoMember(2, Name = "device_id"), JsonProperty("device_id"), JsonPropertyST("device_id")]
        public string DeviceId
        {
            get
            {
                return _DeviceIdField;
            }
            set
            {
                _DeviceIdField = Validator.ValidateAndReturn(this, "device_id", value, isNullable: false);
            }
       }



        /// <summary>
        /// Drive letter
        /// </summary>
        /// <value>string</value>
        /// <remarks>
        /// Private backing field for property <see cref="Drive"/>.
        /// </remarks>
        private string _DriveField;

        /// <summary>
        /// Property backed by <see cref="_DriveField"/>.
        /// </summary>
        /// <remarks>Drive letter</remarks>
        [Alias("drive", IsNullable = false), ProtoMember(3, Name = "drive"), JsonProperty("drive"), JsonPropertyST("drive")]
        public string Drive
        {
            get
            {
                return _DriveField;
            }
            set
            {
                _DriveField = Validator.ValidateAndReturn(this, "drive", value, isNullable: false);
            }

        }

        /// <summary>
        /// Encryption protection status of the target drive.
        /// </summary>
        /// <value>string</value>
        /// <remarks>
        /// Private backing field for property <see cref="ProtectionStatus"/>.
        /// </remarks>
        private string _ProtectionStatusField;

        /// <summary>
        /// Property backed by <see cref="_ProtectionStatusField"/>.
        /// </summary>
        /// <remarks>Encryption protection status of the target drive.</remarks>
        [Alias("protection_status", IsNullable = false), ProtoMember(4, Name = "protection_status"), JsonProperty("protection_status"), JsonPropertyST("protection_status")]
        public string ProtectionStatus
        {
            get
            {
                return _ProtectionStatusField;
            }
            set
            {
                _ProtectionStatusField = Validator.ValidateAndReturn(this, "protection_status", value, isNullable: false);
            }
        }
        



        /// <summary>
        /// Type of encryption algorithm
        /// </summary>
        /// <value>string</value>
        /// <remarks>
        /// Private backing field for property <see cref="EncryptionMethod"/>.
        /// </remarks>
        private string _EncryptionMethodField;

        /// <summary>
        /// Property backed by <see cref="_EncryptionMethodField"/>.
        /// </summary>
        /// <remarks>Type of encryption algorithm</remarks>
        [Alias("encryption_method", IsNullable = false), ProtoMember(5, Name = "encryption_method"), JsonProperty("encryption_method"), JsonPropertyST("encryption_method")]
        public string EncryptionMethod
        {
            get
            {
                return _EncryptionMethodField;
            }
            set
            {
                _EncryptionMethodField = Validator.ValidateAndReturn(this, "encryption_method", value, isNullable: false);
            }

        }

        /// <summary>
        /// Version of target drive
        /// </summary>
        /// <value>string</value>
        /// <remarks>
        /// Private backing field for property <see cref="Version"/>.
        /// </remarks>
        private string _VersionField;

        /// <summary>
        /// Property backed by <see cref="_VersionField"/>.
        /// </summary>
        /// <remarks>Version of target drive</remarks>
        [Alias("version", IsNullable = false), ProtoMember(6, Name = "version"), JsonProperty("version"), JsonPropertyST("version")]
        public string Version
        {
            get
            {
                return _VersionField;
            }
            set
            {
                _VersionField = Validator.ValidateAndReturn(this, "version", value, isNullable: false);
            }


        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(Bitlocker left, Bitlocker right)
        {
          // object.Equals returns true when both sides are null and false when only one is, before
          // it calls Equals(object).
          return object.Equals(left, right);
        }
      
        public static bool operator !=(Bitlocker left, Bitlocker right)
        {
          return !object.Equals(left, right);
        }

        public bool Equals(Bitlocker other)
        {
          // Two records are equal only when all six properties match. The anonymous type compares
          // its members by value and in order, and strings compare case-sensitively. The != here
          // is the operator above, so a null argument returns false without recursing.
          return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
          return Equals(obj as Bitlocker);
        }

        public override int GetHashCode()
        {
          // The hash is built from the same anonymous type as Equals, so equal records hash alike.
          // Every property is settable, so changing a field after the record is placed in a hash
          // set or used as a dictionary key moves its hash and the entry can no longer be found.
          return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
          // Errors are grouped under the given name. The result is immutable, so callers cannot
          // change the record's error state through it.
          return Validator.ConvertErrorMap<Bitlocker>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
          return new { DeviceUuid, DeviceId, Drive, ProtectionStatus, EncryptionMethod, Version };
      }

        /// <summary>
        /// The argument is bound at runtime, so any object with these six members works. A missing
        /// member throws RuntimeBinderException after the earlier properties have already been set.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            // Each assignment goes through the validating setter, just as a normal property write
            // does.
            DeviceUuid = value.DeviceUuid;
            DeviceId = value.DeviceId;
            Drive = value.Drive;
            ProtectionStatus = value.ProtectionStatus;
            EncryptionMethod = value.EncryptionMethod;
            Version = value.Version;
      }
    }
}
