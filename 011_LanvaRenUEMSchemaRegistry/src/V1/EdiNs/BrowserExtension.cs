using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Avro.Specific;


using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs {
    /// <summary>Advertise a browser extension or plugin that a web browser has installed.</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name=@"EdiBrowserExtension", UseProtoMembersOnly=true, Origin=@"edi_ns.browser_extension.proto")]
    [Alias(@"edi_ns.browser_extension", SchemaUri=@"avro://edi_ns/browser_extension")]
    public sealed class BrowserExtension : IEquatable<BrowserExtension>, IEDIEntity, IEntity, IValidatable, IValidatableInternal {
        private global::System.Guid _DeviceUuidField;
        private string _BrowserNameField;
        private string _ExtensionNameField;
        private global::System.Version _VersionField;
        private string _DescriptionField;

        /// <summary>
        /// Accessor for the deserialized DeviceUuid field.
        /// </summary>
        /// <remarks>
        /// Unique device identifier for the device where the browser extension was detected.
        /// </remarks>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid DeviceUuid {
            get { return this._DeviceUuidField; }
            set { this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false); }
        }

        /// <summary>
        /// Serialization accessor for the DeviceUuid field.
        /// </summary>
        [JsonProperty("device_uuid")]
        [JsonPropertyName("device_uuid")]
        [Alias(@"device_uuid", IsNullable=false)]
        [ProtoMember(1, Name="device_uuid")]
        public string SerializedDeviceUuid {
            get { return (ConvertLogicalType.ToSerializedUuid(DeviceUuid)) ?? DefaultValue.For<string>(); }
            set { DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>(); }
        }

        /// <summary>
        /// Accessor for the deserialized BrowserName field.
        /// </summary>
        /// <remarks>
        /// This field will be empty if the browser name is unknown.
        /// </remarks>
        [JsonProperty("browser_name")]
        [JsonPropertyName("browser_name")]
        [Alias(@"browser_name", IsNullable=false)]
        [ProtoMember(2, Name="browser_name")]
        public string BrowserName {
            get { return this._BrowserNameField; }
            set { this._BrowserNameField = Validator.ValidateAndReturn(this, "browser_name", value, false); }
        }

        /// <summary>
        /// Accessor for the deserialized ExtensionName field.
        /// </summary>
        /// <remarks>
        /// Name of the extension. This is a human-readable friendly name for the browser extension.
        /// </remarks>
        [JsonProperty("extension_name")]
        [JsonPropertyName("extension_name")]
        [Alias(@"extension_name", IsNullable=false)]
        [ProtoMember(3, Name="extension_name")]
        public string ExtensionName {
            get { return this._ExtensionNameField; }
            set { this._ExtensionNameField = Validator.ValidateAndReturn(this, "extension_name", value, false); }
        }

        /// <summary>
        /// Accessor for the deserialized Version field.
        /// </summary>
        /// <remarks>
        /// Version of the set up that is in use.
        /// </remarks>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Version Version {
            get { return this._VersionField; }
            set { this._VersionField = Validator.ValidateAndReturn(this, "version", value, false); }
        }

        /// <summary>
        /// Serialization accessor for the Version field.
        /// </summary>
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        [Alias(@"version", IsNullable=false)]
        [ProtoMember(4, Name="version")]
        public string SerializedVersion {
            get { return (ConvertLogicalType.ToSerializedVersion(Version)) ?? DefaultValue.For<string>(); }
            set { Version = ConvertLogicalType.FromSerializedVersion(value) ?? DefaultValue.For<global::System.Version>(); }
        }

        /// <summary>
        /// Accessor for the deserialized Description field.
        /// </summary>
        /// <remarks>
        /// Description of the browser extension.
        /// </remarks>
        [JsonProperty("description")]
        [JsonPropertyName("description")]
        [Alias(@"description", IsNullable=false)]
        [ProtoMember(5, Name="description")]
        public string Description {
            get { return this._DescriptionField; }
            set { this._DescriptionField = Validator.ValidateAndReturn(this, "description", value, false); }
        }

        /// <summary>
        /// Map of field names to validation errors.
        /// </summary>
        /// <remarks>
        /// This is intentionally not publicly exposed and should be accessed using one of the
        /// Validate* methods (ex. Validate).
        /// </remarks>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Equality operator comparing this instance with another instance.
        /// </summary>
        public static bool operator == (BrowserExtension left, BrowserExtension right) {
            return object.Equals(left, right);
        }

        /// <summary>
        /// Equality operator comparing this instance with another instance.
        /// </summary>
        public static bool operator != (BrowserExtension left, BrowserExtension right) {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Type-safe equals comparing this instance with another instance.
        /// </summary>
        public bool Equals(BrowserExtension other) {
            return other != null
                && (this.GetUniqueKeys()).Equals(other.GetUniqueKeys());
        }

        /// <summary>
        /// Generated implementation of the Equals method comparing this instance with another instance.
        /// </summary>
        public override bool Equals(object obj) {
            return this.Equals(obj as BrowserExtension);
        }

        /// <summary>
        /// Generated implementation of the GetHashCode method for the type.
        /// </summary>
        public override int GetHashCode() {
            return this.GetUniqueKeys().GetHashCode();
        }

        /// <summary>
        /// Validates this entity.
        /// </summary>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys() {
            return new { DeviceUuid, BrowserName, ExtensionName, Version, Description };
        }

        private void SetUniqueKeys(dynamic value) {
            this.DeviceUuid = value.DeviceUuid;
            this.BrowserName = value.BrowserName;
            this.ExtensionName = value.ExtensionName;
            this.Version = value.Version;
            this.Description = value.Description;
        }
    }
}
