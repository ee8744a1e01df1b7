/*
 * Holds one installed-program record for a device as ten typed values, each stored through the
 * schema Validator under its schema field name, and exposes the same data to JSON and protobuf-net
 * under snake_case names. The device UUID, version and install date are kept typed and hidden from
 * JSON, while a paired Serialized* string property carries each of them on the wire by converting
 * through ConvertLogicalType in both directions. Because the contract sets UseProtoMembersOnly,
 * only members marked ProtoMember (tags 1 to 10) are written, so the typed properties never reach
 * protobuf directly. Equality and hashing compare all ten typed values through an anonymous-type
 * snapshot.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    /// <summary>
    /// Represents an end point management EDI program entity, which can be stored and serialized to over the wire.
    /// </summary>
    [Alias("edi_ns.program", SchemaUri="avro://edi_ns/program")]
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name="EdiProgram", UseProtoMembersOnly=true, Origin="edi_ns.program.proto")]
    public sealed class Program : IEquatable<Program>, global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Backing store for the typed device UUID; it is written only by DeviceUuid's setter, so
        /// every stored value has come back from ValidateAndReturn.
        /// </summary>
        private global::System.Guid _DeviceUuidField;

        /// <summary>
        /// Gets or sets the Device Uuid.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid DeviceUuid {
            get {
                return this._DeviceUuidField;
            }
            set {
                // The stored value is whatever ValidateAndReturn returns for this instance under
                // the schema name device_uuid, not necessarily the incoming value; every setter in
                // this class uses the same call shape, with false as the last argument.
                this._DeviceUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "device_uuid", value, false);
            }
        }
        
        /// <summary>
        /// Gets or sets the Device Uuid.
        /// </summary>
        [Alias("device_uuid", IsNullable=false)]
        [ProtoMember(1, Name="device_uuid")]
        [Newtonsoft.Json.JsonProperty("device_uuid")]
        [JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid {
            get {
                // Converts the Guid to its wire string; if the converter yields null,
                // DefaultValue.For<string>() is returned in its place rather than the converter's
                // null.
                return (global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.String>());
            }
            set {
                // Parsing produces a nullable Guid, so a string the converter cannot turn into a
                // Guid can be detected on the next line.
                global::System.Guid? converted = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                // A null parse result falls back to the Guid default from DefaultValue; assigning
                // through DeviceUuid rather than the field sends deserialized input through the
                // same validation as direct assignment.
                this.DeviceUuid = (converted != null ? converted.Value : global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>());
            }
        }

        /// <summary>
        /// Plain string members such as this one need no wire conversion: the same property carries
        /// the alias, proto tag and JSON names and is serialized as it is stored.
        /// </summary>
        private string _NameField;

        /// <summary>
        /// Gets or sets the name of the program.
        /// </summary>
        [Alias("name", IsNullable=false)]
        [ProtoMember(2, Name="name")]
        [Newtonsoft.Json.JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name {
            get {
                return this._NameField;
            }
            set {
                this._NameField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "name", value, false);
            }
        }

        private string _IdField;

        /// <summary>
        /// Gets or sets an application identifier.
        /// </summary>
        [Alias("id", IsNullable=false)]
        [ProtoMember(3, Name="id")]
        [Newtonsoft.Json.JsonProperty("id")]
        [JsonPropertyName("id")]
        public string Id {
            get {
                return this._IdField;
            }
            set {
                this._IdField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "id", value, false);
            }
        }

        private string _PublisherField;

        /// <summary>
        /// Gets or sets the name of the software publisher.
        /// </summary>
        [Alias("publisher", IsNullable=false)]
        [ProtoMember(4, Name="publisher")]
        [Newtonsoft.Json.JsonProperty("publisher")]
        [JsonPropertyName("publisher")]
        public string Publisher {
            get {
                return this._PublisherField;
            }
            set {
                this._PublisherField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "publisher", value, false);
            }
        }

        /// <summary>
        /// System.Version is a reference type, so unlike the UUID and date pairs it can hold null;
        /// its serialized setter therefore applies ?? to the converter result directly instead of
        /// checking a nullable and reading .Value.
        /// </summary>
        private global::System.Version _VersionField;

        /// <summary>
        /// Gets or sets the version of the application.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Version Version {
            get {
                return this._VersionField;
            }
            set {
                this._VersionField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "version", value, false);
            }
        }
        
        /// <summary>
        /// Gets or sets the version of the application.
        /// </summary>
        [Alias("version", IsNullable=false)]
        [ProtoMember(5, Name="version")]
        [Newtonsoft.Json.JsonProperty("version")]
        [JsonPropertyName("version")]
        public string SerializedVersion {
            get {
                // Follows the same fallback rule as the UUID getter: a null conversion result is
                // replaced by the string default from DefaultValue.
                return (global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedVersion(this.Version) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.String>());
            }
            set {
                // When FromSerializedVersion produces null, ?? supplies the Version default; the
                // result then goes through Version's validating setter under the name version.
                this.Version = (global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedVersion(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Version>());
            }
        }

        private string _LocationField;

        /// <summary>
        /// Gets or sets the location path of the application on the device file system.
        /// </summary>
        [Alias("location", IsNullable=false)]
        [ProtoMember(6, Name="location")]
        [Newtonsoft.Json.JsonProperty("location")]
        [JsonPropertyName("location")]
        public string Location {
            get {
                return this._LocationField;
            }
            set {
                this._LocationField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "location", value, false);
            }
        }

        private string _InstallSourceField;

        /// <summary>
        /// Gets or sets the installation source of the application.
        /// </summary>
        [Alias("install_source", IsNullable=false)]
        [ProtoMember(7, Name="install_source")]
        [Newtonsoft.Json.JsonProperty("install_source")]
        [JsonPropertyName("install_source")]
        public string InstallSource {
            get {
                return this._InstallSourceField;
            }
            set {
                this._InstallSourceField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "install_source", value, false);
            }
        }

        private string _LanguageField;

        /// <summary>
        /// Gets or sets the two-character language code of the application.
        /// </summary>
        [Alias("language", IsNullable=false)]
        [ProtoMember(8, Name="language")]
        [Newtonsoft.Json.JsonProperty("language")]
        [JsonPropertyName("language")]
        public string Language {
            get {
                return this._LanguageField;
            }
            set {
                this._LanguageField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "language", value, false);
            }
        }

        private string _UninstallStringField;

        /// <summary>
        /// Gets or sets the uninstall string of the application.
        /// </summary>
        [Alias("uninstall_string", IsNullable=false)]
        [ProtoMember(9, Name="uninstall_string")]
        [Newtonsoft.Json.JsonProperty("uninstall_string")]
        [JsonPropertyName("uninstall_string")]
        public string UninstallString {
            get {
                return this._UninstallStringField;
            }
            set {
                this._UninstallStringField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "uninstall_string", value, false);
            }
        }

        /// <summary>
        /// The install date is kept as a DateTimeOffset and reaches the wire only through
        /// SerializedInstallDate, using the ISO 8601 UTC conversion helpers.
        /// </summary>
        private global::System.DateTimeOffset _InstallDateField;

        /// <summary>
        /// Gets or sets the date when the application was installed.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.DateTimeOffset InstallDate {
            get {
                return this._InstallDateField;
            }
            set {
                this._InstallDateField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "install_date", value, false);
            }
        }
        
        /// <summary>
        /// Gets or sets the date when the application was installed.
        /// </summary>
        [Alias("install_date", IsNullable=false)]
        [ProtoMember(10, Name="install_date")]
        [Newtonsoft.Json.JsonProperty("install_date")]
        [JsonPropertyName("install_date")]
        public string SerializedInstallDate {
            get {
                return (global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.InstallDate) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.String>());
            }
            set {
                global::System.DateTimeOffset? converted = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
                // Mirrors the UUID setter: a null parse result falls back to the DateTimeOffset
                // default before being validated under install_date.
                this.InstallDate = (converted != null ? converted.Value : global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.DateTimeOffset>());
            }
        }
        
        /// <summary>
        /// Per-instance dictionary created with the object and reachable only through the
        /// IValidatableInternal interface; with no serializer attributes and no place in
        /// GetUniqueKeys, it changes neither the wire form nor equality.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <inheritdoc />
        public static bool operator ==(Program left, Program right)
        {
            // Static object.Equals returns true for the same reference or two nulls and false when
            // only one side is null; otherwise it calls the Equals override, so both operators
            // handle null operands.
            return Equals(left, right);
        }

        /// <inheritdoc />
        public static bool operator !=(Program left, Program right)
        {
            return !Equals(left, right);
        }

        /// <inheritdoc />
        public bool Equals(Program other)
        {
            // The other != null check goes through the != operator, which reaches
            // object.Equals(other, null) and returns before any snapshot is built; a non-null
            // other then compares snapshots. For example, two instances with the same ten values
            // but different error maps are equal.
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as Program);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Anonymous types hash all of their members, so the hash follows the current property
            // values; an instance used as a dictionary key or set member must not be changed
            // afterwards, or lookups will no longer find it.
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            // Validation is delegated to Validator.ConvertErrorMap with this instance and the
            // caller's group name; the second argument is always passed as null here.
            return Validator.ConvertErrorMap<global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.Program>(this, null, groupName);
        }
        
        private object GetUniqueKeys()
        {
            // The anonymous type compares each member with its default equality comparer, so
            // Version compares by value and strings compare ordinally; only the ten typed values
            // are included, not their Serialized* string forms.
            return new
            {
                DeviceUuid = this.DeviceUuid,
                Name = this.Name,
                Id = this.Id,
                Publisher = this.Publisher,
                Version = this.Version,
                Location = this.Location,
                InstallSource = this.InstallSource,
                Language = this.Language,
                UninstallString = this.UninstallString,
                InstallDate = this.InstallDate,
            };
        }
        
        private void SetUniqueKeys(object value)
        {
            // Each member is read by name at run time, so any object with these ten properties
            // works, such as the snapshot GetUniqueKeys returns; a missing member throws
            // RuntimeBinderException. Assigning through the properties runs every value through
            // validation, in this order starting with DeviceUuid.
            this.DeviceUuid = ((dynamic)value).DeviceUuid;
            this.Name = ((dynamic)value).Name;
            this.Id = ((dynamic)value).Id;
            this.Publisher = ((dynamic)value).Publisher;
            this.Version = ((dynamic)value).Version;
            this.Location = ((dynamic)value).Location;
            this.InstallSource = ((dynamic)value).InstallSource;
            this.Language = ((dynamic)value).Language;
            this.UninstallString = ((dynamic)value).UninstallString;
            this.InstallDate = ((dynamic)value).InstallDate;
        }
    }
}
