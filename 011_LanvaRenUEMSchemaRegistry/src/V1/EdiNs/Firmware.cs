/*
 * Defines a firmware record for one device: a device GUID plus three text values, exposed to
 * protobuf-net, Newtonsoft.Json and System.Text.Json under snake_case wire names. Each setter
 * passes the incoming value to Validator.ValidateAndReturn, keyed by its wire name, and stores
 * what that call returns. The GUID is held as a Guid but crosses the wire only as a string,
 * through SerializedDeviceUuid. Equality and hashing treat all four values together as the
 * record's identity.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Avro;
using Avro.Generic;
using Newtonsoft.Json;
using ProtoBuf;
using SystemTextSerialization = System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    using A = global::Avro;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [AliasAttribute("edi_ns.firmware", SchemaUri="avro://edi_ns/firmware")]
    [ProtoContract(UseProtoMembersOnly=true, Name="EdiFirmware", Origin="edi_ns.firmware.proto")]
    public sealed class Firmware : global::System.IEquatable<Firmware>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        
        /// <summary>
        /// These backing fields are assigned only inside the property setters below, so every
        /// assignment after construction goes through the validator.
        /// </summary>
        private global::System.Guid _DeviceUuidField;
        
        private string _PlatformRoleField;
        
        private string _FirmwareTypeField;
        
        private string _SecureBootField;
        
        /// <remarks>
        /// This property is not generated as part of Avro serialization.
        /// </remarks>
        [JsonIgnore()]
        [SystemTextSerialization.JsonIgnore()]
        public global::System.Guid DeviceUuid
        {
            get
            {
                return this._DeviceUuidField;
            }
            set
            {
                // The validation key is the wire name "device_uuid", the same name the string form
                // is published under, since values set through SerializedDeviceUuid also end up in
                // this setter.
                this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value);
            }
        }
        
        /// <summary>
        /// Only this string form reaches serializers: with UseProtoMembersOnly, protobuf-net writes
        /// only members marked ProtoMember, and both JSON libraries ignore DeviceUuid, so field 1
        /// carries the GUID as text.
        /// </summary>
        [AliasAttribute("device_uuid", IsNullable=false)]
        [ProtoMember(1, Name="device_uuid")]
        [JsonProperty("device_uuid")]
        [SystemTextSerialization.JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get
            {
                // When the conversion yields null, DefaultValue.For<string>() supplies the value
                // instead.
                return ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                // FromSerializedUuid yields a nullable Guid; a null result is replaced by
                // DefaultValue.For<Guid>(), and the outcome is then validated by the DeviceUuid
                // setter.
                this.DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }
        
        [AliasAttribute("platform_role", IsNullable=false)]
        [ProtoMember(2, Name="platform_role")]
        [JsonProperty("platform_role")]
        [SystemTextSerialization.JsonPropertyName("platform_role")]
        public string PlatformRole
        {
            get
            {
                return this._PlatformRoleField;
            }
            set
            {
                this._PlatformRoleField = Validator.ValidateAndReturn(this, "platform_role", value);
            }
        }
        
        [AliasAttribute("firmware_type", IsNullable=false)]
        [ProtoMember(3, Name="firmware_type")]
        [JsonProperty("firmware_type")]
        [SystemTextSerialization.JsonPropertyName("firmware_type")]
        public string FirmwareType
        {
            get
            {
                return this._FirmwareTypeField;
            }
            set
            {
                this._FirmwareTypeField = Validator.ValidateAndReturn(this, "firmware_type", value);
            }
        }
        
        [AliasAttribute("secure_boot", IsNullable=false)]
        [ProtoMember(4, Name="secure_boot")]
        [JsonProperty("secure_boot")]
        [SystemTextSerialization.JsonPropertyName("secure_boot")]
        public string SecureBoot
        {
            get
            {
                return this._SecureBootField;
            }
            set
            {
                this._SecureBootField = Validator.ValidateAndReturn(this, "secure_boot", value);
            }
        }
        
        /// <summary>
        /// As an explicit interface member, this dictionary is reachable only through an
        /// IValidatableInternal cast; it is created with each instance and is never reassigned.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator ==(Firmware left, Firmware right)
        {
            // object.Equals settles nulls first (two nulls are equal, one null is not) and
            // otherwise calls the virtual Equals, which ends in Equals(Firmware).
            return object.Equals(left, right);
        }
        
        public static bool operator !=(Firmware left, Firmware right)
        {
            return !object.Equals(left, right);
        }
        
        public bool Equals(Firmware other)
        {
            // The other != null check goes through the overloaded operator, which resolves via
            // object.Equals(other, null) without recursing here; the anonymous objects then
            // compare all four values member by member, with strings compared ordinally.
            return (((other != null) 
                        && this.GetUniqueKeys().Equals(other.GetUniqueKeys())));
        }
        
        public override bool Equals(object obj)
        {
            return this.Equals((obj as Firmware));
        }
        
        public override int GetHashCode()
        {
            // The hash follows the same four values, so setting any property changes it; an
            // instance must not be modified while it is stored in a hash set or used as a
            // dictionary key.
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, groupName: groupName);
        }
        
        private object GetUniqueKeys()
        {
            return new { this.DeviceUuid, this.PlatformRole, this.FirmwareType, this.SecureBoot };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            // Members are bound by name at run time, so the argument must expose all four; each
            // assignment runs through the validating setters in the order shown.
            this.DeviceUuid = ((global::System.Guid)(value.DeviceUuid));
            this.PlatformRole = ((string)(value.PlatformRole));
            this.FirmwareType = ((string)(value.FirmwareType));
            this.SecureBoot = ((string)(value.SecureBoot));
        }
    }
}
