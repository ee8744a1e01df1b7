/*
 * Defines a record of one hotfix installed on a device: a device GUID, four text values and an
 * install time, published under snake_case names to protobuf-net and to both JSON libraries. Every
 * setter hands its value to Validator.ValidateAndReturn under the wire name and keeps the returned
 * value. The GUID and the install time are stored as Guid and DateTimeOffset, but only their
 * string forms, SerializedDeviceUuid and SerializedInstalledOn, are serialized; their setters
 * convert and then go through the typed setters. Equality and hashing use all six values.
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
    [AliasAttribute("edi_ns.hotfix", SchemaUri="avro://edi_ns/hotfix")]
    [ProtoContract(UseProtoMembersOnly=true, Name="EdiHotfix", Origin="edi_ns.hotfix.proto")]
    public sealed class Hotfix : global::System.IEquatable<Hotfix>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        
        /// <summary>
        /// Each field is written only by its property setter, never directly, so later assignments
        /// always pass through validation.
        /// </summary>
        private global::System.Guid _DeviceUuidField;
        
        private string _HotfixIdField;
        
        private string _CaptionField;
        
        private string _DescriptionField;
        
        private string _InstalledByField;
        
        private global::System.DateTimeOffset _InstalledOnField;
        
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
                // The key "device_uuid" matches the alias of the string property, because a value
                // parsed there is assigned through this setter.
                this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value);
            }
        }
        
        /// <summary>
        /// Field 1 on the wire is this text form; DeviceUuid itself has no ProtoMember and is
        /// ignored by both JSON libraries, and UseProtoMembersOnly keeps protobuf-net to marked
        /// members.
        /// </summary>
        [AliasAttribute("device_uuid", IsNullable=false)]
        [ProtoMember(1, Name="device_uuid")]
        [JsonProperty("device_uuid")]
        [SystemTextSerialization.JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? DefaultValue.For<string>();
            }
            set
            {
                // A null parse result is replaced by DefaultValue.For<Guid>() before the
                // DeviceUuid setter validates it.
                this.DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }
        
        [AliasAttribute("hotfix_id", IsNullable=false)]
        [ProtoMember(2, Name="hotfix_id")]
        [JsonProperty("hotfix_id")]
        [SystemTextSerialization.JsonPropertyName("hotfix_id")]
        public string HotfixId
        {
            get
            {
                return this._HotfixIdField;
            }
            set
            {
                this._HotfixIdField = Validator.ValidateAndReturn(this, "hotfix_id", value);
            }
        }
        
        [AliasAttribute("caption", IsNullable=false)]
        [ProtoMember(3, Name="caption")]
        [JsonProperty("caption")]
        [SystemTextSerialization.JsonPropertyName("caption")]
        public string Caption
        {
            get
            {
                return this._CaptionField;
            }
            set
            {
                this._CaptionField = Validator.ValidateAndReturn(this, "caption", value);
            }
        }
        
        [AliasAttribute("description", IsNullable=false)]
        [ProtoMember(4, Name="description")]
        [JsonProperty("description")]
        [SystemTextSerialization.JsonPropertyName("description")]
        public string Description
        {
            get
            {
                return this._DescriptionField;
            }
            set
            {
                this._DescriptionField = Validator.ValidateAndReturn(this, "description", value);
            }
        }
        
        [AliasAttribute("installed_by", IsNullable=false)]
        [ProtoMember(5, Name="installed_by")]
        [JsonProperty("installed_by")]
        [SystemTextSerialization.JsonPropertyName("installed_by")]
        public string InstalledBy
        {
            get
            {
                return this._InstalledByField;
            }
            set
            {
                this._InstalledByField = Validator.ValidateAndReturn(this, "installed_by", value);
            }
        }
        
        /// <remarks>
        /// This property is not generated as part of Avro serialization.
        /// </remarks>
        [JsonIgnore()]
        [SystemTextSerialization.JsonIgnore()]
        public global::System.DateTimeOffset InstalledOn
        {
            get
            {
                return this._InstalledOnField;
            }
            set
            {
                // Validated under "installed_on", the same name SerializedInstalledOn is published
                // under, since parsed timestamps are assigned here.
                this._InstalledOnField = Validator.ValidateAndReturn(this, "installed_on", value);
            }
        }
        
        [AliasAttribute("installed_on", IsNullable=false)]
        [ProtoMember(6, Name="installed_on")]
        [JsonProperty("installed_on")]
        [SystemTextSerialization.JsonPropertyName("installed_on")]
        public string SerializedInstalledOn
        {
            get
            {
                // The timestamp is written as ISO 8601 text by ConvertLogicalType; a null result
                // falls back to DefaultValue.For<string>().
                return ConvertLogicalType.ToSerializedIso8601Utc(this.InstalledOn) ?? DefaultValue.For<string>();
            }
            set
            {
                // Parsing yields a nullable DateTimeOffset; null becomes
                // DefaultValue.For<DateTimeOffset>() before the InstalledOn setter validates it.
                this.InstalledOn = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<global::System.DateTimeOffset>();
            }
        }
        
        /// <summary>
        /// This dictionary is created per instance and, as an explicit interface member, is
        /// reachable only through an IValidatableInternal cast.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator ==(Hotfix left, Hotfix right)
        {
            // object.Equals returns true for two nulls and false for one; otherwise it dispatches
            // to the virtual Equals and then to Equals(Hotfix).
            return object.Equals(left, right);
        }
        
        public static bool operator !=(Hotfix left, Hotfix right)
        {
            return !object.Equals(left, right);
        }
        
        public bool Equals(Hotfix other)
        {
            // All six values must match, so two records with the same device and HotfixId but a
            // different Description or InstalledOn are not equal; strings compare ordinally, and
            // other != null resolves through object.Equals(other, null), so it does not recurse.
            return (((other != null) 
                        && this.GetUniqueKeys().Equals(other.GetUniqueKeys())));
        }
        
        public override bool Equals(object obj)
        {
            return this.Equals((obj as Hotfix));
        }
        
        public override int GetHashCode()
        {
            // Because the hash covers all six mutable values, changing any of them changes it, so
            // an instance must stay unchanged while it is held in a hashed collection.
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, groupName: groupName);
        }
        
        private object GetUniqueKeys()
        {
            return new { this.DeviceUuid, this.HotfixId, this.Caption, this.Description, this.InstalledBy, this.InstalledOn };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            // Each member is looked up by name at run time and cast to the property's type, so the
            // argument must carry all six; every value then passes through its validating setter
            // in the order listed.
            this.DeviceUuid = ((global::System.Guid)(value.DeviceUuid));
            this.HotfixId = ((string)(value.HotfixId));
            this.Caption = ((string)(value.Caption));
            this.Description = ((string)(value.Description));
            this.InstalledBy = ((string)(value.InstalledBy));
            this.InstalledOn = ((global::System.DateTimeOffset)(value.InstalledOn));
        }
    }
}
